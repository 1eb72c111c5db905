/*
 * Validates an entry's text as an email address and publishes the result through two read-only
 * bindable properties. While the user types, any non-empty text is checked against the pattern,
 * the result is copied to the entry's IsEmailValid, and ValidMsg is cleared. When the entry loses
 * focus, non-empty text is checked the same way and ValidMsg is set to true; empty text leaves
 * ValidMsg false. Both handlers are subscribed on attach and removed on detach.
 */
using System;
using System.Text.RegularExpressions;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Behaviors
{
    public class ForgotPwdEmailBehavior : Behavior<Entry>
    {
        // http://www.regular-expressions.info/email.html
        private const string emailRegex = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";

        /// <summary>
        /// Only this class holds the key, so bindings can read IsValid but only the handlers below
        /// can set it.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(ForgotPwdEmailBehavior), default(bool));
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        private static readonly BindablePropertyKey IsVisiblePropertyKey = BindableProperty.CreateReadOnly(nameof(ValidMsg), typeof(bool), typeof(ForgotPwdEmailBehavior), default(bool));
        public static readonly BindableProperty IsVisibleProperty = IsVisiblePropertyKey.BindableProperty;
        public bool ValidMsg
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            private set { SetValue(IsVisiblePropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += Bindable_TextChanged;
            bindable.Unfocused += HandleFocusChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.Unfocused -= HandleFocusChanged;
            bindable.TextChanged -= Bindable_TextChanged;
        }

        void Bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (CustomEmailEntry)sender;
            // Empty or null text skips the check, so IsValid and IsEmailValid keep their last
            // values.
            if (!string.IsNullOrEmpty(entry.Text))
            {
                var email = Convert.ToString(entry.Text);
                IsValid = Regex.IsMatch(email, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((CustomEmailEntry)sender).IsEmailValid = IsValid; 
            }
            // Hides the message while the user is still typing. It shows again only after the
            // entry loses focus with text in it.
            ValidMsg = false;
        }
        void HandleFocusChanged(object sender, FocusEventArgs e)
        { 
            var entry = (CustomEmailEntry)sender;
            if (!string.IsNullOrEmpty(entry.Text))
            {
                var email = Convert.ToString(entry.Text);
                IsValid = Regex.IsMatch(email, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((CustomEmailEntry)sender).IsEmailValid = IsValid; 
                ValidMsg = true;
            }
            else
            {
                ValidMsg = false;
            }
        }
    }
}
