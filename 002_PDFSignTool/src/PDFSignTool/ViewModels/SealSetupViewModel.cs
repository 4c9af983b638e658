/*
 * Edits and persists the signing setup: which certificate to use, its password, the seal image and
 * the image-only flag. The certificate comes either from a file path or from the certificate
 * store. Saved values are loaded from a JSON file in the constructor and written back when the
 * view deactivates. Each pick command feeds a setter that clears the other certificate source, and
 * CertIdentifier shows whichever source was picked last. Validation rules require a certificate
 * and a seal image and check that the chosen files exist.
 */
using TelneLia.Core;
using PDFSignTool.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace PDFSignTool.ViewModels;

public class SealSetupViewModel : ViewModelBase, IValidatableViewModel
{
    private readonly static string PersistentPath = System.IO.Path.Combine(ParameterCache.SettingsPath, "sealsetup.json");

    [Reactive] public string? CertPath { get; set; }
    [Reactive] public X509Certificate2? StoreCert { get; set; }
    [Reactive] public CertSource CertFrom { get; set; }
    [Reactive] public string? CertPassword { get; set; }
    [Reactive] public bool ShowImageOnly { get; set; }
    [Reactive] public string? SealImage { get; set; }

    [ObservableAsProperty] public string? CertIdentifier { get; }

    public ValidationContext ValidationContext { get; } = new ValidationContext();
    public IObservable<bool> IsValid { get; }

    public Interaction<Unit, string?> PromptSelectFromFile { get; }
    public Interaction<Unit, X509Certificate2?> PromptSelectFromStore { get; }
    public Interaction<Unit, string?> PromptSelectSeal { get; }

    public ReactiveCommand<Unit, string?> SelectFromFile { get; }
    public ReactiveCommand<Unit, X509Certificate2?> SelectFromStore { get; }
    public ReactiveCommand<Unit, string?> SelectSeal { get; }

    public SealSetupViewModel()
    {
        // Runs before the commands and validation are set up, so restored values are what the
        // rules first see. CertFrom and StoreCert are not persisted and keep their defaults.
        RestoreSetup();
        PromptSelectFromFile= new Interaction<Unit, string?>();
        PromptSelectFromStore = new Interaction<Unit, X509Certificate2?>();
        PromptSelectSeal = new Interaction<Unit, string?>();

        SelectFromFile = ReactiveCommand.CreateFromObservable(CertFromFile);
        SelectFromStore = ReactiveCommand.CreateFromObservable(CertFromStore);
        SelectSeal= ReactiveCommand.CreateFromObservable(SealFromImage);

        this.WhenActivated(disposables =>
        {
            SelectFromFile.WhereNotNull().Subscribe(SetCertPath).DisposeWith(disposables);
            SelectFromStore.WhereNotNull().Subscribe(SetStoreCert).DisposeWith(disposables);
            SelectSeal.WhereNotNull().Subscribe(img => SealImage = img).DisposeWith(disposables);

            var certFileChange = this.WhenAnyValue(x => x.CertPath);
            var certStoreChange = this.WhenAnyValue(x => x.StoreCert)
                .Select(FriendlyName);

            // Nulls are filtered out, so clearing one source in the setters never blanks the
            // identifier, and the latest non-null path or store name wins. The property is only
            // fed while the view is activated.
            certFileChange.Merge(certStoreChange).WhereNotNull().ToPropertyEx(this,x => x.CertIdentifier)
                .DisposeWith(disposables);

            // Disposing the activation scope runs StoreSetup, so the settings are saved each time
            // the view deactivates.
            Disposable.Create(StoreSetup).DisposeWith(disposables);
        });

        IsValid = ValidationContext.Valid;

        ValidationRules();
    }

    public void TriggerValidate()
    {
        // Null is replaced with an empty string so that the property raises a change. Both values
        // fail the not-empty rules, so validity stays false and the rules get a fresh
        // notification. While the view is activated, an empty CertPath also reaches
        // CertIdentifier.
        if(CertIdentifier == null && CertPath == null)
            CertPath = string.Empty;
        if(SealImage == null)
            SealImage = string.Empty;
    }

    private void RestoreSetup()
    {
        if (!File.Exists(PersistentPath))
            return;
        var data = JsonSerializer.Deserialize<SealSetupPersistent>(File.ReadAllText(PersistentPath));
        CertPath = data.CertPath;
        // The password is stored encrypted on disk and decrypted here; StoreSetup encrypts it
        // again on save.
        CertPassword = TelneLia.Core.Helper.DESEncryptHelper.Decrypt(data.CertPassword);
        SealImage = data.SealImage;
        ShowImageOnly = data.ShowImageOnly;
    }

    private void StoreSetup()
    {
        var data = JsonSerializer.Serialize(new SealSetupPersistent
        {
            CertPassword = TelneLia.Core.Helper.DESEncryptHelper.Encrypt(CertPassword),
            CertPath = CertPath,
            SealImage = SealImage,
            ShowImageOnly = ShowImageOnly
        });
        File.WriteAllText(PersistentPath, data);
    }

    private void ValidationRules()
    {
        var hasCert = this.WhenAnyValue(x => x.CertIdentifier).Select(i => !string.IsNullOrWhiteSpace(i));
        var hasImage = this.WhenAnyValue(x => x.SealImage).Select(i => !string.IsNullOrWhiteSpace(i));

        var imageFileExist = this.WhenAnyValue(x => x.SealImage).Select(i => File.Exists(i));
        // A store certificate always passes. For a file source the identifier is the path, so
        // C:\cert.pfx passes only if that file exists.
        var certFileExist = this.WhenAnyValue(x => x.CertIdentifier, y => y.CertFrom)
            .Select(i=>i.Item2 == CertSource.Store || File.Exists(i.Item1));

        this.ValidationRule(vm => vm.CertIdentifier, hasCert, "证书不能为空");
        this.ValidationRule(vm => vm.SealImage, hasImage, "印章不能为空");

        this.ValidationRule(vm => vm.CertIdentifier, certFileExist, "证书文件不存在");
        this.ValidationRule(vm => vm.SealImage, imageFileExist, "印章文件不存在");
    }

    private void SetCertPath(string path)
    {
        CertFrom = CertSource.File;
        CertPath = path;
        // Clearing StoreCert makes FriendlyName yield null, which the identifier stream drops, so
        // CertIdentifier stays the new path.
        StoreCert = null;
    }

    private void SetStoreCert(X509Certificate2 cert)
    {
        CertFrom = CertSource.Store;
        StoreCert = cert;
        CertPath = null;
        // Clearing the path and password leaves only the store certificate set. CertPath = null is
        // dropped by the identifier stream.
        CertPassword = null;
    }

    private IObservable<string?> CertFromFile()
    {
        return PromptSelectFromFile.Handle(default);
    }

    private IObservable<X509Certificate2?> CertFromStore()
    {
        return PromptSelectFromStore.Handle(default);
    }

    private IObservable<string?> SealFromImage()
    {
        return PromptSelectSeal.Handle(default);
    }

    private string? FriendlyName(X509Certificate2? cert)
    {
        if (cert == null)
            return null;

        if (!string.IsNullOrEmpty(cert.FriendlyName))
            return cert.FriendlyName;

        // Without a friendly name, the display name comes from the subject's CN. For "CN=Example,
        // O=Org", the subject splits into CN→Example and O→Org, and the prefix plus Example is
        // returned. A missing CN leaves only the prefix, and a repeated key keeps its first value.
        var subject = cert.Subject.Split(',', StringSplitOptions.TrimEntries)
            .Select(i => i.Split('=')).GroupBy(i => i.First()).ToDictionary(g => g.Key, g => g.First().Last());
        return "证书库证书：" + subject.GetValueOrDefault("CN");
    }
}

class SealSetupPersistent
{
    public string? CertPath { get; set; }

    public string? CertPassword { get; set; }

    public string? SealImage { get; set; }

    public bool ShowImageOnly { get; set; }

    /// <summary>
    /// Copies the values as the view model holds them, including an unencrypted password, whereas
    /// StoreSetup encrypts the password.
    /// </summary>
    public static SealSetupPersistent From(SealSetupViewModel setup)
    {
        return new SealSetupPersistent
        {
            CertPath = setup.CertPath,
            CertPassword = setup.CertPassword,
            SealImage= setup.SealImage,
            ShowImageOnly =setup.ShowImageOnly
        };
    }
}
