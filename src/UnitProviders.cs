/// <summary>
/// The shared converters that UnitSettings.ReplaceUnitPlaceholders asks for the unit text of each
/// placeholder. The quantity of each field follows the placeholder order of the plain copy of that
/// method (temperature, pressure, speed, volume, distance, consumption, then the trailer tags of
/// temperature, pressure, speed, volume and distance); a trailer tag takes the second converter of
/// its quantity.
/// </summary>
internal static class UnitProviders
{
    internal static readonly TemperatureConverter owj = new TemperatureConverter();
    internal static readonly PressureConverter owl = new PressureConverter();
    internal static readonly SpeedUnitConverter own = new SpeedUnitConverter();
    internal static readonly VolumeValueConverter owo = new VolumeValueConverter();
    internal static readonly DistanceValueConverter owt = new DistanceValueConverter();
    internal static readonly FuelConsumptionConverter owu = new FuelConsumptionConverter();
    internal static readonly TemperatureDeltaConverter owv = new TemperatureDeltaConverter();
    internal static readonly PressureValueConverter owp = new PressureValueConverter();
    internal static readonly SpeedValueConverter owq = new SpeedValueConverter();
    internal static readonly VolumeUnitConverter owr = new VolumeUnitConverter();
    internal static readonly DistanceValueConverter3 ows = new DistanceValueConverter3();
}
