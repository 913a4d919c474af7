/*
 * String extension that cuts long text to maxLength characters ending in "...". The last three
 * characters are appended when that still fits within the original length.
 */
namespace FenteVik.Utils
{
    public static class StringUtils
    {
        public static string Truncate(this string value, int maxLength = 10)
        {
            // Otherwise the value is returned unchanged. For example, 15 characters with max 10
            // give the first 7, then "...", then the last 3.
            if (!string.IsNullOrWhiteSpace(value) && maxLength > 5 && value.Length >= maxLength)
            {
                string result = value.Substring(0, maxLength - 3) + "...";
                string lastchars = value.Substring(value.Length - 3, 3);
                if( (result.Length + lastchars.Length)  <= value.Length)
                {
                    result += lastchars;
                }
                return result;
            }
            return value;
        }
    }
}
