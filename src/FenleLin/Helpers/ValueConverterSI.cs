/*
 * Converts values between the metric units stored in the ECU and display values, chosen by the
 * global Units.ImperialUnits flag. In metric mode each converter only rounds; in imperial mode it
 * applies a fixed factor first. Both directions round to the number of decimals that
 * MiscStatic.GetDecimalsFromScale gives for the scale argument, and every converter reports a
 * valid unit, a decimal adjustment of 1 and a unit string from Units.
 */
using System;

namespace FenleLin.Helpers
{
    public class ValueConverterKPARelative2PSIG : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale, bool special = false)
        {
            if (!Units.ImperialUnits)
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            else
            {
                // One psi is 6.89475728 kPa, so a display value of 10 psi becomes 68.9475728 kPa
                // before rounding.
                double ECUValue = displayValue * 6.89475728;
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            }
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale)
        {
            if (!Units.ImperialUnits)
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            else
            {
                // Reverses the factor above: 100 kPa displays as about 14.5 psi.
                double displayValue = ECUValue / 6.89475728;
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            }
        }

        public bool UnitValid()
        {
            return true;
        }

        public double GetDisplayDecimalAdjustment()
        {
            return 1d;
        }

        public string GetUnit()
        {
            return Units.PressureUnit();
        }
    }

    public class ValueConverterVolumeFlow : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale, bool special = false)
        {
            if (!Units.ImperialUnits)
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            else
            {
                // One litre is 0.264172052 US gallons, so dividing turns a display value of 10
                // gallons into about 37.85 litres.
                double ECUValue = displayValue / 0.264172052;
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            }
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale)
        {
            if (!Units.ImperialUnits)
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            else
            {
                // Multiplying turns 100 litres into about 26.42 gallons for display.
                double displayValue = ECUValue * 0.264172052;
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            }
        }

        public bool UnitValid()
        {
            return true;
        }

        public double GetDisplayDecimalAdjustment()
        {
            return 1d;
        }

        public string GetUnit()
        {
            return Units.FlowUnit();
        }
    }

    public class ValueConverterFuelCons : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale, bool special = false)
        {
            if (!Units.ImperialUnits)
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            else
            {
                // Zero returns 0 at once because the formula below divides by the display value.
                if (displayValue == 0)
                    return 0;

                // Converts miles per US gallon to litres per 100 km from 3.78541178 litres per
                // gallon times 100 and 1.609344 km per mile: 30 mpg gives 378.541178 / 48.28032,
                // about 7.84.
                double ECUValue = 378.541178 / (displayValue * (1.609344));
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            }
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale)
        {
            if (!Units.ImperialUnits)
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            else
            {
                if (ECUValue == 0)
                    return 0;

                // The same formula works backwards because the conversion is its own inverse: 7.84
                // litres per 100 km gives back about 30 mpg, and the zero check above guards the
                // division.
                double displayValue = 378.541178 / (ECUValue * (1.609344));
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            }
        }

        public bool UnitValid()
        {
            return true;
        }

        public double GetDisplayDecimalAdjustment()
        {
            return 1d;
        }

        public string GetUnit()
        {
            return Units.FuelConsUnit();
        }
    }

    public class ValueConverterKM2Miles : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale, bool special = false)
        {
            if (!Units.ImperialUnits)
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            else
            {
                // One km is 0.621371192 miles, so a display value of 100 miles is stored as about
                // 160.93 km.
                double ECUValue = displayValue / 0.621371192;
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
            }
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale)
        {
            if (!Units.ImperialUnits)
                return Math.Round(ECUValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            else
            {
                // Multiplying by the same factor shows 160.93 km as about 100 miles.
                double displayValue = ECUValue * 0.621371192;
                return Math.Round(displayValue, Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
            }
        }

        public bool UnitValid()
        {
            return true;
        }

        public double GetDisplayDecimalAdjustment()
        {
            return 1d;
        }

        public string GetUnit()
        {
            return Units.DistanceKMUnit();
        }
    }
}
