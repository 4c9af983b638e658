/*
 * Validation rule that only requires a non-blank suffix; any text that is not whitespace passes,
 * with no format check.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace PDFSignTool.Validations
{
    public class SuffixRule : AvaloniaExtend.Valids.ValidationRule
    {

        public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
        {
            try
            {
                // ToString is called on any object, so a value that is not a string passes if its
                // text is not blank.
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return new ValidationResult("后缀不能为空");
                }

                return ValidationResult.Success;
            }
            catch (Exception ex)
            {
                // Exceptions thrown by ToString become a failed result that carries the message.
                return new ValidationResult(ex.Message);
            }
        }
    }
}
