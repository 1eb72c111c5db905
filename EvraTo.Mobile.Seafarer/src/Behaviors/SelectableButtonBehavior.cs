/*
 * Toggles a two-way bindable IsSelected each time the attached button is clicked, and restyles the
 * button to match. When selected, the button shows white text on the PrimaryColor resource and has
 * " x" added to its label. When deselected, the colors are swapped back and the label saved at
 * selection is restored. Changes from a click or from a binding both reach UpdateUI through the
 * static property-changed callback.
 */
using System;
using Prism.Behaviors;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Behaviors
{
    public class SelectableButtonBehavior : BehaviorBase<Button>
    {
        Button CurrentButton;
        /// <summary>
        /// Holds the label as it was just before " x" is added, so deselecting restores it exactly.
        /// </summary>
        string text;

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create("IsSelected", typeof(bool), typeof(SelectableButtonBehavior), false, propertyChanged: IsSelectedPropertyChanged, defaultBindingMode: BindingMode.TwoWay);


        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        static void IsSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as SelectableButtonBehavior;
            bool isSelected = (newValue != null) ? (bool)newValue : false;

            // UpdateUI uses CurrentButton, which is set only between attach and detach.
            behavior.UpdateUI(isSelected);
        }

        void UpdateUI(bool isSelected)
        {
            if (isSelected)
            {
                CurrentButton.TextColor = Color.White;
                CurrentButton.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                text = CurrentButton.Text;
                CurrentButton.Text += " x";
            }
            else
            {
                CurrentButton.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                CurrentButton.BackgroundColor = Color.White;
                CurrentButton.Text = text;
            }
        }

        protected override void OnAttachedTo(Button bindable)
        {
            base.OnAttachedTo(bindable);
            CurrentButton = bindable;
            bindable.Clicked += BindableButton_Clicked;
        }
        void BindableButton_Clicked(object sender, EventArgs e)
        {
            // Setting the property fires IsSelectedPropertyChanged, which restyles the button and
            // sends the value back through the two-way binding.
            IsSelected = !IsSelected; 
        }
        protected override void OnDetachingFrom(Button bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.Clicked -= BindableButton_Clicked;
            CurrentButton = null;
        }
    }
}
