using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The SDK stand-in and the app's settings are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ConciergeApp.Tests
{
    /// <summary>
    /// The app's settings are saved by the code under test; each run keeps them in a folder of its
    /// own, so no run reads what an earlier one left. Logging is on at every level, as in the app.
    /// </summary>
    internal static class TestSettings
    {
        [ModuleInitializer]
        internal static void isolate()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "concierge-tests-" + Guid.NewGuid().ToString("N")));
            log4net.Config.BasicConfigurator.Configure(new log4net.Appender.MemoryAppender());
        }
    }
}
