using Microsoft.Xna.Framework.Audio;

namespace XnaGame.Sounds
{
    /// <summary>
    /// The game's sound bank, and pausing and resuming the cues that are playing.
    /// </summary>
    public static class Sound
    {
        public static SoundBank SoundBank;

        public static void PauseAllSounds()
        {
            if (XnaGame.GameAudioEngine != null)
                XnaGame.GameAudioEngine.GetCategory("Default").Pause();
        }

        public static void ResumeAllSounds()
        {
            if (XnaGame.GameAudioEngine != null)
                XnaGame.GameAudioEngine.GetCategory("Default").Resume();
        }
    }
}
