using Plugin.Maui.Audio;

namespace BansheeConfiguration.Services
{
    public class AudioPlayerService
    {
        private IAudioPlayer? currentAudioPlayer { get; set; }

        private Action? stopCallback { get; set; }

        private FileStream? currentFileStream;

        private string CurrentPlayingFile = "";


        public AudioPlayerService()
        {
        }

        public bool IsFilePlaying(string path)
        {
            return path == this.CurrentPlayingFile;
        }

        public void StopAudio()
        {
            CurrentPlayingFile = "";
            currentAudioPlayer?.Stop();
            currentAudioPlayer?.Dispose();
            currentAudioPlayer = null;
            // Passes a null sender so a manual stop runs the same cleanup as a natural end, even
            // when nothing was playing.
            OnPlayEnd(null, new EventArgs());
        }

        public void PlayAudio(string path, Action onComplete)
        {
            // Stopping first runs OnPlayEnd, so the previous caller's callback fires and its
            // stream closes before this file takes over.
            StopAudio();

            // Read access is enough to play, so read-only files and cards play too.
            currentFileStream = File.OpenRead(path);
            currentAudioPlayer = AudioManager.Current.CreatePlayer(currentFileStream);

            // Set only once the player exists, so a file that fails to open is not reported as
            // playing.
            CurrentPlayingFile = path;
            stopCallback = onComplete;

            currentAudioPlayer.Play();
            // The handler is attached only after Play starts; OnPlayEnd clears the path, calls and
            // drops the callback, then closes the stream.
            currentAudioPlayer.PlaybackEnded += OnPlayEnd;
        }

        private void OnPlayEnd(object? sender, EventArgs e)
        {
            CurrentPlayingFile = "";
            stopCallback?.Invoke();
            stopCallback = null;

            currentFileStream?.Close();
            currentFileStream = null;
        }
    }
}
