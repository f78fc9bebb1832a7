// Rules the firmware and software update jobs rest on, called directly: the firmware order, the release tags and reading JSON files.
using System.IO;
using UnityEngine;
using Xunit;
using Code = SC_FirmwareOrder_HardwareVersion.FWComparisonCode;

public class RulesTests
{
    static SC_FirmwareOrder_Device Repository(string branch)
    {
        return SC_FirmwareOrder_Device.ParseJSONString(File.ReadAllText(Path.Combine(Player.Repo, "stubs", "firmware-repo", branch, "FirmwareUpdates.json")));
    }

    [Fact]
    public void FirmwareGoesStepByStepThroughTheListOfItsHardware()
    {
        SC_FirmwareOrder_Device beta = Repository("beta");
        Assert.True(beta.GetFirmwareUpdate("Nova2.0", "2.1.0", out SC_FWEntry next)); // the default list, one step at a time
        Assert.Equal("v2.2.0", next.GetVersionString());
        Assert.True(beta.GetFirmwareUpdate("NOVA2.0-bts", "v1.2", out next)); // the hardware's own list, in any case
        Assert.Equal("v1.3.0", next.GetVersionString());
        Assert.False(beta.GetFirmwareUpdate("Nova2.0", "v2.3.0", out next));
        Assert.True(beta.GetLatestFirmwareCheckCode("Nova2.0", "v2.10.0", out Code code)); // by number, not by text
        Assert.Equal(Code.DeviceHigher, code);
        Assert.True(beta.GetLatestFirmwareCheckCode("Nova2.0", "v2.3", out code)); // a shorter version is an older one
        Assert.Equal(Code.NewFWAvailable, code);
    }

    [Fact]
    public void FirmwareNeedsItsMinimumSenseComVersion()
    {
        string version = Engine.Version;
        try
        {
            Assert.True(Repository("beta").GetLatestFirmware("Nova2.0", out SC_FWEntry entry));
            Assert.Equal("1.9.0", entry.GetMinimumSenseCom());
            Engine.Version = "1.8.4f1";
            Assert.False(entry.SupportedInCurrentSenseComVersion());
            Engine.Version = "1.9.0";
            Assert.True(entry.SupportedInCurrentSenseComVersion());
        }
        finally { Engine.Version = version; }
    }

    [Fact]
    public void JsonFilesKeepTheSpacesInsideTheirValues()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "{\n    \"VersionName\": \"v2.2.0\",\n\t\"FilePath\": \"Nova 2 fw.bin\"\n}");
        try { Assert.Equal("Nova 2 fw.bin", Newtonsoft.Json.Linq.JObject.Parse(SC_Util.LoadJSONFromFile(file))["FilePath"].ToString()); }
        finally { File.Delete(file); }
    }

    [Fact]
    public void OnlyReleasesFromV19OnCanUpdateThemselves()
    {
        Assert.True(SC_VersionInfo.HasUpdateFunctionality("v1.9.0"));
        Assert.True(SC_VersionInfo.HasUpdateFunctionality("1.10.2"));
        Assert.True(SC_VersionInfo.HasUpdateFunctionality("v2.0"));
        Assert.False(SC_VersionInfo.HasUpdateFunctionality("v1.8.5"));
        Assert.True(SC_VersionInfo.CompareVersionTags("1.9.2", "v1.9.2"));
        Assert.False(SC_VersionInfo.CompareVersionTags("v1.9.2", "v1.9.1"));
    }
}
