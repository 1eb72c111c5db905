/*
 * Bindable record of a briefing: who gave it, their rank fields, notes, the briefing date, an
 * office flag, and created and updated audit fields. Every property stores into its backing field
 * through SetProperty, which raises PropertyChanged only when the new value differs, so a bound
 * view refreshes just the fields that changed.
 */
using System;
using Prism.Mvvm;
namespace EvraTo.Mobile.Seafarer.Models
{
	public class BriefDetail :BindableBase
	{
		/// <summary>
		/// Nullable, so the flag can be left unset as well as being true or false.
		/// </summary>
		private bool? _isAddedInOffice;
		public bool? IsAddedInOffice
		{
			get { return _isAddedInOffice; }
			set { SetProperty(ref _isAddedInOffice, value); }
		}

		private string _breifingByName;
		public string BreifingByName
		{
			get { return _breifingByName; }
			set { SetProperty(ref _breifingByName, value); }
		}

		private string _cRW_ID_BreifingBy;
		public string CRW_ID_BreifingBy
		{
			get { return _cRW_ID_BreifingBy; }
			set { SetProperty(ref _cRW_ID_BreifingBy, value); }
		}

		private string _notes;
		public string Notes
		{
			get { return _notes; }
			set { SetProperty(ref _notes, value); }
		}

		/// <summary>
		/// Unlike the dates in the appraisal models, the dates here are nullable, so an unset date
		/// stays null rather than becoming DateTime.MinValue.
		/// </summary>
		private DateTime? _breifingDate;
		public DateTime? BreifingDate
		{
			get { return _breifingDate; }
			set { SetProperty(ref _breifingDate, value); }
		}

		private string _rNK_ID_BriefingBy;
		public string RNK_ID_BriefingBy
		{
			get { return _rNK_ID_BriefingBy; }
			set { SetProperty(ref _rNK_ID_BriefingBy, value); }
		}

		private string _createdBy;
		public string CreatedBy
		{
			get { return _createdBy; }
			set { SetProperty(ref _createdBy, value); }
		}

		private DateTime? _createdOn;
		public DateTime? CreatedOn
		{
			get { return _createdOn; }
			set { SetProperty(ref _createdOn, value); }
		}

		private DateTime? _updatedOn;
		public DateTime? UpdatedOn
		{
			get { return _updatedOn; }
			set { SetProperty(ref _updatedOn, value); }
		}

		private string _updatedBy;
		public string UpdatedBy
		{
			get { return _updatedBy; }
			set { SetProperty(ref _updatedBy, value); }
		}

		private string _rNK_Description_BreifingBy;
		public string RNK_Description_BreifingBy
		{
			get { return _rNK_Description_BreifingBy; }
			set { SetProperty(ref _rNK_Description_BreifingBy, value); }
		}
	}
}
