// Runs a program of the build as a user does: the host in a scene, typed commands on its input, what it prints on its output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public sealed class Player : IDisposable
{
    /// <summary> The root of this source tree. </summary>
    public static readonly string Repo = FindRepo(AppContext.BaseDirectory);

    static string FindRepo(string dir) { return File.Exists(Path.Combine(dir, "SenseCom.slnx")) ? dir : FindRepo(Path.GetDirectoryName(dir)); }

    public static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary> The release-server stand-in on a free port, with the sample releases and the build's program folder. </summary>
    public static ReleaseServer Server() { return new ReleaseServer(FreePort(), Path.Combine(Repo, "stubs", "releases"), Path.Combine(Repo, "build", "SenseCom")); }

    /// <summary> HOME and XDG_CONFIG_HOME of this run, so each run has its own ZenroZa folder. </summary>
    public readonly string Home = Path.Combine(Path.GetTempPath(), "sc-test-" + Guid.NewGuid().ToString("N"));
    public string ZenroZa => Path.Combine(Home, ".config", "ZenroZa");
    public string DevicesFile => Path.Combine(Home, "devices.json");
    /// <summary> Extra environment of the run. </summary>
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();
    /// <summary> The working directory of the run (default Home), e.g. an install folder, as a player started from its shortcut has it. </summary>
    public string WorkDir;

    Process process;
    readonly StringBuilder output = new StringBuilder();
    int mark;
    volatile bool ended;

    public Player(string devicesJson = null)
    {
        Directory.CreateDirectory(Path.Combine(Home, ".config"));
        if (devicesJson != null) Devices(devicesJson);
    }

    /// <summary> Writes the devices file: the hardware as the run sees it, now. </summary>
    public void Devices(string json)
    {
        string tmp = DevicesFile + ".tmp";
        File.WriteAllText(tmp, json);
        File.Move(tmp, DevicesFile, true);
        File.SetLastWriteTimeUtc(DevicesFile, DateTime.UtcNow);
    }

    /// <summary> The stdout so far. </summary>
    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary> Starts the host in SCENE, from the program folder PROGRAM (default: beside the tests). </summary>
    public Player Start(string scene = "SenseCom_Base", string program = null, params string[] args)
    {
        program ??= AppContext.BaseDirectory;
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = WorkDir ?? Home,
        };
        info.ArgumentList.Add(Path.Combine(program, "SenseComHost.dll"));
        info.ArgumentList.Add("--scene");
        info.ArgumentList.Add(scene);
        foreach (string a in args) info.ArgumentList.Add(a);
        info.Environment["HOME"] = Home;
        info.Environment["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
        info.Environment["SGCORE_DEVICES"] = DevicesFile;
        info.Environment["TMPDIR"] = Path.Combine(Home, "tmp");
        info.Environment["PATH"] = program + ":" + Environment.GetEnvironmentVariable("PATH");
        Directory.CreateDirectory(Path.Combine(Home, "tmp"));
        foreach (var e in Env) info.Environment[e.Key] = e.Value;
        ended = false;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); else ended = true; };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return this;
    }

    /// <summary> Types a command; what it prints is looked for from here on. </summary>
    public Player Send(string command)
    {
        lock (output) mark = output.Length;
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        return this;
    }

    /// <summary> Waits until the output since the last command holds TEXT; returns that output. </summary>
    public string WaitFor(string text, double seconds = 15)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            bool done = ended; // the program, and any program it started, closed the output
            string since;
            lock (output) since = output.ToString(mark, output.Length - mark);
            if (since.Contains(text)) return since;
            if (done) break;
            Thread.Sleep(50);
        }
        Assert.Fail("Waited for '" + text + "'; the program printed:\n" + Output);
        return null;
    }

    /// <summary> The screen as the show command prints it: the window size and the active objects. </summary>
    public string Show()
    {
        Send("show");
        string since = WaitFor("window ");
        int start = since.IndexOf("window ");
        Stopwatch clock = Stopwatch.StartNew();
        while (since.IndexOf("\n\n", start) < 0 && clock.Elapsed.TotalSeconds < 5)
        {
            Thread.Sleep(20);
            lock (output) since = output.ToString(mark, output.Length - mark);
        }
        int end = since.IndexOf("\n\n", start);
        return end < 0 ? since.Substring(start) : since.Substring(start, end - start + 1);
    }

    /// <summary> Shows the screen until it holds TEXT (or, with PRESENT false, no longer holds it), for up to SECONDS; returns that screen. </summary>
    public string ShowUntil(string text, bool present = true, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        string screen = Show();
        while (screen.Contains(text) != present)
        {
            if (clock.Elapsed.TotalSeconds > seconds) Assert.Fail((present ? "The screen never showed '" : "The screen kept showing '") + text + "':\n" + screen);
            Thread.Sleep(200);
            screen = Show();
        }
        return screen;
    }

    /// <summary> Closes the input, as closing the window does, and waits for the program to end. </summary>
    public string Quit(double seconds = 15)
    {
        lock (output) mark = output.Length;
        process.StandardInput.Close();
        Assert.True(process.WaitForExit((int)(seconds * 1000)), "The program did not quit:\n" + Output);
        process.WaitForExit();
        return Output;
    }

    public void Dispose()
    {
        if (process != null && !process.HasExited) process.Kill(true);
        process?.Dispose();
        try { Directory.Delete(Home, true); } catch (IOException) { }
    }
}
