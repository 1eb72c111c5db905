// Stand-in for Telerik's fixed content editing (Telerik.Windows.Documents.Fixed.Model.Editing): a block holds an
// image fitted into a box, and the editor places the block on the page at its position.
using System;
using System.IO;
using SixLabors.ImageSharp;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Size = Telerik.Documents.Primitives.Size;

namespace Telerik.Windows.Documents.Fixed.Model.Editing
{
    public class SimplePosition
    {
        public double X { get; private set; }

        public double Y { get; private set; }

        public void Translate(double offsetX, double offsetY)
        {
            X += offsetX;
            Y += offsetY;
        }
    }

    public class FixedContentEditor
    {
        private readonly RadFixedPage _page;

        public FixedContentEditor(RadFixedPage page)
        {
            _page = page;
        }

        public SimplePosition Position { get; } = new SimplePosition();

        /// <summary>Places the block's image inside a box of the given size at the current position, aligned as the block says.</summary>
        public void DrawBlock(Block block, Size size)
        {
            var x = block.HorizontalAlignment == HorizontalAlignment.Center ? (size.Width - block.ImageWidth) / 2 : 0;
            var y = block.VerticalAlignment == VerticalAlignment.Bottom ? size.Height - block.ImageHeight : 0;
            _page.Images.Add(new PlacedImage
            {
                Data = block.ImageData,
                X = Position.X + x,
                Y = Position.Y + y,
                Width = block.ImageWidth,
                Height = block.ImageHeight
            });
        }
    }

    public class Block
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        internal byte[] ImageData { get; private set; }

        internal double ImageWidth { get; private set; }

        internal double ImageHeight { get; private set; }

        /// <summary>Takes the image and scales it, keeping its proportions, to the largest size that fits the given size.</summary>
        public void InsertImage(Stream stream, Size size)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                ImageData = buffer.ToArray();
            }
            var info = Image.Identify(ImageData) ?? throw new NotSupportedException("The image format is not supported.");
            var scale = Math.Min(size.Width / info.Width, size.Height / info.Height);
            ImageWidth = info.Width * scale;
            ImageHeight = info.Height * scale;
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing.Flow
{
    public enum HorizontalAlignment
    {
        Left,
        Center
    }

    public enum VerticalAlignment
    {
        Top,
        Bottom
    }
}
