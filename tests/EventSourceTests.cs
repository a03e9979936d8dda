/*
 * Runs the CreateEventLogSource program's entry point by reflection against a throwaway event log
 * store. It checks that the program registers the Plus.EverDrv source under the Application log,
 * and that a second run fails with ArgumentException. The store and the environment variable are
 * removed afterwards, even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

// The tests set process environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plus.EverDrv.Tests
{
    public class EventSourceTests
    {
        [Fact]
        public void Program_registers_the_source_under_Application_once()
        {
            string store = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Points the event log at a local store in the random temp folder, so the registration
            // stays out of the machine's real logs.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                MethodInfo main = Assembly.Load("CreateEventLogSource").EntryPoint;
                main.Invoke(null, new object[] { new string[0] });
                Assert.True(EventLog.SourceExists("Plus.EverDrv"));
                Assert.Equal("Application", EventLog.LogNameFromSourceName("Plus.EverDrv", "."));

                // Reflection wraps whatever Main throws in TargetInvocationException, so the
                // ArgumentException from registering the same source twice is checked as the inner
                // exception.
                var e = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new string[0] }));
                Assert.IsType<ArgumentException>(e.InnerException);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                Directory.Delete(store, true);
            }
        }
    }
}
