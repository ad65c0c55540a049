/*
 * Imports the native AlphaBlend function from coredll, which blends a source rectangle of one
 * device context onto another.
 */
using System;
using System.Runtime.InteropServices;

namespace GalleDor
{
    public class PlatformAPIs
    {
        [DllImport("coredll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest,
            IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction);
    }
}
