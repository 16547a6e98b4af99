// Stand-in for Plugin.Maui.Audio (not served here), in place of a sound device: a player plays
// silently for the MP3's real length, read with NLayer, then raises PlaybackEnded.
using NLayer;

namespace Plugin.Maui.Audio
{
    public interface IAudioManager
    {
        IAudioPlayer CreatePlayer(Stream audioStream);
    }

    public interface IAudioPlayer : IDisposable
    {
        /// <summary>Raised when playback reaches the end of the sound, not when it is stopped.</summary>
        event EventHandler? PlaybackEnded;

        void Play();

        void Stop();
    }

    public class AudioManager : IAudioManager
    {
        public static IAudioManager Current { get; } = new AudioManager();

        public IAudioPlayer CreatePlayer(Stream audioStream) => new AudioPlayer(new MpegFile(audioStream).Duration);

        private class AudioPlayer(TimeSpan duration) : IAudioPlayer
        {
            private CancellationTokenSource? playing;

            public event EventHandler? PlaybackEnded;

            public void Play()
            {
                Stop();
                var current = playing = new CancellationTokenSource();
                // The delay ends on the thread pool, so the event comes after Play has returned.
                Task.Delay(duration, current.Token).ContinueWith(delay =>
                {
                    if (!delay.IsCanceled)
                    {
                        PlaybackEnded?.Invoke(this, EventArgs.Empty);
                    }
                }, TaskScheduler.Default);
            }

            public void Stop() => playing?.Cancel();

            public void Dispose() => playing?.Dispose();
        }
    }
}
