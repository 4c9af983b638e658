using System.Globalization;
using System.Reflection;

namespace TelneLia.Core.Lang
{
    public static class LanHelper
    {
        /// <summary>
        /// Sets the UI culture the strings are read in.
        /// </summary>
        public static void ChangeLanguage(string culture)
        {
            var info = CultureInfo.GetCultureInfo(culture);
            CultureInfo.CurrentUICulture = info;
            CultureInfo.DefaultThreadCurrentUICulture = info;
            AppResource.Culture = info;
        }

        /// <summary>
        /// The AppResource entries that the current language lacks.
        /// </summary>
        public static List<string> CheckAppResource()
        {
            var culture = AppResource.Culture ?? CultureInfo.CurrentUICulture;
            var set = AppResource.ResourceManager.GetResourceSet(culture, true, false);
            return typeof(AppResource).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string))
                .Select(p => p.Name)
                .Where(name => set?.GetString(name) == null)
                .ToList();
        }
    }
}
