/*
 * Starts the Avalonia desktop app. After loading XAML and three extra style sets, it sets the
 * language to zh-CN, creates a settings folder, registers code-page encodings, applies the saved
 * theme, starts auth setup on a background thread and then creates the main window. The settings
 * folder step runs before the theme and auth steps, so ParameterCache.SettingsPath is already set
 * when they run.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using TelneLia.Core.Lang;
using PDFSignTool.Core;
using PDFSignTool.ViewModels;
using PDFSignTool.Views;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using TelneLia.Core;

namespace PDFSignTool;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        // The compiled templates of RTabControl, RTextBox and PopupWindow.
        Styles.Add(CompiledAvaloniaXaml.__AvaloniaXamlIlPopulateTrampoline.BuildRTabControlStyles(null));
        Styles.Add(CompiledAvaloniaXaml.XamlClosures.BuildRTextBoxStyles(null));
        Styles.Add(CompiledAvaloniaXaml.XamlClosures.BuildPopupWindowStyles(null));
    }

    /// <summary>
    /// Reads the window that OnFrameworkInitializationCompleted assigns, so it has a value only
    /// after that method has run under the classic desktop lifetime.
    /// </summary>
    public static Window MainWindow => (Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow;

    public override void OnFrameworkInitializationCompleted()
    {
        LanHelper.ChangeLanguage("zh-CN");
        // Only while a debugger is attached does a non-empty result from the resource check stop
        // startup with an exception.
        if (Debugger.IsAttached && LanHelper.CheckAppResource().Count > 0)
        {
            throw new Exception("存在AppResource欠缺");
        }
        InitSettingsFolder();
        LoadFont();
        LoadTheme();
        // Auth setup runs on its own thread, so creating the window does not wait for it.
        Thread thread = new(InitAuthConfig);
        thread.Start();
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow();
        }
        base.OnFrameworkInitializationCompleted();
    }

    private void LoadFont()
    {
        // Registering this provider lets Encoding.GetEncoding return code-page encodings beyond
        // the .NET Core defaults. No font is loaded here.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    private void InitSettingsFolder()
    {
        ParameterCache.SettingsPath = GetSettingsFolderPath();
        if (!System.IO.Directory.Exists(ParameterCache.SettingsPath))
        {
            System.IO.Directory.CreateDirectory(ParameterCache.SettingsPath);
        }
    }

    private string GetSettingsFolderPath()
    {
        string appPath = AppDomain.CurrentDomain.BaseDirectory;
        var folder = "";
        // On Windows, an app whose base directory is on the system drive keeps its settings under
        // Documents\PDFSignTool. Elsewhere, including on other platforms, settings sit beside the
        // executable. For example, with systemdrive set to C: and a base directory of c:\Program
        // Files\PDFSignTool\, the case-insensitive prefix matches and Documents is used.
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            && AppInSystemDriver(appPath))
        {
            folder = InitDataDirectoryWhenAppInSystemDriver();
        }
        else
        {
            folder = appPath;
        }
        return folder;
    }

    private bool AppInSystemDriver(string appPath)
    {
        var systemDriver = Environment.GetEnvironmentVariable("systemdrive");
        return appPath.StartsWith(systemDriver, StringComparison.OrdinalIgnoreCase);
    }

    private string InitDataDirectoryWhenAppInSystemDriver()
    {
        //c:\users\username\documents\PDFSignTool
        var homeFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var folder = System.IO.Path.Combine(homeFolder, "PDFSignTool");
        if (!System.IO.Directory.Exists(folder))
        {
            System.IO.Directory.CreateDirectory(folder);
        }
        return folder;
    }

    private async void InitAuthConfig()
    {
        try
        {
            // Any exception from the setup is caught and discarded, so a failure here does not
            // affect startup.
            await AuthHelper.InitRegisterConfig();
        }
        catch (Exception)
        {
        }
    }

    private void LoadTheme()
    {
        var vm = SetPageViewModel.GetInstance(true, false);
        // Light and Dark map directly. Any other mode, or a null view model, falls back to
        // ThemeVariant.Default.
        if (vm != null)
        {
            if (vm.ThemeMode == Models.ThemeMode.Light)
            {
                RequestedThemeVariant = ThemeVariant.Light;
            }
            else if (vm.ThemeMode == Models.ThemeMode.Dark)
            {
                RequestedThemeVariant = ThemeVariant.Dark;
            }
            else
            {
                RequestedThemeVariant = ThemeVariant.Default;
            }
        }
        else
        {
            RequestedThemeVariant = ThemeVariant.Default;
        }
    }
}
