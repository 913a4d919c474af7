using System.Linq;
using System.Text.RegularExpressions;

namespace FenteVik.EventHandlers
{
    /// <summary>
    /// Recognises the account-verification e-mail of the Solrivik server and reads its code, e.g.
    /// subject "SOLRIVIK account verification", body "Your verification code: 123456".
    /// </summary>
    public static class LoginVerificationCodeExtractor
    {
        // The mail must speak of verification or confirmation (English or German).
        private static readonly Regex VerificationRegex = new Regex(@"verif|confirm|best(?:ä|ae)tig", RegexOptions.IgnoreCase);

        // A code of 4 to 8 digits following the word "code" (also in "Verifizierungscode").
        private static readonly Regex CodeAfterWordRegex = new Regex(@"(?:code|pin)[^\d\r\n]{0,30}?(?<!\d)(\d{4,8})(?!\d)", RegexOptions.IgnoreCase);

        // Otherwise a six-digit number standing alone.
        private static readonly Regex SixDigitsRegex = new Regex(@"(?<!\d)\d{6}(?!\d)");

        public static bool TryExtractVerificationCode(string subject, string body, out string code)
        {
            code = null;
            string text = (subject ?? string.Empty) + "\n" + (body ?? string.Empty);
            if (!VerificationRegex.IsMatch(text))
            {
                return false;
            }
            Match match = CodeAfterWordRegex.Match(text);
            if (match.Success)
            {
                code = match.Groups[1].Value;
                return true;
            }
            // Several different numbers leave it unclear which one is the code.
            string[] numbers = SixDigitsRegex.Matches(text).Cast<Match>().Select(m => m.Value).Distinct().ToArray();
            if (numbers.Length == 1)
            {
                code = numbers[0];
            }
            return code != null;
        }
    }
}
