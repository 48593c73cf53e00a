/*
 * Hosts the plugin in the front terminal. The constructor configures Serilog (HTTP, Sentry and
 * terminal-log sinks), initializes the view session, then starts the SailPlay plugin, handing it
 * the subscription stack. Dispose undoes this: it stops the plugin, disposes the subscriptions
 * newest first, shuts down the view session, and flushes the logger last. Each shutdown step
 * catches its own exceptions, so one failure does not skip the steps after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Microsoft.Extensions.Configuration;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.Http;
using static Plugin.Consts;

namespace Plugin
{
    [PluginLicenseModuleId(PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Passed to SailPlayPlugin.Plugin.Run; Dispose pops and disposes whatever it holds, so
        /// later entries are released before earlier ones.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            try
            {
                // Runs first so Serilog events from the view session and plugin startup reach the
                // configured sinks instead of the default silent logger.
                InitializeComponents();

                ViewSession.Initialize();

                SailPlayPlugin.Plugin.Run(subscriptions, ProjectName, ReleaseType, ReleaseVersion);
            }
            catch (Exception e)
            {
                // Logs straight to the terminal log because Serilog may not be configured if
                // InitializeLogger was what failed; the exception is not rethrown, and the steps
                // after the failing one do not run.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();

            SailPlayPlugin.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty(nameof(ProjectName), ProjectName)
                .Enrich.WithProperty(nameof(SourceName), SourceName)
                .Enrich.WithProperty(nameof(ReleaseVersion), ReleaseVersion)
                .Enrich.WithProperty(nameof(ReleaseType), ReleaseType)
                .WriteTo.Http(ElkUrl, queueLimitBytes: null)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.Environment = ReleaseType;
                    item.Release = ReleaseVersion;
                    // Only Warning and above become Sentry breadcrumbs or events; Information
                    // still reaches the HTTP and terminal sinks.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Warning;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add(nameof(ProjectName), ProjectName);
                    item.DefaultTags.Add(nameof(SourceName), SourceName);
                    item.DefaultTags.Add(nameof(ReleaseVersion), ReleaseVersion);
                    item.DefaultTags.Add(nameof(ReleaseType), ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Tags Sentry events with the host terminal's id and name and the restaurant's name and
        /// department code.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        public void Dispose()
        {
            try
            {
                // The plugin is stopped before its subscriptions are disposed.
                SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                // при реквесте из другого ПУО COM будет недоступен
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Pop removes each entry before Dispose runs, so a subscription that throws is dropped
            // and the loop moves on instead of retrying it.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    // при реквесте из другого ПУО COM будет недоступен
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes queued HTTP and Sentry events; the stop message goes to the terminal log
            // directly because Serilog is closed by then.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
