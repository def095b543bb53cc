/*
 * Holds the unit choice for each measured quantity in mutable static fields that any code can read
 * or set, each starting at its enum's zero member. It also rewrites a channel string by replacing
 * each of eleven search strings with the result of a GetUnit call.
 */
using System;

public sealed class UnitSettings
{
    public enum UnitsTemperature
    {
        CELCIUS = 0, FARENHEIT = 1
    }
    /// <summary>
    /// Like the other unit fields, this is shared by the whole process, so a change here is seen by
    /// every later reader.
    /// </summary>
    public static UnitsTemperature Temperature = UnitsTemperature.CELCIUS;

    public enum UnitsPressure
    {
        KPA = 0, BAR = 1, PSI = 2
    }
    public static UnitsPressure Pressure = UnitsPressure.KPA;

    public enum UnitsSpeed
    {
        KMH = 0, MPH = 1, KNOTS = 2
    }
    public static UnitsSpeed Speed = UnitsSpeed.KMH;

    public enum UnitsVolume
    {
        L_CC = 0, GAL = 1
    }
    public static UnitsVolume Volume = UnitsVolume.L_CC;

    public enum UnitsDistance
    {
        METER = 0, MILE_FEET = 1
    }
    public static UnitsDistance Distance = UnitsDistance.METER;

    public enum UnitsConsumption
    {
        L100KM = 0, MPG = 1
    }
    public static UnitsConsumption Consumption = UnitsConsumption.L100KM;

    static internal String ReplaceUnitInChannel(String input)
    {
        // Each Replace works on the output of the step before it, so text put in by one step can
        // be matched by a later one. Text with no matches comes back unchanged.
        String output = input;
        output = output.Replace(ou.gmg(-468540476), bcc.uok.GetUnit());
        output = output.Replace(ou.gmg(-468540356), bcc.uom.GetUnit());
        output = output.Replace(ou.gmg(-468540399), bcc.uoo.GetUnit());
        output = output.Replace(ou.gmg(-468540406), bcc.uop.GetUnit());
        output = output.Replace(ou.gmg(-468540292), bcc.uou.GetUnit());
        output = output.Replace(ou.gmg(-468540305), bcc.uov.GetUnit());
        output = output.Replace(ou.gmg(-468540352), bcc.uow.GetUnit());
        output = output.Replace(ou.gmg(-468540235), bcc.uoq.GetUnit());
        output = output.Replace(ou.gmg(-468540244), bcc.uor.GetUnit());
        output = output.Replace(ou.gmg(-468540286), bcc.uos.GetUnit());
        output = output.Replace(ou.gmg(-468540167), bcc.uot.GetUnit());
        return output;
    }
}
