using System.Diagnostics;

namespace TelneLia.Core.Helper
{
    public static class FileDialogHelper
    {
        /// <summary>Opens a file, folder or address through the desktop shell.</summary>
        public static void OpenFile(string pathOrUrl)
        {
            try
            {
                Process.Start(new ProcessStartInfo(pathOrUrl) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }
    }
}
