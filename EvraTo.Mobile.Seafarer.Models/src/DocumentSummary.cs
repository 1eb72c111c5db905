using Prism.Mvvm;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Document summary.
    /// </summary>
    public class DocumentSummary : BindableBase
    {
        /// <summary>
        /// The counts drive the colour getters below.
        /// </summary>
        private int _expiredCount;
        private int _expiringCount;
        private int _validatingCount;
        private int _missingScanCount;
        private Color _expiredCountColor;
        private Color _expiringCountColor;
        private Color _validatingCountColor;
        private Color _missingScanCountColor;

        /// <summary>
        /// Gets or sets the expired count.
        /// </summary>
        /// <value>The expired count.</value>
        public int ExpiredCount
        {
            get { return _expiredCount; }
            set { SetProperty(ref _expiredCount, value); }
        }
        /// <summary>
        /// Gets or sets the expiring count.
        /// </summary>
        /// <value>The expiring count.</value>
        public int ExpiringCount
        {
            get { return _expiringCount; }
            set { SetProperty(ref _expiringCount, value); }
        }
        /// <summary>
        /// Gets or sets the validating count.
        /// </summary>
        /// <value>The validating count.</value>
        public int ValidatingCount
        {
            get { return _validatingCount; }
            set { SetProperty(ref _validatingCount, value); }
        }

        /// <summary>
        /// Gets or sets the missing scan count.
        /// </summary>
        /// <value>The missing scan count.</value>
        public int MissingScanCount
        {
            get { return _missingScanCount; }
            set { SetProperty(ref _missingScanCount, value); }
        }

        /// <summary>
        /// Gets or sets the color of the expired count.
        /// </summary>
        /// <value>The color of the expired count.</value>
        public Color ExpiredCountColor
        {
            get { 
                // Red above zero. Zero or a negative count gives green.
                if (ExpiredCount > 0)
                {
                    return Color.Red; // FF0000
                } else {
                    return Color.Green;
                }
            }
            set { SetProperty(ref _expiredCountColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of the expiring count.
        /// </summary>
        /// <value>The color of the expiring count.</value>
        public Color ExpiringCountColor
        {
            get { 
                // OrangeRed above zero. Zero or a negative count gives green.
                if (ExpiringCount > 0)
                {
                    return Color.OrangeRed;
                } else {
                    return Color.Green;
                }
            }
            set { SetProperty(ref _expiringCountColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of the validating count.
        /// </summary>
        /// <value>The color of the validating count.</value>
        public Color ValidatingCountColor
        {
            get { 
                // This is a fixed colour and does not depend on ValidatingCount.
                return Color.FromHex("#FF7F00");
            }
            set { SetProperty(ref _validatingCountColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of the missing scan count.
        /// </summary>
        /// <value>The color of the missing scan count.</value>
        public Color MissingScanCountColor
        {
            get { 
                // Red above zero. Zero or a negative count gives green.
                if (MissingScanCount > 0)
                {
                    return Color.Red;
                } else {
                    return Color.Green;
                }
            }
            set { SetProperty(ref _missingScanCountColor, value); }
        }
    }
}
