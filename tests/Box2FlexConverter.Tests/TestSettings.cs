/*
 * Rebuilds the program's settings for a test: platform settings load once, then AppSettings is
 * cleared, re-initialized from the given arguments and returned.
 */
using Box2FlexConverter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Box2FlexConverter.Tests
{
    // AppSettings and the platform list are static, as the program keeps them
    internal static class TestSettings
    {
        public static AppSettings Initialize(params string[] commandLineArgs)
        {
            if (PlatformSettings.AllPlatformSettings.Count == 0)
                PlatformSettings.Initialize();
            AppSettings.Settings = null;
            AppSettings.CommandLineArgs = commandLineArgs.Length > 0 ? commandLineArgs : null;
            AppSettings.Initialize();
            // Arguments are cleared after use, so a later call without arguments starts from none.
            AppSettings.CommandLineArgs = null;
            return AppSettings.Settings;
        }
    }
}
