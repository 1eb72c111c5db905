/*
 * Faq holds one question and answer pair for display. Its icon glyph and answer visibility go
 * through Prism's SetProperty, so a bound view refreshes when they are toggled, while Question and
 * Answer are plain auto-properties that raise no change event. SeafarerQuestionAndAnswer wraps the
 * list of them.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class Faq : BindableBase
    {
        public string Question { get; set; }
        public string Answer { get; set; }

        /// <summary>
        /// Starts as a fixed glyph character. SetProperty raises PropertyChanged only when the new
        /// value differs from the current one.
        /// </summary>
        private string _iconStyle = "\uF107";
        public string IconStyle
        {
            get => _iconStyle;
            set
            {
                SetProperty(ref _iconStyle, value);
            }
        }

        bool _isAnswerVisible;
        public bool IsAnswerVisible
        {
            get => _isAnswerVisible;
            set
            {
                SetProperty(ref _isAnswerVisible, value);
            }
        }


    }


    public class SeafarerQuestionAndAnswer: BindableBase
    {
        public SeafarerQuestionAndAnswer()
        {
            // The list starts empty rather than null. Adding items to it raises no change event;
            // only assigning a new list through the setter does.
            this.Faqs = new List<Faq>();
        }
        List<Faq> _Faqs;
        public List<Faq> Faqs
        {
            get { return _Faqs; }
            set { SetProperty(ref _Faqs, value); }
        }
    }
}
