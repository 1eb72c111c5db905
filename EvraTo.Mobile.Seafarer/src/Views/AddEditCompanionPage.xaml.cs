/*
 * Code-behind for a Xamarin.Forms page that filters entry text as it is typed and moves focus to a
 * picker when a frame is tapped. Each TextChanged handler cleans the new text and writes it back
 * to the sending Entry, which raises TextChanged again.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditCompanionPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Matches one or more letters or digits and nothing else.
        /// </summary>
        private const string numberRegex = @"^[0-9a-zA-Z]+$";
        private const string nameRegex = @"^[a-zA-Z]+$";
        public AddEditCompanionPage()
        {
            InitializeComponent();
        }
        private void OnMobileNumberCountryCodeFrameTapped(object sender, EventArgs e)
        {
            CustomPickerMobileCountryCodes.Focus();
        }
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Assigning Text raises TextChanged again; characters outside the allowed set are
                // removed wherever they appear, so a pasted "a#b$" becomes "ab".
                var isMatch = Regex.IsMatch(e.NewTextValue, numberRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isMatch ? e.NewTextValue : Regex.Replace(e.NewTextValue, "[^0-9a-zA-Z]", string.Empty, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
        }
        private void NameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Non-letters are stripped, so "Ann-Marie 2" becomes "AnnMarie"; text that is
                // empty or only whitespace skips filtering, so "  " stays.
                var isMatch = Regex.IsMatch(e.NewTextValue, nameRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isMatch ? e.NewTextValue : Regex.Replace(e.NewTextValue, "[^a-zA-Z]", string.Empty, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
        }
        private void RemoveWhiteSpaceEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only the last character is checked, so "ab " becomes "ab" while "a b" stays;
                // empty text gives '\0', which is not whitespace.
                if (e.NewTextValue != null && Char.IsWhiteSpace(e.NewTextValue.LastOrDefault()))
                {
                    ((Entry)sender).Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
