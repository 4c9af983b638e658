/*
 * Window bound to the shared registration view model that listens for its Register results. On
 * success it tells the main window's batch-sign page to hide its register prompt, then closes
 * itself.
 */
using System;
using System.Reactive;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using PDFSignTool.ViewModels;

namespace PDFSignTool.Views;

public partial class RegisterPage : ReactiveWindow<RegisterPageViewModel>
{
    private readonly IDisposable registerSubscription;

    public RegisterPage()
    {
        InitializeComponent();
        ViewModel = RegisterPageViewModel.Instance;
        ViewModel.Init();
        // The subscription is kept so OnClosed can dispose it, because the view model is a shared
        // instance that is not tied to this window.
        registerSubscription = ViewModel.Register.Subscribe(AfterRegister);
    }


    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        registerSubscription.Dispose();
    }

    #region InitializeComponent

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
    #endregion

    private void AfterRegister(bool flag)
    {
        // A false result leaves the window open.
        if (flag)
        {
            var mainWin = App.MainWindow as MainWindow;
            // This is null when the main window is not a MainWindow or holds no BatchSignPage, and
            // then the window just closes.
            var page = mainWin?.FindDescendantOfType<BatchSignPage>();
            if (page != null && page.ViewModel != null)
            {
                page.ViewModel.ShowRegister(false);
            }
            
            this.Close();
        }
    }
}
