/*
 * Contract for saving a stream under a file name and extension, which returns a string, and for
 * opening a file by path and MIME type.
 */
using System.IO;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IFileDownloader
    {
        Task<string> DownloadFile(Stream stream, string fileName, string extension);
        void ShowMediaFile(string filepath, string mimeType);
    }
}
