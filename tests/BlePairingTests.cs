// Tests of the BLE pairing screen (issue 7): pairing a nearby glove from the main window, and a paired glove without a connection state.
using System.IO;
using Xunit;

public class BlePairingTests
{
    /// <summary>
    /// Builds one unpaired left Nova 2 on BLE. The address ends in the id's last two characters, so
    /// "NOVA-2-L-0003" ends in ":03" and each glove gets its own address. The id needs at least two
    /// characters or Substring throws.
    /// </summary>
    static string Nearby(string id, string name) =>
        "{\"kind\": \"Nova 2\", \"id\": \"" + id + "\", \"hand\": \"left\", \"firmware\": \"v2.1.0\", \"connection\": \"BLE\", \"address\": \"E8:6B:EA:12:34:" + id.Substring(id.Length - 2) + "\", \"localName\": \"" + name + "\", \"paired\": false}";

    /// <summary>
    /// Joins the entries into the devices object that Player is given; with no entries the list is
    /// empty.
    /// </summary>
    static string Devices(params string[] devices) => "{\"devices\": [" + string.Join(", ", devices) + "]}";

    [Fact]
    public void PairsANearbyGloveFromTheMainWindowAndKeepsItAfterARestart()
    {
        using Player p = new Player(Devices(Nearby("NOVA-2-L-0002", "Nova 2 Glove L-0002"), Nearby("NOVA-2-L-0003", "Nova 2 Glove L-0003")));
        p.Start("SenseCom_Base");
        p.ShowUntil("goPairButton");
        p.Send("click goPairButton");
        // Waiting for the second name makes sure both nearby items are listed before a clone is
        // clicked by its index.
        p.ShowUntil("textElement: Text \"Nova 2 Glove L-0003\"");

        // The test relies on the second clone being the L-0003 glove, as the confirmation text
        // asserted next shows.
        p.Send("click nearbyDeviceTemplate(Clone)#2/itemButton");
        Assert.Contains("Are you sure you want to pair with Nova 2 Glove L-0003?", p.Show());
        p.Send("click cancelButtonElement").WaitFor("Called Cancel");
        // Cancelling must write nothing: no PairedDevices.json may exist yet.
        Assert.False(File.Exists(Path.Combine(p.ZenroZa, "PairedDevices.json")));

        p.Send("click nearbyDeviceTemplate(Clone)#2/itemButton");
        p.Send("click confirmButtonElement").WaitFor("[SGConnect] registered BLE glove Nova 2 Glove L-0003");
        string screen = p.ShowUntil("ConnectionTextElement: Text \"Connected\"");
        // The unpaired L-0002 glove must stay in the nearby list. The ten spaces pin the nesting
        // of the screen dump, so any change to that layout breaks this check.
        Assert.Contains("nearbyDeviceTemplate(Clone)\n          textElement: Text \"Nova 2 Glove L-0002\"", screen);
        string file = File.ReadAllText(Path.Combine(p.ZenroZa, "PairedDevices.json"));
        // The keys are spelled as the app writes them, with "Localname" in lower case after the L.
        Assert.Contains("\"Localname\": \"Nova 2 Glove L-0003\"", file);
        Assert.Contains("\"ConnectionType\": \"BLE\"", file);

        p.Send("click backBtn");
        p.ShowUntil("deviceText: Text \"NOVA-2-L-0003\"");
        p.Quit();

        // The same Player starts again with the same ZenroZa folder, so seeing the glove
        // registered at start-up shows that the pairing was kept.
        p.Start("SenseCom_Base").WaitFor("[SGConnect] registered BLE glove Nova 2 Glove L-0003");
        p.ShowUntil("deviceText: Text \"NOVA-2-L-0003\"");
        p.Send("click blePairButton");
        p.ShowUntil("ConnectionTextElement: Text \"Connected\"");
        p.Send("click Nova 2 Glove L-0003/UnpairButton");
        Assert.Contains("Are you sure you want to un-pair Nova 2 Glove L-0003?", p.Show());
        p.Send("click confirmButtonElement").WaitFor("[SGConnect] unregistered BLE glove Nova 2 Glove L-0003");
        // After un-pairing, the glove is expected back among the nearby items, without an un-pair
        // button.
        screen = p.ShowUntil("textElement: Text \"Nova 2 Glove L-0003\"");
        Assert.DoesNotContain("UnpairButton", screen);
        Assert.DoesNotContain("Nova 2 Glove L-0003", File.ReadAllText(Path.Combine(p.ZenroZa, "PairedDevices.json")));
        // The text that Quit returns must hold no logged exception.
        Assert.DoesNotContain("[Exception]", p.Quit());
    }

    [Fact]
    public void APairedGloveWithoutAConnectionStateDoesNotStopTheLists()
    {
        using Player p = new Player(Devices(Nearby("NOVA-2-L-0002", "Nova 2 Glove L-0002")));
        // Seeds a paired glove that has no entry in the devices list and no connection state,
        // before the pairing scene opens.
        Directory.CreateDirectory(p.ZenroZa);
        File.WriteAllText(Path.Combine(p.ZenroZa, "PairedDevices.json"),
            "[{\"Address\": \"E8:6B:EA:12:34:09\", \"Localname\": \"Nova 2 Glove R-0009\", \"ConnectionType\": \"BLE\", \"DeviceType\": \"NOVA_2_GLOVE\"}]");
        p.Start("BLEPairing");
        string screen = p.ShowUntil("Text \"Nova 2 Glove L-0002\"");
        // Both lists must fill: the seeded glove under its title and the nearby L-0002.
        Assert.Contains("ItemTitle: Text \"Nova 2 Glove R-0009\"", screen);

        // Changing the devices while the scene is open checks that the nearby list still refreshes
        // after the seeded entry was handled.
        p.Devices(Devices(Nearby("NOVA-2-L-0002", "Nova 2 Glove L-0002"), Nearby("NOVA-2-L-0003", "Nova 2 Glove L-0003")));
        p.ShowUntil("Text \"Nova 2 Glove L-0003\"");
        Assert.DoesNotContain("[Exception]", p.Quit());
    }
}
