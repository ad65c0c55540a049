// Stand-in for the PocketPCUtitlity device library (backlight control, serial GPS reader and
// NMEA parser). HomeForm only declares fields of these types, so they hold nothing.
namespace PocketPCUtitlity
{
    public class Backlight
    {
    }

    public class reader
    {
    }

    public class Parser
    {
    }
}
