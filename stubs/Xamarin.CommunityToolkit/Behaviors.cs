// Stands in for Xamarin.CommunityToolkit's behaviors: validation of an input's text, and a command run on a view's event.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    // A behavior shares the binding context of the view it is attached to.
    public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
    {
        protected TView View { get; private set; }

        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
        }

        protected override void OnDetachingFrom(TView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            View = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = View.BindingContext;
    }

    // Validates the attached input's Text when it loses focus and counts it valid while it has focus; sets IsValid and the matching style.
    public abstract class ValidationBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ValidationBehavior), true, BindingMode.OneWayToSource);
        public static readonly BindableProperty ValidStyleProperty = BindableProperty.Create(nameof(ValidStyle), typeof(Style), typeof(ValidationBehavior));
        public static readonly BindableProperty InvalidStyleProperty = BindableProperty.Create(nameof(InvalidStyle), typeof(Style), typeof(ValidationBehavior));

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public Style ValidStyle { get => (Style)GetValue(ValidStyleProperty); set => SetValue(ValidStyleProperty, value); }
        public Style InvalidStyle { get => (Style)GetValue(InvalidStyleProperty); set => SetValue(InvalidStyleProperty, value); }

        protected abstract bool Validate(string text);

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += OnViewPropertyChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.PropertyChanged -= OnViewPropertyChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsFocusedProperty.PropertyName)
                Update();
        }

        void Update()
        {
            IsValid = View.IsFocused || Validate((View as InputView)?.Text ?? string.Empty);
            var style = IsValid ? ValidStyle : InvalidStyle;
            if (style != null)
                View.Style = style;
        }
    }

    public class TextValidationBehavior : ValidationBehavior
    {
        public static readonly BindableProperty MinimumLengthProperty = BindableProperty.Create(nameof(MinimumLength), typeof(int), typeof(TextValidationBehavior), 0);

        public int MinimumLength { get => (int)GetValue(MinimumLengthProperty); set => SetValue(MinimumLengthProperty, value); }

        protected override bool Validate(string text) => text.Length >= MinimumLength;
    }

    public class EmailValidationBehavior : TextValidationBehavior
    {
        static readonly Regex email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        protected override bool Validate(string text) => base.Validate(text) && email.IsMatch(text);
    }

    // Runs Command when the attached view raises the event named EventName.
    public class EventToCommandBehavior : BaseBehavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        EventInfo eventInfo;
        Delegate handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event {EventName} on {bindable.GetType().Name}");
            handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, EventArgs e)
        {
            // CanExecute and Execute always get null here. Xamarin.CommunityToolkit passes
            // CommandParameter, or else the event's arguments, and this stub has no
            // CommandParameter or EventArgsConverter to set.
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }
    }
}
