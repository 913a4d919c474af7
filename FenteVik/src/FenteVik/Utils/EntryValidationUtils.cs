using System;
using System.IO;
using System.Text.RegularExpressions;

namespace FenteVik.Utils
{
    public static class EntryValidationUtils
    {
        private const string DOMAIN_PATTERN = @"(?=.{1,253}$)(?:[a-z0-9](?:[a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z][a-z0-9-]{0,61}[a-z0-9]";

        private static readonly Regex DomainRegex = new Regex("^" + DOMAIN_PATTERN + "$", RegexOptions.IgnoreCase);
        private static readonly Regex EmailRegex = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@" + DOMAIN_PATTERN + "$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A plain SMTP address such as john.doe@example.com (no display name, no Exchange DN).
        /// </summary>
        public static bool IsValidEmailAddress(string address)
        {
            return !string.IsNullOrWhiteSpace(address) && EmailRegex.IsMatch(address.Trim());
        }

        /// <summary>
        /// A domain name such as example.com; a leading "@" is allowed.
        /// </summary>
        public static bool IsValidDomain(string domain)
        {
            return !string.IsNullOrWhiteSpace(domain) && DomainRegex.IsMatch(domain.Trim().TrimStart('@'));
        }

        /// <summary>
        /// Whether the text is a syntactically valid (absolute or relative) directory path.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            try
            {
                return Path.GetFullPath(path) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
