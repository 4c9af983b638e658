/*
 * Sets up the main window: it attaches a new view model, loads the XAML layout, then sizes the
 * window to the screen and adjusts shared padding resources to fit it. The logo image on the main
 * tab control is chosen once from the theme active at construction. GotoSettingPage lets other
 * code switch the tab control to the settings tab.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.ReactiveUI;
using PDFSignTool.ViewModels;
using ReactiveUI;
using System;

namespace PDFSignTool.Views
{
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        public MainWindow()
        {
            this.WhenActivated(disposables => { });
            // The view model is assigned before InitializeComponent, so bindings declared in the
            // XAML see it as soon as the layout loads.
            ViewModel = new MainWindowViewModel();
            this.InitializeComponent();
            // Must run after InitializeComponent, because it reads and rewrites resources defined
            // in the XAML; before that, the key checks would fail and only the size would be set.
            SelfAdaption();
            // The theme is read only here, so a later theme switch keeps whichever logo was loaded
            // now.
            if (ActualThemeVariant.Key.ToString() == "Dark")
            {
                MainMenuTab.LogoImage = new Avalonia.Media.Imaging.Bitmap(AssetLoader.Open(new Uri("avares://PDFSignToolPro/Assets/mitetiaLogoW.png")));
            }
            else
            {
                MainMenuTab.LogoImage = new Avalonia.Media.Imaging.Bitmap(AssetLoader.Open(new Uri("avares://PDFSignToolPro/Assets/mitetiaLogo.png")));
            }
        }

        //自适应
        private void SelfAdaption()
        {
            //获取屏幕宽高
            var sceenRect = (Screens.Primary ?? Screens.All[0]).WorkingArea;
            var screenHeigh = sceenRect.Height;
            var screenWidth = sceenRect.Width;

            //窗口最小宽高和最大宽高
            double minHeigh = 650;
            double minWidth = 770;
            double maxHeigh = 1000;
            double maxWidth = 1200;

            // Uses 80% of the working area, clamped to the limits above: a 1080-high area gives
            // 864, which is kept; a 720-high area gives 576, which is raised to 650.
            Height = GetLimit(minHeigh, maxHeigh, screenHeigh * 0.8);
            Width = GetLimit(minWidth, maxWidth, screenWidth * 0.8);

            #region 资源查找
            //获取设置界面的资源
            var resources = Resources;

            //没有这个资源就返回
            if (!resources.ContainsKey("SignPading"))
            {
                // If any one of the four keys is missing, none of them is changed, though the
                // window size above has already been applied.
                return;
            }

            //没有这个资源就返回
            if (!resources.ContainsKey("WindowPading"))
            {
                return;
            }

            //没有这个资源就返回
            if (!resources.ContainsKey("SetPadding"))
            {
                return;
            }

            //没有这个资源就返回
            if (!resources.ContainsKey("LogoMargin"))
            {
                return;
            }
            #endregion

            #region 自适应
            //根据屏幕高度选择合适的边距
            if (screenHeigh <= 600)
            {
                // Tiers go by working-area height: up to 600, up to 768, up to 900, then anything
                // larger. A height of 800 falls in the third tier, giving a window padding of 25.
                resources["WindowPading"] = new Thickness(5);
                resources["SignPading"] = new Thickness(5);
                resources["SetPadding"] = new Thickness(5, 5, 5, 0);
                resources["LogoMargin"] = new Thickness(0, -3, 20, 0);
            }
            else if (screenHeigh <= 768)
            {
                resources["WindowPading"] = new Thickness(15);
                resources["SignPading"] = new Thickness(20);
                resources["SetPadding"] = new Thickness(20, 20, 20, 0);
                resources["LogoMargin"] = new Thickness(0, -15, 20, 0);
            }
            else if (screenHeigh <= 900)
            {
                resources["WindowPading"] = new Thickness(25);
                resources["SignPading"] = new Thickness(30);
                resources["SetPadding"] = new Thickness(30, 30, 30, 0);
                resources["LogoMargin"] = new Thickness(0, -25, 20, 0);
            }
            else
            {
                resources["WindowPading"] = new Thickness(40);
                resources["SignPading"] = new Thickness(45);
                resources["SetPadding"] = new Thickness(45, 42, 50, 0);
                resources["LogoMargin"] = new Thickness(0, -40, 20, 0);
            }
            #endregion
        }

        //获取最小值和最大值之间的数据
        private double GetLimit(double min, double max, double value)
        {
            // Clamps value into [min, max]; when min exceeds max, a low value still returns min.
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        public void GotoSettingPage()
        {
            MainMenuTab.SelectedItem = SettingPage;
        }
    }
}
