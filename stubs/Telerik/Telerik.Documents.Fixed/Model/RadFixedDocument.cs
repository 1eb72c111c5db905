// Stand-in for Telerik's fixed document model (Telerik.Windows.Documents.Fixed.Model): pages holding placed images.
using System.Collections;
using System.Collections.Generic;
using Telerik.Documents.Primitives;

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
        public PageCollection Pages { get; } = new PageCollection();
    }

    public class PageCollection : IEnumerable<RadFixedPage>
    {
        private readonly List<RadFixedPage> _pages = new List<RadFixedPage>();

        public int Count => _pages.Count;

        public RadFixedPage AddPage()
        {
            var page = new RadFixedPage();
            _pages.Add(page);
            return page;
        }

        public IEnumerator<RadFixedPage> GetEnumerator() => _pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RadFixedPage
    {
        /// <summary>Page size in DIP.</summary>
        public Size Size { get; set; }

        /// <summary>Images drawn on the page, with their place and size in DIP from the top-left corner.</summary>
        internal List<PlacedImage> Images { get; } = new List<PlacedImage>();
    }

    internal class PlacedImage
    {
        public byte[] Data;
        public double X;
        public double Y;
        public double Width;
        public double Height;
    }
}
