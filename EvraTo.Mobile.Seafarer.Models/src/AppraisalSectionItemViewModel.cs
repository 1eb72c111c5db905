/*
 * Bindable wrapper for one appraisal section that lets a view show or hide its questions.
 * ShowQuestion and the question list raise change events, while Title and Description are set in
 * the constructor and notify no one if changed later.
 */
using System.Collections.Generic;
using Prism.Mvvm;
namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Naming INotifyPropertyChanged again maps that interface to the PropertyChanged event
    /// declared below, so a binding that subscribes through the interface attaches there and not to
    /// the BindableBase event.
    /// </summary>
    public class AppraisalSectionItemViewModel: BindableBase,System.ComponentModel.INotifyPropertyChanged
    {
		private bool _showQuestion;
		public AppraisalSectionItemViewModel(string title,string description,bool showQuestion,List<ApprasialQuestion> appraisalSectionLists)
        {
            Title = title;
            Description = description;
            ShowQuestion = showQuestion;
            ApprasialsQuestionList = appraisalSectionLists;
        }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool ShowQuestion {
			get { return _showQuestion; }
            set
            {
                // SetProperty returns true only when the value actually differs, so this class's
                // own event fires only on a real change.
                if (SetProperty(ref _showQuestion, value))
                {
					OnPropertyChanged("ShowQuestion");
                }
            }
        }
		private List<ApprasialQuestion> apprasialsQuestionList;
		public List<ApprasialQuestion> ApprasialsQuestionList
		{
			get { return apprasialsQuestionList; }
			set { if (SetProperty(ref apprasialsQuestionList, value)) OnPropertyChanged("ApprasialsQuestionList"); }
		}
		#region INotifyPropertyChanged implementation

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e) {
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, e);
		}

		protected void OnPropertyChanged(string propertyName) {
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
