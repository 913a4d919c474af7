namespace FenteVik.EventHandlers
{
    /// <summary>
    /// Global coordination point for the account-verification UI.
    /// The Outlook e-mail watcher discovers candidate codes independently of SOLRIVIK,
    /// while the active login dialog registers itself while its verification prompt is visible.
    /// </summary>
    internal static class EmailVerificationCodeTargets
    {
        private static readonly object syncRoot = new object();

        private static IEmailVerificationCodeTarget current;

        public static IEmailVerificationCodeTarget Current
        {
            get
            {
                lock (syncRoot)
                {
                    return current;
                }
            }
        }

        public static void Register(IEmailVerificationCodeTarget target)
        {
            // A null target is ignored rather than clearing the slot; clearing goes through
            // Unregister.
            if (target == null)
                return;

            lock (syncRoot)
            {
                current = target;
            }
        }

        public static void Unregister(IEmailVerificationCodeTarget target)
        {
            lock (syncRoot)
            {
                // Only the registered target may clear the slot, so a dialog that closes after a
                // newer one registered does not remove the newer registration.
                if (object.ReferenceEquals(current, target))
                    current = null;
            }
        }
    }
}
