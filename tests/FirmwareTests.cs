// Tests of the Nova 2 firmware jobs: the firmware database and warning, the upload screens, the BTS to BLE update, an unreachable repository.
using System;
using System.IO;
using Xunit;

public class FirmwareTests
{
    /// <summary> stubs/firmware-repo of this source tree. </summary>
    static readonly string Repo = FindRepo(AppContext.BaseDirectory);

    static string FindRepo(string dir)
    {
        string repo = Path.Combine(dir, "stubs", "firmware-repo");
        return Directory.Exists(repo) ? repo : FindRepo(Path.GetDirectoryName(dir));
    }

    /// <summary> A devices file with one right Nova 2. </summary>
    static string Nova2(string firmware, string connection = "\"connection\": \"BLE\", \"paired\": true", string hardware = "Nova2.0")
    {
        return "{\"devices\": [{\"kind\": \"Nova 2\", \"id\": \"NOVA-2-R-0009\", \"hand\": \"right\", \"hardwareVersion\": \"" + hardware
            + "\", \"firmware\": \"" + firmware + "\", " + connection + "}]}";
    }

    static Player Run(string devices, string scene, string repo = null)
    {
        Player p = new Player(devices);
        p.Env["SENSECOM_FIRMWARE_REPO"] = repo ?? "file://" + Repo + "/";
        p.Start(scene);
        return p;
    }

    [Fact]
    public void ManualUploadScreenUploadsTypedBinWithProgress()
    {
        using Player p = Run(Nova2("v2.1.0"), "SC_FirmwareUpload");
        p.WaitFor("Changing State to StartFirmwareUpload");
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
