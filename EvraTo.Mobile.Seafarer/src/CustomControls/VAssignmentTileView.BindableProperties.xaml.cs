/*
 * Registers the bindable properties of VAssignmentTileView with Xamarin.Forms, so that XAML or a
 * view model can push text, colours, visibility flags and Prism commands into the tile. Each
 * display property names a static change callback of this class. Xamarin.Forms invokes that
 * callback with the old and new value when SetValue stores a value that differs from the current
 * one. Command and command-parameter properties register no callback and only hold their values.
 * The Show flags start false, the two icon colours start Orange, and PolicyTitle and RunwayText
 * start empty, while every other string and every command starts null.
 */
using Prism.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public partial class VAssignmentTileView : ContentView
    {
        /// <summary>
        /// Holds the Prism command for a document tap. Its type is DelegateCommand&lt;string&gt;,
        /// so the string held in OnDocumentTappedParameter matches its generic argument. With no
        /// defaultValue it starts null, and with no callback, setting it only replaces the stored
        /// value.
        /// </summary>
        public static readonly BindableProperty OnDocumentTappedProperty =
            BindableProperty.Create
            (
                propertyName: nameof(OnDocumentTapped),
                returnType: typeof(DelegateCommand<string>),
                declaringType: typeof(VAssignmentTileView)
            );

        /// <summary>
        /// Typed string to match the generic argument of OnDocumentTapped; until something is
        /// bound, its value is null.
        /// </summary>
        public static readonly BindableProperty OnDocumentTappedParameterProperty =
            BindableProperty.Create
            (
                propertyName: nameof(OnDocumentTappedParameter),
                returnType: typeof(string),
                declaringType: typeof(VAssignmentTileView)
            );

        public static readonly BindableProperty OnPolicyTappedProperty =
           BindableProperty.Create
           (
               propertyName: nameof(OnPolicyTapped),
               returnType: typeof(DelegateCommand<string>),
               declaringType: typeof(VAssignmentTileView)
           );

        /// <summary>
        /// Unlike the document and policy commands, this uses the non-generic DelegateCommand, and
        /// no parameter property is declared for it; the same holds for OnRunwayTapped below.
        /// </summary>
        public static readonly BindableProperty OnVesselLocationTappedProperty =
          BindableProperty.Create
          (
              propertyName: nameof(OnVesselLocationTapped),
              returnType: typeof(DelegateCommand),
              declaringType: typeof(VAssignmentTileView)
          );

        public static readonly BindableProperty OnRunwayTappedProperty =
         BindableProperty.Create
         (
             propertyName: nameof(OnRunwayTapped),
             returnType: typeof(DelegateCommand),
             declaringType: typeof(VAssignmentTileView)
         );

        /// <summary>
        /// The generic argument is Models.MobilisationGuidance, which matches
        /// OnMobilisationGuidanceTappedParameter; the two property names are spelled differently,
        /// and XAML must use each one exactly as written.
        /// </summary>
        public static readonly BindableProperty OnMobilizationGuidanceTappedProperty =
         BindableProperty.Create
         (
             propertyName: nameof(OnMobilizationGuidanceTapped),
             returnType: typeof(DelegateCommand<Models.MobilisationGuidance>),
             declaringType: typeof(VAssignmentTileView)
         );

        public static readonly BindableProperty OnPolicyTappedParameterProperty =
          BindableProperty.Create
          (
              propertyName: nameof(OnPolicyTappedParameter),
              returnType: typeof(string),
              declaringType: typeof(VAssignmentTileView)
          );

        /// <summary>
        /// Defaults to false. Xamarin.Forms runs propertyChanged only when the new value differs
        /// from the stored one, so binding false leaves OnShowRunwayIconChanged uncalled and the
        /// tile as it was built.
        /// </summary>
        public static readonly BindableProperty ShowRunwayProperty =
         BindableProperty.Create
         (
             defaultValue: false,
             propertyName: nameof(ShowRunway),
             returnType: typeof(bool),
             declaringType: typeof(VAssignmentTileView),
             propertyChanged: OnShowRunwayIconChanged
         );

        public static readonly BindableProperty OnMobilisationGuidanceTappedParameterProperty =
         BindableProperty.Create
         (
             propertyName: nameof(OnMobilisationGuidanceTappedParameter),
             returnType: typeof(Models.MobilisationGuidance),
             declaringType: typeof(VAssignmentTileView)
         );

        /// <summary>
        /// Follows the same rule as ShowRunway. For example, setting ShowNextIcon to true invokes
        /// OnShowNextIconChanged with old value false and new value true, and setting it back to
        /// false invokes it again with the values swapped.
        /// </summary>
        public static readonly BindableProperty ShowNextIconProperty =
                BindableProperty.Create
                (
                    defaultValue: false,
                    propertyName: nameof(ShowNextIcon),
                    returnType: typeof(bool),
                    declaringType: typeof(VAssignmentTileView),
                    propertyChanged: OnShowNextIconChanged
                );

        public static readonly BindableProperty ShowPolicyProperty =
          BindableProperty.Create
          (
              defaultValue: false,
              propertyName: nameof(ShowPolicy),
              returnType: typeof(bool),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnShowPolicyChanged
          );

        public static readonly BindableProperty ShowVesselLocationProperty =
          BindableProperty.Create
          (
              defaultValue: false,
              propertyName: nameof(ShowVesselLocation),
              returnType: typeof(bool),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnShowVesselLocationChanged
          );

        public static readonly BindableProperty ShowMobilizationGuidanceProperty =
          BindableProperty.Create
          (
              defaultValue: false,
              propertyName: nameof(ShowMobilizationGuidance),
              returnType: typeof(bool),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnShowMobilizationGuidanceChanged
          );

        /// <summary>
        /// Color is a value type, so the Orange default is stored directly; assigning Color.Orange
        /// again is not a change and does not invoke OnPolicyIconColorChanged.
        /// </summary>
        public static readonly BindableProperty PolicyIconColorProperty =
          BindableProperty.Create
          (
              defaultValue: Color.Orange,
              propertyName: nameof(PolicyIconColor),
              returnType: typeof(Color),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnPolicyIconColorChanged
          );

        public static readonly BindableProperty RunwayIconColorProperty =
          BindableProperty.Create
          (
              defaultValue: Color.Orange,
              propertyName: nameof(RunwayIconColor),
              returnType: typeof(Color),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnRunwayIconColorChanged
          );

        /// <summary>
        /// Defaults to an empty string rather than null, unlike Title and most other text
        /// properties here. As a result, OnPolicyTitleChanged also fires when null is bound,
        /// because going from empty to null counts as a change.
        /// </summary>
        public static readonly BindableProperty PolicyTitleProperty =
          BindableProperty.Create
          (
              defaultValue: "",
              propertyName: nameof(PolicyTitle),
              returnType: typeof(string),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnPolicyTitleChanged
          );

        public static readonly BindableProperty RunwayTextProperty =
         BindableProperty.Create
         (
             defaultValue: "",
             propertyName: nameof(RunwayText),
             returnType: typeof(string),
             declaringType: typeof(VAssignmentTileView),
             propertyChanged: OnRunwayTextChanged
         );

        public static readonly BindableProperty ShowDocumentProperty =
          BindableProperty.Create
          (
              defaultValue: false,
              propertyName: nameof(ShowDocument),
              returnType: typeof(bool),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnShowDocumentChanged
          );

        /// <summary>
        /// Typed string rather than a number, so a count must already be text, formatted by the
        /// binding source or a converter, before it reaches OnDocumentCountChanged.
        /// </summary>
        public static readonly BindableProperty DocumentCountProperty =
          BindableProperty.Create
          (
              propertyName: nameof(DocumentCount),
              returnType: typeof(string),
              declaringType: typeof(VAssignmentTileView),
              propertyChanged: OnDocumentCountChanged
          );

        /// <summary>
        /// With no defaultValue the initial value is null, so the first binding of any non-null
        /// string triggers OnTitleChanged, while binding null does not.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
           BindableProperty.Create
           (
               propertyName: nameof(Title),
               returnType: typeof(string),
               declaringType: typeof(VAssignmentTileView),
               propertyChanged: OnTitleChanged
           );

        public static readonly BindableProperty VesselNameProperty =
            BindableProperty.Create
            (
                propertyName: nameof(VesselName),
                returnType: typeof(string),
                declaringType: typeof(VAssignmentTileView),
                propertyChanged: OnVesselNameChanged
            );

        public static readonly BindableProperty StartDateProperty =
            BindableProperty.Create
            (
                propertyName: nameof(StartDate),
                returnType: typeof(string),
                declaringType: typeof(VAssignmentTileView),
                propertyChanged: OnStartDateChanged
            );

        /// <summary>
        /// Declared with the positional Create overload: the explicit default(string) gives null
        /// like the other text properties, and propertyChanged is passed by name because the
        /// optional parameters in between are skipped.
        /// </summary>
        public static readonly BindableProperty LocDaysProperty = BindableProperty.Create(nameof(StartDate), typeof(string), typeof(VAssignmentTileView), default(string),propertyChanged:OnLocDaysChanged);
  
        public static readonly BindableProperty RankProperty =
            BindableProperty.Create
            (
                propertyName: nameof(Rank),
                returnType: typeof(string),
                declaringType: typeof(VAssignmentTileView),
                propertyChanged: OnRankChanged
            );

        public static readonly BindableProperty TitleForDaysProperty =
            BindableProperty.Create
            (
                propertyName: nameof(TitleForDays),
                returnType: typeof(string),
                declaringType: typeof(VAssignmentTileView),
                propertyChanged: OnTitleForDaysChanged
            );

        /// <summary>
        /// Like every property registered here, Days uses the default one-way binding mode, so a
        /// value set from within the view does not flow back to the binding source.
        /// </summary>
        public static readonly BindableProperty DaysProperty =
            BindableProperty.Create
            (
                propertyName: nameof(Days),
                returnType: typeof(string),
                declaringType: typeof(VAssignmentTileView),
                propertyChanged: OnDaysChanged
            );
    }
}
