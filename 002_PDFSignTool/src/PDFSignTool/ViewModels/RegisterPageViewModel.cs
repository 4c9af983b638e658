/*
 * Backs the activation page as one shared instance. The user enters a code and Register verifies
 * it through AuthHelper. On success, the view model's own state is serialized to XML,
 * DES-encrypted and written to a file in the settings folder. Editing the code clears any shown
 * error, and Init resets the fields before the page is reused.
 */
using TelneLia.Core;
using TelneLia.Core.Helper;
using TelneLia.Core.Lang;
using PDFSignTool.Core;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PDFSignTool.ViewModels;

public class RegisterPageViewModel : ReactiveObject
{
    /// <summary>
    /// Lazy creation with a private constructor keeps a single instance for the whole app.
    /// </summary>
    private static readonly Lazy<RegisterPageViewModel> lazy = new(() => new RegisterPageViewModel());

    public static RegisterPageViewModel Instance => lazy.Value;

    [Reactive]
    public string? ActivationCode { get; set; }

    [Reactive]
    public string? AcitvationCodeError { get; set; }

    [Reactive]
    public string? MacAddress { get; set; }

    [Reactive]
    public string? TrialDate { get; set; }

    public ReactiveCommand<Unit, bool> Register { get; }

    public static string AuthCodeText => AppResource.授权码;

    public static string Title => AppResource.激活;

    public static string CodePlaceholder => AppResource.请填写授权码;
    private RegisterPageViewModel()
    {
        // Any edit to ActivationCode blanks the error text, including the initial value
        // WhenAnyValue emits on subscribe.
        this.WhenAnyValue(a => a.ActivationCode).Subscribe(_ => { AcitvationCodeError = string.Empty; });
        Register = ReactiveCommand.CreateFromTask(RegisterImp);
    }

    public void Init()
    {
        ActivationCode = string.Empty;
        AcitvationCodeError = string.Empty;
        TrialDate = string.Empty;
    }

    private async Task<bool> RegisterImp()
    {
        if (string.IsNullOrWhiteSpace(ActivationCode))
        {
            AcitvationCodeError = AppResource.请填写授权码;
            return false;
        }

        var result = await AuthHelper.VerifyAuthCode(ActivationCode);

        // A result code of 0 counts as success; any other code shows its Message as the error and
        // returns false.
        if (result.Code == 0)
        {
            var xdoc = XDocument.Parse(XmlHelp.ToString(this, GetType(), System.Text.Encoding.Default));

            var filePath = Path.Combine(ParameterCache.SettingsPath, "TelneLia.RC.dll");
            using MemoryStream memoryStream = new();
            xdoc.Save(memoryStream);
            var str = DESEncryptHelper.Encrypt(memoryStream.ToArray());
            File.WriteAllBytes(filePath, str);
            return true;
        }

        AcitvationCodeError = result.Message;
        return false;
    }
}
