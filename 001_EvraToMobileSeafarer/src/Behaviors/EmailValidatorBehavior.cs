using System;
using System.Text.RegularExpressions;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Behaviors
{
    /// <summary>
    /// Checks the email typed into an entry: IsValid holds the result (also given to a
    /// CustomEntry's IsEmailValid for its renderer) and ValidMsg says whether to show the message,
    /// which happens once the user leaves a non-empty field.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        private const string emailRegex = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";

        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EmailValidatorBehavior), default(bool));
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey ValidMsgPropertyKey = BindableProperty.CreateReadOnly(nameof(ValidMsg), typeof(bool), typeof(EmailValidatorBehavior), default(bool));
        public static readonly BindableProperty ValidMsgProperty = ValidMsgPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public bool ValidMsg
        {
            get { return (bool)GetValue(ValidMsgProperty); }
            private set { SetValue(ValidMsgPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            bindable.Unfocused += OnUnfocused;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.Unfocused -= OnUnfocused;
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate((Entry)sender);
            ValidMsg = false;
        }

        private void OnUnfocused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            Validate(entry);
            ValidMsg = !string.IsNullOrEmpty(entry.Text);
        }

        private void Validate(Entry entry)
        {
            IsValid = !string.IsNullOrEmpty(entry.Text)
                && Regex.IsMatch(entry.Text, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            if (entry is CustomEntry customEntry)
                customEntry.IsEmailValid = IsValid;
        }
    }
}
