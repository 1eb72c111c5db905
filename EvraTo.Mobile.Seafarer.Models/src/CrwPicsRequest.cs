/*
 * Carries one image upload: its file name, file type and the image content as Base64 text.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class CrwPicsRequest
    {
        public string FileName { get; set; }
        public string Base64Image { get; set; }
        public string FileType { get; set; }
    }
}
