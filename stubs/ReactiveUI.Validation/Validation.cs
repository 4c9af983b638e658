// Stand-in for ReactiveUI.Validation: validation rules kept per view-model property, the
// context's Valid state, and the view's BindValidation that shows a property's first failing
// message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;

namespace ReactiveUI.Validation.Abstractions
{
    public interface IValidatableViewModel
    {
        ValidationContext ValidationContext { get; }
    }
}

namespace ReactiveUI.Validation.Contexts
{
    public class ValidationContext
    {
        private readonly List<Rule> rules = new();
        private readonly BehaviorSubject<bool> valid = new(true);
        private readonly Subject<Unit> changed = new();

        /// <summary>True while every rule's observable last said true.</summary>
        public IObservable<bool> Valid => valid.DistinctUntilChanged();

        internal IDisposable Add(string property, IObservable<bool> isValid, string message)
        {
            var rule = new Rule(property, message);
            lock (rules)
            {
                rules.Add(rule);
            }
            rule.Subscription = isValid.Subscribe(value =>
            {
                rule.IsValid = value;
                Update();
            });
            return Disposable.Create(() => Remove(r => r == rule));
        }

        internal void Remove(Func<Rule, bool> match)
        {
            lock (rules)
            {
                foreach (var rule in rules.Where(match).ToList())
                {
                    rule.Subscription?.Dispose();
                    rules.Remove(rule);
                }
            }
            Update();
        }

        /// <summary>The first failing message of the property's rules, empty when they all pass.</summary>
        internal IObservable<string> MessageFor(string property) =>
            changed.StartWith(Unit.Default).Select(_ =>
            {
                lock (rules)
                {
                    return rules.FirstOrDefault(r => r.Property == property && !r.IsValid)?.Message ?? string.Empty;
                }
            }).DistinctUntilChanged();

        private void Update()
        {
            bool allValid;
            lock (rules)
            {
                allValid = rules.All(r => r.IsValid);
            }
            valid.OnNext(allValid);
            changed.OnNext(Unit.Default);
        }

        internal class Rule
        {
            public Rule(string property, string message)
            {
                Property = property;
                Message = message;
            }

            public string Property { get; }
            public string Message { get; }
            public bool IsValid { get; set; } = true;
            public IDisposable? Subscription { get; set; }
        }
    }
}

namespace ReactiveUI.Validation.Extensions
{
    public static class ValidatableViewModelExtensions
    {
        public static IDisposable ValidationRule<TViewModel, TViewModelProp>(this TViewModel viewModel,
            Expression<Func<TViewModel, TViewModelProp>> viewModelProperty, IObservable<bool> viewModelObservable, string message)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            viewModel.ValidationContext.Add(PropertyName(viewModelProperty), viewModelObservable, message);

        public static void ClearValidationRules<TViewModel, TViewModelProp>(this TViewModel viewModel,
            Expression<Func<TViewModel, TViewModelProp>> viewModelProperty)
            where TViewModel : IReactiveObject, IValidatableViewModel
        {
            string property = PropertyName(viewModelProperty);
            viewModel.ValidationContext.Remove(rule => rule.Property == property);
        }

        internal static string PropertyName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }

    public static class ViewForExtensions
    {
        public static IDisposable BindValidation<TView, TViewModel, TViewModelProperty, TViewProperty>(this TView view,
            TViewModel? viewModel, Expression<Func<TViewModel, TViewModelProperty>> viewModelProperty,
            Expression<Func<TView, TViewProperty>> viewProperty)
            where TView : class, IViewFor<TViewModel>
            where TViewModel : class, IReactiveObject, IValidatableViewModel
        {
            if (viewModel == null)
            {
                return Disposable.Empty;
            }
            return viewModel.ValidationContext.MessageFor(ValidatableViewModelExtensions.PropertyName(viewModelProperty))
                .BindTo(view, viewProperty);
        }
    }
}
