// Stand-in for Microsoft.WindowsCE.Forms of the .NET Compact Framework. HomeForm and
// ParkingReporterTask import the namespace but call nothing from it.
namespace Microsoft.WindowsCE.Forms
{
    internal static class WindowsCEForms
    {
    }
}
