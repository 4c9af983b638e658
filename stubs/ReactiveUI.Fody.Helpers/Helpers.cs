// Stand-in for ReactiveUI.Fody's helpers: the attributes the in-solution weaver
// (stubs/ReactiveUI.Fody) reads, and ToPropertyEx, which keeps the helper a woven
// [ObservableAsProperty] getter reads.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>The setter raises PropertyChanging/PropertyChanged when the value changes.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    /// <summary>The get-only property follows the observable given to ToPropertyEx.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }

    public static class ObservableAsPropertyExtensions
    {
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(this IObservable<TRet> item, TObj source,
            Expression<Func<TObj, TRet>> property, TRet initialValue = default!, bool deferSubscription = false,
            IScheduler? scheduler = null)
            where TObj : class, IReactiveObject
        {
            string name = ((MemberExpression)property.Body).Member.Name;
            var helper = item.ToProperty(source, name, initialValue, deferSubscription, scheduler);
            FieldInfo? field = null;
            for (var type = source.GetType(); field == null && type != null; type = type.BaseType)
            {
                field = type.GetField(name + "$Helper", BindingFlags.Instance | BindingFlags.NonPublic);
            }
            if (field == null)
            {
                throw new InvalidOperationException($"{name} is not an [ObservableAsProperty] woven by ReactiveUI.Fody.");
            }
            field.SetValue(source, helper);
            return helper;
        }
    }
}
