namespace TelneLia.Core.Helper
{
    /// <summary>
    /// Temporary copies of the PDFs being signed, recorded so a later start removes them.
    /// </summary>
    public static class TempFileManager
    {
        private static readonly List<string> Files = new();

        private static string RecordPath => Path.Combine(ParameterCache.SettingsPath, "tempfiles.txt");

        public static string GenerateTempFrom(string path)
        {
            var folder = Path.Combine(Path.GetTempPath(), "PDFSignTool");
            Directory.CreateDirectory(folder);
            var temp = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(path));
            File.Copy(path, temp);
            lock (Files)
            {
                Files.Add(temp);
            }
            return temp;
        }

        /// <summary>Deletes the recorded copies, those recorded by the last run included.</summary>
        public static void DeleteAll()
        {
            lock (Files)
            {
                if (File.Exists(RecordPath))
                {
                    Files.AddRange(File.ReadAllLines(RecordPath).Where(f => f.Length > 0));
                }
                foreach (var file in Files.Distinct().ToList())
                {
                    try
                    {
                        File.Delete(file);
                        Files.RemoveAll(f => f == file);
                    }
                    catch (Exception)
                    {
                    }
                }
                Save();
            }
        }

        /// <summary>Keeps the record under the settings folder.</summary>
        public static void Save()
        {
            lock (Files)
            {
                File.WriteAllLines(RecordPath, Files.Distinct());
            }
        }
    }
}
