/*
 * Validation rule for a page number: the value's text must be a whole number of 1 or more.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace PDFSignTool.Validations
{
    public class NumberValdations : AvaloniaExtend.Valids.ValidationRule
    {
        public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
        {
            try
            {
                // Null, empty or whitespace text fails before any parsing.
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return new ValidationResult("页码不能为空");
                }

                // int.TryParse here uses the current culture, not the cultureInfo argument; text
                // such as 1.5 or abc fails.
                if (!int.TryParse(value.ToString(), out var page))
                {
                    return new ValidationResult("请输入正确的页码");
                }

                // Zero and negative numbers fail, so 0 and -3 are both rejected.
                if (page <= 0)
                {
                    return new ValidationResult("页码必须大于0");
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
