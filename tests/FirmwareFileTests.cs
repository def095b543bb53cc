using System.IO;
using FenleLin.ECUCom;
using Xunit;

public class FirmwareFileTests
{
    [Fact]
    public void BuildNumberIsReadFromTheFirstBuildElement()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<Firmware><Build>1234</Build><Build>99</Build></Firmware>");
        // Only the first Build element counts. A value that is not a number gives 0 rather than
        // throwing.
        Assert.Equal(1234, FirmwareFileLoader.LoadBuildNrFromXMLFile(path));
        File.WriteAllText(path, "<Firmware><Build>x</Build></Firmware>");
        Assert.Equal(0, FirmwareFileLoader.LoadBuildNrFromXMLFile(path));
        File.Delete(path);
    }
}
