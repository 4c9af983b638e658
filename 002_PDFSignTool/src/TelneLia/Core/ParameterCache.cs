namespace TelneLia.Core
{
    public static class ParameterCache
    {
        /// <summary>
        /// The settings folder the program sets at start; every setting file lives in it.
        /// </summary>
        public static string SettingsPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
    }
}
