/*
 * Runs the program's jobs in Avalonia's headless platform. It covers the main window's tabs, batch
 * and visual signing through SignProxy, encryption and decryption through EncryptProxy, the
 * certificate setup page, settings storage and validation, glyph checks, activation, link opening,
 * seal setup storage and temp-file cleanup. Licence and network checks are expected to be refused
 * here, so most tests call the job classes directly, as the commands would once those checks pass.
 * Tests that write into ParameterCache.SettingsPath, or that change PATH or the application's
 * lifetime, undo this in finally blocks.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System.Windows.Input;
using iTextSharp.text.pdf;
using PDFSignTool.Controls;
using PDFSignTool.Core;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using PDFSignTool.Views;
using TelneLia.Core;
using TelneLia.Core.Helper;
using TelneLia.Core.Lang;

namespace PDFSignTool.Tests;

/// <summary>The program's jobs, through its own classes as the program joins them.</summary>
public class ProgramJobTests
{
    private readonly string dir = Fixtures.NewDir();

    /// <summary>
    /// The seal reads a PFX written with the password "pw", so passing any other password makes the
    /// seal unable to open its own certificate.
    /// </summary>
    private SealSetupViewModel Seal(string password = "pw") => new()
    {
        CertFrom = CertSource.File,
        CertPath = Fixtures.Pfx(dir, Fixtures.Certificate()),
        CertPassword = password,
        SealImage = Fixtures.Seal(dir)
    };

    private static SetPageViewModel Setting(string suffix)
    {
        // isCreate: true gives a fresh settings object with defaults rather than the stored one.
        // Direct placement at (100, 100) lets the tests predict the field rectangle.
        var setting = SetPageViewModel.GetInstance(isView: false, isCreate: true);
        setting.PositionMethod = PositionMethod.PositionDirectlyCtrl;
        setting.LocationX = 100;
        setting.LocationY = 100;
        setting.Suffix = suffix;
        return setting;
    }

    [AvaloniaFact]
    public async Task MainWindowHasTheFourTabsAndTheTrialCheckIsRefused()
    {
        var window = new MainWindow();
        window.Show();
        var tabs = window.FindControl<RTabControl>("MainMenuTab")!;
        Assert.Equal(new object[] { "批量签名", "可视签名", "加密/解密", "设置" }, tabs.Items.Cast<TabItem>().Select(t => t.Header));

        // The trial check is expected to be refused with one of the two refusal texts and to leave
        // the program out of trial mode; the update check reports nothing either.
        var trial = await AuthHelper.CheckTrailUser();
        Assert.NotEqual(0, trial.Code);
        Assert.Contains(trial.Message, new[] { AppResource.请求验证失败, AppResource.获取认证信息失败_请联系客服 });
        Assert.False(AuthModel.IsTrial);
        Assert.False(await AuthHelper.CheckUpdate());

        // The refusal's message box: its head buttons sit in a row and show their pictures.
        var box = new MessageBox();
        box.Show();
        // The head buttons are found by name in the rendered tree, and btnMin is made visible so
        // its place next to btnClose can be checked.
        var head = box.GetVisualDescendants().OfType<ImageButton>().ToDictionary(b => b.Name!);
        head["btnMin"].IsVisible = true;
        box.UpdateLayout();
        // Equal Y, with btnMin ending left of btnClose's X, means the two buttons sit on one row
        // in that order.
        Assert.Equal(head["btnClose"].Bounds.Y, head["btnMin"].Bounds.Y);
        Assert.True(head["btnMin"].Bounds.Right < head["btnClose"].Bounds.X);
        Assert.NotNull(head["btnClose"].BackgroundImage);
        // The button's own Image child shows the very bitmap that is set as BackgroundImage.
        Assert.Same(head["btnClose"].BackgroundImage, head["btnClose"].GetVisualDescendants().OfType<Image>().Single().Source);
        box.Close();
    }

    [AvaloniaFact]
    public async Task BatchSigningSignsEachPdfBehindTheGate()
    {
        var pdfs = new PdfSetupViewModel();
        pdfs.Pdfs.Add(new SignPdfItem(Fixtures.Pdf(dir, "first")));
        pdfs.Pdfs.Add(new SignPdfItem(Fixtures.Pdf(dir, "second")));
        var seal = Seal();
        var batch = new BatchSignPageViewModel(seal, pdfs, new SignSetupViewModel());
        // BatchSignConfig is built from the batch page's seal, PDF list and sign setup. The
        // statuses asserted afterwards on pdfs.Pdfs were set through config.Pdfs, so both hold the
        // same items.
        var config = new BatchSignConfig(batch);
        var setting = Setting("_signed");

        foreach (var pdf in config.Pdfs)
        {
            // The list can't be cleared while a file of it is being signed.
            var signing = SignProxy.SignAsync(pdf, config, setting);
            // RunJobs runs the UI thread's queued work, so CanExecute reflects the signing that is
            // still in progress.
            Dispatcher.UIThread.RunJobs();
            Assert.False(((ICommand)pdfs.ClearPdfList).CanExecute(null));
            await signing;
        }
        Dispatcher.UIThread.RunJobs();
        Assert.True(((ICommand)pdfs.ClearPdfList).CanExecute(null));
        Assert.All(pdfs.Pdfs, pdf =>
        {
            Assert.Equal(SignStatus.Succeed, pdf.Status);
            Assert.EndsWith("_signed.pdf", pdf.Description);
            Fixtures.VerifiedSignature(pdf.Description!, out var position);
            // The rectangle runs from (100, 100) to (220, 220), so under these settings the seal
            // is drawn 120 by 120.
            Assert.Equal(new[] { 1f, 100, 100, 220, 220 }, position);
        });

        // Signing an output that is already signed is skipped instead of signing it a second time.
        var signedAgain = new SignPdfItem(pdfs.Pdfs[0].Description);
        await SignProxy.SignAsync(signedAgain, config, setting);
        Assert.Equal(SignStatus.Skipped, signedAgain.Status);

        // The seal's password no longer opens the PFX. A new config is built so it reads the
        // changed password, and the item fails with a status starting 签署失败.
        seal.CertPassword = "wrong";
        var wrongPassword = new SignPdfItem(Fixtures.Pdf(dir, "third"));
        await SignProxy.SignAsync(wrongPassword, new BatchSignConfig(batch), setting);
        Assert.Equal(SignStatus.Failed, wrongPassword.Status);
        Assert.StartsWith("签署失败", wrongPassword.StatusText);

        // The batch's own command checks the network and the licence first: it refuses here.
        pdfs.Pdfs.Add(new SignPdfItem(Fixtures.Pdf(dir, "fourth")));
        string? shown = null;
        // The handler records the message the command would show and answers the interaction, so
        // the command can finish.
        batch.SignSetup.SignDoneAction.RegisterHandler(context => { shown = context.Input; context.SetOutput(System.Reactive.Unit.Default); });
        using (batch.SignSetup.Activator.Activate())
        {
            await Assert.ThrowsAnyAsync<Exception>(() => batch.SignSetup.Sign.Execute(new BatchSignConfig(batch)).ToTask());
        }
        Assert.Contains(shown, new[] { "请确保网络已连接", AppResource.请求验证失败, AppResource.获取认证信息失败_请联系客服 });
        // pdfs.Pdfs[2] is the fourth file, because the wrong-password item was never added to the
        // list; it stays Ready because the refusal comes before any signing.
        Assert.Equal(SignStatus.Ready, pdfs.Pdfs[2].Status);
    }

    [AvaloniaFact]
    public async Task VisualSigningSignsAtThePageAndPlaceOfTheStamp()
    {
        var pdf = Fixtures.Pdf(dir, "page one", "page two");
        var config = new VisualSignConfig(new VisualSignPageViewModel(Seal(), new SignSetupSimpleViewModel(), new OpenPdfViewModel()));
        var window = new DisplayPdfWindow(pdf, config);
        window.Show();
        Dispatcher.UIThread.RunJobs();
        window.FindControl<ComboBox>("ScaleCombo")!.SelectedItem = 50;
        Dispatcher.UIThread.RunJobs();
        var pages = window.FindControl<StackPanel>("PagePanel")!.Children.Cast<Grid>().ToList();
        Assert.Equal(2, pages.Count);
        // At scale 50 each page is laid out at half size, so an A4 page 842 points high becomes
        // 421.
        Assert.Equal(421, pages[1].Height);

        // A click at (150, 200) inside page two places a single stamp there, and the stamp records
        // page 2.
        var click = pages[1].TranslatePoint(new Avalonia.Point(150, 200), window)!.Value;
        window.MouseDown(click, MouseButton.Left);
        window.MouseUp(click, MouseButton.Left);
        var stamp = Assert.Single(pages[1].Children.OfType<SignStamp>());
        Assert.Equal(2, stamp.SignPage);

        // What the sign button does once its licence check passes.
        config.SignPage = stamp.SignPage;
        // SignLocation is given the scale chosen above, and the asserts below compare its result
        // with the field in PDF points.
        config.SignLocation = stamp.SignLocation(50);
        var item = new SignPdfItem(pdf);
        // Under the default settings (keyword placement, no keyword) the stamp's page and place stand.
        var setting = SetPageViewModel.GetInstance(isView: false, isCreate: true);
        setting.Suffix = "_visual";
        await SignProxy.SignAsync(item, config, setting);
        Fixtures.VerifiedSignature(item.Description!, out var position);
        Assert.Equal(2, position[0]);
        // The field's lower-left corner and its width must match the stamp's location to within 1.
        Assert.Equal((float)config.SignLocation.LeftBottom.X, position[1], 1);
        Assert.Equal((float)config.SignLocation.LeftBottom.Y, position[2], 1);
        Assert.Equal((float)config.SignLocation.Bound!.Width, position[3] - position[1], 1);
        window.Close();
    }

    [AvaloniaFact]
    public async Task EncryptsToACerAndDecryptsWithThePfx()
    {
        var recipient = Fixtures.Certificate("Recipient");
        var pdf = Fixtures.Pdf(dir, "secret text");
        // Encryption needs only the recipient's public certificate, read from a .cer file.
        var cert = new CertSetupViewModel { CertFrom = CertSource.File, CertPath = Fixtures.Cer(dir, recipient), EncryptType = EncryptEnum.Encrypt };
        // Each step builds its own config around a one-file list that uses the current certificate
        // settings.
        EncOrDecConfig Config(string path)
        {
            var pdfs = new PdfSetupViewModel();
            pdfs.Pdfs.Add(new SignPdfItem(path));
            return new EncOrDecConfig(new EncOrDecPageViewModel(cert, pdfs));
        }

        var encrypt = Config(pdf);
        await EncryptProxy.EncryptAsync(encrypt.Pdfs[0], encrypt);
        var encrypted = encrypt.Pdfs[0].Description!;
        Assert.Equal(SignStatus.Succeed, encrypt.Pdfs[0].Status);
        // iText cannot open the encrypted output without the recipient's key.
        Assert.ThrowsAny<Exception>(() => new PdfReader(encrypted));

        cert.EncryptType = EncryptEnum.Decrypt;
        cert.CertPath = Fixtures.Pfx(dir, recipient);
        // Decryption switches to the recipient's PFX, and a wrong password fails the item.
        cert.CertPassword = "wrong";
        var wrong = Config(encrypted);
        await EncryptProxy.DecryptAsync(wrong.Pdfs[0], wrong);
        Assert.Equal(SignStatus.Failed, wrong.Pdfs[0].Status);

        cert.CertPassword = "pw";
        var decrypt = Config(encrypted);
        await EncryptProxy.DecryptAsync(decrypt.Pdfs[0], decrypt);
        var reader = new PdfReader(decrypt.Pdfs[0].Description);
        Assert.False(reader.IsEncrypted());
        using (var text = UglyToad.PdfPig.PdfDocument.Open(decrypt.Pdfs[0].Description))
        {
            Assert.Contains("secret text", text.GetPage(1).Text);
        }

        // A store certificate can't decrypt: the item fails with the code's own text.
        cert.CertFrom = CertSource.Store;
        var store = Config(encrypted);
        await EncryptProxy.DecryptAsync(store.Pdfs[0], store);
        Assert.Equal(SignStatus.Failed, store.Pdfs[0].Status);
        Assert.Equal("解密失败: 请选择正确的证书", store.Pdfs[0].StatusText);
    }

    [AvaloniaFact]
    public void ModeRadiosSwitchTheCertificateChoice()
    {
        var page = new EncOrDecPage();
        var window = new Window { Content = page, Width = 900, Height = 500 };
        window.Show();
        var setup = page.FindControl<CertSetup>("CertSetupView")!;
        bool Visible(string name) => setup.FindControl<Control>(name)!.IsVisible;
        // Encrypt is the starting mode: the .cer picker is shown and the password box is hidden.
        Assert.True(Visible("SelectCerFromFileBtn"));
        Assert.False(Visible("CertPasswordTxt"));

        // A click 8 points into the Decrypt radio switches the view model's mode. This swaps the
        // .cer picker for the PFX picker and shows the password box.
        var decrypt = setup.FindControl<GoodRadioButton>("RbtnDecrypt")!.TranslatePoint(new Avalonia.Point(8, 8), window)!.Value;
        window.MouseDown(decrypt, MouseButton.Left);
        window.MouseUp(decrypt, MouseButton.Left);
        Assert.Equal(EncryptEnum.Decrypt, setup.ViewModel!.EncryptType);
        Assert.True(Visible("SelectFromFileBtn"));
        Assert.False(Visible("SelectCerFromFileBtn"));
        Assert.True(Visible("CertPasswordTxt"));

        // A file picked after a store certificate is the one shown.
        var pfx = Fixtures.Pfx(dir, Fixtures.Certificate());
        // Both pickers are answered in code: the store returns a certificate named Store and the
        // file dialog returns the PFX path.
        setup.ViewModel.PromptSelectFromStore.RegisterHandler(context => context.SetOutput(Fixtures.Certificate("Store")));
        setup.ViewModel.PromptSelectFromFile.RegisterHandler(context => context.SetOutput(pfx));
        setup.FindControl<Button>("SelectFromStoreBtn")!.Command!.Execute(null);
        // After the store pick, the identifier names the store certificate by its subject.
        Assert.Equal("证书库证书：Store", setup.ViewModel.CertIdentifier);
        setup.FindControl<Button>("SelectFromFileBtn")!.Command!.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(pfx, setup.FindControl<RTextBox>("CertificatePathTxt")!.Text);
    }

    [AvaloniaFact]
    public void SettingsAreSavedLoadedAndRestored()
    {
        var saved = SetPageViewModel.GetInstance(isView: false, isCreate: true);
        // The saved values cover text, an enum, a number, a colour with alpha and the theme.
        saved.Suffix = "_ok";
        saved.SignAlgo = SignAlgo.SHA384;
        saved.PageNum = 3;
        saved.WatermarkColor = Color.Parse("#80112233");
        saved.ThemeMode = ThemeMode.Dark;
        saved.Save();
        try
        {
            var loaded = SetPageViewModel.GetInstance(isView: true);
            Assert.Equal("_ok", loaded.Suffix);
            Assert.Equal(SignAlgo.SHA384, loaded.SignAlgo);
            Assert.Equal(3, loaded.PageNum);
            Assert.Equal(Color.Parse("#80112233"), loaded.WatermarkColor);
            Assert.Equal(ThemeMode.Dark, loaded.ThemeMode);
            // The parameterless call returns the same object that the isView call loaded.
            Assert.Same(loaded, SetPageViewModel.GetInstance());

            // isCreate ignores the stored file: defaults have no suffix, the Industrial theme and
            // a single sign way, digital signature.
            var defaults = SetPageViewModel.GetInstance(isView: false, isCreate: true);
            Assert.Null(defaults.Suffix);
            Assert.Equal(ThemeMode.Industrial, defaults.ThemeMode);
            Assert.Equal(SignWay.DigitalSignature, defaults.SignWayModel.SignWay);
            Assert.Equal("数字签名", Assert.Single(defaults.LisSignWayModel).DisplayValue);
        }
        finally
        {
            // Removing the saved file means later tests load defaults again.
            File.Delete(Path.Combine(ParameterCache.SettingsPath, "ProjectConfig.xml"));
        }
    }

    [AvaloniaFact]
    public void SettingPageShowsTheRuleMessagesAndRefusesAnEmptySuffix()
    {
        var page = new SettingPage();
        var window = new Window { Content = page };
        window.Show();
        // The page's message boxes open over App.MainWindow, the desktop lifetime's main window. The headless
        // app has no lifetime and takes none once set up, so this page's window is put in its field.
        var lifetimeField = typeof(Application).GetField("_applicationLifetime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        // OnExplicitShutdown keeps the closing of this window from shutting the application down.
        using var lifetime = new ClassicDesktopStyleApplicationLifetime { MainWindow = window, ShutdownMode = ShutdownMode.OnExplicitShutdown };
        lifetimeField.SetValue(Application.Current, lifetime);
        try
        {
            Dispatcher.UIThread.RunJobs();
            var setting = (SetPageViewModel)page.DataContext!;
            var suffix = page.FindControl<RTextBox>("SuffixTxt")!;
            var pageNum = page.FindControl<RTextBox>("PageNumTxt")!;
            var fontSize = page.FindControl<ComboBox>("FontSizeCombo")!;
            // Reads a control's single validation error as text, or null when there is none.
            string? Error(Control box) => DataValidationErrors.GetErrors(box)?.Single()?.ToString();
            var click = new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent);

            // A fresh page: the empty suffix carries its rule's message, 字号 the default size.
            Assert.Equal(("1", 30d), (pageNum.Text, fontSize.SelectedItem));
            Assert.Equal("后缀不能为空", Error(suffix));
            // 0 breaks the rule, so the error shows and the view model keeps its last good value,
            // 1.
            pageNum.Text = "0";
            Assert.Equal("页码必须大于0", Error(pageNum));
            Assert.Equal(1, setting.PageNum);
            // 4 passes the rule, clears the error and reaches the view model.
            pageNum.Text = "4";
            Assert.False(DataValidationErrors.GetHasErrors(pageNum));
            Assert.Equal(4, setting.PageNum);
            // The font size combo writes its selection straight to FontSize.
            fontSize.SelectedItem = 24d;
            Assert.Equal(24, setting.FontSize);

            // Saving while the suffix is still empty is refused in a box titled 保存失败 that shows
            // the suffix rule, and Suffix stays null.
            page.FindControl<Button>("BtnSave")!.RaiseEvent(click);
            Dispatcher.UIThread.RunJobs();
            // (The licence client's start-up refusal may show over the same window.)
            var box = window.OwnedWindows.Single(w => w.Title == "保存失败");
            Assert.Equal("后缀不能为空", box.FindControl<TextBlock>("TextContent")!.Text);
            box.Close();
            Assert.Null(setting.Suffix);
            var maxPageNum = page.FindControl<RTextBox>("MaxPageNumTxt")!;
            // An emptied maximum page number fails its own rule.
            maxPageNum.Text = "";
            Assert.Equal("值不能为空", Error(maxPageNum));

            // Restore asks first; clicking 是 in that box replaces the page's view model with a new
            // default one.
            page.FindControl<Button>("BtnRestoreDefault")!.RaiseEvent(click);
            Dispatcher.UIThread.RunJobs();
            window.OwnedWindows.Single(w => w.Title == "恢复默认").GetLogicalDescendants().OfType<Button>().First(b => (string?)b.Content == "是").RaiseEvent(click);
            Dispatcher.UIThread.RunJobs();
            Assert.NotSame(setting, page.DataContext);
            // The new view model brings back the default font size, clears that combo's errors and
            // shows the empty-suffix rule again.
            Assert.Equal(30d, fontSize.SelectedItem);
            Assert.False(DataValidationErrors.GetHasErrors(fontSize));
            Assert.Equal("后缀不能为空", Error(suffix));
            // A refused value (never written) gives way to the default too.
            Assert.Equal(("0", false), (maxPageNum.Text, DataValidationErrors.GetHasErrors(maxPageNum)));
        }
        finally
        {
            // Setting the field back to null leaves later headless tests without a lifetime again.
            lifetimeField.SetValue(Application.Current, null);
            window.Close();
        }
    }

    [AvaloniaFact]
    public void GlyphCheckNamesTheCharactersTheFontLacks()
    {
        var setting = SetPageViewModel.GetInstance(isView: false, isCreate: true);
        // A font that has these Chinese characters passes the check with no error text and counts
        // as a match.
        setting.FontInfo = new FontInfo { FontFamily = new FontFamily(PDFSignToolPro.Styles.Fonts.ChineseFontFamily), FontName = "Noto Serif SC" };
        setting.WatermarkContent = "仅供内部使用";
        Assert.True(setting.CheckGlyphExist(out var none), none);
        Assert.True(setting.IsFontMatch);

        // A character the font lacks fails the check, and the message quotes that character.
        setting.WatermarkContent = "仅供\u0E01";
        Assert.False(setting.CheckGlyphExist(out var error));
        Assert.Equal("字符 '\u0E01' 不包含于该字体", error);
        Assert.False(setting.IsFontMatch);
    }

    [AvaloniaFact]
    public async Task ActivationNeedsACodeAndIsRefused()
    {
        var dialog = new RegisterPage();
        dialog.Show();
        var vm = dialog.ViewModel!;

        // With no code entered, Register returns false and sets the empty-code error.
        Assert.False(await vm.Register.Execute());
        Assert.Equal(AppResource.请填写授权码, vm.AcitvationCodeError);

        // A well-formed code is still refused with one of two texts, and the dialog stays open.
        vm.ActivationCode = "ABCD-EFGH-1234";
        Assert.False(await vm.Register.Execute());
        Assert.Contains(vm.AcitvationCodeError, new[] { AppResource.请求激活失败, AppResource.获取认证信息失败_请联系客服 });
        Assert.True(dialog.IsVisible);
        dialog.Close();
    }

    [Fact]
    public async Task LinksOpenThroughTheDesktopShell()
    {
        var opened = Path.Combine(dir, "opened.txt");
        var opener = Path.Combine(dir, "xdg-open");
        // A fake xdg-open put first on PATH writes its argument to a file, so the test can see
        // what was handed to the shell.
        File.WriteAllText(opener, $"#!/bin/sh\necho \"$1\" > {opened}\n");
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
        try
        {
            FileDialogHelper.OpenFile("https://shop.example/ApplyForClient.html");
            // The opener runs as a separate process, so the test polls up to 50 times at 100 ms,
            // five seconds in all, for its file.
            for (int i = 0; i < 50 && !File.Exists(opened); i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal("https://shop.example/ApplyForClient.html", File.ReadAllText(opened).Trim());
        }
        finally
        {
            // PATH is restored so the fake opener affects no later test.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void SealSetupIsStoredWithItsPasswordEncryptedAndRestored()
    {
        var stored = Path.Combine(ParameterCache.SettingsPath, "sealsetup.json");
        var seal = new SealSetupViewModel();
        // Values set while the view model is activated end up in sealsetup.json, which is read
        // after the block.
        using (seal.Activator.Activate())
        {
            seal.CertPath = "/certs/signer.pfx";
            seal.CertPassword = "s3cret";
            seal.SealImage = "/seals/seal.png";
            seal.ShowImageOnly = true;
        }
        try
        {
            var json = System.Text.Json.JsonDocument.Parse(File.ReadAllText(stored)).RootElement;
            // The stored password must equal DESEncryptHelper's output for the same input, not the
            // plain text.
            Assert.Equal(DESEncryptHelper.Encrypt("s3cret"), json.GetProperty("CertPassword").GetString());

            // A new view model reads the file back and gives the password decrypted.
            var restored = new SealSetupViewModel();
            Assert.Equal("/certs/signer.pfx", restored.CertPath);
            Assert.Equal("s3cret", restored.CertPassword);
            Assert.Equal("/seals/seal.png", restored.SealImage);
            Assert.True(restored.ShowImageOnly);
        }
        finally
        {
            File.Delete(stored);
        }
    }

    [Fact]
    public void TempCopiesAreRemovedOnTheNextStart()
    {
        // GenerateTempFrom makes a temp copy and Save records it in tempfiles.txt. The copy
        // survives until a main window view model is activated, which deletes it and drops it from
        // the list.
        var temp = TempFileManager.GenerateTempFrom(Fixtures.Pdf(dir, "copy me"));
        TempFileManager.Save();
        Assert.True(File.Exists(temp));

        using (new MainWindowViewModel().Activator.Activate())
        {
            Assert.False(File.Exists(temp));
        }
        Assert.DoesNotContain(temp, File.ReadAllLines(Path.Combine(ParameterCache.SettingsPath, "tempfiles.txt")));
    }
}
