// Stand-in for Xamarin.CommunityToolkit's Expander: a header that shows or hides its content when tapped.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : ContentView
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
            nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).UpdateContentVisibility());

        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
            nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnHeaderChanged((View)oldValue, (View)newValue));

        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(Expander),
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnContentChanged((View)oldValue, (View)newValue));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(Expander));

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public Expander()
        {
            _headerTap.Tapped += OnHeaderTapped;
            base.Content = _layout;
        }

        /// <summary>Raised after a tap on the header has toggled <see cref="IsExpanded"/>.</summary>
        public event EventHandler Tapped;

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>The always visible part; tapping it toggles the content.</summary>
        public View Header
        {
            get { return (View)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>The part shown only while expanded.</summary>
        public new View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Only stored: this stub has no Command and never reads it, whereas the toolkit's Expander
        /// passes it to its Command when the header is tapped.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        private void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(_headerTap);
                _layout.Children.Remove(oldHeader);
            }
            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(_headerTap);
                _layout.Children.Insert(0, newHeader);
            }
        }

        private void OnContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
            {
                _layout.Children.Remove(oldContent);
            }
            if (newContent != null)
            {
                _layout.Children.Add(newContent);
                UpdateContentVisibility();
            }
        }

        private void UpdateContentVisibility()
        {
            if (Content != null)
            {
                // Shown or hidden at once with no animation, unlike the toolkit's Expander, which
                // animates the content's size as it expands and collapses.
                Content.IsVisible = IsExpanded;
            }
        }

        private void OnHeaderTapped(object sender, EventArgs e)
        {
            IsExpanded = !IsExpanded;
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }
}
