/*
 * Builds the list of realtime channel numbers whose current display value is above a limit read
 * from the ECU settings. GetListOfIndexesWithWarnings checks a fixed set of channels,
 * IsChannelExceeded fetches each channel's display value, and IsAboveLimit compares it with that
 * channel's limit. Both handlers from the constructor are read afresh on every call, so results
 * follow the latest data.
 */
using FenleLin.ECUCom;
using System.Collections.Generic;

public sealed class ChannelSelector2 : CaltaVex.IWarningLevelInterface
{
    private ECUSettingsHandler settings;
    private ECURealtimeDataHandler realtimeData;
    public ChannelSelector2(ECUSettingsHandler settings, ECURealtimeDataHandler realtimeData)
    {
        this.settings = settings;
        this.realtimeData = realtimeData;
    }

    /// <summary>
    /// Channels are added in the order checked, so the list runs 61, 20, 21, 5, 128 to 135, 18, 64
    /// when all exceed, and it is empty when none do. Each of 128 to 135 also needs its own setting
    /// to equal exactly 1, which is read only after the channel is found exceeded because
    /// &amp;&amp; short-circuits.
    /// </summary>
    public List<int> GetListOfIndexesWithWarnings()
    {
        List<int> val = new List<int>();
        if (this.IsChannelExceeded(61))
        {
            val.Add(61);
        }
        if (this.IsChannelExceeded(20))
        {
            val.Add(20);
        }
        if (this.IsChannelExceeded(21))
        {
            val.Add(21);
        }
        if (this.IsChannelExceeded(5))
        {
            val.Add(5);
        }
        if (this.IsChannelExceeded(128) && this.settings[StringLookup.GetString(-766280741)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(128);
        }
        if (this.IsChannelExceeded(129) && this.settings[StringLookup.GetString(-766279835)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(129);
        }
        if (this.IsChannelExceeded(130) && this.settings[StringLookup.GetString(-766279926)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(130);
        }
        if (this.IsChannelExceeded(131) && this.settings[StringLookup.GetString(-766279905)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(131);
        }
        if (this.IsChannelExceeded(132) && this.settings[StringLookup.GetString(-766279900)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(132);
        }
        if (this.IsChannelExceeded(133) && this.settings[StringLookup.GetString(-766279735)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(133);
        }
        if (this.IsChannelExceeded(134) && this.settings[StringLookup.GetString(-766279714)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(134);
        }
        if (this.IsChannelExceeded(135) && this.settings[StringLookup.GetString(-766279709)].ValueIntNoScaleNativeUnit == 1)
        {
            val.Add(135);
        }
        if (this.IsChannelExceeded(18))
        {
            val.Add(18);
        }
        if (this.IsChannelExceeded(64))
        {
            val.Add(64);
        }
        return val;
    }

    /// <summary>
    /// A channel with no realtime entry counts as not exceeded rather than failing.
    /// </summary>
    private bool IsChannelExceeded(int channel)
    {
        if (this.realtimeData[channel] != null)
        {
            return this.IsAboveLimit(channel, this.realtimeData[channel].GetDisplayValue());
        }
        return false;
    }

    /// <summary>
    /// Returns false when either handler is null or the channel is not one of those listed; a value
    /// equal to its limit is not above it, since every test uses a strict greater-than.
    /// </summary>
    public bool IsAboveLimit(int channel, double value)
    {
        if (this.realtimeData == null)
        {
            return false;
        }
        if (this.settings == null)
        {
            return false;
        }
        if (channel == 61)
        {
            if (value > this.settings[StringLookup.GetString(-766279800)].ValueDouble)
            {
                return true;
            }
        }
        else if (channel == 20)
        {
            if (value > this.settings[StringLookup.GetString(-766279782)].ValueDouble)
            {
                return true;
            }
        }
        else if (channel == 21)
        {
            if (value > this.settings[StringLookup.GetString(-766279764)].ValueDouble)
            {
                return true;
            }
        }
        else if (channel == 5)
        {
            // Channel 5 has a relative limit that applies only once two other readings pass 90 and
            // 1200: it is another realtime reading plus a settings offset, so a reading of 80 with
            // an offset of 15 gives a limit of 95, where 96 warns and 95 does not.
            if (this.realtimeData[StringLookup.GetString(-766050317)].GetDisplayValue() > 90.0 && this.realtimeData[StringLookup.GetString(-766088011)].GetDisplayValue() > 1200.0 && value > this.realtimeData[StringLookup.GetString(-765998197)].GetDisplayValue() + this.settings[StringLookup.GetString(-766279745)].ValueDouble)
            {
                return true;
            }
        }
        else if (channel == 128 || channel == 129 || channel == 130 || channel == 131 || channel == 132 || channel == 133 || channel == 134 || channel == 135 || channel == 136)
        {
            // Channels 128 to 136 use the same two gates as channel 5 but share one fixed settings
            // limit.
            if (this.realtimeData[StringLookup.GetString(-766050317)].GetDisplayValue() > 90.0 && this.realtimeData[StringLookup.GetString(-766088011)].GetDisplayValue() > 1200.0 && value > this.settings[StringLookup.GetString(-766295996)].ValueDouble)
            {
                return true;
            }
        }
        else if (channel == 18)
        {
            if (value > this.settings[StringLookup.GetString(-766295978)].ValueDouble)
            {
                return true;
            }
        }
        else if (channel == 64 && value > this.settings[StringLookup.GetString(-766295944)].ValueDouble)
        {
            return true;
        }
        return false;
    }
}
