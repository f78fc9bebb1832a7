// Tests of the troubleshooting screens for connections, Nova and Nova 2, reached from the main window as a user does.
using System.IO;
using Xunit;

/// <summary>
/// Drives the connections, Nova and Nova 2 troubleshooting screens through a Player built from JSON
/// device lists that the Nova and Devices helpers and the Nova2 constant assemble. Screen polls the
/// dump for up to 15 seconds until the expected text appears, so assertions do not race the UI
/// after a click or a Devices swap. Report clicks the log button, checks that the explorer line and
/// the on-screen message name the single file in Logs, and returns its text. Tests reach the
/// screens from the main window's menus, or by starting a scene directly.
/// </summary>
public class TroubleshootTests
{
    /// <summary>
    /// MORE is spliced in just before the closing brace, so it must begin with a comma, as in
    /// ,"connected":false.
    /// </summary>
    static string Nova(string id, string hand, string port, string more = "")
    {
        return "{\"kind\":\"Nova\",\"id\":\"" + id + "\",\"hand\":\"" + hand + "\",\"firmware\":\"v4.7\",\"connection\":\"Bluetooth serial\",\"port\":\"" + port
            + "\",\"battery\":0.7,\"packetsPerSecond\":58,\"sensors\":[1180,905,720,655,610]" + more + "}";
    }

    /// <summary>
    /// Identified by a BLE address rather than a port; the report gives its id as the location.
    /// </summary>
    const string Nova2 = "{\"kind\":\"Nova 2\",\"id\":\"NOVA-2-R-0001\",\"hand\":\"right\",\"firmware\":\"v2.1.0\",\"connection\":\"BLE\",\"address\":\"E8:6B:EA:12:34:01\",\"paired\":true}";

    /// <summary>
    /// With no arguments this yields an empty devices array, used to simulate every glove
    /// unplugged.
    /// </summary>
    static string Devices(params string[] devices) { return "{\"devices\":[" + string.Join(",", devices) + "]}"; }

    /// <summary> The screen, once it holds TEXT. </summary>
    static string Screen(Player p, string text) { return p.ShowUntil(text, seconds: 15); }

    /// <summary> Generate Report on the last step: the file manager shows the report of ID, which is returned. </summary>
    static string Report(Player p, string id)
    {
        p.Send("click locateLogsButton");
        string shown = p.WaitFor("[explorer] /select,");
        // Searches only the Logs folder itself, not its subfolders.
        string[] logs = Directory.GetFiles(Path.Combine(p.ZenroZa, "Logs"), "TS-" + id + "-*.log");
        Assert.Single(logs);
        // The explorer line must contain the full path of that single report.
        Assert.Contains(logs[0], shown);
        Assert.Contains("Log saved as " + Path.GetFileName(logs[0]), p.Show());
        return File.ReadAllText(logs[0]);
    }

    [Fact]
    public void ConnectionsAreListedWithDuplicatesAndRetried()
    {
        using Player p = new Player(Devices(Nova("NOVA-L-0001", "left", "COM5"), Nova("NOVA-R-0002", "right", "COM5", ",\"connected\":false")));
        p.Start();
        Screen(p, "NOVA-L-0001");
        p.Send("click menuButton");
        p.Send("click connectionsButton");
        string screen = Screen(p, "There are 2 connections available on this system.");
        Assert.Contains("Your system is ready to receive ZenroZa connections.", screen);
        Assert.Contains("duplicate address on your system (COM5)", screen);
        Assert.Contains("COM5 (BT): Connected - Nova1 - Active", screen);
        Assert.Contains("COM5 (BT): Disconnected", screen);

        // Dropping the second Nova must clear the warning and switch to singular wording without
        // any click.
        p.Devices(Devices(Nova("NOVA-L-0001", "left", "COM5")));
        screen = Screen(p, "There is 1 connection available");
        Assert.DoesNotContain("duplicate", screen);

        p.Devices(Devices());
        // With no devices left, Retry shows the no-connections message and the retry button stays
        // on screen.
        p.Send("click retryBtn");
        screen = Screen(p, "We are not detecting any ZenroZa connections");
        Assert.Contains("retryBtn: Button", screen);
        p.Send("click backBtn");
        p.Send("scene");
        p.WaitFor("scene SenseCom_Base");
    }

    [Fact]
    public void NovaChosenInTheMainWindowIsTestedStepByStep()
    {
        // Kept in a variable so that only this glove's sensor values can be replaced later.
        string chosen = Nova("NOVA-R-0002", "right", "COM6");
        using Player p = new Player(Devices(Nova("NOVA-L-0001", "left", "COM5"), chosen, Nova("NOVA-L-0003", "left", "COM7", ",\"connected\":false")));
        p.Start();
        Screen(p, "NOVA-R-0002");
        p.Send("click NOVA-R-0002/rightClickAltBtn");
        p.Send("click troubleshootBtn");
        p.WaitFor("[Device NOVA-R-0002] reset calibration");
        string screen = Screen(p, "titleText: Text \"NOVA-R-0002: Sensor Output\"");
        Assert.Contains("Thumb Abd", screen);
        Assert.Contains("Ring Flex", screen);
        // With the starting values no checkMark is shown; after the values are raised, the slider
        // reads 1 and a checkMark appears.
        Assert.DoesNotContain("checkMark", screen);

        // Raises only the chosen glove's five values and keeps the other two Novas unchanged; 1205
        // is the new second value.
        p.Devices(Devices(Nova("NOVA-L-0001", "left", "COM5"), chosen.Replace("1180,905,720,655,610", "1400,1205,1020,955,910"),
            Nova("NOVA-L-0003", "left", "COM7", ",\"connected\":false")));
        screen = Screen(p, "currValText: Text \"1205\"");
        Assert.Contains("valueSlider: Slider 1 [0..1]\n      checkMark: Image checkMark", screen);
        p.Send("click resetCalBtn");
        p.WaitFor("[Device NOVA-R-0002] reset calibration");

        p.Send("key RightArrow");
        p.WaitFor("[Device NOVA-R-0002] stop haptics");
        screen = Screen(p, "NOVA-R-0002: Vibration");
        Assert.Contains("vibrationButtons[0]: Button\n      Text: Text \"Thumb\"", screen);
        p.Send("click vibrationButtons[2]");
        // On a Nova, vibrationButtons[2] is the wrist, pulsed for 0.2s at 80Hz.
        p.WaitFor("[Device NOVA-R-0002] waveform amp 1 dur 0.2s 80Hz on Wrist");
        p.Send("click testAllButton");
        // The text WaitFor returns when Index arrives must already hold the Thumb pulse, which
        // fixes the order.
        Assert.Contains("on Thumb", p.WaitFor("on Index"));
        p.WaitFor("on Wrist");

        p.Send("click nextBtn");
        p.WaitFor("[Device NOVA-R-0002] stop vibrations");
        screen = Screen(p, "NOVA-R-0002: Connection");
        Assert.Contains("NOVA-R-0002 connected to COM6\\nReceiving 58 sensor packets / s", screen);
        // Of the two other Novas, only one counts as interfering.
        Assert.Contains("There is one connection interfering with your Nova Glove.", screen);

        p.Send("click nextBtn");
        Screen(p, "NOVA-R-0002: Contact Support");
        string report = Report(p, "NOVA-R-0002");
        Assert.Contains("Troubleshooting NOVA-R-0002: Nova1 connected via Bluetooth at COM6 running firmware v4.7", report);
        // The report also carries the device as serialized fields, including DeviceID.
        Assert.Contains("\"DeviceID\":\"NOVA-R-0002\"", report);
        p.Send("click websiteButton");
        p.WaitFor("[OpenURL] https://www.vendor.example/support/");
        p.Send("click sgDocsBtn");
        p.WaitFor("[OpenURL] https://docs.vendor.example/trouble-shooting");
        p.Send("click backBtn");
        p.Send("scene");
        p.WaitFor("scene SenseCom_Base");
    }

    [Fact]
    public void Nova2FromDetailsSqueezesAndVibrates()
    {
        using Player p = new Player(Devices(Nova2));
        p.Start();
        Screen(p, "NOVA-2-R-0001");
        p.Send("click NOVA-2-R-0001/rightClickAltBtn");
        p.Send("click detailBtn");
        // Diagnostics is reached through the details panel rather than the context menu's
        // troubleshoot button.
        p.Send("click diagnosticsBtn");
        p.WaitFor("[Device NOVA-2-R-0001] reset calibration");
        Assert.Contains("Index Dist", Screen(p, "NOVA-2-R-0001: Sensor Output"));

        p.Send("key RightArrow");
        // The squeeze slider starts at 0 on a 0 to 100 range.
        Assert.Contains("strapSlider\n      slider: Slider 0 [0..100]", Screen(p, "NOVA-2-R-0001: Squeeze"));
        // The slider value is sent as a squeeze percent; Space and the toggle drive 100%, Off
        // drives 0%, and leaving the step releases to 0%.
        p.Send("set strapSlider/slider 40");
        p.WaitFor("[Device NOVA-2-R-0001] squeeze 40%");
        p.Send("key Space");
        p.WaitFor("[Device NOVA-2-R-0001] squeeze 100%");
        p.Send("click offButton");
        p.WaitFor("[Device NOVA-2-R-0001] squeeze 0%");
        p.Send("click toggleBtn");
        p.WaitFor("[Device NOVA-2-R-0001] squeeze 100%");
        p.Send("key RightArrow");
        p.WaitFor("[Device NOVA-2-R-0001] squeeze 0%");

        Assert.Contains("Text \"Palm - Index Side\"", Screen(p, "NOVA-2-R-0001: Vibration"));
        p.Send("click vibrationButtons[2]");
        // On a Nova 2 the same button index maps to the palm center, not the wrist.
        p.WaitFor("[Device NOVA-2-R-0001] waveform amp 1 dur 0.2s 80Hz on PalmCenter");
        p.Send("click testAllButton");
        Assert.Contains("on Thumb", p.WaitFor("on Wrist"));
        p.Send("key RightArrow");
        p.WaitFor("[Device NOVA-2-R-0001] stop vibrations");
        Screen(p, "NOVA-2-R-0001: Contact Support");
        // BLE is reported as BluetoothLE, and the location is the device id rather than its
        // address.
        Assert.Contains("Troubleshooting NOVA-2-R-0001: Nova2 connected via BluetoothLE at NOVA-2-R-0001", Report(p, "NOVA-2-R-0001"));
    }

    [Fact]
    public void WithoutAChosenGloveTheFirstNovaPluggedInIsTested()
    {
        using Player p = new Player(Devices(Nova2));
        // With no glove chosen, a Nova 2 alone does not end the scan; only a Nova plugged in later
        // does.
        p.Start("Nova_TroubleShoot_v2");
        Assert.DoesNotContain("nextBtn", Screen(p, "titleText: Text \"Scanning...\""));
        p.Devices(Devices(Nova2, Nova("NOVA-L-0001", "left", "COM5")));
        Screen(p, "NOVA-L-0001: Sensor Output");
    }
}
