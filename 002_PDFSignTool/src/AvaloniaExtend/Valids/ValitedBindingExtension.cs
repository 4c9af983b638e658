/*
 * Lets XAML declare a binding that validates as well as converts. ProvideValue wraps the rule and
 * any custom converter in a new ValidationConverter aimed at the target control. It then returns
 * an ordinary Binding carrying the remaining settings.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using System;

namespace AvaloniaExtend.Valids
{
    public class ValitedBindingExtension : MarkupExtension
    {
        /// <summary>
        /// 当前对象的数据字段
        /// </summary>
        public string Path { get; set; } = "";

        public ValitedBindingExtension() { }

        public ValitedBindingExtension(string path)
        {
            Path = path;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            
            // Without a target-provider service, null is returned and no binding is built.
            if (serviceProvider.GetService(typeof(IProvideValueTarget)) == null)
            {
                return null;
            }
            
            // A new converter for each binding keeps each binding's Target and stored error apart,
            // since ValidationConverter holds both as instance state.
            var validationConverter = new ValidationConverter();
            if(ValidationRule!= null)
              ValidationRule.FallbackValue = FallbackValue;
            validationConverter.ValidationRule = ValidationRule;
            validationConverter.ValueConverter = Converter;
            // A target that is not a Control leaves Target null, so errors are returned as
            // notifications rather than set on a control.
            validationConverter.Target = (serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Avalonia.Controls.Control;

            // Null Source and FallbackValue become UnsetValue, which leaves the binding on its
            // DataContext and without a fallback.
            return new Binding(Path)
            {
                Source = Source ?? AvaloniaProperty.UnsetValue,
                RelativeSource = RelativeSource,
                ElementName = ElementName,
                Converter = validationConverter,
                ConverterParameter = ConverterParameter,
                FallbackValue = FallbackValue ?? AvaloniaProperty.UnsetValue
            };
        }

        /// <summary>
        /// 获取或设置 XAML 名称范围 (WPF),在绑定由 <see cref="RelativeSource.Self"/> 进行查找 
        /// </summary>
        public string ElementName { get; set; }

        /// <summary>
        /// 查找目标的数据源
        /// </summary>
        public RelativeSource RelativeSource { get; set; }

        /// <summary>
        /// 使用数据上下文时的绑定目标,如果设置了此值,则不会使用数据上下文
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// 自定义转换器
        /// </summary>
        public IValueConverter Converter { get; set; }

        /// <summary>
        /// 转换器的参数传递
        /// </summary>
        public object ConverterParameter { get; set; }

        /// <summary>
        /// 验证的规则
        /// </summary>
        public ValidationRule ValidationRule { get; set; }

        /// <summary>
        /// 类型解析
        /// </summary>
        public Func<string, string, Type> TypeResolver { get; set; }

        /// <summary>
        /// 验证失败的时候值
        /// </summary>
        public object FallbackValue { get; set; }
    }
}
