/*
 * Sign config for visual signing; its constructor leaves SignPage at 0 and SignLocation null, so
 * they are set separately.
 */
using PDFSignTool.ViewModels;

namespace PDFSignTool.Models
{
    public class VisualSignConfig : SignConfigBase
    {
        public int SignPage { get; set; }

        public SignLocation? SignLocation { get; set; }

        public VisualSignConfig(VisualSignPageViewModel signVm)
            : base(signVm.SealSetup, signVm.SignSetup)
        {
        }
    }
}
