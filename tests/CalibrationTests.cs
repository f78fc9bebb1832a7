// Tests of the hand calibration: the calibrate button, the Nova calibration scenes and the DK1 calibration screen.
using System;
using System.IO;
using System.Threading;
using Xunit;

public class CalibrationTests
{
    /// <summary>
    /// A left Nova with five sensor readings. One unchanging reading makes min and max equal, which
    /// is why LeftHand.json later holds these same numbers as its minValues.
    /// </summary>
    const string Nova = "{\"kind\":\"Nova\",\"id\":\"NOVA-L-0001\",\"hand\":\"left\",\"connection\":\"Bluetooth serial\",\"port\":\"COM5\",\"sensors\":[1180,905,720,655,610]}";
    /// <summary>
    /// A right, paired Nova 2 on BLE with six sensor readings.
    /// </summary>
    const string Nova2 = "{\"kind\":\"Nova 2\",\"id\":\"NOVA-2-R-0001\",\"hand\":\"right\",\"connection\":\"BLE\",\"address\":\"E8:6B:EA:12:34:01\",\"paired\":true,\"sensors\":[1210,880,740,705,690,630]}";

    static string Devices(params string[] devices) { return "{\"devices\":[" + string.Join(",", devices) + "]}"; }

    /// <summary> A DK1 of HAND whose fingers (thumb first) hold these [abduction, flexion] angles, the flexion on each of the three joints. </summary>
    static string DK1(string hand, params float[][] fingers)
    {
        string[] sensors = new string[5];
        for (int f = 0; f < 5; f++)
        {
            // Fingers beyond those given default to [0, 0], so DK1("right") is a hand with all
            // fingers open.
            float a = f < fingers.Length ? fingers[f][0] : 0, b = f < fingers.Length ? fingers[f][1] : 0;
            // Invariant formatting keeps 1.1 from becoming "1,1" under a comma culture, which
            // would break the JSON. Each finger becomes [abduction, flexion, flexion, flexion].
            sensors[f] = FormattableString.Invariant($"[{a},{b},{b},{b}]");
        }
        // The id takes the hand's first letter and the port takes the hand's length: "left" gives
        // DK1-l on COM4, and "right" gives DK1-r on COM5.
        return "{\"kind\":\"DK1\",\"id\":\"DK1-" + hand[0] + "\",\"hand\":\"" + hand + "\",\"connection\":\"USB\",\"port\":\"COM" + hand.Length + "\",\"sensors\":[" + string.Join(",", sensors) + "]}";
    }

    [Fact]
    public void CalibrationScenesHoldTheirFields()
    {
        using Player p = new Player(Devices(Nova));
        p.Start("HG_Calibration_Extended");
        // "(5)" is the countdown inside the instruction text, so the screen is read once the count
        // is showing.
        string screen = p.ShowUntil("(5)");
        Assert.Contains("  title: Text \"Extended hand calibration\"", screen);
        Assert.Contains("    instructionText: Text \"Left hand: Open your hand and stretch your fingers (5)\"", screen);
        Assert.Contains("  backButton: Button\n    Text: Text \"Back\"", screen);
        p.Quit();
    }

    [Fact]
    public void CalibrateButtonFollowsTheNovaGlovesAndOpensTheCalibration()
    {
        using Player p = new Player(Devices(DK1("right")));
        p.Start();
        // After a second and a half with only a DK1 connected, no calibrate button may show.
        p.Send("wait 1.5");
        Assert.DoesNotContain("calibrationButton", p.Show());
        p.Devices(Devices(DK1("right"), Nova));
        p.ShowUntil("calibrationButton: Button");
        p.Devices(Devices(DK1("right")));
        // With false passed, the test waits for the button to be gone once the Nova leaves the
        // list.
        p.ShowUntil("calibrationButton", false);
        p.Devices(Devices(DK1("right"), Nova));
        p.ShowUntil("calibrationButton: Button");
        p.Send("click calibrationButton");
        // Clicking the button must reset the Nova's calibration before the scene changes.
        p.WaitFor("[Device NOVA-L-0001] reset calibration");
        p.Send("scene");
        p.WaitFor("scene HG_Calibration_Extended"); // extended calibration is on by default
        p.Quit();
    }

    [Fact]
    public void AutoCalibrateOpensTheNormalCalibrationWhenANovaConnects()
    {
        using Player p = new Player(Devices());
        Directory.CreateDirectory(Path.Combine(p.ZenroZa, "Cache"));
        // Auto calibration on and extended calibration off is what sends a newly connected Nova to
        // HG_Calibration_v2 instead of the extended scene.
        File.WriteAllText(Path.Combine(p.ZenroZa, "Cache", "SenseComVars.ini"), "{\"autoCalibrateNova\": true, \"extendedCalibration\": false}");
        p.Start();
        p.WaitFor("Initialized communications");
        p.Show(); // the main window has started without a Nova
        p.Devices(Devices(Nova));
        p.WaitFor("[Device NOVA-L-0001] reset calibration");
        p.Send("scene");
        p.WaitFor("scene HG_Calibration_v2");
        p.Quit();
    }

    [Fact]
    public void CalibrationStoresProfilesAndLegacyProfileThenGoesBack()
    {
        using Player p = new Player(Devices(Nova, Nova2));
        p.Start("HG_Calibration_v2");
        string output = p.WaitFor("[Log] Storing profiles as legacy values...", 20);
        Assert.Contains("[Device NOVA-2-R-0001] reset calibration", output);
        Assert.Contains("[Log] Calibration completed\n[Log] Stored Legacy Profiles for Nova1\n", output);
        // The line break inside the text appears as \n in the screen dump, hence the doubled
        // backslash.
        Assert.Contains("instructionText: Text \"Left hand: calibrated.\\nRight hand: calibrated.\"", p.Show());
        string left = File.ReadAllText(Path.Combine(p.ZenroZa, "Calibration", "LeftHand.json"));
        // SerializedProfile is a JSON string nested inside the JSON file, so its quotes are
        // escaped. The floats print with .0, so 1180 becomes 1180.0.
        Assert.Contains("\"minValues\\\":[1180.0,905.0,720.0,655.0,610.0]", left);
        Assert.Contains("\"Device\":4", File.ReadAllText(Path.Combine(p.ZenroZa, "Calibration", "RightHand.json")));
        Assert.Contains("\"z\": 1180.0", File.ReadAllText(Path.Combine(p.ZenroZa, "HandProfiles", "LeftHandProfile.json")));
        Assert.False(File.Exists(Path.Combine(p.ZenroZa, "HandProfiles", "RightHandProfile.json"))); // a Nova 2 has no legacy profile
        // Going back from the calibration must lead to the main scene.
        p.Send("click backButton");
        p.Send("scene");
        p.WaitFor("scene SenseCom_Base");
        p.Quit();
    }

    [Fact]
    public void DK1CalibrationCollectsThePosesOfBothHands()
    {
        // Fingers not given in a pose stay open through DK1. ThumbIndex, for instance, moves only
        // the thumb and the index.
        float[] open = { 0, 0 }, bent = { 0, 1.1f };
        (string name, float[][] fingers)[] poses =
        {
            ("ThumbsUp", new[] { open, bent, bent, bent, bent }),
            ("HandOpen", new[] { open, open, open, open, open }),
            ("HandClose", new[] { new[] { 0, 0.8f }, bent, bent, bent, bent }),
            ("ThumbIndex", new[] { new[] { -0.1f, 0.5f }, new[] { 0, 1f } }),
            ("ThumbMiddle", new[] { new[] { -0.5f, 0.5f }, open, bent }),
            ("ThumbRing", new[] { new[] { -0.7f, 0.4f }, open, open, new[] { 0, 1f } }),
        };
        using Player p = new Player(Devices());
        p.Start("SC_ZenroZaCal");
        Assert.Contains("instructionText: Text \"Connect a DK1 glove to calibrate it.\"", p.Show());
        // Both gloves connect open, which the screen shows as the two hand models.
        p.Devices(Devices(DK1("left", open), DK1("right", open)));
        string screen = p.ShowUntil("DK1_Right");
        Assert.Contains("  leftHand\n    handModel: Image DK1_Left\n", screen);
        foreach (var pose in poses)
        {
            p.Devices(Devices(DK1("left", pose.fingers), DK1("right", pose.fingers)));
            // Split returns one piece more than the number of matches, so a length of 3 means the
            // pose was logged twice. The loop gives up after 300 waits of 50 ms, which is 15
            // seconds, and the next pose is then sent anyway.
            for (int i = 0; i < 300 && p.Output.Split("[Log] Found a pose for " + pose.name + "\n").Length < 3; i++) Thread.Sleep(50); // both hands
        }
        string output = p.WaitFor("[Log] Applied calibration to DK1-r");
        // Six poses, one for each entry of the table above.
        Assert.Contains("[Device DK1-l] calibration applied from 6 poses", output);
        screen = p.Show();
        Assert.Contains("instructionText: Text \"Calibration complete!\"", screen);
        Assert.Contains("leftHandInstr: Text \"Calibrated!\"", screen);
        Assert.Contains("\"RightHanded\":true", File.ReadAllText(Path.Combine(p.ZenroZa, "Calibration", "RightHand.json")));
        p.Quit();
    }

    [Fact]
    public void DK1CalibrationLowersTheStandardsOfAStableHandWhileTheOtherMoves()
    {
        float[] open = { 0, 0 }, nearlyBent = { 0, 1.03f }; // fingers just short of the thumbs-up range
        string left = DK1("left", open, nearlyBent, nearlyBent, nearlyBent, nearlyBent);
        using Player p = new Player(Devices(left, DK1("right", open)));
        p.Start("SC_ZenroZaCal");
        p.WaitFor("lets get started");
        // Up to 150 rounds of 50 ms, 7.5 seconds in all. The right index flexion alternates 0,
        // 0.3, 0 and so on, changing every round.
        for (int i = 0; i < 150 && !p.Output.Contains("[Log] Found a pose for ThumbsUp"); i++, Thread.Sleep(50))
            p.Devices(Devices(left, DK1("right", open, new[] { 0, i % 2 * 0.3f }))); // the right index never holds still
        Assert.Contains("[Log] Found a pose for ThumbsUp", p.Output); // the left hand, once stable long enough to lower its standards
        p.Quit();
    }

    [Fact]
    public void DK1CalibrationRunsWithOnlyALeftGlove()
    {
        using Player p = new Player(Devices(DK1("left")));
        p.Start("SC_ZenroZaCal");
        p.WaitFor("lets get started");
        // With only a left glove, the left side must still start collecting, and nothing may
        // throw.
        Assert.Contains("leftHandInstr: Text \"Collecting", p.ShowUntil("leftHandInstr"));
        Assert.DoesNotContain("[Exception]", p.Output);
        p.Quit();
    }
}
