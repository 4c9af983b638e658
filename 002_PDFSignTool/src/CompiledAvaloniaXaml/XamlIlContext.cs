/*
 * Supplies the service-provider context that the compiled templates run in, together with a
 * Setter.Value property target, the table mapping xmlns prefixes to CLR namespaces, and a content
 * setter that accepts bindings. The context answers a service request from its own name scope,
 * then from itself, then from its static providers, and finally from the parent provider. The
 * builders push and pop parents on its stack; the top of that stack is the target object that
 * markup extensions see, and Parents walks outward from there into the parent provider's stack.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public static class XamlIlContext
    {
        /// <summary>
        /// The service provider the templates' markup extensions and deferred content read: the
        /// parent stack, the root object, the base URI, the name scope, the value target and the
        /// namespace-info provider. Anything else is asked of the parent provider.
        /// </summary>
        public class Context<TTarget> : ITypeDescriptorContext, IRootObjectProvider, IUriContext, IProvideValueTarget,
            IAvaloniaXamlIlEagerParentStackProvider, IXamlTypeResolver
        {
            private readonly IServiceProvider _parentServices;
            private readonly object[] _staticProviders;
            /// <summary>
            /// The innermost parent is the last item in the list.
            /// </summary>
            private readonly List<object> _parents = new List<object>();

            public Context(IServiceProvider parentServices, object[] staticProviders, string baseUri)
            {
                _parentServices = parentServices;
                _staticProviders = staticProviders;
                BaseUri = new Uri(baseUri);
                // A name scope from the parent provider is reused, so template part names land in
                // the surrounding scope. Without one, a fresh scope is created.
                AvaloniaNameScope = parentServices?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
                var parentStack = parentServices?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) as IAvaloniaXamlIlParentStackProvider;
                // The outer parent stack is wrapped as eager so that Parents can list its entries
                // after the local ones.
                ParentProvider = parentStack == null ? null : XamlIlRuntimeHelpers.AsEagerParentStackProvider(parentStack);
            }

            public TTarget RootObject { get; set; }

            public object IntermediateRoot { get; set; }

            public INameScope AvaloniaNameScope { get; }

            /// <summary>The property a markup extension is providing a value for, while it does.</summary>
            public object ProvideTargetProperty { get; set; }

            public Uri BaseUri { get; set; }

            public void PushParent(object parent) => _parents.Add(parent);

            /// <summary>
            /// Each pop must follow a push. On an empty list, RemoveAt(-1) throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public void PopParent() => _parents.RemoveAt(_parents.Count - 1);

            object IRootObjectProvider.RootObject => RootObject;

            object IRootObjectProvider.IntermediateRootObject => IntermediateRoot;

            /// <summary>
            /// The target object is null while nothing is pushed.
            /// </summary>
            object IProvideValueTarget.TargetObject => _parents.LastOrDefault();

            object IProvideValueTarget.TargetProperty => ProvideTargetProperty;

            public IReadOnlyList<object> DirectParentsStack => _parents;

            public IAvaloniaXamlIlEagerParentStackProvider ParentProvider { get; }

            public IEnumerable<object> Parents
            {
                get
                {
                    // The local parents are listed newest first, then the outer ones, so lookups
                    // walk from the nearest element outward.
                    for (int i = _parents.Count - 1; i >= 0; i--)
                    {
                        yield return _parents[i];
                    }
                    if (ParentProvider != null)
                    {
                        foreach (var parent in ParentProvider.Parents)
                        {
                            yield return parent;
                        }
                    }
                }
            }

            /// <summary>Resolves "prefix:Type" through the namespace-info provider.</summary>
            public Type Resolve(string qualifiedTypeName)
            {
                // For example, "controls:RTextBox" gives the prefix "controls" and the name
                // "RTextBox", which leads to Type.GetType("PDFSignTool.Controls.RTextBox,
                // PDFSignToolPro"). A name with no colon uses the "" prefix, which maps to
                // Avalonia.Controls. A name with two colons, such as "a:b:c", gives the prefix ""
                // and the name "c".
                var parts = qualifiedTypeName.Split(':');
                var prefix = parts.Length == 2 ? parts[0] : "";
                var name = parts[parts.Length - 1];
                // The context itself does not implement this interface, so the request is answered
                // by NamespaceInfoProvider among the static providers.
                var provider = (IAvaloniaXamlIlXmlNamespaceInfoProvider)GetService(typeof(IAvaloniaXamlIlXmlNamespaceInfoProvider));
                if (provider != null && provider.XmlNamespaces.TryGetValue(prefix, out var namespaces))
                {
                    foreach (var info in namespaces)
                    {
                        var type = Type.GetType($"{info.ClrNamespace}.{name}, {info.ClrAssemblyName}");
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }
                // When no type is found through the prefixes, the full name goes to the parent's
                // resolver. The result is null if there is no such resolver.
                return (_parentServices?.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver)?.Resolve(qualifiedTypeName);
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(INameScope))
                {
                    return AvaloniaNameScope;
                }
                // This check covers every interface the context implements, so one object answers
                // the root, URI, target, parent-stack and type-resolver requests.
                if (serviceType.IsInstanceOfType(this))
                {
                    return this;
                }
                foreach (var provider in _staticProviders)
                {
                    if (serviceType.IsInstanceOfType(provider))
                    {
                        return provider;
                    }
                }
                return _parentServices?.GetService(serviceType);
            }

            IContainer ITypeDescriptorContext.Container => null;

            object ITypeDescriptorContext.Instance => null;

            PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor => null;

            void ITypeDescriptorContext.OnComponentChanged()
            {
            }

            bool ITypeDescriptorContext.OnComponentChanging() => false;
        }
    }

    public static class XamlIlHelpers
    {
        /// <summary>
        /// The getter and setter cast to Setter, so this property info works only on Setter
        /// objects.
        /// </summary>
        private static readonly ClrPropertyInfo SetterValue = new ClrPropertyInfo("Value",
            o => ((Setter)o).Value, (o, v) => ((Setter)o).Value = v, typeof(object));

        /// <summary>Setter.Value, announced as the target while a setter's markup extension provides its value.</summary>
        public static object SetterValueProperty() => SetterValue;
    }

    /// <summary>
    /// The xmlns prefixes the compiled templates use.
    /// </summary>
    public class NamespaceInfoProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
    {
        public static NamespaceInfoProvider Singleton { get; } = new NamespaceInfoProvider();

        private static IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo> Clr(string ns, string assembly) =>
            new[] { new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = ns, ClrAssemblyName = assembly } };

        /// <summary>
        /// Each prefix maps to exactly one CLR namespace. The default prefix "" maps to
        /// Avalonia.Controls, and the others map into the PDFSignToolPro assembly.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get; } =
            new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>
            {
                [""] = Clr("Avalonia.Controls", "Avalonia.Controls"),
                ["controls"] = Clr("PDFSignTool.Controls", "PDFSignToolPro"),
                ["core"] = Clr("PDFSignTool.Core", "PDFSignToolPro"),
                ["converters"] = Clr("PDFSignTool.Converters", "PDFSignToolPro"),
            };
    }

    /// <summary>
    /// Sets a presenter's Content from a value that may be a binding.
    /// </summary>
    public class DynamicSetters_40
    {
        public static void DynamicSetter_1(ContentPresenter target, BindingPriority priority, object value)
        {
            // A binding is attached with Bind, which ignores the given priority. Any other value
            // is set directly at that priority.
            if (value is IBinding binding)
            {
                target.Bind(ContentPresenter.ContentProperty, binding);
            }
            else
            {
                target.SetValue(ContentPresenter.ContentProperty, value, priority);
            }
        }
    }
}
#pragma warning restore CS1591
