// Stand-in for Telerik's image editor (Telerik.XamarinForms.ImageEditor): a Xamarin.Forms Image that saves its source
// re-encoded through ImageSharp; no editing tools.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using Xamarin.Forms;

namespace Telerik.XamarinForms.ImageEditor
{
    public class RadImageEditor : Xamarin.Forms.Image
    {
        /// <summary>Writes the shown image to the stream in the given format; the quality runs from 0 to 1.</summary>
        public async Task SaveAsync(Stream stream, ImageFormat format, double quality)
        {
            using (var input = Source is FileImageSource file ? File.OpenRead(file.File) : await ((IStreamImageSource)Source).GetStreamAsync(CancellationToken.None))
            using (var image = await SixLabors.ImageSharp.Image.LoadAsync(input))
            {
                await image.SaveAsJpegAsync(stream, new JpegEncoder { Quality = (int)(quality * 100) });
            }
        }
    }

    public enum ImageFormat
    {
        Jpeg
    }
}
