// Tests of software updates: the release check, the update popup, the SoftwareUpdate screen and the updater, against the release-server stand-in.
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xunit;

public class SoftwareUpdateTests
{
    static readonly string Build = Path.Combine(Player.Repo, "build", "SenseCom");
    const string MenuBubble = "\n  updatesBubbleElement\n    Image: Image UpdateBubble", SettingsBubble = "\n    updatesBubbleElement\n      Image: Image UpdateBubble";

    /// <summary> A run in a copy of the install folder (WorkDir), with its release host at URL. </summary>
    static Player Install(string url)
    {
        Player p = new Player();
        p.WorkDir = Path.Combine(p.Home, "SenseCom");
        Copy(Build, p.WorkDir);
        p.Env["SENSECOM_RELEASE_SERVER"] = url;
        return p;
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    static Player StartSenseCom(Player p) { return p.Start("SenseCom_Base", Path.Combine(p.WorkDir, "SenseCom_Data")); }

    static string Read(Player p, string file) { return File.ReadAllText(Path.Combine(p.WorkDir, file)); }

    /// <summary> The updater reads the same input until it quits, 2.5 s after relaunching SenseCom: waits for that and for the relaunched SenseCom. </summary>
    static void WaitForRelaunch(Player p)
    {
        p.WaitFor("Thank you for updating", 30);
        Thread.Sleep(3500);
        p.Send("scene");
        p.WaitFor("scene SenseCom_Base");
    }

    static void OpenSettings(Player p)
    {
        p.Send("click menuButton");
        p.Send("click settingsButton");
        p.Send("wait 0.5");
    }

    [Fact]
    public void UpdateShowsInMenuSettingsAndPopup_SnoozeHides_DontRemindStaysAway()
    {
        using ReleaseServer server = Player.Server();
        using Player p = Install(server.Url);
        StartSenseCom(p);
        Assert.Contains(MenuBubble, p.ShowUntil("A new version of SenseCom is available."));
        p.Send("click dismissBtn");
        OpenSettings(p);
        string screen = p.Show();
        Assert.DoesNotContain("swPopup", screen);
        Assert.Contains("swVersionText: Text \"1.9.0\"", screen);
        Assert.Contains(SettingsBubble, screen);
        p.Quit();

        StartSenseCom(p);
        p.ShowUntil("noRemindBtn");
        p.Send("click noRemindBtn");
        p.Send("click confirmNoRemindBtn");
        p.Quit();
        Assert.Contains("\"dismissedVersion\": \"v1.9.2\"", File.ReadAllText(Path.Combine(p.ZenroZa, "Cache", "SenseComVars.ini")));

        StartSenseCom(p);
        Assert.DoesNotContain("swPopup", p.ShowUntil(MenuBubble));
        p.Quit();
    }

    [Fact]
    public void SoftwareUpdateScreenInstallsAChosenReleaseThroughTheUpdater()
    {
        using ReleaseServer server = Player.Server();
        using Player p = Install(server.Url);
        StartSenseCom(p);
        p.ShowUntil(MenuBubble);
        OpenSettings(p);
        p.Send("click softwareUpdateBtn");
        string screen = p.ShowUntil("releaseTextElement: Text \"A new SenseCom update is available:\\nSenseCom v1.9.2\"");
        Assert.Contains("installBtn: Button", screen);
        p.Send("click specificBtn");
        p.Send("set versionDropDown SenseCom v1.9.1");
        Assert.Contains("versionDropDown: Dropdown 1 \"SenseCom v1.9.1\"", p.Show());
        string updater = Path.Combine(p.WorkDir, "update", "sensecom-update.exe");
        File.Move(updater, updater + ".away"); // without its updater, SenseCom stays open
        p.Send("click installSpecificBtn");
        p.WaitFor("[Error] Executable not found");
        Assert.Contains("installSpecificBtn: Button", p.Show());
        File.Move(updater + ".away", updater);
        p.Send("click installSpecificBtn");
        string log = p.WaitFor("to version v1.9.1"); // the updater begins once SenseCom has quit
        Assert.Contains("First time quitting", log);
        Assert.Matches("Parsed mode = 0, tag = \"v1.9.1\", parentPID = \"[1-9][0-9]*\", path = \"" + p.WorkDir + "/SenseCom_Data/..\", branch = \"main\"", log);
        p.Quit();
    }

    [Fact]
    public void UpdaterReplacesTheInstallKeepsUpdateAndRelaunchesSenseComUpToDate()
    {
        using ReleaseServer server = Player.Server();
        using Player p = Install(server.Url);
        File.WriteAllText(Path.Combine(p.WorkDir, "update", "kept.txt"), "");
        StartSenseCom(p);
        p.ShowUntil("swPopup");
        p.Send("click swPopup/installBtn");
        WaitForRelaunch(p);
        OpenSettings(p);
        Assert.Contains("swVersionText: Text \"1.9.2\"", p.ShowUntil("softwareUpdateBtn: Button\n"));
        p.Send("click softwareUpdateBtn");
        p.ShowUntil("You are running the latest SenseCom version:\\nSenseCom v1.9.2");
        p.Send("click backBtn");
        p.Send("wait 0.3");
        string screen = p.Show();
        Assert.DoesNotContain("updatesBubbleElement", screen);
        Assert.DoesNotContain("swPopup", screen);
        p.Quit();
        Assert.Matches("\"senseComVersion\": \"v1.9.2\",\\s*\"branchName\": \"main\"", Read(p, "versionInfo.txt"));
        Assert.Equal("1.9.2", Read(p, "SenseCom_Data/version.txt"));
        Assert.Contains("SenseCom v1.9.2", Read(p, "ReleaseNotes.txt"));
        Assert.True(File.Exists(Path.Combine(p.WorkDir, "update", "kept.txt")));
    }

    [Fact]
    public void WithABranchChosenInSettingsTheUpdaterInstallsItsArchive()
    {
        using ReleaseServer server = Player.Server();
        using Player p = Install(server.Url);
        StartSenseCom(p);
        p.ShowUntil(MenuBubble);
        OpenSettings(p);
        p.Send("set branchDropDown beta");
        p.Send("click softwareUpdateBtn");
        p.ShowUntil("A new SenseCom update is available:\\nbeta v1.10.0");
        p.Quit();

        StartSenseCom(p);
        p.ShowUntil("swPopup");
        p.Send("click swPopup/installBtn");
        WaitForRelaunch(p);
        Assert.Contains("Parsed mode = 1, tag = \"\"", p.Output);
        Assert.Contains("/Gartatix/SenseCom/archive/refs/heads/beta.zip", p.Output);
        p.Quit();
        Assert.Matches("\"senseComVersion\": \"1.10.0\",\\s*\"branchName\": \"beta\"", Read(p, "versionInfo.txt"));
        Assert.Equal("1.10.0", Read(p, "SenseCom_Data/version.txt"));
    }

    [Fact]
    public void ABranchWithoutAVersionFileHasNoReleaseToInstall()
    {
        using Player p = Install(null);
        string releases = Path.Combine(p.Home, "releases");
        Copy(Path.Combine(Player.Repo, "stubs", "releases"), releases);
        Directory.CreateDirectory(Path.Combine(releases, "branches", "nightly"));
        using ReleaseServer server = new ReleaseServer(Player.FreePort(), releases, Build);
        p.Env["SENSECOM_RELEASE_SERVER"] = server.Url;
        StartSenseCom(p);
        p.ShowUntil(MenuBubble);
        OpenSettings(p);
        p.Send("set branchDropDown nightly");
        p.Send("click softwareUpdateBtn");
        Assert.DoesNotContain("installBtn", p.ShowUntil("No latest release could be dowloaded from nightly"));
        p.Quit();
        Assert.DoesNotContain("[Exception]", p.Output);
    }

    [Fact]
    public void WithTheServerDownChecksFailQuietlyAndTheUpdaterLeavesTheInstallAsItWas()
    {
        using Player p = Install("http://127.0.0.1:" + Player.FreePort() + "/");
        File.WriteAllText(Path.Combine(p.WorkDir, "versionInfo.txt"), "broken"); // written again at start
        StartSenseCom(p).WaitFor("[Error] Error retireving branches: Cannot connect to destination host");
        string screen = p.Show();
        Assert.DoesNotContain("swPopup", screen);
        Assert.DoesNotContain("updatesBubbleElement", screen);
        p.Quit();

        p.Start("SenseComUpdater_Standalone", Path.Combine(p.WorkDir, "update", "sensecom-update_Data"), "--mode", "1", "--branch", "beta", "--path", p.WorkDir);
        p.WaitFor("Update not applied");
        Assert.Contains("Could not download", p.Output);
        Assert.Contains("instrTxtElement: Text \"Something went wrong while downloading / extracting. Update not applied\"", p.Show());
        p.Quit();
        Assert.Contains("v1.9.0", Read(p, "versionInfo.txt"));
        Assert.DoesNotContain("[Exception]", p.Output);

        string archives = Path.Combine(p.Home, "host", "Gartatix", "SenseCom", "archive", "refs", "heads"); // a branch archive of another layout
        Directory.CreateDirectory(archives);
        using (ZipArchive zip = ZipFile.Open(Path.Combine(archives, "beta.zip"), ZipArchiveMode.Create)) zip.CreateEntry("SenseCom-beta/README.md");
        p.Env["SENSECOM_RELEASE_SERVER"] = "file://" + Path.Combine(p.Home, "host");
        p.Start("SenseComUpdater_Standalone", Path.Combine(p.WorkDir, "update", "sensecom-update_Data"), "--mode", "1", "--branch", "beta", "--path", p.WorkDir);
        p.WaitFor("Update not applied");
        p.Quit();
        Assert.True(File.Exists(Path.Combine(p.WorkDir, "SenseCom.exe")));
    }
}
