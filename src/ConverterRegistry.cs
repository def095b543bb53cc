using System;
using FenleLin.Helpers;

/// <summary>
/// The value converters that definitions name: a setting's "unit" and a live channel's "converter"
/// attribute (ECUSetting, EcuParameter) are looked up here by quantity. The instances are the shared
/// ones of UnitProviders; they keep no state and read the selected unit from UnitSettings.
/// </summary>
public static class ConverterRegistry
{
    /// <summary>Temperature differences: the 1.8 factor without the 32 offset.</summary>
    public static IValueConverter ScaleConverter
    {
        get { return UnitProviders.TemperatureDelta; }
    }

    /// <summary>The speed unit the 1/8 and 1/4 mile marks are shown in.</summary>
    public static IValueConverter ThresholdConverter
    {
        get { return UnitProviders.Speed; }
    }

    /// <summary>
    /// Temperature, TemperatureDelta, Pressure, RelativePressure, Speed, Volume, Distance or
    /// Consumption (any case). An unknown name is an error in the definitions.
    /// </summary>
    public static IValueConverter ConverterByName(string name)
    {
        switch (name.ToLowerInvariant())
        {
            case "temperature":
                return UnitProviders.Temperature;
            case "temperaturedelta":
                return UnitProviders.TemperatureDelta;
            case "pressure":
                return UnitProviders.Pressure;
            case "relativepressure":
                return new ValueConverterKPARelative2PSIG();
            case "speed":
                return UnitProviders.Speed;
            case "volume":
                return UnitProviders.Volume;
            case "distance":
                return UnitProviders.Distance;
            case "consumption":
                return UnitProviders.FuelConsumption;
            default:
                throw new ArgumentException("Unknown value converter: " + name, "name");
        }
    }
}
