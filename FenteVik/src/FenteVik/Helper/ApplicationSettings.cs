/*
 * Exposes one shared ApplicationSettings instance through Default; the private constructor stops
 * other code from creating more.
 */
namespace FenteVik.Helper
{
    public class ApplicationSettings : BaseApplicationSettings
    {
        private ApplicationSettings()
        {
        }

        public static ApplicationSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        private static ApplicationSettings defaultInstance = new ApplicationSettings();
    }
}
