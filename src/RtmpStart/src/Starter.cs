/*
 * Prepares a local RTMP setup in four steps, each reported to onStep as an id and a result code:
 * point every OBS profile at the local URL, reverse port 1935 over adb, then start MonaServer and
 * OBS unless they already run. A failed launch throws a localized "not found" message, which ends
 * Run before the later steps. GetDevices lists client connections to the running server and
 * StopServer ends it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

internal static class Starter
{
    const string Url = "rtmp://127.0.0.1:1935";

    internal sealed class Device
    {
        public readonly IPEndPoint Remote;

        public Device(IPEndPoint remote)
        {
            Remote = remote;
        }
    }

    public static void Run(Action<string, string> onStep)
    {
        onStep("obs", PointObs());
        onStep("adb", Reverse());
        onStep("mona", Launch("MonaServer", "MonaServer", new ProcessStartInfo("MonaServer")));
        // Prefers the default OBS install under Program Files, run from its own bin folder;
        // otherwise starts "obs64" by name.
        string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "obs-studio", "bin", "64bit");
        string exe = Path.Combine(dir, "obs64.exe");
        onStep("studio", Launch("obs64", "OBS Studio", File.Exists(exe)
            ? new ProcessStartInfo(exe) { WorkingDirectory = dir }
            : new ProcessStartInfo("obs64")));
    }

    static string PointObs()
    {
        string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "obs-studio", "basic", "profiles");
        string[] profiles = Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0];
        if (profiles.Length == 0) return "no_profile";
        bool written = false;
        foreach (string profile in profiles)
        {
            string file = Path.Combine(profile, "service.json");
            // A file already holding the quoted URL is left alone; any other is overwritten whole,
            // with an empty stream key.
            if (File.Exists(file) && File.ReadAllText(file).Contains("\"" + Url + "\"")) continue;
            File.WriteAllText(file, "{\"type\":\"rtmp_custom\",\"settings\":{\"server\":\"" + Url + "\",\"key\":\"\"}}");
            written = true;
        }
        // need_restart when OBS runs and a file changed, running_ok when it runs and nothing
        // changed, otherwise written or already.
        if (IsRunning("obs64")) return written ? "need_restart" : "running_ok";
        return written ? "written" : "already";
    }

    static string Reverse()
    {
        try
        {
            // Waits with no timeout; a non-zero exit becomes no_phone, and a Win32Exception when
            // adb cannot be started becomes missing.
            using (Process adb = Process.Start(new ProcessStartInfo("adb", "reverse tcp:1935 tcp:1935") { UseShellExecute = false, CreateNoWindow = true }))
            {
                adb.WaitForExit();
                return adb.ExitCode == 0 ? "ok" : "no_phone";
            }
        }
        catch (Win32Exception) { return "missing"; }
    }

    static string Launch(string name, string title, ProcessStartInfo info)
    {
        if (IsRunning(name)) return "already";
        info.UseShellExecute = false;
        try { Process.Start(info).Dispose(); }
        catch (Win32Exception) { throw new Exception(I18n.T(title + " не найден", title + " not found")); }
        return "started";
    }

    public static bool IsRunning(string name)
    {
        // Handles are disposed at once; only the count is used.
        Process[] found = Process.GetProcessesByName(name);
        foreach (Process p in found) p.Dispose();
        return found.Length > 0;
    }

    public static Device[] GetDevices(out string error)
    {
        error = null;
        // null with server_off means MonaServer is not running; an empty array with tcp_fail means
        // listing connections threw.
        if (!IsRunning("MonaServer"))
        {
            error = "server_off";
            return null;
        }
        try
        {
            var list = new List<Device>();
            // Keeps established connections on local port 1935 and records the peer's endpoint, so
            // each device is one client connection.
            foreach (TcpConnectionInformation c in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections())
                if (c.State == TcpState.Established && c.LocalEndPoint.Port == 1935) list.Add(new Device(c.RemoteEndPoint));
            return list.ToArray();
        }
        catch (Exception)
        {
            error = "tcp_fail";
            return new Device[] { };
        }
    }

    public static string FormatDevice(Device d)
    {
        return d.Remote.ToString();
    }

    public static void StopServer()
    {
        foreach (Process p in Process.GetProcessesByName("MonaServer"))
            using (p)
            {
                p.Kill();
                // Waiting for exit lets callers see IsRunning return false right afterwards.
                p.WaitForExit();
            }
    }
}
