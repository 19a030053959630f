// Stands in for the I2 Localization asset: I2.Loc.LocalizationManager.CurrentLanguage ("English" until the scripts set it).
namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static string mCurrentLanguage = "English";

        public static string CurrentLanguage
        {
            get { return mCurrentLanguage; }
            set { mCurrentLanguage = value; }
        }
    }
}
