/*
 * Builds a collapsible, grouped task list in code. Each time ItemsSource is assigned, the view
 * clears its children and adds three children for each TaskSummary group: a tappable header row
 * (status icon, name, bound task count, arrow), a container holding a ListView of the group's
 * TaskList, and a divider. The header and the container are bound to the group object. The header
 * tap handler changes the group's IsTaskVisible, TaskHeightList and IconRotation, and those
 * bindings show, size and rotate the views. Selecting a task runs OnTaskTapped, and expanding a
 * non-empty group runs OnTaskGroupTapped. Both handlers are reached through delegate fields filled
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class TaskSummaryView : StackLayout
    {
        /// <summary>
        /// Receives the selected UserTaskDetail each time a list selection changes. It receives
        /// null on deselection or when the item is of another type.
        /// </summary>
        public static readonly BindableProperty OnTaskTappedProperty =
           BindableProperty.Create(nameof(OnTaskTapped), typeof(DelegateCommand<object>), typeof(TaskSummaryView), null);

        public DelegateCommand<object> OnTaskTapped
        {
            get { return (DelegateCommand<object>)GetValue(OnTaskTappedProperty); }
            set { SetValue(OnTaskTappedProperty, value); }
        }

        /// <summary>
        /// Runs only when a header tap expands a group whose Tasks count is above zero, and
        /// receives that TaskSummary.
        /// </summary>
        public static readonly BindableProperty OnTaskGroupTappedProperty =
           BindableProperty.Create(nameof(OnTaskGroupTapped), typeof(DelegateCommand<object>), typeof(TaskSummaryView), null);

        public DelegateCommand<object> OnTaskGroupTapped
        {
            get { return (DelegateCommand<object>)GetValue(OnTaskGroupTappedProperty); }
            set { SetValue(OnTaskGroupTappedProperty, value); }
        }

        /// <summary>
        /// Only assigning a different collection instance rebuilds the view. Adding to or removing
        /// from the same collection does not trigger the callback that builds the children.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable<TaskSummary>),
            typeof(TaskSummaryView),
            null,
            BindingMode.OneWay,
            propertyChanged: OnItemSourcePropertyChanged);

        public IEnumerable<TaskSummary> ItemsSource
        {
            get { return (IEnumerable<TaskSummary>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// A null value, or one that is not an IEnumerable&lt;TaskSummary&gt;, is ignored and
        /// leaves the existing children in place. Otherwise the view gets three children per group
        /// in order (header, list container, divider), so two groups give six children.
        /// </summary>
        private static void OnItemSourcePropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            var taskSummaryView = bindable as TaskSummaryView;
            var newItemsValue = newValue as IEnumerable<TaskSummary>;

            if (taskSummaryView != null && newItemsValue != null)
            {
                // Clearing first keeps a reassigned source from being appended after the groups of
                // the previous one.
                taskSummaryView.Children.Clear();

                foreach (var taskGroup in newItemsValue)
                {
                    StackLayout groupLayoutContainer = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };

                    //Icon Declaration
                    string groupIcon = "\uf111";

                    // UTG_GroupName must not be null, because ToLower is called on it. The match
                    // ignores case, so "Completed" and "OTHER" get their own glyphs; any other
                    // name keeps the default glyph.
                    if ("completed".Equals(taskGroup.UTG_GroupName.ToLower()))
                    {
                        groupIcon = "\uf058";
                    }
                    else if ("other".Equals(taskGroup.UTG_GroupName.ToLower()))
                    {
                        groupIcon = "\uf45c";
                    }

                    Label groupIconLabel = new Label
                    {
                        Margin = new Thickness(0, 0),
                        HeightRequest = 30,
                        VerticalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Start,
                        Text = groupIcon,
                        FontSize = 20
                    };

                    // A dynamic resource makes the icon color follow later changes to the
                    // "SecondaryColorDark" resource.
                    groupIconLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColorDark");

                    // Only Android and iOS get a FontAwesome family; other platforms keep the
                    // default font.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        groupIconLabel.FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Regular";
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        groupIconLabel.FontFamily = "FontAwesome5FreeSolid";
                    }

                    // The binding resolves against the group, because this label inherits the
                    // BindingContext that is set on the header container further down.
                    groupIconLabel.SetBinding(Label.RotationProperty, "IconRotation");

                    groupLayoutContainer.Children.Add(groupIconLabel);

                    //Label Declaration
                    Label groupLabel = new Label
                    {
                        AutomationId = $"{taskGroup.UTG_GroupName}Label",
                        Text = $"{taskGroup.UTG_GroupName}",
                        Opacity = 0.9,
                        HeightRequest = 30,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontAttributes = FontAttributes.Bold,
                        Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"]
                    };

                    // Text is not set here. It comes from the "Tasks" binding with the format
                    // "({0})", so Tasks = 4 shows "(4)". The style lookups index Application
                    // resources directly, so each key must exist.
                    Label groupTaskCountLabel = new Label
                    {
                        AutomationId = $"{taskGroup.UTG_GroupName}Label",
                        Opacity = 0.9,
                        HeightRequest = 30,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontAttributes = FontAttributes.Bold,
                        Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"]
                    };

                    // Create Binding
                    groupTaskCountLabel.SetBinding(Label.TextProperty, "Tasks", stringFormat: "({0})");

                    groupLayoutContainer.Children.Add(groupLabel);
                    groupLayoutContainer.Children.Add(groupTaskCountLabel);

                    //Header Tap
                    TapGestureRecognizer groupHeaderTap = new TapGestureRecognizer();
                    // The tap handler recovers the group from this BindingContext, because the
                    // sender of a gesture's Tapped event is the view the recognizer is attached
                    // to.
                    groupLayoutContainer.BindingContext = taskGroup;
                    // Subscribes through the delegate field filled in the constructor.
                    groupHeaderTap.Tapped += taskSummaryView.HeaderTapEvent;

                    groupLayoutContainer.Margin = new Thickness(20, 0, 0, 0);
                    groupLayoutContainer.GestureRecognizers.Add(groupHeaderTap);

                    // Title Arrow Label

                    Label arrowRightIcon = new Label()
                    {
                        Margin = new Thickness(10, 0, 15, 0),
                        HeightRequest = 30,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        FontAttributes = FontAttributes.Bold,
                        Text = "\uf105",
                        FontSize = 25,
                        TextColor = (Color)Application.Current.Resources["darkGreen"],
                    };

                    // Same platform font split as the status icon, so the arrow glyph uses
                    // FontAwesome.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        arrowRightIcon.FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Regular";
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        arrowRightIcon.FontFamily = "FontAwesome5FreeSolid";
                    }
                    // The arrow follows the group's IconRotation, which the tap handler sets to 90
                    // when a group expands and to 0 otherwise.
                    arrowRightIcon.SetBinding(Label.RotationProperty, "IconRotation");

                    groupLayoutContainer.Children.Add(arrowRightIcon);

                    //Add group header to stacklayout control
                    taskSummaryView.Children.Add(groupLayoutContainer);

                    //Task Summary Parent Layout
                    StackLayout taskSummaryLayout = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        BindingContext = taskGroup,
                        Margin = new Thickness(15, 0, 15, 0)
                    };

                    // Visibility and height are driven by the group, so the header tap shows or
                    // hides this block. For example, expanding a group with 3 tasks sets a height
                    // of 135.
                    taskSummaryLayout.SetBinding(StackLayout.IsVisibleProperty, "IsTaskVisible");
                    taskSummaryLayout.SetBinding(StackLayout.HeightRequestProperty, "TaskHeightList");

                    //Task Summary List
                    ListView taskListView = new ListView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        SeparatorVisibility = SeparatorVisibility.None,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HasUnevenRows = true
                    };

                    // On iOS only, a negative top margin pulls the list up by 20 units.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        taskListView.Margin = new Thickness(0, -20, 0, 0);
                    }

                    // TaskList resolves against the group through the container's BindingContext,
                    // and each row uses the application resource "TaskTemplate".
                    taskListView.SetBinding(ListView.ItemsSourceProperty, "TaskList");
                    taskListView.ItemTemplate = (DataTemplate)Application.Current.Resources["TaskTemplate"];
                    // Every group's list shares the one selection handler held in the instance
                    // field.
                    taskListView.ItemSelected += taskSummaryView.TaskSelectedEvent;

                    taskSummaryLayout.Children.Add(taskListView);
                    taskSummaryView.Children.Add(taskSummaryLayout);

                    // A divider follows each group, with an AutomationId that carries the group
                    // name.
                    taskSummaryView.Children.Add(new BoxView()
                    {
                        AutomationId = $"{taskGroup.UTG_GroupName}Seperator",
                        Style = (Style)Application.Current.Resources["DividerBoxviewStyle"]
                    });
                }
            }
        }

        /// <summary>
        /// The static ItemsSource callback subscribes these instance delegates to each header tap
        /// and list selection it creates.
        /// </summary>
        private EventHandler HeaderTapEvent;
        private EventHandler<SelectedItemChangedEventArgs> TaskSelectedEvent;

        /// <summary>
        /// Rotation applied to the header icons while a group is expanded.
        /// </summary>
        private readonly int Rotate90Degree = 90;

        /// <summary>
        /// The constructor fills both delegate fields before any ItemsSource callback can run.
        /// </summary>
        public TaskSummaryView()
        {
            HeaderTapEvent += HeaderTapGestureRecognizer_Tapped;
            TaskSelectedEvent += TaskListView_ItemSelected;
        }


        /// <summary>
        /// ItemSelected also fires on deselection, with a null SelectedItem, so the command can
        /// receive null. The selection is not cleared here, so tapping the row that is already
        /// selected raises no new event.
        /// </summary>
        void TaskListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            UserTaskDetail contentDetail = e?.SelectedItem as UserTaskDetail;
            OnTaskTapped?.Execute(contentDetail);
        }

        /// <summary>
        /// The sender is the header StackLayout, whose BindingContext is the TaskSummary group.
        /// </summary>
        void HeaderTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {

            StackLayout senderStackLayout = sender as StackLayout;
            TaskSummary contentDetail = senderStackLayout?.BindingContext as TaskSummary;

            // The state is flipped first, and the new value picks the branch. With Tasks = 0 the
            // group turns visible but gets height 0, rotation 0 and no command call.
            contentDetail.IsTaskVisible = !contentDetail.IsTaskVisible;

            if (contentDetail.IsTaskVisible && contentDetail.Tasks > 0)
            {
                // Both platform branches give 45 units per task row. For example, 3 tasks give a
                // height of 135.
                if (Device.RuntimePlatform == Device.Android)
                {
                    contentDetail.TaskHeightList = contentDetail.Tasks * 45;
                }
                else
                {
                    contentDetail.TaskHeightList = contentDetail.Tasks * 45;
                }

                // Rotates both header icons by the 90 degrees held in Rotate90Degree.
                contentDetail.IconRotation = Rotate90Degree;

                // Runs only on expansion of a non-empty group, after its height and rotation are
                // set.
                OnTaskGroupTapped?.Execute(contentDetail);
            }
            else
            {
                // A collapse, or the expansion of an empty group, resets the height and the icon
                // rotation to 0.
                contentDetail.TaskHeightList = 0;
                contentDetail.IconRotation = 0;
            }
        }
    }
}
