using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Points ApplicationData (XDG_CONFIG_HOME under Mono) at a new temp folder and puts the stand-ins first on PATH.
static class Machine
{
    /// <summary>
    /// Captured once, when the class first loads, so tests can restore it.
    /// </summary>
    public static readonly string OriginalPath = Environment.GetEnvironmentVariable("PATH");

    public static string Fresh([CallerFilePath] string source = null)
    {
        // From tests/RtmpStart.Tests up two levels to the repository root, then into stubs.
        string stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs"));
        string appData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        // ':' is the Unix PATH separator.
        Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "bin") + ":" + stubs + ":" + OriginalPath);
        return appData;
    }

    public static void EndStandIns()
    {
        foreach (Process p in Process.GetProcessesByName("MonaServer").Concat(Process.GetProcessesByName("obs64")))
            using (p) { p.Kill(); p.WaitForExit(); }
    }
}
