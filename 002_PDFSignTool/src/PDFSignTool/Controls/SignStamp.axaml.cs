/*
 * An Avalonia control that shows a seal image the user can drag within its visual parent and
 * resize from a corner handle, and that turns its on-screen placement into a PDF signature
 * location. A left-button press on the image or the corner stores the pointer position and the
 * current margin or size. Later moves with the button held work out offsets from that stored
 * state. Moving changes the top-left Margin. SignLocation reads the final margin and size, undoes
 * the zoom and measures the vertical position from the parent's bottom edge.
 */
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.VisualTree;
using Point = Avalonia.Point;

namespace PDFSignTool.Controls
{
    public class SignStamp : UserControl
    {
        /// <summary>
        /// Last position a drag move set; an edge hit falls back to it instead of the newly
        /// computed value.
        /// </summary>
        private double movedLeft = 0;

        private double movedTop = 0;
        
        public int SignPage { get; set; }

        internal Rectangle RectBorder;

        internal Image Stamp;

        internal Rectangle RectCorner;

        readonly int minWidth = 100;
        readonly int maxWidth = 300;
        /// <summary>
        /// Height-to-width ratio used when resizing; at 1 the stamp stays square.
        /// </summary>
        readonly float scale = 1;
        private Avalonia.Thickness originLocation = new Thickness(0, 0);
        private Avalonia.Point originMouseLocation = new Point(0, 0);
        /// <summary>
        /// Size stored at the corner press; each resize move is measured from it.
        /// </summary>
        private double originWidth = 150; 
        private double originHeight = 150; 
        public SignStamp()
        {
            InitializeComponent();
            // Left/top alignment makes Margin.Left and Margin.Top act as offsets from the parent's
            // top-left corner, which the drag code relies on.
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Width = 150;
            Height = 150;

            // The named parts must exist in the markup, or these subscriptions throw a
            // NullReferenceException.
            Stamp.PointerPressed += ImgStamp_PointerPressed;
            Stamp.PointerMoved += ImgStamp_PointerMoved;
            
            RectCorner.PointerPressed += RectCorner_PointerPressed;
            RectCorner.PointerMoved += RectCorner_PointerMoved;
        }


        public SignStamp(byte[] sealImage) : this()
        {
            using var mem = new MemoryStream(sealImage);
            Stamp.Source = new Bitmap(mem);
        }

        /// <summary>
        /// scale is a zoom percentage, so Scale divides by scale/100: at 200, a 150 px width
        /// becomes 75. Top is measured upward from the parent's bottom: parent 800, margin top 100,
        /// height 150, image inset 10 gives 800-100-150-5+10 = 555 at scale 100. Bound removes the
        /// inset from both sides, so 150 becomes 130.
        /// </summary>
        public PDFSignTool.Models.SignLocation SignLocation(int scale)
        {
            double Scale(double val) => val * 100 / scale;

            var parent = this.GetVisualParent<Control>();
            var offsetStamp = Stamp.Margin.Left;
            double left = Scale(Margin.Left + offsetStamp);
            double top = Scale(parent.Height - Margin.Top - Height - 5 + offsetStamp);
            var pt = new PDFSignTool.Models.Point(left, top);
            var rect = new Models.Rectangle(Scale(Width - (offsetStamp * 2)), Scale(Height - (offsetStamp * 2)));
            return new Models.SignLocation() { LeftBottom = pt, Bound = rect };
        }

        private void RectCorner_PointerMoved(object sender, Avalonia.Input.PointerEventArgs e)
        {
            var parent = this.GetVisualParent<Control>();
            var currLocation = e.GetCurrentPoint(parent);
            if (!currLocation.Properties.IsLeftButtonPressed)
            {
                return;
            }
            // Only the horizontal pointer movement counts. Starting from 150 and dragging +200
            // gives 350, which is clamped to 300. Height follows as scale × width, truncated to an
            // int.
            var offset = currLocation.Position.X - originMouseLocation.X;
            var w = originWidth + offset;
            if (w < minWidth)
                w = minWidth;
            if (w > maxWidth)
                w = maxWidth;

            this.Width = w;
            this.Height = (int)(this.scale * w);
        }

        private void RectCorner_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            var parent = this.GetVisualParent<Control>();
            var currLocation = e.GetCurrentPoint(parent);
            if (!currLocation.Properties.IsLeftButtonPressed)
            {
                return;
            }
            originMouseLocation = currLocation.Position;
            originWidth = this.Width;
            originHeight = this.Height;
        }

        private void ImgStamp_PointerMoved(object sender, Avalonia.Input.PointerEventArgs e)
        { 
            var parent = this.GetVisualParent<Control>();
            var currLocation = e.GetCurrentPoint(parent);
            if (!currLocation.Properties.IsLeftButtonPressed)
            {
                return;
            }

            // New position = margin at press + pointer movement since the press.
            var left = originLocation.Left + (currLocation.Position.X - originMouseLocation.X);
            var top = originLocation.Top + (currLocation.Position.Y - originMouseLocation.Y);
            // Near a side edge, keep the last accepted left so the stamp can still slide
            // vertically along that edge.
            if (left + this.Bounds.Width + 5 >= parent.Width || left <= 5)
            {
                left = movedLeft;
                // fixed left position, just move top 
                top = originLocation.Top + (currLocation.Position.Y - originMouseLocation.Y);
            }
            // Near the top or bottom edge, keep the last top and let the horizontal move go on if
            // it stays inside.
            if (top + this.Bounds.Height + 5 >= parent.Height || top <= 5)
            {
                if (left > 0)
                {
                    if (left + this.Bounds.Width < parent.Width)
                    {
                        left = originLocation.Left + (currLocation.Position.X - originMouseLocation.X);
                        top = movedTop;
                    }
                }
            }
            
            // Final clamp puts the stamp 10 px inside the edge: parent width 600, width 150, left
            // 480 gives 600-150-10 = 440.
            if (left < 5)
            {
                left = 10;
            }
            else if (left + this.Bounds.Width > parent.Width)
            {
                left = parent.Width - this.Bounds.Width - 10;
            }
            
            if (top < 5)
            {
                top = 10;
            } else if (top + this.Bounds.Height > parent.Height)
            {
                top = parent.Height - this.Bounds.Height - 10;
            }
            
            movedLeft = left;
            movedTop = top;

            this.Margin = new Thickness(left, top, 0, 0);
        }

        private void ImgStamp_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            var parent = this.GetVisualParent<Control>();
            var currLocation = e.GetCurrentPoint(parent);
            if (!currLocation.Properties.IsLeftButtonPressed)
            {
                return;
            }
            // Margin at press is the base for later move offsets.
            originLocation = Margin;
            originMouseLocation = currLocation.Position;
        }
        
        /// <summary>
        /// The constructor needs this to load the XAML and look up the three named parts before it
        /// subscribes to them.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
            RectBorder = this.FindNameScope()?.Find<Avalonia.Controls.Shapes.Rectangle>("RectBorder");
            Stamp = this.FindNameScope()?.Find<Avalonia.Controls.Image>("Stamp");
            RectCorner = this.FindNameScope()?.Find<Avalonia.Controls.Shapes.Rectangle>("RectCorner");
        }
    }
}
