using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

// Serilog's Log, the Sentry SDK and PluginContext are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    public class EntryPointTests
    {
        private readonly RecordingLog _log = new RecordingLog();
        private readonly Host _host = new Host();

        /// <summary>
        /// This resets the process-wide context for every test and must come first, because the
        /// tests expect EntryPoint construction to log through it.
        /// </summary>
        public EntryPointTests()
        {
            PluginContext.Log = _log;
            PluginContext.Operations = _host;
        }

        [Fact]
        public void StartsAndStopsTheIntegrationAndViewSessionThroughTheTerminalLog()
        {
            var plugin = new EntryPoint();
            // The arguments appear in quotes because Serilog renders string property values quoted
            // in a plain rendered message.
            Assert.Equal(
                new[] { "Integration context initialized.", "View session initialized.", "Integration \"iiko-sailplay\" \"2.0.0.657388221\" (\"dev\") started." },
                _log.Calls.Select(call => call.Message));

            _log.Calls.Clear();
            plugin.Dispose();
            Assert.Equal(
                new[] { "Integration stopped.", "Integration subscription released.", "View session shut down.", "Plugin stopped." },
                _log.Calls.Select(call => call.Message));
        }

        [Fact]
        public void FailedStartIsLoggedAndDisposeStillStops()
        {
            // GetHostRestaurant now returns null. The test expects the constructor to log the
            // resulting NullReferenceException as its only call rather than throw it.
            _host.HasRestaurant = false;
            var plugin = new EntryPoint();
            var error = Assert.Single(_log.Calls);
            Assert.Equal("ErrorWithException", error.Level);
            Assert.IsType<NullReferenceException>(error.Exception);

            plugin.Dispose();
            Assert.Equal(("Info", "Plugin stopped.", (Exception)null), _log.Calls.Last());
        }

        [Fact]
        public void IikoSinkRoutesEachLevelAndRendersWithTheFormatProvider()
        {
            var exception = new InvalidOperationException("broken");
            using (var logger = new LoggerConfiguration().WriteTo.IikoSink(CultureInfo.GetCultureInfo("de-DE")).CreateLogger())
            {
                logger.Error(exception, "failed");
                logger.Error("error");
                // With de-DE the double 1.5 renders as "1,5", which shows the sink formats with
                // the provider it was given.
                logger.Information("{Amount}", 1.5);
                logger.Warning("warning");
                logger.Fatal(exception, "fatal");
            }

            Assert.Equal(
                new (string, string, Exception)[] { ("ErrorWithException", "failed", exception), ("Error", "error", null), ("Info", "1,5", null), ("Warn", "warning", null), ("ErrorWithException", "fatal", exception) },
                _log.Calls);
        }

        [Fact]
        public void DisposeReleasesSubscriptionsLastInFirstOutAndLogsAllButComFailures()
        {
            var plugin = new EntryPoint();
            // Reads the private stack by its field name, so renaming that field breaks this test.
            var subscriptions = (Stack<IDisposable>)typeof(EntryPoint)
                .GetField("subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
            var released = new List<string>();
            var failure = new Exception("broken");
            subscriptions.Push(new Subscription(() => released.Add("first")));
            subscriptions.Push(new Subscription(() => throw failure));
            // Release pops in the order last, COM failure, generic failure, first. The test
            // expects release to go on past each throw and only the non-COM failure to be logged.
            subscriptions.Push(new Subscription(() => throw new InvalidComObjectException()));
            subscriptions.Push(new Subscription(() => released.Add("last")));

            plugin.Dispose();
            Assert.Equal(new[] { "last", "first" }, released);
            Assert.Equal(("ErrorWithException", "broken", failure), Assert.Single(_log.Calls, call => call.Level.StartsWith("Error")));
        }

        [Fact]
        public void WarningsBecomeTrackerEventsAndInformationDoesNot()
        {
            using (new EntryPoint())
            {
                // Information must leave LastEventId unchanged while Warning must change it, so
                // the tracker's event threshold lies above Information and at or below Warning.
                var before = SentrySdk.LastEventId;
                Log.Information("information");
                Assert.Equal(before, SentrySdk.LastEventId);

                Log.Warning("warning");
                Assert.NotEqual(before, SentrySdk.LastEventId);
            }
        }

        private sealed class RecordingLog : ILog
        {
            public List<(string Level, string Message, Exception Exception)> Calls { get; } = new List<(string, string, Exception)>();

            public void Info(string message) => Calls.Add(("Info", message, null));

            public void Warn(string message) => Calls.Add(("Warn", message, null));

            public void Error(string message) => Calls.Add(("Error", message, null));

            /// <summary>
            /// The separate tag lets assertions tell the exception overload apart from plain Error.
            /// </summary>
            public void Error(string message, Exception exception) => Calls.Add(("ErrorWithException", message, exception));
        }

        /// <summary>
        /// One object serves as host, terminal and restaurant, so both report the name "Till 1".
        /// Setting HasRestaurant to false makes the host report no restaurant.
        /// </summary>
        private sealed class Host : IOperationService, ITerminal, IRestaurant
        {
            public bool HasRestaurant { get; set; } = true;

            public Guid Id { get; } = Guid.NewGuid();

            public string Name => "Till 1";

            public string DepartmentCode => "D-01";

            public ITerminal GetHostTerminal() => this;

            public IRestaurant GetHostRestaurant() => HasRestaurant ? this : null;
        }

        private sealed class Subscription : IDisposable
        {
            private readonly Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            /// <summary>
            /// Runs the given action, so a test can make a release throw.
            /// </summary>
            public void Dispose() => _dispose();
        }
    }
}
