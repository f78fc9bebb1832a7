// The host: does Unity's part for the scripts of src/. Starts a scene, runs the player loop and takes typed commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary> --scene NAME (default SenseCom_Base); other arguments are left for the scripts. </summary>
    public static int Main(string[] args)
    {
        int at = Array.LastIndexOf(args, "--scene");
        string scene = at >= 0 && at + 1 < args.Length ? args[at + 1] : "SenseCom_Base";

        Engine.Version = ReadVersion();
        Scenes.Register();
        if (Array.IndexOf(Engine.BuildScenes, scene) < 0)
        {
            Console.WriteLine("[Host] unknown scene " + scene);
            return 1;
        }
        Engine.LoadFirstScene(scene);
        Run(Console.In);
        Environment.Exit(0); // as a player ends, whatever threads the scripts left running
        return 0;
    }

    /// <summary> version.txt beside the program, else this build's version. </summary>
    static string ReadVersion()
    {
        string file = Path.Combine(Engine.DataPath, "version.txt");
        if (File.Exists(file)) return File.ReadAllText(file).Trim();
        string version = typeof(Program).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "1.0";
        return version.Split('+')[0];
    }

    /// <summary> The player loop: a frame about every 1/60 s; typed commands run one per frame, between frames. End of input quits as closing the window does. </summary>
    public static void Run(TextReader input)
    {
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue(null);
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double next = 0, holdUntil = 0;
        while (!Engine.HasQuit)
        {
            Engine.Frame();
            double now = clock.Elapsed.TotalSeconds;
            if (now >= holdUntil && lines.TryDequeue(out string command))
            {
                if (command == null) Application.Quit();
                else holdUntil = now + Commands.Run(command);
            }
            next += 1.0 / 60;
            double sleep = next - clock.Elapsed.TotalSeconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            else if (sleep < -0.25) next = clock.Elapsed.TotalSeconds; // fell behind: don't rush to catch up
        }
    }
}
