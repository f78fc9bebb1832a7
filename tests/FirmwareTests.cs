// Tests of the Nova 2 firmware jobs: the firmware database and warning, the upload screens, the BTS to BLE update, an unreachable repository.
using System.IO;
using Xunit;

public class FirmwareTests
{
    /// <summary> stubs/firmware-repo of this source tree. </summary>
    static readonly string Repo = Path.Combine(Player.Repo, "stubs", "firmware-repo");

    /// <summary> A Nova 2 entry of the devices file, on BLE and paired unless CONNECTION says otherwise. </summary>
    static string Nova2(string id, string hand, string firmware, string connection = "\"connection\": \"BLE\", \"paired\": true", string hardware = "Nova2.0")
    {
        return "{\"kind\": \"Nova 2\", \"id\": \"" + id + "\", \"hand\": \"" + hand + "\", \"hardwareVersion\": \"" + hardware
            + "\", \"firmware\": \"" + firmware + "\", " + connection + "}";
    }

    static Player Run(string scene, string repo, params string[] devices)
    {
        Player p = new Player("{\"devices\": [" + string.Join(",", devices) + "]}");
        p.Env["SENSECOM_FIRMWARE_REPO"] = repo ?? "file://" + Repo + "/";
        p.Start(scene);
        return p;
    }

    /// <summary> Opens Details of the glove ID in the main window. </summary>
    static string Details(Player p, string id)
    {
        // A right click on the hoverArea opens the menu that holds detailBtn. The wait makes sure
        // the page is open before the screen is read.
        p.Send("rightclick " + id + "/hoverArea");
        p.Send("click detailBtn");
        p.WaitFor("Wanting details about " + id);
        return p.Show();
    }

    [Fact]
    public void OutdatedPanelShowsWarningTooltipAndDetailsThenBetaIsChecked()
    {
        using Player p = Run("SenseCom_Base", null, Nova2("NOVA-2-R-0001", "right", "v2.1.0"), Nova2("NOVA-2-L-0002", "left", "v2.2.0"));
        p.Send("wait 1");
        p.Send("hover NOVA-2-R-0001/hoverArea");
        p.Send("wait 0.5");
        string screen = p.Show();
        // Only the outdated glove has a firmwareImage line after its connection image; the current
        // glove goes straight to deviceText.
        Assert.Contains("NOVA-2-R-0001\n      deviceConnectedImage: Image Nova2_Right\n      connectionImage: Image BLE\n      firmwareImage: Image FirmwareWarning", screen);
        Assert.Contains("NOVA-2-L-0002\n      deviceConnectedImage: Image Nova2_Left\n      connectionImage: Image BLE\n      deviceText", screen);
        Assert.Contains("tooltipText: Text \"A firmware update is available! Access it via the 'Details' page by right-clicking this icon.\"", screen);
        p.Send("unhover NOVA-2-R-0001/hoverArea");
        screen = Details(p, "NOVA-2-R-0001");
        // The \\n in the expected text is a literal backslash-n, which is how line breaks inside
        // texts appear in the screen dump.
        Assert.Contains("NOVA-2-R-0001\\nv2.1.0 (out of date)\\n", screen);
        Assert.Contains("firmwareButton: Button\n      Text: Text \"Update Firmware\"", screen);
        Assert.DoesNotContain("v2.2.0 (out of date)", Details(p, "NOVA-2-L-0002"));

        // Turning on the beta program must make v2.2.0 out of date too. The two Escape keys close
        // what was opened before Details is used again.
        p.Send("click menuButton");
        p.Send("click settingsButton");
        p.Send("click toggle_FirmwareBetaProgram");
        p.Send("wait 1");
        p.Send("key Escape");
        p.Send("key Escape");
        Assert.Contains("NOVA-2-L-0002\\nv2.2.0 (out of date)\\n", Details(p, "NOVA-2-L-0002"));
        // The beta choice must be stored in SenseComVars.ini.
        Assert.Contains("\"useFirmwareBeta\": true", File.ReadAllText(Path.Combine(p.ZenroZa, "Cache", "SenseComVars.ini")));
    }

    [Fact]
    public void FirmwareButtonUploadsWithProgressAndReturnsWithNewVersion()
    {
        using Player p = Run("SenseCom_Base", null, Nova2("NOVA-2-R-0001", "right", "v2.1.0"));
        Details(p, "NOVA-2-R-0001");
        p.Send("click firmwareButton");
        p.WaitFor("Changing State to StartFirmwareUpload");
        Assert.Contains("You're about to upload firmware to NOVA-2-R-0001.", p.Show());
        p.Send("click uploadButton");
        p.WaitFor("[Device NOVA-2-R-0001] firmware upload started: Nova2-fw-2-2-0.bin (v2.2.0)");
        p.Send("wait 2");
        string screen = p.Show();
        // The pattern takes two digits with no leading zero, so after two seconds the progress
        // must lie between 10% and 99%; 100% fails it.
        Assert.Matches("progressPercentage: Text \"[1-9][0-9]%\"", screen);
        Assert.Contains("timeEstimation: Text \"Time left (estimation): ", screen);
        p.WaitFor("[Device NOVA-2-R-0001] firmware upload finished: v2.2.0");
        // After the upload the glove must be found again. Its Details then show v2.2.0, with no
        // warning and no update button.
        p.WaitFor("Found a new Device 0 of type Nova2 called NOVA-2-R-0001");
        screen = Details(p, "NOVA-2-R-0001");
        Assert.Contains("NOVA-2-R-0001\\nv2.2.0\\n", screen);
        Assert.DoesNotContain("firmwareImage", screen);
        Assert.DoesNotContain("firmwareButton", screen);
    }

    [Fact]
    public void BluetoothSerialGloveGoingToBleIsUnpairedThenAddedToPairingList()
    {
        string serial = "\"connection\": \"Bluetooth serial\"";
        using Player p = Run("SenseCom_Base", null, Nova2("NOVA-2-R-0007", "right", "v1.3.0", serial + ", \"port\": \"COM7\"", "Nova2.0-BTS"));
        Details(p, "NOVA-2-R-0007");
        p.Send("click firmwareButton");
        Assert.Contains("Detected Nova 2 BTS to BLE Update.", p.WaitFor("Changing State to StartFirmwareUpload"));
        p.Send("click uploadButton");
        p.WaitFor("[Device NOVA-2-R-0007] firmware upload finished: v2.2.0, now a BLE glove named NOVA-2-R-0007");
        Assert.Contains("Please un-pair NOVA-2-R-0007 from your Bluetooth Devices to finalize the process.", p.Show());
        p.Devices("{\"devices\": [" + Nova2("NOVA-2-R-0007", "right", "v1.3.0", serial, "Nova2.0-BTS") + "]}"); // unpaired: its port is gone
        p.WaitFor("[SGConnect] registered BLE glove NOVA-2-R-0007");
        p.WaitFor("Changing State to Done");
        // The file layout is pinned: four spaces of indentation, with ConnectionType right after
        // Localname.
        Assert.Contains("\"Localname\": \"NOVA-2-R-0007\",\n    \"ConnectionType\": \"BLE\"", File.ReadAllText(Path.Combine(p.ZenroZa, "PairedDevices.json")));
        p.WaitFor("Found a new Device 0 of type Nova2 called NOVA-2-R-0007 over BluetoothLE connection.");
    }

    [Fact]
    public void UnreachableRepositoryLeavesNoDatabase()
    {
        // With a file URL that does not exist, no firmware database can load. The glove then shows
        // its version without "(out of date)" and without an update button.
        using (Player p = Run("SenseCom_Base", "file:///nonexistent/firmware-repo/", Nova2("NOVA-2-R-0001", "right", "v2.1.0")))
        {
            p.WaitFor("[Error] Could not download Firmware overview file!");
            string screen = Details(p, "NOVA-2-R-0001");
            Assert.Contains("NOVA-2-R-0001\\nv2.1.0\\n", screen);
            Assert.DoesNotContain("firmwareButton", screen);
            p.Quit();
            // The log file is read after Quit, once the session has ended.
            Assert.Contains("Likely because there is no internet connection.", File.ReadAllText(Path.Combine(p.ZenroZa, "sessionLog.txt")));
        }
        // Opening the upload scene directly with the same unreachable repository must report that
        // no firmware information came in.
        using (Player p = Run("Nova2_FirmwareUploads", "file:///nonexistent/firmware-repo/", Nova2("NOVA-2-R-0001", "right", "v2.1.0")))
        {
            p.WaitFor("Changing State to CollectBinaries");
            p.Send("wait 0.2");
            Assert.Contains("No Firmware information was retrieved from the internet.", p.Show());
        }
    }

    [Fact]
    public void ManualUploadScreenUploadsTypedBinWithProgress()
    {
        using Player p = Run("SC_FirmwareUpload", null, Nova2("NOVA-2-R-0009", "right", "v2.1.0"));
        p.WaitFor("Changing State to StartFirmwareUpload");
        // The typed path points at the v2.2.0 binary in the repo's main folder.
        p.Send("type filePathField " + Path.Combine(Repo, "main", "Nova2-fw-2-2-0.bin"));
        p.Send("click uploadButton");
        p.WaitFor("[Device NOVA-2-R-0009] firmware upload started: Nova2-fw-2-2-0.bin (v2.2.0)");
        p.Send("wait 2");
        string screen = p.Show();
        Assert.Contains("Firmware update in progress.", screen);
        Assert.Matches("progressPercentage: Text \"[1-9][0-9]%\"", screen);
        Assert.Contains("timeEstimation: Text \"Time left (estimation): ", screen);
        p.WaitFor("[Device NOVA-2-R-0009] firmware upload finished: v2.2.0");
        p.WaitFor("Changing State to Done");
        Assert.Contains("Firmware Upload Finished with Result = 1 : FINISHED", p.Show());
    }
}
