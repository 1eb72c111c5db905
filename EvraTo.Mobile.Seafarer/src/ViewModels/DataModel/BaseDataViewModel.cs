using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    /// <summary>
    /// Custom Base viewmodel
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class BaseDataViewModel<TEntity> : BindableBase
    {
        /// <summary>
        /// Private setter: the wrapped model is fixed once the wrapper is built.
        /// </summary>
        public TEntity Entity { get; private set; }
        /// <summary>
        /// Parameterized constructor which assigns the model to the local property
        /// </summary>
        /// <param name="entity">Expects the model of type TEntity</param>
        public BaseDataViewModel(TEntity entity)
        {
            Entity = entity;
        }
    }
}
