/*
 * Declares shared interop types. These are a GPS service state enum, event-handler delegates for
 * location and device-state changes, time structs laid out like Win32 SYSTEMTIME and FILETIME, and
 * fix enums. It also declares byte-sized blend enums and a BlendFunction struct shaped like the
 * GDI BLENDFUNCTION parameter to AlphaBlend.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// This enum sits in the global namespace, so code in any namespace can use it without a using
/// directive.
/// </summary>
public enum GpsServiceState
{
    Off = 0,
    On = 1,
    StartingUp = 2,
    ShuttingDown = 3,
    Unloading = 4,
    Uninitialized = 5,
    Unknown = -1
}

namespace GalleDor
{
    #region Structs, enums and delegates
    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
    public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);


    /// <summary>
    /// The eight 16-bit fields follow SYSTEMTIME's order, from year down to millisecond. Reordering
    /// them would change the native layout.
    /// </summary>
    internal struct SystemTime
    {
        internal short year;
        internal short month;
        internal short dayOfWeek;
        internal short day;
        internal short hour;
        internal short minute;
        internal short second;
        internal short millisecond;
    } 

    /// <summary>
    /// These are the low and high 32-bit halves of a FILETIME tick count, in that order.
    /// </summary>
    internal struct FileTime
    {
        private int dwLowDateTime;
        private int dwHighDateTime;
    }

    internal enum FixQuality
    {
        Unknown = 0,
        Gps = 1,
        DGps = 2
    }

    internal enum FixSelection
    {
        Unknown = 0,
        Auto = 1,
        Manual = 2
    }

    internal enum FixType
    {
        Unknown = 0,
        XyD = 1,
        XyzD = 2
    }
    #endregion

    #region PNGControl imports

    #region structs and enums

    public enum BlendOperation : byte { AC_SRC_OVER = 0x00 };
    public enum SourceConstantAlpha : byte { Transparent = 0x00, Opaque = 0xFF };
    public enum AlphaFormat : byte { AC_SRC_ALPHA = 0x01 };
    public enum BlendFlags : byte { Zero = 0x00 };

    /// <summary>
    /// Sequential layout keeps the four bytes in declared order, so the struct is four bytes long.
    /// The fields are plain bytes, so the enum values above must be cast when filling them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }
    #endregion

    
    #endregion
}
