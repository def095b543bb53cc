namespace FenleLin.Helpers
{
    /// <summary>
    /// Converts a setting or live value between the ECU's unit and the unit the user chose:
    /// the converters of src/*Converter.cs (temperature, pressure, speed, distance, volume,
    /// fuel consumption) and the plain EcuValueConverter. The second argument is the display
    /// resolution (0.1 gives one decimal); the optional flag asks a converter for its special case.
    /// </summary>
    public interface IValueConverter
    {
        double DisplayValueToECUValue(double value, double resolution, bool special = false);

        double ECUValueToDisplayValue(double value, double resolution);

        /// <summary>True when the converter has a unit text to show.</summary>
        bool UnitValid();

        string GetUnit();

        /// <summary>Factor applied to the resolution when the display unit needs more or fewer decimals.</summary>
        double GetDisplayDecimalAdjustment();
    }
}
