using System;
using FenleLin.ECUCom;
using Xunit;

/// <summary>
/// Settings written into the ECU and PDM memory images by one handler and read back by a fresh one.
/// </summary>
public class SettingsTests
{
    // A handler as the program makes one: the shipped definitions, and the live channels the
    // dynamic tables' axes read their scales from. The other test classes make theirs here too.
    internal static ECUSettingsHandler NewHandler()
    {
        ECUSettingsHandler handler = new ECUSettingsHandler();
        ECURealtimeDataHandler realtime = new ECURealtimeDataHandler();
        realtime.LoadItemsFromXMLFile();
        // Attached before the definitions load, since the dynamic tables' axes take their scales
        // from these channels.
        handler.RTDataHandler = realtime;
        handler.LoadItemsFromXMLFile();
        return handler;
    }

    [Fact]
    public void TuneThroughTheMemoryImagesKeepsItsValues()
    {
        ECUSettingsHandler sent = NewHandler();
        sent["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        sent["CANAIN 1 Name"].ValueString = "Oil temp";
        sent["DBW FPS Backup MainTable Mainpt"].GetList().SetValueNativeUnit(3, 77);
        // A negative value checks that the sign survives the PDM image.
        sent["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit = -150;
        byte[] ecuImage = new byte[sent.ECUMemAreaSize];
        byte[] pdmImage = new byte[sent.PDMMemAreaSize];
        sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, ecuImage);
        sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.Pdm1, ref pdmImage);

        // A new handler, so each asserted value can only have come from the images.
        ECUSettingsHandler read = NewHandler();
        read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, ecuImage);
        read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.Pdm1, pdmImage);

        Assert.Equal(4500, read["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
        Assert.Equal("Oil temp", read["CANAIN 1 Name"].ValueString);
        Assert.Equal(77, read["DBW FPS Backup MainTable Mainpt"].GetList().ValueNativeUnit(3));
        Assert.Equal(-150, read["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit);
    }
}
