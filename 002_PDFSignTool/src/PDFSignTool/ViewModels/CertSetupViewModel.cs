/*
 * Drives the certificate panel for encrypting or decrypting PDFs. Commands ask the view for a file
 * path or a store certificate through interactions, and the answer is written into CertPath or
 * StoreCert, which merge into the read-only CertIdentifier. Validation rules on CertIdentifier and
 * CertPassword feed IsValid, which the page hands back as the run command's gate.
 * InitEncOrDecCommond must run before activation, because the activation block subscribes to
 * EncOrDecAction and EncOrDecCommand, which stay null until then. A run checks the network and
 * authorization, then encrypts or decrypts each PDF in the config and reports counts through
 * EncOrDecDoneAction.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Security.Cryptography.X509Certificates;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Abstractions;

using TelneLia.Core.Helper;
using TelneLia.ViewModel;
using PDFSignTool.Models;
using PDFSignTool.Core;
using TelneLia.Core.Lang;

namespace PDFSignTool.ViewModels;

public class CertSetupViewModel : ViewModelBase, IValidatableViewModel
{
    /// <summary>
    /// Every ValidationRule call in this class registers here; its Valid stream is what IsValid
    /// exposes.
    /// </summary>
    public ValidationContext ValidationContext { get; } = new ValidationContext();

    [Reactive]
    public string CertPath { get; set; }

    [Reactive]
    public X509Certificate2 StoreCert { get; set; }

    [Reactive]
    public CertSource CertFrom { get; set; }

    [Reactive]
    public string CertPassword { get; set; }

    [Reactive]
    public EncryptEnum EncryptType { get; set; }

    /// <summary>
    /// Filled by ToPropertyEx in the activation block with either the chosen file path or the store
    /// certificate's display name, whichever was set last.
    /// </summary>
    [ObservableAsProperty]
    public string CertIdentifier { get; }

    public IObservable<bool> IsValid { get; }

    #region Commands and Interactions
    public Interaction<Unit, string> PromptSelectFromFile { get; }
    public Interaction<Unit, string> PromptSelectCerFromFile { get; }
    public Interaction<Unit, X509Certificate2> PromptSelectFromStore { get; }
    public Interaction<Unit, EncOrDecConfig> GetEncOrDecConfig { get; }
    public Interaction<string, Unit> EncOrDecDoneAction { get; }

    public ReactiveCommand<Unit, string> SelectFromFile { get; }
    public ReactiveCommand<Unit, string> SelectCerFromFile { get; }
    public ReactiveCommand<Unit, X509Certificate2> SelectFromStore { get; }
    /// <summary>
    /// Assigned only in InitEncOrDecCommond, so it is null until the page view model calls that
    /// method.
    /// </summary>
    public ReactiveCommand<Unit, EncOrDecConfig> EncOrDecAction { get; private set; }
    public ReactiveCommand<EncOrDecConfig, EncOrDecResult> EncOrDecCommand { get; private set; }
    public ReactiveCommand<Unit, EncryptEnum> EncryptTypeChanged { get; }
    #endregion

    public CertSetupViewModel()
    {
        // 初始化交互
        PromptSelectFromFile = new Interaction<Unit, string>();
        PromptSelectCerFromFile = new Interaction<Unit, string>();
        PromptSelectFromStore = new Interaction<Unit, X509Certificate2>();
        GetEncOrDecConfig = new Interaction<Unit, EncOrDecConfig>();
        EncOrDecDoneAction = new Interaction<string, Unit>();

        // Each select command just runs its matching interaction, so the view must register a
        // handler for every interaction it triggers.
        SelectFromFile = ReactiveCommand.CreateFromObservable(CertFromFile);
        SelectCerFromFile = ReactiveCommand.CreateFromObservable(CerCertFromFile);
        SelectFromStore = ReactiveCommand.CreateFromObservable(CertFromStore);
        EncryptTypeChanged = ReactiveCommand.CreateFromObservable(ChangeEncryptType);

        // These subscriptions exist only while the view is active and are disposed on
        // deactivation.
        this.WhenActivated(disposables =>
        {
            // 显示Observable选取的文件名
            SelectFromFile.WhereNotNull()
                .Subscribe(SetCertPath)
                .DisposeWith(disposables);
            SelectCerFromFile.WhereNotNull()
                .Subscribe(SetCertPath)
                .DisposeWith(disposables);
            SelectFromStore.WhereNotNull()
                .Subscribe(SetStoreCert)
                .DisposeWith(disposables);
            EncryptTypeChanged.WhereNotNull()
                .Subscribe(ChangeEncrypt)
                .DisposeWith(disposables);

            // EncOrDecAction only fetches the config from the view; the config is then passed on
            // to EncOrDecCommand, which still applies its own validity gate.
            EncOrDecAction.WhereNotNull()
                .InvokeCommand(EncOrDecCommand)
                .DisposeWith(disposables);
            // A run with no PDFs (Total 0) shows no message; Subscribe is what makes the
            // interaction handler actually run.
            EncOrDecCommand.Where(result => result.Total > 0)
                .Subscribe(result =>
                {
                    EncOrDecDoneAction.Handle(result.ToString()).Subscribe();
                })
                .DisposeWith(disposables);
            // Exceptions thrown by EncOrDecPdfAsync, such as the network or authorization checks,
            // end up here and their message is shown through the same interaction as a normal
            // result.
            EncOrDecCommand.ThrownExceptions
                .Subscribe(ex =>
                {
                    EncOrDecDoneAction.Handle(ex.Message).Subscribe();
                })
                .DisposeWith(disposables);

            // WhereNotNull drops the null CertPath written by SetStoreCert, so the store name
            // stays; choosing a file first clears StoreCert (emitting an empty string) and then
            // emits the path.
            this.WhenAnyValue(a => a.CertPath)
                .Merge(this.WhenAnyValue(a => a.StoreCert)
                    .Select(FriendlyName))
                .WhereNotNull()
                .ToPropertyEx(this, a => a.CertIdentifier)
                .DisposeWith(disposables);
        });

        // ValidationRules adds the base rules that apply in both modes; mode-specific rules come
        // from TriggerValidate.
        IsValid = ValidationContext.Valid;
        ValidationRules();
    }

    /// <summary>
    /// 绑定文件选择，用于取消按钮的enable
    /// </summary>
    public void InitEncOrDecCommond(IObservable<bool> canExecute, IObservable<bool> isValid)
    {
        EncOrDecAction = ReactiveCommand.CreateFromObservable(StartEncOrDec, canExecute);
        EncOrDecCommand = ReactiveCommand.CreateFromTask<EncOrDecConfig, EncOrDecResult>(EncOrDecPdfAsync, isValid);
    }

    public void TriggerValidate()
    {
        // When nothing has been chosen, setting CertPath to an empty string pushes an empty
        // CertIdentifier, so the empty-certificate rule shows its message.
        if (CertIdentifier == null && CertPath == null)
        {
            CertPath = "";
        }
        IObservable<bool> canEnc = this.WhenAnyValue(a => a.CertIdentifier)
            .Select(i => !string.IsNullOrWhiteSpace(i));

        // 如果encrypt，且选择了cer
        if (EncryptType == EncryptEnum.Encrypt)
        {
            // Requires the identifier to end in ".cer" with a case-sensitive match, so "key.CER"
            // fails this rule.
            IObservable<bool> isValidEncryptCer = this.WhenAnyValue(a => a.CertIdentifier, b => b.EncryptType)
                    .Select(i => i.Item2 == EncryptEnum.Encrypt && !string.IsNullOrEmpty(i.Item1) && i.Item1.EndsWith(".cer"));
            // 如果cert是从文件选择，则验证为证书文件
            if (CertFrom == CertSource.File)
            {
                // CertPath验证
                this.ValidationRule(v => v.CertIdentifier,
                    isValidEncryptCer,
                    @"请选择cer证书");
            }
            else
            {
                // StoreCert验证
                this.ValidationRule(v => v.CertIdentifier,
                    canEnc,
                    @"证书不能为空");
            }
        }
        else
        {
            // This rule applies whatever CertFrom is, so a store certificate passes only if its
            // display name ends in ".pfx".
            IObservable<bool> isValidCert = this.WhenAnyValue(a => a.CertIdentifier, b => b.EncryptType)
                    .Select(i => i.Item2 == EncryptEnum.Decrypt && !string.IsNullOrEmpty(i.Item1) && i.Item1.EndsWith(".pfx"));
            // 解密时，需要输入证书口令
            IObservable<bool> hasPassword = this.WhenAnyValue(a => a.CertPassword)
                   .Select(i => !string.IsNullOrWhiteSpace(i));
            // CertPath验证
            this.ValidationRule(v => v.CertIdentifier,
                isValidCert,
                @"请选择pfx证书");
            // Decryption also needs a non-blank password; whitespace alone counts as missing.
            this.ValidationRule(v => v.CertPassword,
                hasPassword,
                "请输入证书保护密码");
        }
    }
    /// <summary>
    /// Any failing check throws before a single PDF is touched, and the exception reaches the view
    /// through EncOrDecCommand.ThrownExceptions.
    /// </summary>
    private async Task<EncOrDecResult> EncOrDecPdfAsync(EncOrDecConfig config)
    {
        // 网络可用
        if (!NetworkHelper.IsConnectInternet())
            throw new Exception("请确保网络已连接");

        string authCode = AuthModel.AuthCode;
        if (string.IsNullOrWhiteSpace(authCode))
        {
            // 验证体验用户
            var trialResult = await AuthHelper.VerifyTrialUser();
            if (trialResult.Code != 0)
                throw new Exception(trialResult.Message);
        }
        else
        {
            // 验证正式用户
            var verifyResult = await AuthHelper.VerifyAuthCode(authCode);
            if (verifyResult.Code != 0)
            {
                // Code -2 keeps the failure but replaces its message with the resource text.
                if (verifyResult.Code == -2)      // 未连接服务器
                    verifyResult.Message = AppResource.请求验证失败;

                // The message has three parts separated by '|': "-1", verifyResult's ToString,
                // then its Message.
                throw new Exception($"-1|{verifyResult}|{verifyResult.Message}");
            }
        }

        // 需要判断是不是加密
        foreach (var pdf in config.Pdfs)
        {
            // The mode is read from this view model's EncryptType on every pass, not from config.
            if (EncryptType == EncryptEnum.Encrypt)
            {
                await EncryptProxy.EncryptAsync(pdf, config);
            }
            else
            {
                await EncryptProxy.DecryptAsync(pdf, config);
            }
        }

        // Skipped PDFs count as successes: 5 PDFs with 3 Succeed, 1 Skipped and 1 other status
        // give Succeed 4 and Failed 1.
        return new EncOrDecResult
        {
            Total = config.Pdfs.Count,
            Succeed = config.Pdfs.Count(i => i.Status == SignStatus.Succeed || i.Status == SignStatus.Skipped),
        };
    }

    private void ValidationRules()
    {
        IObservable<bool> canEnc = this.WhenAnyValue(a => a.CertIdentifier)
                    .Select(i => !string.IsNullOrWhiteSpace(i));

        // For file sources the identifier must name an existing file; File.Exists is false for
        // null or empty paths.
        IObservable<bool> isValidImageFile = this.WhenAnyValue(a => a.CertIdentifier, b => b.CertFrom)
                        .Select(i => i.Item2 == CertSource.Store || File.Exists(i.Item1));


        // CertPath
        this.ValidationRule(v => v.CertIdentifier,
           canEnc,
           @"证书不能为空");
        this.ValidationRule(v => v.CertIdentifier,
            isValidImageFile,
            @"证书文件不存在");
    }
    /// <summary>
    /// StoreCert is cleared before CertPath is set, so the merged CertIdentifier ends on the path
    /// rather than on the empty store name.
    /// </summary>
    private void SetCertPath(string path) {
        CertFrom = CertSource.File;
        StoreCert = null;
        CertPath = path;
    }
    /// <summary>
    /// StoreCert is set before CertPath is nulled, and the null path is filtered out, so
    /// CertIdentifier ends on the certificate's name.
    /// </summary>
    private void SetStoreCert(X509Certificate2 cert) {
        CertFrom = CertSource.Store;
        StoreCert = cert;
        CertPath = null;
        // 清除掉密码
        CertPassword = null;
    }

    /// <summary>
    /// Resets the selection and rebuilds only the base rules; rules for the new mode return on the
    /// next TriggerValidate call.
    /// </summary>
    private void ChangeEncrypt(EncryptEnum type)
    {
        // 清除掉原来的属性
        CertFrom = CertSource.File;
        CertPath = "";
        StoreCert = null;
        CertPassword = "";

        this.ClearValidationRules(v => v.CertIdentifier);
        this.ClearValidationRules(v => v.CertPassword);
        ValidationRules();
    }
    #region Commands and Interactions
    IObservable<string> CertFromFile() => PromptSelectFromFile.Handle(Unit.Default);
    IObservable<string> CerCertFromFile() => PromptSelectCerFromFile.Handle(Unit.Default);
    IObservable<X509Certificate2> CertFromStore() => PromptSelectFromStore.Handle(Unit.Default);
    IObservable<EncOrDecConfig> StartEncOrDec() => GetEncOrDecConfig.Handle(Unit.Default);
    /// <summary>
    /// Returns EncryptType as it stands when the command runs, so it reports the mode already set
    /// by binding.
    /// </summary>
    IObservable<EncryptEnum> ChangeEncryptType() => Observable.Return(EncryptType);
    #endregion

    #region 帮助方法
    /// <summary>
    /// 获取X509Certificate2证书参数friendlyName
    /// </summary>
    /// <param name="cert">证书</param>
    private string FriendlyName(X509Certificate2 cert)
    {
        if (cert == null) return "";
        // Uses FriendlyName when it is set; otherwise takes the CN value from Subject, e.g.
        // "CN=Foo, O=Bar" gives "Foo" after the prefix, and with no CN part only the prefix is
        // left.
        return string.IsNullOrWhiteSpace(cert.FriendlyName) ? "证书库证书：" + cert.Subject.Split(',', StringSplitOptions.TrimEntries)
                           .Select(a => a.Split('='))
                           .Where(a => a.First() == "CN")
                           .Select(a => a.Last())
                           .FirstOrDefault() : cert.FriendlyName;
    }

    #endregion
}

public class EncOrDecResult
{
    public int Total { get; set; }
    public int Succeed { get; set; }
    /// <summary>
    /// Derived each time from the two counts; nothing is stored.
    /// </summary>
    public int Failed => Total - Succeed;

    public override string ToString()
    {
        return $"共计加密{Total}份：{Environment.NewLine}成功{Succeed}份，失败{Failed}份。";
    }
}
