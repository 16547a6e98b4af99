using Plugin.Maui.Audio;

namespace BansheeConfiguration.Services
{
    public class AudioPlayerService
    {
        private IAudioPlayer? currentAudioManager { get; set; }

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
            currentAudioManager?.Stop();
            currentAudioManager = null;
            // Passes a null sender so a manual stop runs the same cleanup as a natural end, even
            // when nothing was playing.
            OnPlayEnd(null, new EventArgs());
        }

        public void PlayAudio(string path, Action onComplete)
        {
            // Stopping first runs OnPlayEnd, so the previous caller's callback fires and its
            // stream closes before this file takes over.
            StopAudio();

            CurrentPlayingFile = path;
            stopCallback = onComplete;

            currentFileStream = File.Open(path, FileMode.Open);
            currentAudioManager = AudioManager.Current.CreatePlayer(currentFileStream);

            currentAudioManager.Play();
            // The handler is attached only after Play starts; OnPlayEnd clears the path, calls and
            // drops the callback, then closes the stream.
            currentAudioManager.PlaybackEnded += OnPlayEnd;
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
