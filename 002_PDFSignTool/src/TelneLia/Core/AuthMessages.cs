namespace TelneLia.Core
{
    /// <summary>
    /// The licence server's error codes, all positive.
    /// </summary>
    public enum AuthErrorEnum
    {
        ErrorLimitMaxBind = 1,
        ErrorAuthCodeNotFound = 2,
        ErrorAuthCodeExpired = 3,
        ErrorTimestampArg = 4,
        ErrorPhyinfoArg = 5,
        ErrorSigntureArg = 6,
        ErrorFreeOver = 7
    }

    public class AuthCodeRequest
    {
        public string? auth_code { get; set; }
        public string? mac { get; set; }
        public string? phyinfo { get; set; }
        public long timestamp { get; set; }
        public string? computer_name { get; set; }
        public string? signture { get; set; }
    }

    public class VerifyTrialRequest
    {
        public string? mac { get; set; }
        public string? phyinfo { get; set; }
        public long timestamp { get; set; }
        public string? computer_name { get; set; }
        public string? signture { get; set; }
    }

    public class AuthCodeResponse
    {
        public int status { get; set; }
        public string? error_message { get; set; }
        public int error_code { get; set; }
        public string signture { get; set; } = "";
    }

    public class VerifyTrialResponse : AuthCodeResponse
    {
        public string? data { get; set; }
    }

    public class GetVersionResponse
    {
        public string version { get; set; } = "";
    }
}
