/*
 * Validation rule for a size: the value's text must parse as a double that is zero or greater.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace PDFSignTool.Validations
{
    public class SizeRule : AvaloniaExtend.Valids.ValidationRule
    {
        public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
        {
            try
            {
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return new ValidationResult("值不能为空");
                }

                // double.TryParse here uses the current culture, so the decimal separator follows
                // that culture; the cultureInfo argument is not used.
                if (!double.TryParse(value.ToString(), out var size))
                {
                    return new ValidationResult("值必须为数字");
                }

                // Zero passes; only values below zero fail, for example -0.5.
                if (size < 0)
                {
                    return new ValidationResult("值不能为负数");
                }

                return ValidationResult.Success;
            }
            catch (Exception e)
            {
                // Any exception, for example one thrown by the value's ToString, becomes a failed
                // result that carries its message.
                return new ValidationResult(e.Message);
            }
        }
    }
}
