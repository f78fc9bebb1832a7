// Tests of the DK1 troubleshooter (DK1_TroubleShoot_v2) and the older Nova wizard (Nova_Troubleshoot), driven as a user does.
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Drives the DK1 troubleshooter and the older Nova wizard through a Player built from a JSON
/// device list, sending clicks, keys and waits as text commands and checking both the screen dump
/// and the device output lines. Mid-run, tests swap the device list with Devices to rotate the IMU,
/// unplug the glove or make a glove appear during a scan. Each test then asks for the log and reads
/// the one TS-&lt;id&gt;-*.log report found under p.ZenroZa.
/// </summary>
public class TroubleshootDK1Tests
{
    /// <summary>
    /// One right-hand DK1 on USB at COM3 with five rows of four sensor values and a zero IMU; tests
    /// derive variants by string Replace, so the substrings "imu": [0, 0, 0] and "connected": true
    /// must stay exactly as written.
    /// </summary>
    const string DK1 = @"{""devices"": [{""kind"": ""DK1"", ""id"": ""DK1-R-0001"", ""hand"": ""right"", ""firmware"": ""v4.21"", ""connection"": ""USB"", ""port"": ""COM3"", ""connected"": true,
        ""sensors"": [[0.35, 0.2, 0.1, 0.05], [0.05, 0.15, 0.1, 0.05], [0, 0.2, 0.15, 0.05], [-0.05, 0.2, 0.15, 0.1], [-0.1, 0.25, 0.15, 0.1]], ""imu"": [0, 0, 0]}]}";
    /// <summary>
    /// Its IMU of [0, 15, 0] is what the wizard's Euler step later shows as 0.0°, 15.0°, 0.0°, and
    /// its packet rate of 58 appears on the connection-speed step.
    /// </summary>
    const string Nova = @"{""devices"": [{""kind"": ""Nova"", ""id"": ""NOVA-L-0001"", ""hand"": ""left"", ""firmware"": ""v4.7"", ""connection"": ""Bluetooth serial"", ""port"": ""COM5"",
        ""battery"": 0.72, ""packetsPerSecond"": 58, ""sensors"": [1180, 905, 720, 655, 610], ""imu"": [0, 15, 0]}]}";

    static string Report(Player p, string id)
    {
        // Searches every subfolder, and Single makes the test fail if zero or several reports
        // exist for this id.
        string file = Directory.GetFiles(p.ZenroZa, "TS-" + id + "-*.log", SearchOption.AllDirectories).Single();
        return File.ReadAllText(file);
    }

    [Fact]
    public void DK1TroubleshooterFromTheMainWindowTestsSensorsVibrationForceFeedbackIMUAndWritesTheReport()
    {
        using Player p = new Player(DK1);
        p.Start();
        p.WaitFor("[Device DK1-R-0001] clear haptics");
        p.Send("rightclick DK1-R-0001/hoverArea");
        p.Send("click troubleshootBtn").WaitFor("Found ZenroZa_DK1 DK1-R-0001 from troubleshootVars.");
        string screen = p.Show();
        Assert.Contains("titleText: Text \"DK1-R-0001: Sensor Data\"", screen);
        // This expected angle is derived from the DK1 sensor rows, so editing that constant
        // changes this text.
        Assert.Contains("sensorTexts[0]: Text \"20.05°\"", screen);
        Assert.Contains("title: Text \"Pinky\"", screen);

        p.Send("click nextBtn").WaitFor("[Device DK1-R-0001] stop haptics");
        // Only the second of the five channels goes to 100%, while Test All ends with the fifth at
        // 100%.
        p.Send("click fingerButtons[1]").WaitFor("vibration 0% 100% 0% 0% 0%");
        p.Send("click allTestBtn").WaitFor("vibration 0% 0% 0% 0% 100%");

        p.Send("key RightArrow");
        Assert.Contains("Force-Feedback", p.Show());
        // Alpha2 pulses the second finger just as fingerButtons[1] did, and Space drives all five.
        p.Send("key Alpha2").WaitFor("force feedback 0% 100% 0% 0% 0%");
        p.Send("key Space").WaitFor("force feedback 100% 100% 100% 100% 100%");

        // Leaving the force-feedback step releases every finger to 0% before the IMU step opens.
        p.Send("key RightArrow").WaitFor("force feedback 0% 0% 0% 0% 0%");
        // Rotates the reported IMU by 30 on its third axis; the wait lets the step pick it up, and
        // calibrating must then zero the shown angles.
        p.Devices(DK1.Replace("\"imu\": [0, 0, 0]", "\"imu\": [0, 0, 30]"));
        p.Send("wait 0.5");
        // The doubled backslash matches a literal \n in the dump, while \t is a real tab.
        Assert.Contains("Calibrated Euler Angles:\\n0.0°\t0.0°\t30.0°", p.Show());
        p.Send("click calibrButton");
        screen = p.Show();
        Assert.Contains("Calibrated Euler Angles:\\n0.0°\t0.0°\t0.0°", screen);
        Assert.Contains("worldText: TextMesh \"IMU Output", screen);

        p.Send("click nextBtn");
        p.Send("click locateLogsButton").WaitFor("[explorer] /select,");
        string report = Report(p, "DK1-R-0001");
        // The header combines the kind, connection, port and firmware from the DK1 constant.
        Assert.Contains("Troubleshooting DK1-R-0001: ZenroZa_DK1 connected via USB at COM3 running firmware v4.21", report);
        Assert.Contains("Serialized Values:", report);
        Assert.Contains("Log saved as TS-DK1-R-0001-", p.Show());
        p.Send("click backBtn");
        p.Send("scene").WaitFor("scene SenseCom_Base");
        p.Quit();
    }

    [Fact]
    public void UnpluggedMidTestTheStepSendsNothingAndTheReportSaysDisconnected()
    {
        using Player p = new Player(DK1);
        // Starting the scene directly, with no glove chosen, makes it scan for one.
        p.Start("DK1_TroubleShoot_v2");
        p.WaitFor("Found a glove after scanning");
        // Two steps forward, past sensors and vibration, reach force feedback.
        p.Send("key RightArrow");
        p.Send("key RightArrow");
        p.Send("key Space").WaitFor("force feedback 100% 100% 100% 100% 100%");
        // Unplugs while all fingers are at 100%; the later Space press and leaving the step must
        // then send no command.
        p.Devices(DK1.Replace("\"connected\": true", "\"connected\": false"));
        p.Send("wait 0.5");
        p.Send("key Space");
        p.Send("key RightArrow");
        p.Send("key RightArrow");
        p.Send("click locateLogsButton").WaitFor("[explorer]");
        string output = p.Quit();
        Assert.DoesNotContain("[Exception]", output);
        // Exactly one force-feedback line may appear: the one sent before unplugging.
        Assert.Single(output.Split('\n'), l => l.Contains("force feedback"));
        Assert.Contains("running firmware v4.21. Disconnected", Report(p, "DK1-R-0001"));
    }

    [Fact]
    public void OlderNovaWizardWaitsForANovaThenWalksItsStepsToTheReport()
    {
        using Player p = new Player(@"{""devices"": []}");
        p.Start("Nova_Troubleshoot");
        p.Send("wait 0.5");
        string screen = p.Show();
        Assert.Contains("titleText: Text \"Scanning...\"", screen);
        Assert.Contains("Connect your Nova Glove", screen);
        Assert.DoesNotContain("nextBtn", screen);

        p.Devices(Nova);
        p.WaitFor("Found a Nova after scanning; Nova1 NOVA-L-0001");
        Assert.Contains("NOVA-L-0001: Instructions", p.Show());
        p.Send("click nextBtn");
        screen = p.Show();
        Assert.Contains("NOVA-L-0001: Connection Speed", screen);
        Assert.Contains("Receiving 58 sensor packets / s", screen);
        p.Send("key RightArrow").WaitFor("[Device NOVA-L-0001] reset calibration");
        Assert.Contains("titleText: Text \"Thumb Abd\"", p.Show());
        p.Send("key RightArrow").WaitFor("stop haptics");
        // Unlike the DK1, only four of the five channels go to 100%; the fifth stays at 0%.
        p.Send("key Space").WaitFor("force feedback 100% 100% 100% 100% 0%");
        p.Send("key RightArrow");
        p.Send("click testAllButton").WaitFor("waveform amp 1 dur 0.5s 80Hz on Wrist");
        // Waiting for the 0.5s Wrist pulse means the earlier 0.3s Thumb pulse is already in the
        // output.
        Assert.Contains("waveform amp 1 dur 0.3s 80Hz on Thumb", p.Output);
        p.Send("key RightArrow").WaitFor("stop vibrations");
        Assert.Contains("Euler Notation (degrees):\\n0.0°\t15.0°\t0.0°", p.Show());
        p.Send("key RightArrow");
        screen = p.Show();
        Assert.Contains("NOVA-L-0001: Further Resources", screen);
        // The last step offers no Next button.
        Assert.DoesNotContain("nextBtn", screen);

        p.Send("click locateLogsButton").WaitFor("[explorer] /select,");
        string report = Report(p, "NOVA-L-0001");
        Assert.Contains("Troubleshooting NOVA-L-0001: Nova1 connected via Bluetooth at COM5", report);
        // The report holds a tab-separated sensor table whose header begins TimeStamp, ThumbAbd.
        Assert.Contains("TimeStamp\tThumbAbd", report);
        p.Quit();
    }
}
