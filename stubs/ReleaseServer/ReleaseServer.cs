// Stand-in for SenseCom's release host on GitHub (API, raw files, archives): answers from a folder of releases and branches, on 127.0.0.1.
// RELEASES/releases/<tag>/release.json ({"name", "body"}) and the repository's files at that tag; RELEASES/branches/<name>/ the files of a branch.
// Zips hold <top>/Win/SenseCom_Win_Latest/: the program folder PROGRAM (but its update/), the release's or branch's own files over it,
// and SenseCom_Data/version.txt with the release's version (a branch's: from its Win/SenseCom_Win_Latest/versionInfo.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class ReleaseServer : IDisposable
{
    const string Latest = "Win/SenseCom_Win_Latest/";
    readonly HttpListener listener = new HttpListener();
    readonly string releases, program;
    public readonly string Url;

    /// <summary> ReleaseServer PORT RELEASES PROGRAM: serves until stopped. </summary>
    public static int Main(string[] args)
    {
        if (args.Length < 3 || !int.TryParse(args[0], out int port))
        {
            Console.WriteLine("usage: ReleaseServer PORT RELEASES_FOLDER PROGRAM_FOLDER");
            return 1;
        }
        using ReleaseServer server = new ReleaseServer(port, args[1], args[2], true);
        Console.WriteLine("[ReleaseServer] " + server.Url + " serving " + Path.GetFullPath(args[1]));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public ReleaseServer(int port, string releases, string program, bool verbose = false)
    {
        this.releases = Path.GetFullPath(releases);
        this.program = Path.GetFullPath(program);
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(c, verbose));
            }
        });
    }

    public void Dispose() { listener.Close(); }

    void Answer(HttpListenerContext c, bool verbose)
    {
        string[] p = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).Trim('/').Split('/');
        string rest = string.Join("/", p.Skip(4)), root = "http://" + c.Request.Url.Authority + "/";
        object json = null;
        byte[] body = null;
        try
        {
            if (p.Length > 4 && p[0] == "api" && p[1] == "repos") // api/repos/<owner>/<repo>/...
            {
                List<Dictionary<string, string>> all = Releases(root + string.Join("/", p.Take(4)) + "/zipball/");
                // Unlike GitHub, which pages this list with a page parameter and caps per_page at
                // 100, this stub ignores page and takes any per_page as the count.
                if (rest == "releases") json = all.Take(int.TryParse(c.Request.QueryString["per_page"], out int n) ? n : 30);
                else if (rest == "releases/latest") json = all.FirstOrDefault();
                else if (rest.StartsWith("releases/tags/")) json = all.Find(r => r["tag_name"] == rest.Substring(14));
                else if (rest == "branches") json = Directory.GetDirectories(Path.Combine(releases, "branches")).Select(d => new { name = Path.GetFileName(d) });
                else if (rest.StartsWith("zipball/"))
                {
                    string tag = rest.Substring(8), tree = Path.Combine(releases, "releases", tag);
                    // GitHub names the zipball's top folder after a short commit hash, while this
                    // stub uses the tag instead.
                    if (Directory.Exists(tree)) body = Zip(p[2] + "-" + p[3] + "-" + tag, tree, tag);
                }
            }
            else if (p.Length > 4 && p[0] == "raw") // raw/<owner>/<repo>/<branch>/<file>
            {
                string file = Path.Combine(releases, "branches", p[3], rest);
                if (File.Exists(file)) body = File.ReadAllBytes(file);
            }
            else if (p.Length == 6 && string.Join("/", p.Skip(2).Take(3)) == "archive/refs/heads" && p[5].EndsWith(".zip")) // <owner>/<repo>/archive/refs/heads/<branch>.zip
            {
                string branch = p[5].Substring(0, p[5].Length - 4), tree = Path.Combine(releases, "branches", branch);
                if (Directory.Exists(tree)) body = Zip(p[1] + "-" + branch, tree, BranchVersion(tree));
            }
            if (json != null) body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(json));
            c.Response.StatusCode = body != null ? 200 : 404;
            body ??= Encoding.UTF8.GetBytes("{\"message\":\"Not Found\"}");
        }
        catch (Exception e)
        {
            c.Response.StatusCode = 500;
            body = Encoding.UTF8.GetBytes(e.Message);
        }
        if (verbose) Console.WriteLine("[ReleaseServer] " + c.Request.Url.PathAndQuery + " " + c.Response.StatusCode);
        c.Response.ContentLength64 = body.Length;
        try { c.Response.OutputStream.Write(body); c.Response.Close(); }
        catch (Exception) { c.Response.Abort(); }
    }

    /// <summary> The releases, newest version first, as GitHub's API lists them. </summary>
    List<Dictionary<string, string>> Releases(string zipball)
    {
        List<Dictionary<string, string>> all = new List<Dictionary<string, string>>();
        foreach (string dir in Directory.GetDirectories(Path.Combine(releases, "releases")))
        {
            string tag = Path.GetFileName(dir), info = Path.Combine(dir, "release.json");
            using JsonDocument doc = JsonDocument.Parse(File.Exists(info) ? File.ReadAllText(info) : "{}");
            string Field(string key) { return doc.RootElement.TryGetProperty(key, out JsonElement v) ? v.GetString() : ""; }
            // Each release carries only these four fields, while GitHub's release objects also
            // hold ids, assets, authors and dates.
            all.Add(new Dictionary<string, string> { ["tag_name"] = tag, ["name"] = Field("name"), ["body"] = Field("body"), ["zipball_url"] = zipball + tag });
        }
        return all.OrderByDescending(r => Version.TryParse(r["tag_name"].TrimStart('v'), out Version v) ? v : new Version()).ToList();
    }

    static string BranchVersion(string tree)
    {
        string file = Path.Combine(tree, Latest, "versionInfo.txt");
        if (!File.Exists(file)) return null;
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
        return doc.RootElement.TryGetProperty("senseComVersion", out JsonElement v) ? v.GetString() : null;
    }

    /// <summary> TOP/ holding the tree's files, the program in TOP/Win/SenseCom_Win_Latest/ under them, and the version in its version.txt. </summary>
    byte[] Zip(string top, string tree, string version)
    {
        MemoryStream memory = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
        {
            HashSet<string> added = new HashSet<string>();
            if (!string.IsNullOrEmpty(version))
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(top + "/" + Latest + "SenseCom_Data/version.txt").Open())) w.Write(version.TrimStart('v'));
            added.Add(top + "/" + Latest + "SenseCom_Data/version.txt");
            void Add(string folder, string under, Func<string, bool> take)
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    if (take(rel) && added.Add(under + rel)) zip.CreateEntryFromFile(file, under + rel, CompressionLevel.Fastest);
                }
            }
            Add(tree, top + "/", rel => rel != "release.json");
            Add(program, top + "/" + Latest, rel => !rel.StartsWith("update/"));
        }
        return memory.ToArray();
    }
}
