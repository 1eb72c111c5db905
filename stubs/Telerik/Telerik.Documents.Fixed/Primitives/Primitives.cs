// Stand-in for Telerik's document primitives (Telerik.Documents.Primitives): sizes and margins in DIP.
namespace Telerik.Documents.Primitives
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public struct Thickness
    {
        /// <summary>
        /// Only a uniform margin can be built here; Telerik's Thickness also takes four separate
        /// sides.
        /// </summary>
        public Thickness(double uniformLength)
        {
            Left = Top = Right = Bottom = uniformLength;
        }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }
    }
}
