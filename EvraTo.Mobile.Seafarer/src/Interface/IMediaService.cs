/*
 * Contract for starting a gallery pick with a count limit and a multi-select flag, taking a camera
 * photo, or picking a PDF file.
 */
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Interface
{
   public interface IMediaService
    {
        Task OpenGallery(int maxCount, bool isSelectmultiple);
        Task TakePhoto();
        Task PickPdfFile();
    }
}
