// Stand-in for Prism's Prism.Logging namespace (Prism is not served by the package registry).
// The app imports the namespace but uses none of it; this interface is what gives it a type.
namespace Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message);
    }
}
