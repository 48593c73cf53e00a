// Stand-in for the error tracker's Serilog sink (Sentry.Serilog, not served): hands each log event
// on to the served Sentry SDK as an event or a breadcrumb.
using System;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        /// <summary>
        /// Left unset, both levels default to Verbose in this stub, so every log event becomes both
        /// a tracker event and a breadcrumb. Sentry.Serilog itself defaults breadcrumbs to
        /// Information and events to Error.
        /// </summary>
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }

        public LogEventLevel MinimumEventLevel { get; set; }
    }

    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception)
                {
                    Message = message,
                    Level = ToSentryLevel(logEvent.Level),
                });
            }

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(message, level: ToBreadcrumbLevel(logEvent.Level));
            }
        }

        /// <summary>
        /// Flushes the queued events and closes the SDK.
        /// </summary>
        public void Dispose()
        {
            _sdk.Dispose();
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return SentryLevel.Fatal;
                case LogEventLevel.Error: return SentryLevel.Error;
                case LogEventLevel.Warning: return SentryLevel.Warning;
                case LogEventLevel.Information: return SentryLevel.Info;
                default: return SentryLevel.Debug;
            }
        }

        private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return BreadcrumbLevel.Fatal;
                case LogEventLevel.Error: return BreadcrumbLevel.Error;
                case LogEventLevel.Warning: return BreadcrumbLevel.Warning;
                case LogEventLevel.Information: return BreadcrumbLevel.Info;
                default: return BreadcrumbLevel.Debug;
            }
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(
            this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
