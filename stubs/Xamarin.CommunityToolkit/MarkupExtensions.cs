// Stand-in for Xamarin.CommunityToolkit.Markup: the fluent helpers the views call in C#.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ViewInGridExtensions
    {
        public static TBindable Row<TBindable>(this TBindable bindable, int row) where TBindable : BindableObject
        {
            Grid.SetRow(bindable, row);
            return bindable;
        }

        public static TBindable Column<TBindable>(this TBindable bindable, int column) where TBindable : BindableObject
        {
            Grid.SetColumn(bindable, column);
            return bindable;
        }

        public static TBindable ColumnSpan<TBindable>(this TBindable bindable, int span) where TBindable : BindableObject
        {
            Grid.SetColumnSpan(bindable, span);
            return bindable;
        }
    }

    public static class BindableObjectExtensions
    {
        /// <summary>Binds <paramref name="targetProperty"/> to <paramref name="path"/> on the binding context.</summary>
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".", IValueConverter converter = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, converter: converter));
            return bindable;
        }

        /// <summary>Runs <paramref name="action"/> on the object inside an expression and returns the object.</summary>
        public static TBindable Invoke<TBindable>(this TBindable bindable, Action<TBindable> action) where TBindable : BindableObject
        {
            action(bindable);
            return bindable;
        }
    }

    /// <summary>Grid row/column definition helpers; the app imports it with <c>using static</c> and calls none.</summary>
    public static class GridRowsColumns
    {
    }
}
