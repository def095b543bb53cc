/// <summary>
/// The shared converters that UnitSettings.ReplaceUnitPlaceholders asks for the unit text of each
/// placeholder. The quantity of each field follows the placeholder order of the plain copy of that
/// method (temperature, pressure, speed, volume, distance, consumption, then the trailer tags of
/// temperature, pressure, speed, volume and distance); a trailer tag takes the second converter of
/// its quantity.
/// </summary>
internal static class UnitProviders
{
    internal static readonly TemperatureConverter Temperature = new TemperatureConverter();
    internal static readonly PressureConverter Pressure = new PressureConverter();
    internal static readonly SpeedUnitConverter Speed = new SpeedUnitConverter();
    internal static readonly VolumeValueConverter Volume = new VolumeValueConverter();
    internal static readonly DistanceValueConverter Distance = new DistanceValueConverter();
    internal static readonly FuelConsumptionConverter FuelConsumption = new FuelConsumptionConverter();
    internal static readonly TemperatureDeltaConverter TemperatureDelta = new TemperatureDeltaConverter();
    internal static readonly PressureValueConverter PressureTrailer = new PressureValueConverter();
    internal static readonly SpeedValueConverter SpeedTrailer = new SpeedValueConverter();
    internal static readonly VolumeUnitConverter VolumeTrailer = new VolumeUnitConverter();
    internal static readonly DistanceValueConverter3 DistanceTrailer = new DistanceValueConverter3();
}
