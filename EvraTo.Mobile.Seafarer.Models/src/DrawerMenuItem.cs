/*
 * Bindable drawer menu entry that holds its label, selection state, command and icon image, plus
 * plain IsSvg and SvgSource values.
 */
using System.Windows.Input;
using Prism.Mvvm;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class DrawerMenuItem : BindableBase
    {
        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // SetProperty already raises a change notice when the value differs. The next call
                // raises the notice again on every set, even when the value is unchanged.
                SetProperty(ref isSelected, value);
                RaisePropertyChanged("IsSelected");
            }
        }

        string text;
        public string Text
        {
            get { return text; }
            set
            {
                SetProperty(ref text, value);
                RaisePropertyChanged("Text");
            }
        }

        ICommand command;
        public ICommand Command
        {
            get { return command; }
            set
            {
                SetProperty(ref command, value);
                RaisePropertyChanged("Command");
            }
        }

        ImageSource iconImageSource;
        public ImageSource IconImageSource
        {
            get { return iconImageSource; }
            set
            {
                SetProperty(ref iconImageSource, value);
                RaisePropertyChanged("IconImageSource");
            }
        }

        /// <summary>
        /// Unlike the members above, IsSvg and SvgSource are auto-properties that raise no change
        /// notice. Bound views therefore won't refresh if these values change after binding.
        /// </summary>
        public bool IsSvg { get; set; }

        public string SvgSource { get; set; }
    }
}
