/*
 * Static authorization state shared across the app; the batch signing flow reads AuthCode to
 * choose between trial and code verification.
 */
using System;

namespace PDFSignTool.Models
{
    public class AuthModel
    {
        public static string? AuthCode { get; set; }
        public static DateTime TrialDate { get; set; }
        public static bool IsTrial { get; set; }
        public static bool NeedUpdate { get; set; }
    }
}
