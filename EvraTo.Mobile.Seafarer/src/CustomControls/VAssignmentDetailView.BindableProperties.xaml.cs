/*
 * Registers the bindable properties of VAssignmentDetailView so that pages can bind commands,
 * visibility flags, colors and text onto it. The command and command-parameter properties have no
 * change callbacks, so setting them only stores the value. Every display property instead passes
 * changes to the static propertyChanged method named in its registration. Xamarin.Forms calls such
 * a method only when a new value differs from the old one, and never for the default value itself.
 * All registrations use BindingMode.TwoWay as the default mode, so a binding without an explicit
 * mode also writes values set on the view back to its source.
 */
using Prism.Commands;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
	public partial class VAssignmentDetailView : ContentView
	{
        #region Bindable Properties
        /// <summary>
        /// Pairs with OnDocumentTappedParameterProperty. The command's type argument is string,
        /// matching that parameter property's type, so the two can be bound together as a command
        /// and its argument.
        /// </summary>
        public static readonly BindableProperty OnDocumentTappedProperty = BindableProperty.Create("OnDocumentTapped", typeof(DelegateCommand<string>), typeof(VAssignmentDetailView), default(DelegateCommand<string>), BindingMode.TwoWay);

        public static readonly BindableProperty OnDocumentTappedParameterProperty = BindableProperty.Create("OnDocumentTappedParameter", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty OnPolicyTappedProperty = BindableProperty.Create("OnPolicyTapped", typeof(DelegateCommand<string>), typeof(VAssignmentDetailView), default(DelegateCommand<string>), BindingMode.TwoWay);

        /// <summary>
        /// Vessel location and runway taps use the non-generic DelegateCommand, so unlike document,
        /// policy and guidance taps they have no matching parameter property.
        /// </summary>
        public static readonly BindableProperty OnVesselLocationTappedProperty = BindableProperty.Create("OnVesselLocationTapped", typeof(DelegateCommand), typeof(VAssignmentDetailView), default(DelegateCommand), BindingMode.TwoWay);

        public static readonly BindableProperty OnRunwayTappedProperty = BindableProperty.Create("OnRunwayTapped", typeof(DelegateCommand), typeof(VAssignmentDetailView), default(DelegateCommand), BindingMode.TwoWay);

        /// <summary>
        /// Generic over MobilisationGuidance so that it accepts the object held by
        /// OnMobilisationGuidanceTappedParameterProperty rather than a string.
        /// </summary>
        public static readonly BindableProperty OnMobilizationGuidanceTappedProperty = BindableProperty.Create("OnMobilizationGuidanceTapped", typeof(DelegateCommand<MobilisationGuidance>), typeof(VAssignmentDetailView), default(DelegateCommand<MobilisationGuidance>), BindingMode.TwoWay);

        public static readonly BindableProperty OnPolicyTappedParameterProperty = BindableProperty.Create("OnPolicyTappedParameter", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay);

        /// <summary>
        /// Defaults to false, so OnShowRunwayIconChanged first runs when the value becomes true.
        /// For example, binding false leaves the callback unrun, while true then false runs it
        /// twice.
        /// </summary>
        public static readonly BindableProperty ShowRunwayProperty = BindableProperty.Create("ShowRunway", typeof(bool), typeof(VAssignmentDetailView), default(bool), BindingMode.TwoWay, propertyChanged: OnShowRunwayIconChanged);

        public static readonly BindableProperty OnMobilisationGuidanceTappedParameterProperty = BindableProperty.Create("OnMobilisationGuidanceTappedParameter", typeof(MobilisationGuidance), typeof(VAssignmentDetailView), default(MobilisationGuidance), BindingMode.TwoWay);

        public static readonly BindableProperty ShowNextIconProperty = BindableProperty.Create("ShowNextIcon", typeof(bool), typeof(VAssignmentDetailView), default(bool), BindingMode.TwoWay, propertyChanged: OnShowNextIconChanged);

        public static readonly BindableProperty ShowPolicyProperty = BindableProperty.Create("ShowPolicy", typeof(bool), typeof(VAssignmentDetailView), default(bool), BindingMode.TwoWay, propertyChanged: OnShowPolicyChanged);

        public static readonly BindableProperty ShowVesselLocationProperty = BindableProperty.Create("ShowVesselLocation", typeof(bool), typeof(VAssignmentDetailView), default(bool), BindingMode.TwoWay, propertyChanged: OnShowVesselLocationChanged);

        public static readonly BindableProperty ShowMobilizationGuidanceProperty = BindableProperty.Create("ShowMobilizationGuidance", typeof(bool), typeof(VAssignmentDetailView), default(bool), BindingMode.TwoWay, propertyChanged: OnShowMobilizationGuidanceChanged);

        /// <summary>
        /// Orange is the default, and the callback does not fire for the default value.
        /// OnPolicyIconColorChanged therefore runs only after a different color, say Color.Red, is
        /// assigned.
        /// </summary>
        public static readonly BindableProperty PolicyIconColorProperty = BindableProperty.Create("PolicyIconColor", typeof(Color), typeof(VAssignmentDetailView), Color.Orange, BindingMode.TwoWay, propertyChanged: OnPolicyIconColorChanged);

        public static readonly BindableProperty RunwayIconColorProperty = BindableProperty.Create("RunwayIconColor", typeof(Color), typeof(VAssignmentDetailView), Color.Orange, BindingMode.TwoWay, propertyChanged: OnRunwayIconColorChanged);

        /// <summary>
        /// Starts as an empty string rather than null, as does RunwayText. The text properties
        /// below use default(string), so before binding, Title and VesselName read null while these
        /// two read "".
        /// </summary>
        public static readonly BindableProperty PolicyTitleProperty = BindableProperty.Create("PolicyTitle", typeof(string), typeof(VAssignmentDetailView), "", BindingMode.TwoWay, propertyChanged: OnPolicyTitleChanged);

        public static readonly BindableProperty RunwayTextProperty = BindableProperty.Create("RunwayText", typeof(string), typeof(VAssignmentDetailView), "", BindingMode.TwoWay, propertyChanged: OnRunwayTextChanged);

        public static readonly BindableProperty ShowDocumentProperty = BindableProperty.Create("ShowDocument", typeof(bool), typeof(VAssignmentDetailView), default(bool), BindingMode.TwoWay, propertyChanged: OnShowDocumentChanged);

        /// <summary>
        /// DocumentCount is typed as string, not int, so the binding source supplies the count
        /// already formatted as text.
        /// </summary>
        public static readonly BindableProperty DocumentCountProperty = BindableProperty.Create("DocumentCount", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnDocumentCountChanged);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty VesselNameProperty = BindableProperty.Create("VesselName", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnVesselNameChanged);

        public static readonly BindableProperty StartDateProperty = BindableProperty.Create("StartDate", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnStartDateChanged);

        public static readonly BindableProperty LocDaysProperty = BindableProperty.Create("StartDate", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnLocDaysChanged);

        public static readonly BindableProperty RankProperty = BindableProperty.Create("Rank", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnRankChanged);

        public static readonly BindableProperty TitleForDaysProperty = BindableProperty.Create("TitleForDays", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnTitleForDaysChanged);

        /// <summary>
        /// Days and TitleForDays are separate properties, each with its own callback, so the value
        /// and its title can change independently.
        /// </summary>
        public static readonly BindableProperty DaysProperty = BindableProperty.Create("Days", typeof(string), typeof(VAssignmentDetailView), default(string), BindingMode.TwoWay, propertyChanged: OnDaysChanged);
        #endregion
	}
}
