/*
 * Two entry behaviors hook TextChanged when attached and unhook it when detached, turning the text
 * red when a check fails and back to the default color when it passes.
 */
using System;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Behaviors
{
	/// <summary>
	/// Email format validation behavior. Use this on entry views that need validation.
	/// </summary>
	public class EmailValidationBehavior : Behavior<Entry>
	{
		protected override void OnAttachedTo(Entry entry)
		{
			base.OnAttachedTo(entry);
			entry.TextChanged += HandleTextChanged;
		}

		protected override void OnDetachingFrom(Entry entry)
		{
			base.OnDetachingFrom(entry);
			entry.TextChanged -= HandleTextChanged;
		}

		void HandleTextChanged(object sender, TextChangedEventArgs args)
		{
			// Null new text counts as empty, so the check below cannot throw.
			string text = args.NewTextValue ?? string.Empty;
			// The order of the symbols isn't checked, so "a.b@c" passes.
			bool isValid = text.Contains("@") && text.Contains(".");
			((Entry) sender).TextColor = isValid ? Color.Default : Color.Red;
		}
	}

    public class TextValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += HandleTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            base.OnDetachingFrom(entry);
            entry.TextChanged -= HandleTextChanged;
        }

        void HandleTextChanged(object sender, TextChangedEventArgs args)
        {
            string text = args.NewTextValue ?? string.Empty;
            // "42" and "-7" turn red; "4.2" stays default because it has a decimal point, and so
            // does "99999999999" because it is too large for an int.
            bool isValid = text.Length > 0 && !int.TryParse(text, out int num);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
