// Stand-in for Windows' certificate picker dialog, which .NET on Linux lacks: no dialog is shown;
// single selection takes the first certificate offered, multiple selection all of them.
namespace System.Security.Cryptography.X509Certificates
{
    public enum X509SelectionFlag
    {
        SingleSelection = 0,
        MultiSelection = 1
    }

    public static class X509Certificate2UI
    {
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string? title,
            string? message, X509SelectionFlag selectionFlag)
        {
            var selected = new X509Certificate2Collection();
            if (selectionFlag == X509SelectionFlag.MultiSelection)
            {
                selected.AddRange(certificates);
            }
            else if (certificates.Count > 0)
            {
                selected.Add(certificates[0]);
            }
            return selected;
        }
    }
}
