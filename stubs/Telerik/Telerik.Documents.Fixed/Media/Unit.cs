// Stand-in for Telerik's Unit helper (Telerik.Windows.Documents.Media): device-independent pixels are 1/96 inch.
namespace Telerik.Windows.Documents.Media
{
    public static class Unit
    {
        public static double MmToDip(double millimeters)
        {
            return millimeters * 96d / 25.4d;
        }
    }
}
