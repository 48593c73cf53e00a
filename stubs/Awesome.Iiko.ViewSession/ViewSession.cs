// Plain stand-in for the maker's view-session library, which is not to be had.
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
            Log.Information("View session initialized.");
        }

        public static void Shutdown()
        {
            Log.Information("View session shut down.");
        }
    }
}
