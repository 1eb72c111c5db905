// Stand-in for Prism's Prism.Services.Dialogs namespace (Prism is not served by the package registry).
// The app imports the namespace but uses none of it; this interface is what gives it a type.
namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        void OnDialogClosed();
    }
}
