/*
 * Wraps a Currency model in the bindable base view model, unchanged.
 */
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public class CurrencyViewModel : BaseDataViewModel<Currency>
    {
        public CurrencyViewModel(Currency entity) : base(entity) { }
    }
}
