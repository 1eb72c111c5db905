// Stand-in for Telerik's slide view parts (Telerik.XamarinForms.Primitives.SlideView): the indicators' settings and
// the event arguments of a slide.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives.SlideView
{
    /// <summary>
    /// A plain view that draws nothing and does not track Owner's items, whereas Telerik's
    /// indicators show one mark per slide and highlight the selected one.
    /// </summary>
    public class SlideViewIndicators : View
    {
        public static readonly BindableProperty OwnerProperty = BindableProperty.Create(nameof(Owner), typeof(RadSlideView), typeof(SlideViewIndicators));

        public static readonly BindableProperty IndicatorTemplateProperty = BindableProperty.Create(nameof(IndicatorTemplate), typeof(DataTemplate), typeof(SlideViewIndicators));

        public static readonly BindableProperty SelectedIndicatorTemplateProperty = BindableProperty.Create(nameof(SelectedIndicatorTemplate), typeof(DataTemplate), typeof(SlideViewIndicators));

        public RadSlideView Owner
        {
            get => (RadSlideView)GetValue(OwnerProperty);
            set => SetValue(OwnerProperty, value);
        }

        public DataTemplate IndicatorTemplate
        {
            get => (DataTemplate)GetValue(IndicatorTemplateProperty);
            set => SetValue(IndicatorTemplateProperty, value);
        }

        public DataTemplate SelectedIndicatorTemplate
        {
            get => (DataTemplate)GetValue(SelectedIndicatorTemplateProperty);
            set => SetValue(SelectedIndicatorTemplateProperty, value);
        }
    }

    public class SlideViewSlidedToIndexEventArgs : EventArgs
    {
        public SlideViewSlidedToIndexEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
