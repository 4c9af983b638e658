/*
 * Runs an optional validation rule and then a custom or default conversion on each value a binding
 * passes through, in both directions. A failure from ConvertCore, ConvertBackCore or
 * DefultConverter travels as an error notification into Show. Show places the error on the Target
 * control and decides which value goes on. Target and the last error are instance state, so each
 * binding needs its own converter instance.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Threading;
using Avalonia.Utilities;
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace AvaloniaExtend.Valids
{
    public class ValidationConverter:IValueConverter
    {
        /// <summary>
        /// Optional inner converter; when it is null, DefultConverter handles both directions, so
        /// ConvertBack also runs a forward-style conversion.
        /// </summary>
        public IValueConverter ValueConverter;

        public static ValidationConverter Instance = new ValidationConverter();

        public ValidationRule ValidationRule { get; set; }

        /// <summary>
        /// 显示验证错误的控件
        /// </summary>
        public Control Target;

        private Exception _error;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Show(ConvertCore(value, targetType, parameter, culture), value, false);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Show(ConvertBackCore(value, targetType, parameter, culture), value, true);

        // Avalonia 11 reads no BindingNotification from a converter: its error goes onto the target
        // control, the stored value is still shown, and a value on its way back is not written.
        private object Show(object result, object value, bool back)
        {
            // With no Target, the notification, if any, is returned unchanged instead of being
            // shown on a control.
            if (Target == null) return result;
            _error = (result as BindingNotification)?.Error;
            DataValidationErrors.SetError(Target, _error);
            // A binding whose source was missing clears the errors once this value is published.
            if (!back) Dispatcher.UIThread.Post(() => DataValidationErrors.SetError(Target, _error));
            if (_error == null) return result;
            // On failure the source is left untouched going back, and the raw input value is
            // displayed going forward.
            return back ? BindingOperations.DoNothing : value;
        }

        private object ConvertCore(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValidationRule != null)
            {
                // The rule sees the value before any conversion, and any result other than Success
                // stops the conversion.
                var result = ValidationRule.Validate(value,culture);
                if (result != ValidationResult.Success)
                {
                    return new BindingNotification(new DataValidationException(result.ErrorMessage), BindingErrorType.Error);
                }
            }

            if (ValueConverter == null) return DefultConverter(value, targetType, parameter, culture);

            return ValueConverter.Convert(value, targetType, parameter, culture);
        }

        private object ConvertBackCore(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ValidationRule != null)
            {
                var result = ValidationRule.Validate(value,culture);
                if (result != ValidationResult.Success)
                {
                    return new BindingNotification(new DataValidationException(result.ErrorMessage), BindingErrorType.Error);
                }
            }
            if (ValueConverter == null) return DefultConverter(value, targetType, parameter, culture);

            return ValueConverter.ConvertBack(value, targetType, parameter, culture);
        }

        public static object DefultConverter(object value, Type targetType, object parameter, CultureInfo culture) {
             
             // A null becomes null for reference targets and UnsetValue for value types; for
             // example, a null bound to an int property yields UnsetValue.
             if (value == null)
             {
                 if (!targetType.IsValueType)
                 {
                     return null;
                 }
                 else
                 {
                     return AvaloniaProperty.UnsetValue;
                 }
             }
             
             // For command targets, a delegate taking zero or one parameter goes to Avalonia's
             // default converter; a delegate with more parameters falls through to the general
             // conversion below.
             if(typeof(System.Windows.Input.ICommand).IsAssignableFrom(targetType)) {
                 
                 if (value is Delegate d)
                 {
                     if (d.Method.GetParameters().Length <= 1)
                     {
                         return Avalonia.Data.Converters.DefaultValueConverter.Instance.Convert(value, targetType, parameter, culture);
                     }
                 }
             }
             
             if (TypeUtilities.TryConvert(targetType, value, culture, out var convertedValue))
             {
                 return convertedValue;
             }

             string fallbackError;
             
             // A message is built only when conversion fails: for a numeric target, blank text
             // reports that the value may not be empty, and text such as 'abc' reports a format
             // error.
             if (TypeUtilities.IsNumeric(targetType))
             {
                 if (string.IsNullOrWhiteSpace(value.ToString()))
                 {
                     fallbackError = "值不能为空";
                 }
                 else
                 {
                     fallbackError = $"'{value}' 格式错误";
                 }
             }
             else
             {
                 fallbackError = $"Could not convert '{value}' to '{targetType.Name}'.";
             }
             
             return new BindingNotification(new DataValidationException(fallbackError), BindingErrorType.Error);
         }

    }
}
