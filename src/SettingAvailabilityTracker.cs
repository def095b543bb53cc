/*
 * Shows or hides one realtime item based on the current raw values of several registered settings.
 * Each registration adds one condition slot and subscribes a handler to that setting's
 * SettingChanged and SettingLoaded events. When either event fires, the handler recomputes that
 * setting's slot, combines all slots with AND or OR depending on RequireAll, and updates the
 * item's hidden state. An availability update is queued only when that state actually changes.
 */
using System;
using System.Collections.Generic;
using FenleLin.ECUCom;

public sealed class SettingAvailabilityTracker
{
    private ECURealtimeDataHandler realtimeDataHandler;
    private int showControlWhenTrueAdditionalToShowAlwaysStartItemID;
    /// <summary>
    /// Index of the next slot; it stays equal to the slot list's length because each registration
    /// increments it and adds one slot together.
    /// </summary>
    private int nextID = 0;
    /// <summary>
    /// Read at each evaluation, so changing it affects only later events. With no slot true, the
    /// item is hidden in both modes.
    /// </summary>
    public bool RequireAll;
    /// <summary>
    /// A list with all instance values if corresponding CustomFunctionCondition is true (index correlate to the corresponding CustomFunctionCondition instance)
    /// </summary>
    private List<bool> resultOfEachCustomFunctionConditionState = new List<bool>();

    public SettingAvailabilityTracker(ECURealtimeDataHandler e, int showControlWhenTrueAdditionalToShowAlwaysStartItemID)
    {
        this.realtimeDataHandler = e;
        this.showControlWhenTrueAdditionalToShowAlwaysStartItemID = showControlWhenTrueAdditionalToShowAlwaysStartItemID;
    }

    /// <summary>
    /// Copies the array into a new list, so later changes to the array do not affect the check.
    /// </summary>
    public void Track(ECUSetting settingItemToRegister, int[] customFunctionConditionValue)
    {
        List<int> customFunctionConditionValues = new List<int>();
        foreach(int conditionValue in customFunctionConditionValue)
        {
            customFunctionConditionValues.Add(conditionValue);
        }

        Track(settingItemToRegister, customFunctionConditionValues);
    }

    public void Track(List<ECUSetting> settingItemToRegister, int[] customFunctionConditionValue)
    {
        foreach (ECUSetting vsi in settingItemToRegister)
        {
            Track(vsi, customFunctionConditionValue);
        }
    }

    /// <summary>
    /// The list is captured by reference, so changing the caller's list later changes what the
    /// handler accepts.
    /// </summary>
    public void Track(ECUSetting settingItemToRegister, List<int> customFunctionConditionValue)
    {
        // Each closure keeps its own slot index; the first registered setting writes slot 0, the
        // next writes slot 1, and so on.
        int cfcIndex = nextID;
        nextID++;

        // Register CustomFunctionCondition e.g. {customFunctionConditionBool1, customFunctionConditionBool2,...}
        resultOfEachCustomFunctionConditionState.Add(false);

        // Example: allowed values {1, 3} and a raw value of 3 set this slot true; with RequireAll
        // false, any true slot shows the item.
        EventHandler eventHandler = new EventHandler(delegate (object sender, EventArgs e)
        {
            if (customFunctionConditionValue.Contains(settingItemToRegister.ValueIntNoScaleNativeUnit))
            {
                resultOfEachCustomFunctionConditionState[cfcIndex] = true;
            }
            else
            {
                resultOfEachCustomFunctionConditionState[cfcIndex] = false;
            }

            // Check/Apply all registered customFunctionConditionValueChanged methods
            bool isAnyCustomFunctionConditionDefined = false;
            // A setting whose events have not fired yet keeps its slot false, which makes a
            // RequireAll check fail until that setting loads.
            foreach (bool customFunctionBool in resultOfEachCustomFunctionConditionState)
            {
                if (RequireAll)
                {
                    // every customFunction bool has to be true
                    isAnyCustomFunctionConditionDefined = true;

                    if (!customFunctionBool)
                    {
                        isAnyCustomFunctionConditionDefined = false;
                        break;
                    }
                }
                else
                {
                    if (customFunctionBool)
                    {
                        // set 'true' if minimum one customFunction bool is true
                        isAnyCustomFunctionConditionDefined = true;
                    }
                }
            }

            // Show the control or not
            if (realtimeDataHandler[showControlWhenTrueAdditionalToShowAlwaysStartItemID].IsHidden != !isAnyCustomFunctionConditionDefined)
            {
                // Assigning only on a change avoids queuing redundant update events.
                realtimeDataHandler[showControlWhenTrueAdditionalToShowAlwaysStartItemID].IsHidden = !isAnyCustomFunctionConditionDefined;
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            }
        });

        // Both events run the same handler, so the first load sets the initial visibility before
        // any user change.
        settingItemToRegister.SettingChanged += eventHandler;
        settingItemToRegister.SettingLoaded += eventHandler;
    }
}
