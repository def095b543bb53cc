namespace FenleLin.Helpers
{
    /// <summary>
    /// The value converter for an analog input's "Converter" setting (the value types offered on
    /// the sensor pages): 0 general purpose (no conversion), 1 temperature, 2 absolute pressure,
    /// 3 relative pressure.
    /// </summary>
    public static class ValueConverters
    {
        public static IValueConverter CreateValueConverter(int converterType)
        {
            switch (converterType)
            {
                case 1:
                    return new TemperatureConverter();
                case 2:
                    return new PressureConverter();
                case 3:
                    return new ValueConverterKPARelative2PSIG();
                default:
                    return new EcuValueConverter();
            }
        }
    }
}
