/*
 * Contract for image byte arrays: compressing by a percentage with a destination path, or resizing
 * to a width and height.
 */
namespace EvraTo.Mobile.Seafarer.Interface
{
   public interface IImageCompressionService
    {
        byte[] CompressImage(byte[] imageData, string destinationPath, int compressionPercentage);
        byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}
