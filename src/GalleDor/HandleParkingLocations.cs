/*
 * Declares an empty class with no fields or methods of its own.
 */
using System;

namespace GalleDor
{
    public class HandleParkingLocations
    {
    }
}
