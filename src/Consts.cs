/*
 * Compile-time constants shared by the plugin: the license module id for the entry point
 * attribute, the log and error endpoints, and the release and naming values attached to log
 * events.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string SentryDsn = "https://PLACEHOLDER_KEY@sentry.example/0";

        public const string ElkUrl = "https://logs.example";

        public const string ReleaseVersion = "2.0.0.657388221";

        /// <summary>
        /// Also used as the Sentry environment name.
        /// </summary>
        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
