// Plain stand-in for the loyalty integration library, which this repository does not hold:
// no loyalty logic and no server calls, only a log line for each call.
using System;
using System.Collections.Generic;
using Serilog;

namespace SailPlayPlugin
{
    public static class PluginContext
    {
        public static void Initialize()
        {
            Log.Information("Integration context initialized.");
        }
    }

    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log.Information("Integration {ProjectName} {ReleaseVersion} ({ReleaseType}) started.", projectName, releaseVersion, releaseType);
            subscriptions.Push(new Subscription());
        }

        public static void Stop()
        {
            Log.Information("Integration stopped.");
        }

        private sealed class Subscription : IDisposable
        {
            public void Dispose()
            {
                Log.Information("Integration subscription released.");
            }
        }
    }
}
