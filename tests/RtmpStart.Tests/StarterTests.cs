using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class StarterTests
{
    readonly List<string> steps = new List<string>();

    string[] Run()
    {
        // Clearing first keeps steps to the latest run, and steps stays readable after Run throws.
        steps.Clear();
        Starter.Run((id, code) => steps.Add(id + "=" + code));
        return steps.ToArray();
    }

    [Fact]
    public void RunStartsEverythingThenStopServerEndsMonaServer()
    {
        string profile = Path.Combine(Machine.Fresh(), "obs-studio", "basic", "profiles", "Untitled");
        Directory.CreateDirectory(profile);
        try
        {
            Assert.Equal(new[] { "obs=written", "adb=ok", "mona=started", "studio=started" }, Run());
            Assert.Contains("\"rtmp://127.0.0.1:1935\"", File.ReadAllText(Path.Combine(profile, "service.json")));
            // The repeat run finds the URL already written while OBS runs, and both programs
            // already started.
            Assert.Equal(new[] { "obs=running_ok", "adb=ok", "mona=already", "studio=already" }, Run());

            using (var client = new TcpClient())
            {
                // Up to 51 attempts, 100 ms apart, since the new server may not be listening yet.
                for (int i = 0; !client.Connected; i++)
                {
                    try { client.Connect("127.0.0.1", 1935); }
                    catch (SocketException) { if (i == 50) throw; Thread.Sleep(100); }
                }
                string error;
                // The server sees this client's local endpoint as its remote one.
                Assert.Contains(client.Client.LocalEndPoint.ToString(), Starter.GetDevices(out error).Select(Starter.FormatDevice));
                Assert.Null(error);
            }

            Starter.StopServer();
            Assert.False(Starter.IsRunning("MonaServer"));
            string off;
            Assert.Null(Starter.GetDevices(out off));
            Assert.Equal("server_off", off);
        }
        finally { Machine.EndStandIns(); }
    }

    [Fact]
    public void RunReportsNoProfileAndMissingAdbThenThrowsWithoutMonaServer()
    {
        Machine.Fresh();
        // With only the temp folder on PATH, neither adb nor MonaServer can be found.
        Environment.SetEnvironmentVariable("PATH", Path.GetTempPath());
        try
        {
            Assert.Contains("MonaServer", Assert.Throws<Exception>(() => Run()).Message);
            // Launch threw at the mona step, so the studio step was never reached.
            Assert.Equal(new[] { "obs=no_profile", "adb=missing" }, steps);
        }
        finally { Environment.SetEnvironmentVariable("PATH", Machine.OriginalPath); }
    }
}
