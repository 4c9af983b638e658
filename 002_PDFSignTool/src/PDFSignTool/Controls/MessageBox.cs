/*
 * Builds and shows a modal dialog whose buttons depend on a MessageBoxButtons value, then returns
 * the chosen MessageBoxResult once it closes. Each button writes its result into a shared local
 * and closes the window; closing any other way returns the default set while buttons were added.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using TelneLia.Core.Lang;
using System.Threading.Tasks;

namespace PDFSignTool.Controls
{
    public partial class MessageBox : PopupWindow
    {
        public MessageBox()
        {
            InitializeComponent();
        }
        public static async Task<MessageBoxResult> Show(Window parent, string text, string title, MessageBoxButtons buttons)
        {
            MessageBox box = new() { Title = title, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            box.TextContent.Text = text;
            MessageBoxResult result = MessageBoxResult.Ok;
            // Adds one button; a def call overwrites the default result, so the last def wins,
            // e.g. OkCancel ends with Cancel and YesNo with No.
            void Do(string caption, MessageBoxResult r, bool def = false)
            {
                Button b = new() { Content = caption };
                b.Click += (_, _) => { result = r; box.Close(); };
                // Yes and Ok buttons get the "Blue" style class.
                if (r == MessageBoxResult.Yes || r == MessageBoxResult.Ok)
                {
                    b.Classes.Add("Blue");
                }
                box.ButtonPanel.Children.Add(b);
                if (def) result = r;
            }
            if (buttons == MessageBoxButtons.Ok || buttons == MessageBoxButtons.OkCancel)
            {
                Do(AppResource.确定, MessageBoxResult.Ok, true);
            }
            if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
            {
                Do(AppResource.是, MessageBoxResult.Yes);
                Do(AppResource.否, MessageBoxResult.No, true);
            }
            if (buttons == MessageBoxButtons.OkCancel || buttons == MessageBoxButtons.YesNoCancel)
            {
                Do(AppResource.取消, MessageBoxResult.Cancel, true);
            }
            // Completes only after the window closes, so result holds the clicked button's value
            // or the default.
            await box.ShowDialog(parent);
            return result;
        }
        /// <summary>
        /// Ok-only shorthand with a fixed title.
        /// </summary>
        public static async Task<MessageBoxResult> Show(Window parent, string text)
        {
            return await Show(parent, text, "提示", MessageBoxButtons.Ok);
        }
    }
}
