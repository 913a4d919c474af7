namespace FenteVik.EventHandlers
{
    /// <summary>
    /// Implemented by a form that can receive an e-mail verification code typed or delivered
    /// elsewhere.
    /// </summary>
    internal interface IEmailVerificationCodeTarget
    {
        /// <summary>
        /// It needs to be set to true if it's send encrypted and we added email address verification
        /// </summary>
        bool IsAwaitingEmailValidationCode { get; }

        void FillVerificationCode(string code);
    }
}
