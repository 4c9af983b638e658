/*
 * Exposes each string resource as a static property that looks up its own name through one shared
 * ResourceManager; the assembly attribute marks the main assembly's resources as zh-CN, so that
 * culture is read from them without a satellite assembly.
 */
using System.Globalization;
using System.Resources;

[assembly: NeutralResourcesLanguage("zh-CN")]

namespace TelneLia.Core.Lang
{
    /// <summary>
    /// The program's strings, read from AppResource.resx (zh-CN) in the current UI culture.
    /// </summary>
    public static class AppResource
    {
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("TelneLia.Core.Lang.AppResource", typeof(AppResource).Assembly);

        /// <summary>
        /// Null leaves the choice to GetString, which then uses the thread's current UI culture;
        /// LanHelper.ChangeLanguage sets both.
        /// </summary>
        public static CultureInfo? Culture { get; set; }

        /// <summary>
        /// GetString falls back from the culture to its parents and then to the neutral zh-CN set;
        /// a name found in none of them gives null.
        /// </summary>
        private static string Get(string name) => ResourceManager.GetString(name, Culture)!;

        /// <summary>
        /// Each property looks up the key equal to its own name via nameof, so a property and its
        /// resx key must be renamed together; LanHelper.CheckAppResource compares these names
        /// against the current culture's set.
        /// </summary>
        public static string 不存在该授权码 => Get(nameof(不存在该授权码));

        public static string 免费试用已结束 => Get(nameof(免费试用已结束));

        public static string 发现新版本_请下载新版本安装 => Get(nameof(发现新版本_请下载新版本安装));

        public static string 取消 => Get(nameof(取消));

        public static string 否 => Get(nameof(否));

        public static string 当前版本 => Get(nameof(当前版本));

        public static string 您的试用期将于_到期 => Get(nameof(您的试用期将于_到期));

        public static string 授权码 => Get(nameof(授权码));

        public static string 授权码不能为空 => Get(nameof(授权码不能为空));

        public static string 授权码已达到绑定最大值 => Get(nameof(授权码已达到绑定最大值));

        public static string 是 => Get(nameof(是));

        public static string 激活 => Get(nameof(激活));

        public static string 确定 => Get(nameof(确定));

        public static string 获取认证信息失败_请联系客服 => Get(nameof(获取认证信息失败_请联系客服));

        public static string 试用期 => Get(nameof(试用期));

        public static string 该授权码已过期 => Get(nameof(该授权码已过期));

        public static string 请填写授权码 => Get(nameof(请填写授权码));

        public static string 请求激活失败 => Get(nameof(请求激活失败));

        public static string 请求验证失败 => Get(nameof(请求验证失败));

        public static string 非法请求 => Get(nameof(非法请求));

        public static string 验证参数错误 => Get(nameof(验证参数错误));

        public static string 验证签名失败 => Get(nameof(验证签名失败));
    }
}
