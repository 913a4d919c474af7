namespace QuadaRio.Models
{
    /// <summary>
    /// Lets a transfer see whether its PauseTokenSource is paused; the default token never pauses.
    /// </summary>
    public struct PauseToken
    {
        private readonly PauseTokenSource source;

        internal PauseToken(PauseTokenSource source)
        {
            this.source = source;
        }

        public bool IsPaused => source != null && source.IsPaused;
    }

    public class PauseTokenSource
    {
        private volatile bool paused;

        public bool IsPaused => paused;

        public PauseToken Token => new PauseToken(this);

        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }
    }
}
