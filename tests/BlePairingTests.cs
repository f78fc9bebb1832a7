// Tests of the BLE pairing screen (issue 7): pairing a nearby glove from the main window, and a paired glove without a connection state.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class BlePairingTests
{
    static string Nearby(string id, string name) =>
        "{\"kind\": \"Nova 2\", \"id\": \"" + id + "\", \"hand\": \"left\", \"firmware\": \"v2.1.0\", \"connection\": \"BLE\", \"address\": \"E8:6B:EA:12:34:" + id.Substring(id.Length - 2) + "\", \"localName\": \"" + name + "\", \"paired\": false}";

    static string Devices(params string[] devices) => "{\"devices\": [" + string.Join(", ", devices) + "]}";

    /// <summary> Shows the screen until it holds TEXT (the lists refresh every two seconds). </summary>
    static string ShowUntil(Player p, string text, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        string screen = "";
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            screen = p.Show();
            if (screen.Contains(text)) return screen;
            Thread.Sleep(250);
        }
        Assert.Fail("The screen never showed '" + text + "':\n" + screen);
        return null;
    }

    [Fact]
    public void PairsANearbyGloveFromTheMainWindowAndKeepsItAfterARestart()
    {
        using Player p = new Player(Devices(Nearby("NOVA-2-L-0002", "Nova 2 Glove L-0002")));
        p.Start("SenseCom_Base");
        ShowUntil(p, "goPairButton");
        p.Send("click goPairButton");
        ShowUntil(p, "textElement: Text \"Nova 2 Glove L-0002\"");

        p.Send("click itemButton");
        Assert.Contains("Are you sure you want to pair with Nova 2 Glove L-0002?", p.Show());
        p.Send("click cancelButtonElement").WaitFor("Called Cancel");
        Assert.False(File.Exists(Path.Combine(p.ZenroZa, "PairedDevices.json")));

        p.Send("click itemButton");
        p.Send("click confirmButtonElement").WaitFor("[SGConnect] registered BLE glove Nova 2 Glove L-0002");
        string screen = ShowUntil(p, "ConnectionTextElement: Text \"Connected\"");
        Assert.DoesNotContain("nearbyDeviceTemplate(Clone)", screen);
        string file = File.ReadAllText(Path.Combine(p.ZenroZa, "PairedDevices.json"));
        Assert.Contains("\"Localname\": \"Nova 2 Glove L-0002\"", file);
        Assert.Contains("\"ConnectionType\": \"BLE\"", file);

        p.Send("click backBtn");
        ShowUntil(p, "deviceText: Text \"NOVA-2-L-0002\"");
        p.Quit();

        p.Start("SenseCom_Base").WaitFor("[SGConnect] registered BLE glove Nova 2 Glove L-0002");
        ShowUntil(p, "deviceText: Text \"NOVA-2-L-0002\"");
        p.Send("click blePairButton");
        ShowUntil(p, "ConnectionTextElement: Text \"Connected\"");
        p.Send("click UnpairButton");
        Assert.Contains("Are you sure you want to un-pair Nova 2 Glove L-0002?", p.Show());
        p.Send("click confirmButtonElement").WaitFor("[SGConnect] unregistered BLE glove Nova 2 Glove L-0002");
        screen = ShowUntil(p, "nearbyDeviceTemplate(Clone)");
        Assert.DoesNotContain("UnpairButton", screen);
        Assert.DoesNotContain("Nova 2 Glove L-0002", File.ReadAllText(Path.Combine(p.ZenroZa, "PairedDevices.json")));
        Assert.DoesNotContain("[Exception]", p.Quit());
    }

    [Fact]
    public void APairedGloveWithoutAConnectionStateDoesNotStopTheLists()
    {
        using Player p = new Player(Devices(Nearby("NOVA-2-L-0002", "Nova 2 Glove L-0002")));
        Directory.CreateDirectory(p.ZenroZa);
        File.WriteAllText(Path.Combine(p.ZenroZa, "PairedDevices.json"),
            "[{\"Address\": \"E8:6B:EA:12:34:09\", \"Localname\": \"Nova 2 Glove R-0009\", \"ConnectionType\": \"BLE\", \"DeviceType\": \"NOVA_2_GLOVE\"}]");
        p.Start("BLEPairing");
        string screen = ShowUntil(p, "Text \"Nova 2 Glove L-0002\"");
        Assert.Contains("ItemTitle: Text \"Nova 2 Glove R-0009\"", screen);

        p.Devices(Devices(Nearby("NOVA-2-L-0002", "Nova 2 Glove L-0002"), Nearby("NOVA-2-L-0003", "Nova 2 Glove L-0003")));
        ShowUntil(p, "Text \"Nova 2 Glove L-0003\"");
        Assert.DoesNotContain("[Exception]", p.Quit());
    }
}
