// Tests of SenseCom's main window (scene SenseCom_Base): start and shutdown, device panels, details, identify, menu and settings, rescan.
using System.IO;
using Xunit;

public class MainWindowTests
{
    const string NovaL = "{'kind':'Nova','id':'NOVA-L-0001','hand':'left','hardwareVersion':'Nova1.1','firmware':'v4.7','connection':'Bluetooth serial','port':'COM5','battery':0.72}";
    const string Nova2R = "{'kind':'Nova 2','id':'NOVA-2-R-0001','hand':'right','hardwareVersion':'Nova2.0','firmware':'v2.1.0','connection':'BLE','paired':true,"
        + "'battery':0.91,'charging':true,'packetsPerSecond':100}";
    const string DK1R = "{'kind':'DK1','id':'DK1-R-0001','hand':'right','hardwareVersion':'DK1.3','firmware':'v4.21','connection':'USB','port':'COM3'}";
    const string Nearby = "{'kind':'Nova 2','id':'NOVA-2-L-0002','hand':'left','hardwareVersion':'Nova2.0','firmware':'v2.1.0','connection':'BLE',"
        + "'localName':'Nova 2 Glove L-0002','paired':false}";

    static string Devices(params string[] devices) { return ("{'devices':[" + string.Join(",", devices) + "]}").Replace('\'', '"'); }

    /// <summary> SenseCom on these devices, with the sample firmware repository and no reachable release host (unless set). </summary>
    static Player Start(Player p)
    {
        p.Env["SENSECOM_FIRMWARE_REPO"] = "file://" + Path.Combine(Player.Repo, "stubs", "firmware-repo") + "/";
        p.Env.TryAdd("SENSECOM_RELEASE_SERVER", "http://127.0.0.1:9/");
        return p.Start("SenseCom_Base");
    }

    static string Screen(Player p, double wait)
    {
        p.Send("wait " + wait);
        return p.Show();
    }

    [Fact]
    public void StartRegistersPairedGlovesAndShutdownIsLogged()
    {
        using Player p = new Player(Devices(NovaL, Nearby));
        Directory.CreateDirectory(p.ZenroZa);
        File.WriteAllText(Path.Combine(p.ZenroZa, "PairedDevices.json"),
            "[{\"Address\":\"E8:6B:EA:12:34:02\",\"Localname\":\"Nova 2 Glove L-0002\",\"ConnectionType\":\"BLE\",\"DeviceType\":\"Nova2\"}]");
        Start(p).WaitFor("[SGConnect] registered BLE glove Nova 2 Glove L-0002");
        p.WaitFor("Found a new Device 1 of type Nova2 called NOVA-2-L-0002");
        p.Send("quit");
        Assert.Contains("shutdownOverlay\n    Text: Text \"Closing SenseCom...\"", p.Show());
        p.Quit();
        string log = File.ReadAllText(Path.Combine(p.ZenroZa, "sessionLog.txt")).Replace("\r", "");
        Assert.Contains("OS: Linux", log);
        Assert.Contains("Pre-Initialization; connected Devices:\nCOM5;Standard Serial over Bluetooth link\n", log);
        Assert.Contains("Initialized communications with code: 1\nSuccessfully initialized Connection library", log);
        Assert.Contains("Shutdown initiated from SenseCom_Base. Final Device information: \nPorts:\nCOM5;", log);
        Assert.Contains("Devices:\n0: Nova NOVA-L-0001 (Nova1.1) running firmware v4.7. Connected via Bluetooth (COM5)\n"
            + "1: Nova NOVA-2-L-0002 (Nova2.0) running firmware v2.1.0. Connected via BluetoothLE (Nova 2 Glove L-0002)", log);
        Assert.Contains("Disposed of communications with code: 1\nSuccessfully disposed of Connections library", log);
        Assert.Contains("Internal Messages:\nNOVA-L-0001 connected via Bluetooth (COM5)\nNOVA-2-L-0002 connected via BluetoothLE", log);
    }

    [Fact]
    public void PanelsFollowTheDevicesFile()
    {
        using Player p = new Player(Devices(NovaL, Nova2R, DK1R.Replace("'port'", "'battery':0.1,'port'")));
        Start(p);
        string screen = Screen(p, 1.5);
        Assert.StartsWith("window 512 x 450", screen); // three panels: two rows
        Assert.DoesNotContain("PlaceHolder", screen);
        Assert.Contains("NOVA-L-0001\n      deviceConnectedImage: Image Nova_Left\n      connectionImage: Image Bluetooth", screen);
        Assert.Contains("NOVA-2-R-0001\n      deviceConnectedImage: Image Nova2_Right\n      firmwareImage: Image FirmwareWarning\n      batteryImage: Image Charging", screen);
        Assert.Contains("DK1-R-0001\n      deviceConnectedImage: Image DK1_Right\n      connectionImage: Image USB", screen); // a DK1 has no battery
        p.Send("hover NOVA-2-R-0001/hoverArea");
        Assert.Contains("tooltipText: Text \"A firmware update is available! Access it via the 'Details' page", Screen(p, 0.4));
        p.Send("unhover NOVA-2-R-0001/hoverArea");
        Assert.DoesNotContain("tooltipText", Screen(p, 0.1));

        p.Devices(Devices(NovaL.Replace("'port'", "'connected':false,'port'"), Nova2R, DK1R));
        screen = Screen(p, 1.2);
        Assert.StartsWith("window 512 x 450", screen);
        Assert.Contains("leftHandPlaceHolder\n      deviceDisonnectedImage: Image Nova2_Left_Disconnected", screen);
        Assert.DoesNotContain("NOVA-L-0001", screen);
        p.Devices(Devices(NovaL, Nova2R, DK1R.Replace("'port'", "'connected':false,'port'")));
        screen = Screen(p, 1.2);
        Assert.StartsWith("window 512 x 250", screen);
        Assert.DoesNotContain("DK1-R-0001", screen);
        p.Quit();
    }

    [Fact]
    public void NoDevicesShowsTheWarningAndPairingWhenGlovesAreNearby()
    {
        using Player p = new Player(Devices());
        Start(p);
        string screen = Screen(p, 1.5);
        Assert.Contains("leftHandPlaceHolder\n      deviceDisonnectedImage: Image Nova2_Left_Disconnected", screen);
        Assert.Contains("warningPopup\n    itemText: Text \"We are not detecting any ZenroZa connections on your system.", screen);
        Assert.DoesNotContain("goPairButton", screen);
        p.Devices(Devices(Nearby));
        screen = Screen(p, 1.2);
        Assert.Contains("itemText: Text \"There are no Bluetooth Serial or Bluetooth Low Energy gloves paired to your system. However, there are BLE gloves nearby.", screen);
        p.Send("click goPairButton");
        p.Send("scene");
        p.WaitFor("scene BLEPairing");
        p.Quit();
    }

    [Fact]
    public void DetailsShowTheDeviceAndFollowIt()
    {
        using Player p = new Player(Devices(Nova2R));
        Start(p);
        p.Send("wait 1.5");
        p.Send("rightclick NOVA-2-R-0001/hoverArea");
        p.Send("click detailBtn");
        string screen = p.Show();
        Assert.Contains("nameText: Text \"Device:\\nSerial Number:\\nFirmware:\\nHaptics:\\n\\nStatus:\\nConnection:\\nBattery:\\nReceiving:\\nSending:\"", screen);
        Assert.Contains("valueText: Text \"Nova (Nova2.0) Right Hand\\nNOVA-2-R-0001\\nv2.1.0 (out of date)\\n9 Channel(s)\\n\\n"
            + "Connected\\nBluetoothLE (NOVA-2-R-0001)\\n92% (Charging)\\n100 p/sec\\n0 p/sec\"", screen);
        Assert.DoesNotContain("rightClickMenu", screen);
        p.Devices(Devices(Nova2R.Replace("'battery':0.91,'charging':true,'packetsPerSecond':100", "'battery':0.5,'packetsPerSecond':80")));
        Assert.Contains("Connected\\nBluetoothLE (NOVA-2-R-0001)\\n51%\\n80 p/sec", Screen(p, 1.2));
        p.Devices(Devices(Nova2R.Replace("'paired'", "'connected':false,'paired'")));
        Assert.Contains("\\n\\nDisconnected\\nN\\A\\nN\\A\\nN\\A\\nN\\A\"", Screen(p, 1.2));
        p.Send("click closeBtn");
        Assert.DoesNotContain("detailWindow", p.Show());
        p.Quit();
    }

    [Fact]
    public void IdentifyBuzzesEachKindOfGloveOnce()
    {
        using Player p = new Player(Devices(NovaL, Nova2R, DK1R));
        Start(p);
        p.Send("wait 1.5");
        p.Send("rightclick DK1-R-0001/hoverArea");
        p.Send("click buzzBtn");
        p.WaitFor("[Device DK1-R-0001] vibration 0% 80% 0% 0% 0%");
        p.Send("click buzzBtn");
        p.WaitFor("[Log] Already testing a device!");
        p.WaitFor("[Device DK1-R-0001] stop haptics");
        p.Send("rightclick NOVA-L-0001/hoverArea");
        p.Send("click buzzBtn");
        p.WaitFor("[Device NOVA-L-0001] wrist vibration 50%");
        p.WaitFor("[Device NOVA-L-0001] stop haptics");
        p.Send("rightclick NOVA-2-R-0001/hoverArea");
        p.Send("click buzzBtn");
        string output = p.WaitFor("80Hz on PalmCenter");
        Assert.Contains("[Device NOVA-2-R-0001] waveform amp 1 dur 0.3s 80Hz on Wrist", output);
        p.Send("click dismissalZone");
        Assert.DoesNotContain("rightClickMenu", p.Show());
        p.Quit();
    }

    [Fact]
    public void MenuAndSettingsAreSavedAndReadBack()
    {
        using ReleaseServer server = Player.Server();
        using Player p = new Player(Devices(NovaL, Nova2R.Replace("v2.1.0", "v2.2.0")));
        p.Env["SENSECOM_RELEASE_SERVER"] = server.Url;
        Start(p);
        Assert.DoesNotContain("settingsButton", Screen(p, 1.5));
        p.Send("click menuButton");
        Assert.Contains("mainMenuExp\n    settingsButton: Button", Screen(p, 0.4));
        p.Send("click settingsButton");
        string screen = Screen(p, 0.4);
        Assert.Contains("toggle_NovaAutoCal\n      slider: Slider 0 [0..1]\n    toggle_SerialConnections\n      slider: Slider 1 [0..1]\n"
            + "    toggle_FirmwareBetaProgram\n      slider: Slider 0 [0..1]\n    toggle_ExtendedCalibration\n      slider: Slider 1 [0..1]", screen);
        Assert.DoesNotContain("FirmwareWarning", screen);
        p.ShowUntil("branchDropDown: Dropdown 0 \"Latest Stable\"\n"); // interactable once the branches are in
        p.Send("set branchDropDown beta");
        p.Send("click toggle_FirmwareBetaProgram");
        Assert.Contains("firmwareImage: Image FirmwareWarning", Screen(p, 1)); // v2.3.0 in the beta repository
        p.Send("click toggle_NovaAutoCal");
        p.Send("click toggle_ExtendedCalibration");
        p.Send("click toggle_SerialConnections");
        p.WaitFor("[SGConnect] serial connections disabled");
        p.Send("key Escape");
        screen = Screen(p, 0.4);
        Assert.DoesNotContain("settingsPanel", screen);
        Assert.Contains("settingsButton", screen);
        p.Send("key Escape");
        Assert.DoesNotContain("settingsButton", Screen(p, 0.4));
        p.Quit();
        string ini = File.ReadAllText(Path.Combine(p.ZenroZa, "Cache", "SenseComVars.ini"));
        Assert.Contains("\"autoCalibrateNova\": true,\n  \"extendedCalibration\": false,\n  \"serialEnabled\": false,\n  \"useFirmwareBeta\": true,\n"
            + "  \"useSoftwareBranch\": \"beta\"", ini.Replace("\r", ""));

        p.Devices(Devices()); // no Nova to calibrate right away
        Start(p).WaitFor("[SGConnect] serial connections disabled");
        p.Send("click menuButton");
        p.Send("wait 0.4");
        p.Send("click settingsButton");
        screen = Screen(p, 0.4);
        Assert.Contains("toggle_NovaAutoCal\n      slider: Slider 1 [0..1]\n    toggle_SerialConnections\n      slider: Slider 0 [0..1]\n"
            + "    toggle_FirmwareBetaProgram\n      slider: Slider 1 [0..1]\n    toggle_ExtendedCalibration\n      slider: Slider 0 [0..1]", screen);
        p.ShowUntil("branchDropDown: Dropdown 1 \"beta\"\n");
        p.Quit();
    }

    [Fact]
    public void RescanReleasesIdleConnections()
    {
        using Player p = new Player(Devices(NovaL.Replace("'port'", "'idle':true,'port'"), Nova2R));
        Start(p);
        string screen = Screen(p, 1.5);
        Assert.Contains("scanBtn: Button\n    Text: Text \"Rescan\"\n  idlePopup", screen);
        Assert.Contains("leftHandPlaceHolder", screen);
        p.Send("click scanBtn");
        p.WaitFor("[SGConnect] released idle connections");
        screen = p.Show();
        Assert.Contains("scanBtn: Button interactable=false", screen);
        Assert.Contains("scanPopup\n    Text: Text \"Rescanning...\"", screen);
        screen = Screen(p, 3);
        Assert.DoesNotContain("scanBtn", screen);
        Assert.DoesNotContain("scanPopup", screen);
        Assert.Contains("NOVA-L-0001\n      deviceConnectedImage: Image Nova_Left", screen);
        p.Quit();
    }
}
