/*
 * Loads the stored activation state at startup, checks for a newer release, and falls back to an
 * online trial check when no activation code is present. Activation data is an XML-serialized
 * RegisterPageViewModel, kept DES-encrypted in the settings folder. A plain XML config found there
 * is converted once into that encrypted file and then deleted. Results go into the static
 * AuthModel (AuthCode, TrialDate, IsTrial, NeedUpdate) for other code to read. Both server calls
 * RSA-sign a request built from the host name, machine identifiers and a Unix timestamp, and
 * accept the reply only after its signature verifies against SignHelper.AuthPubKey.
 */
using System.Xml.Linq;
using Avalonia.Threading;
using Avalonia.VisualTree;
using TelneLia.Core;
using PDFSignTool.Models;
using PDFSignTool.ViewModels;
using PDFSignTool.Views;
using System.Net;
using System.Reflection;
using System.Text.Json;
using TelneLia.Core.Helper;
using System.Text;
using TelneLia.Core.Lang;
using NLog;

namespace PDFSignTool.Core
{
    /// <summary>
    /// Every member is static, so all state lives in AuthModel and in files under
    /// ParameterCache.SettingsPath, and callers in different places share the same results.
    /// </summary>
    public class AuthHelper
    {
        /// <summary>
        /// 初始化有效期
        /// </summary>
        public static async Task InitRegisterConfig()
        {
            // Order matters here. The activation code must be loaded from disk before the
            // empty-code test below decides whether to run the trial check. Any exception in the
            // sequence is logged and swallowed, so AuthModel keeps whatever values were set before
            // the failure.
            try
            {
                var xmlPath = Path.Combine(ParameterCache.SettingsPath, "AuthCodeConfig.xml");
                var rcPath = Path.Combine(ParameterCache.SettingsPath, "TelneLia.RC.dll");
                // The plain XML is read only when the encrypted file is absent. It is re-saved
                // encrypted, applied to AuthModel and deleted, so later starts take the else
                // branch. If neither file exists, nothing is loaded and AuthCode keeps its current
                // value.
                if (!File.Exists(rcPath))
                {
                    if (File.Exists(xmlPath))
                    {
                        var xmlDoc = XDocument.Load(xmlPath);
                        using var ms = new MemoryStream();
                        xmlDoc.Save(ms);

                        var xmlBytes = DESEncryptHelper.Encrypt(ms.ToArray());
                        await File.WriteAllBytesAsync(rcPath, xmlBytes);
                        var rpvm = XmlHelp.XmlDeserialize<RegisterPageViewModel>(xmlDoc.ToString());
                        AuthModel.AuthCode = rpvm.ActivationCode;
                        // A missing or unparsable trial date leaves AuthModel.TrialDate unchanged
                        // instead of failing.
                        if (DateTime.TryParse(rpvm.TrialDate, out var date))
                            AuthModel.TrialDate = date;
                        File.Delete(xmlPath);
                    }
                }
                else
                {
                    // Reverses the write above: the whole file is decrypted, parsed as XML, and
                    // the view model is deserialized from the document text.
                    using var ms = new MemoryStream(DESEncryptHelper.Decrypt(await File.ReadAllBytesAsync(rcPath)));
                    var xdoc = XDocument.Load(ms);
                    var rpvm = XmlHelp.XmlDeserialize<RegisterPageViewModel>(xdoc.ToString());
                    AuthModel.AuthCode = rpvm.ActivationCode;
                    if (DateTime.TryParse(rpvm.TrialDate, out var date))
                        AuthModel.TrialDate = date;
                }

                // The update prompt runs before the license check. Only an Ok answer opens the
                // download page, and UseShellExecute hands the address to the system's default
                // handler.
                if (await CheckUpdate())
                {
                    await Dispatcher.UIThread.InvokeAsync(async () =>
                    {
                        if (await Controls.MessageBox.Show(App.MainWindow, AppResource.发现新版本_请下载新版本安装) ==
                            Controls.MessageBoxResult.Ok)
                        {
                            System.Diagnostics.Process.Start(
                                new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/marketing/PDF-signing-tool.htm")
                                {
                                    UseShellExecute = true
                                });
                        }
                    });
                }


                // A non-empty activation code is not re-verified here; only a missing code
                // triggers the online trial check.
                if (string.IsNullOrWhiteSpace(AuthModel.AuthCode))
                {
                    var result = await CheckTrailUser();
                    // Success is signalled by an empty Message, not by Code. CheckTrailUser
                    // returns code 1 with an empty message when the trial passes, and the failing
                    // code with its message otherwise.
                    if (string.IsNullOrWhiteSpace(result.Message))
                    {
                        AuthModel.IsTrial = true;
                        // The main window's visual tree is searched for the batch sign page so it
                        // can show the trial expiry. If that page or its view model does not exist
                        // yet, only the message box appears.
                        await Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            //在标题区域增加显示试用期
                            var batchSignPage =
                                (App.MainWindow as MainWindow).FindDescendantOfType<BatchSignPage>();
                            if (batchSignPage != null && batchSignPage.ViewModel != null)
                            {
                                var trialDateText = AppResource.试用期 + ": " + AuthModel.TrialDate.ToString("yyyy-MM-dd HH:mm:ss");

                                batchSignPage.ViewModel.ShowTrialDateText(trialDateText);
                            }
                            var message = string.Format(AppResource.您的试用期将于_到期, AuthModel.TrialDate.ToString("yyyy-MM-dd HH:mm:ss"));
                            await Controls.MessageBox.Show(App.MainWindow, message);
                        });
                    }
                    else
                    {
                        await Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            AuthModel.IsTrial = false;
                            await Controls.MessageBox.Show(App.MainWindow, result.Message);
                            // Only the trial-ended error opens the modal registration dialog;
                            // other failures just show their message.
                            if (result.Code == (int)AuthErrorEnum.ErrorFreeOver)
                            {
                                var registerPage = new Views.RegisterPage();
                                await registerPage.ShowDialog(App.MainWindow);
                            }

                        });
                    }
                }

            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
            }
        }


        /// <summary>
        /// 校验试用
        /// </summary>
        public static async Task<AuthResult> CheckTrailUser()
        {
            // Runs the online trial verification and returns its code and message if it fails. On
            // success it writes the encrypted register file if none exists yet, so the next
            // startup loads the trial date from disk, and returns code 1 with an empty message.
            var rcPath = Path.Combine(ParameterCache.SettingsPath, "TelneLia.RC.dll");
            var trialResult = await VerifyTrialUser();
            if (trialResult.Code != 0)
            {
                return new AuthResult(trialResult.Code, trialResult.Message);
            }

            if (!File.Exists(rcPath))
            {
                // VerifyTrialUser has just set TrialDate. It is stored as text on the singleton
                // view model, which is then serialized into the same XML shape that
                // InitRegisterConfig deserializes.
                RegisterPageViewModel.Instance.TrialDate = AuthModel.TrialDate.ToString();
                var xmlDoc = XDocument.Parse(XmlHelp.ToString(RegisterPageViewModel.Instance, RegisterPageViewModel.Instance.GetType(), Encoding.Default));
                var xmlPath = Path.Combine(ParameterCache.SettingsPath, "TelneLia.RC.dll");
                using var ms = new MemoryStream();
                xmlDoc.Save(ms);

                var xmlBytes = DESEncryptHelper.Encrypt(ms.ToArray());
                await File.WriteAllBytesAsync(xmlPath, xmlBytes);
            }

            return new AuthResult(1, "");
        }


        /// <summary>
        /// 验证授权码
        /// </summary>
        public static async Task<AuthResult> VerifyAuthCode(string authCode)
        {
            // Returns 0 on success and stores the code in AuthModel. Local failures are negative:
            // -1 empty code, -2 request, parse or any other exception, -3 reply signature
            // mismatch, -4 missing machine identifiers. Any other code is the server's error_code,
            // paired with its mapped message.
            try
            {
                var authResult = new AuthResult();
                if (string.IsNullOrWhiteSpace(authCode))
                {
                    authResult.Code = -1;
                    authResult.Message = AppResource.授权码不能为空;
                    return authResult;
                }

                var computerName = Dns.GetHostName();
                var identifyId = NetworkHelper.GetIdentifyId();
                var csProductId = NetworkHelper.GetCSProductId();
                var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // All three identifiers are part of the signed text, so an empty one stops the
                // request before it is sent.
                if (string.IsNullOrWhiteSpace(identifyId) || string.IsNullOrWhiteSpace(csProductId) ||
                    string.IsNullOrWhiteSpace(computerName))
                {
                    authResult.Code = -4;
                    authResult.Message = AppResource.获取认证信息失败_请联系客服;
                    return authResult;
                }

                // The signed text is a plain concatenation with no separators. For example, code
                // ABC, ids X and Y, timestamp 100 and host PC give ABCXY100PC.
                string signture = SignHelper.RSAEncrypt($"{authCode}{identifyId}{csProductId}{timestamp}{computerName}", false);
                var authCodeRequest = new AuthCodeRequest
                {
                    auth_code = authCode,
                    mac = identifyId,
                    phyinfo = csProductId,
                    timestamp = timestamp,
                    computer_name = computerName,
                    signture = signture,
                };

                var data = JsonSerializer.Serialize(authCodeRequest);
                var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
                var result = await SignHelper.ForwardRequest(data, "verify", version);
                if (string.IsNullOrWhiteSpace(result))
                {
                    authResult.Code = -2;
                    authResult.Message = AppResource.请求激活失败;
                    return authResult;
                }

                var response = JsonSerializer.Deserialize<AuthCodeResponse>(result);
                if (response == null)
                {
                    authResult.Code = -2;
                    authResult.Message = AppResource.请求激活失败;
                    return authResult;
                }

                // The reply is accepted only if its signature covers status, error_message and
                // error_code concatenated in that order. For example, status 0, an empty message
                // and code 0 give the text 00.
                var originContent = response.status.ToString() + response.error_message + response.error_code;
                var bl = SignHelper.VerifySignature(SignHelper.AuthPubKey, Convert.FromBase64String(response.signture), originContent);
                if (!bl)
                {
                    authResult.Code = -3;
                    authResult.Message = AppResource.非法请求;
                    return authResult;
                }

                // Status is read only after the signature check, so a reply that fails
                // verification is reported as an illegal request, not as the server's error.
                if (response.status != 0)
                {
                    authResult.Code = response.error_code;
                    authResult.Message = GetErrorMessage((AuthErrorEnum)response.error_code);
                    return authResult;
                }

                AuthModel.AuthCode = authCode;

                authResult.Code = 0;
                authResult.Message = "";
                return authResult;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return new AuthResult(-2, AppResource.请求激活失败);
            }
        }
        /// <summary>
        /// 验证试用
        /// </summary>
        public static async Task<AuthResult> VerifyTrialUser()
        {
            // Follows the same request-and-verify steps as VerifyAuthCode, but without an auth
            // code in the signed text or request. On success the reply's data field is parsed as a
            // date, and any exception maps to code -2.
            try
            {
                var computerName = Dns.GetHostName();
                var identifyId = NetworkHelper.GetIdentifyId();
                var csProductId = NetworkHelper.GetCSProductId();
                var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (string.IsNullOrWhiteSpace(identifyId) || string.IsNullOrWhiteSpace(csProductId) || string.IsNullOrWhiteSpace(computerName))
                {
                    var msg = AppResource.获取认证信息失败_请联系客服;
                    return new AuthResult(-4, msg);
                }
                var signture = SignHelper.RSAEncrypt($"{identifyId}{csProductId}{timestamp}{computerName}", false);
                var verifyTrialRequest = new VerifyTrialRequest()
                {
                    mac = identifyId,
                    phyinfo = csProductId,
                    timestamp = timestamp,
                    computer_name = computerName,
                    signture = signture,
                };

                var data = JsonSerializer.Serialize(verifyTrialRequest);
                var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
                var result = await SignHelper.ForwardRequest(data, "trial", version);
                if (string.IsNullOrWhiteSpace(result))
                {
                    var msg = AppResource.请求验证失败;
                    return new AuthResult(-2, msg);
                }

                var response = JsonSerializer.Deserialize<VerifyTrialResponse>(result);
                if (response == null)
                {
                    var msg = AppResource.请求验证失败;
                    return new AuthResult(-2, msg);
                }

                var originContent = response.status.ToString() + response.error_message + response.error_code.ToString();
                var bl = SignHelper.VerifySignature(SignHelper.AuthPubKey, Convert.FromBase64String(response.signture),
                    originContent);
                if (!bl)
                {
                    var msg = AppResource.非法请求;
                    return new AuthResult(-3, msg);
                }

                if (response.status != 0)
                {
                    var msg = GetErrorMessage((AuthErrorEnum)response.error_code);
                    return new AuthResult(response.error_code, msg);
                }

                //验证通过，显示有效期
                if (DateTime.TryParse(response.data, out var registDate))
                {
                    // The parsed time is treated as UTC and converted to local time. For example,
                    // 10:00 becomes 18:00 on a UTC+8 machine. If data does not parse, TrialDate
                    // keeps its previous value and the call still succeeds.
                    AuthModel.TrialDate = TimeZoneInfo.ConvertTime(registDate, TimeZoneInfo.Utc, TimeZoneInfo.Local);
                }

                return new AuthResult(0, "");
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return new AuthResult(-2, AppResource.请求验证失败);
            }
        }



        /// <summary>
        /// 校验更新
        /// </summary>
        public static async Task<bool> CheckUpdate()
        {
            // Compares the published version, which must have exactly three dot-separated parts,
            // with this assembly's Major.Minor.Build and decides at the first part that differs.
            // For example, 2.3.1 against local 2.3.0 gives true, 2.2.9 against 2.3.0 gives false,
            // and an equal version falls through to false. A failed request, null version or
            // non-numeric part throws and is caught as no update. NeedUpdate always mirrors the
            // returned value.
            try
            {
                var content = await SignHelper.GetRequest();
                var response = JsonSerializer.Deserialize<GetVersionResponse>(content);
                if (response != null)
                {
                    var verNumbers = response.version.Split('.');
                    if (verNumbers == null || verNumbers.Length != 3)
                    {
                        AuthModel.NeedUpdate = false;
                        return false;
                    }

                    var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    if (Convert.ToInt32(verNumbers[0]) > currentVersion.Major)
                    {
                        AuthModel.NeedUpdate = true;
                        return true;
                    }

                    if (Convert.ToInt32(verNumbers[0]) < currentVersion.Major)
                    {
                        AuthModel.NeedUpdate = false;
                        return false;
                    }

                    if (Convert.ToInt32(verNumbers[1]) > currentVersion.Minor)
                    {
                        AuthModel.NeedUpdate = true;
                        return true;
                    }

                    if (Convert.ToInt32(verNumbers[1]) < currentVersion.Minor)
                    {
                        AuthModel.NeedUpdate = false;
                        return false;
                    }

                    if (Convert.ToInt32(verNumbers[2]) > currentVersion.Build)
                    {
                        AuthModel.NeedUpdate = true;
                        return true;
                    }
                }
                AuthModel.NeedUpdate = false;
                return false;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                AuthModel.NeedUpdate = false;
                return false;
            }
        }
        /// <summary>
        /// Maps server error codes to localized text. The timestamp and phyinfo errors share one
        /// message, and codes without a case give an empty string.
        /// </summary>
        private static string GetErrorMessage(AuthErrorEnum authError)
        {
            switch (authError)
            {
                case AuthErrorEnum.ErrorLimitMaxBind:
                    return AppResource.授权码已达到绑定最大值;
                case AuthErrorEnum.ErrorAuthCodeNotFound:
                    return AppResource.不存在该授权码;
                case AuthErrorEnum.ErrorAuthCodeExpired:
                    return AppResource.该授权码已过期;
                case AuthErrorEnum.ErrorTimestampArg:
                    return AppResource.验证参数错误;
                case AuthErrorEnum.ErrorPhyinfoArg:
                    return AppResource.验证参数错误;
                case AuthErrorEnum.ErrorSigntureArg:
                    return AppResource.验证签名失败;
                case AuthErrorEnum.ErrorFreeOver:
                    return AppResource.免费试用已结束;
                default:
                    return "";
            }
        }
    }
}
