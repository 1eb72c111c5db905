/*
 * Appraisal question whose Question flag notifies bindings through SetProperty, while the text
 * fields and rating are plain properties without notification.
 */
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
	public class ApprasialQuestion:BindableBase
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string Rating { get; set; }
		public string Comment { get; set; }
		private bool _question;
		public bool Question
		{	
			get { return _question; }
			set
			{
				SetProperty(ref _question, value);
			}
		}
	}
}
