/*
 * A RadioButton subclass whose second partial declaration implements IUnit by handing back the
 * control itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.ReactiveUI;

namespace PDFSignTool.Controls
{
    public partial class GoodRadioButton : RadioButton
    {
        public GoodRadioButton()
        {
        }
    }
    public partial class GoodRadioButton : RadioButton, IUnit<GoodRadioButton>
    {
        /// <summary>
        /// Yields this same control instance.
        /// </summary>
        public GoodRadioButton Unit => this;
    }
}
