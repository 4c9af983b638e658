/*
 * Defines the base for validation rules, whose Validate returns Success or a result whose message
 * describes the error.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace AvaloniaExtend.Valids
{
    public abstract class ValidationRule
    {
        public abstract ValidationResult Validate(object value, CultureInfo cultureInfo);
        
        /// <summary>
        /// 验证失败时候的值
        /// </summary>
        public object FallbackValue { get; set; }
    }
}
