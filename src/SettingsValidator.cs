/*
 * Checks a loaded ECU configuration for inconsistent or conflicting setting values and collects
 * each finding as a ValidationIssue in Issues. RunValidation clears that list and then runs a
 * fixed sequence of checks against SettingsHandler and ConfigData. Some checks reset offending
 * values on the spot, while others only record an issue. An issue that offers a repair carries an
 * EventHandler bound to a small helper object, which holds the setting and a per-run
 * ValidationContext that points back to this validator. Each repair writes the corrected value and
 * then raises the refreshed event, which subscribers join or leave through AddRefreshed and
 * RemoveRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ECUSetting = FenleLin.ECUCom.ECUSetting;
using ECUSettingsHandler = FenleLin.ECUCom.ECUSettingsHandler;

/// <summary>
/// Both SettingsHandler and ConfigData must be assigned before RunValidation is called;
/// ValidateSettingPresence is the only member that checks ConfigData for null.
/// </summary>
internal sealed class SettingsValidator
{
    /// <summary>
    /// Live settings, read by name through the indexer throughout RunValidation and written by the
    /// repair handlers.
    /// </summary>
    public ECUSettingsHandler SettingsHandler;

    /// <summary>
    /// Form-side view of the configuration, supplying the boost, fuel and full setting lists,
    /// catalogs, converters and tree selection; ValidateSettingPresence returns 0 when this is
    /// null.
    /// </summary>
    public SettingsForm2 ConfigData;

    /// <summary>
    /// Backing delegate for the refreshed event; it is swapped only through the compare-exchange
    /// loops below and read once per raise.
    /// </summary>
    private EventHandler refreshed;

    /// <summary>
    /// Results of the most recent RunValidation; the list is cleared at the start of each run, so a
    /// caller holding it sees it refilled in place.
    /// </summary>
    public List<SettingsValidator.ValidationIssue> Issues = new List<SettingsValidator.ValidationIssue>();

    /// <summary>
    /// Used only by the GEN2 check, which asks it whether a stored string value is reserved.
    /// </summary>
    private NameGuard nameGuard = new NameGuard();

    /// <summary>
    /// Names of settings that own a dynamic table; when either feature flag is set, RunValidation
    /// inspects the X, Y and Z axis source of each named table.
    /// </summary>
    private List<string> tableSettingNames = new List<string>()
    {
        StringLookup.GetString(-766168049), StringLookup.GetString(-766168028), StringLookup.GetString(-766167865), StringLookup.GetString(-766167837),
        StringLookup.GetString(-766167936), StringLookup.GetString(-766167894), StringLookup.GetString(-766167736), StringLookup.GetString(-766167721),
        StringLookup.GetString(-766053648), StringLookup.GetString(-766167794), StringLookup.GetString(-765998111), StringLookup.GetString(-766167788),
        StringLookup.GetString(-766167608), StringLookup.GetString(-765998241), StringLookup.GetString(-766167572), StringLookup.GetString(-766167667),
        StringLookup.GetString(-766167634), StringLookup.GetString(-766167477), StringLookup.GetString(-766167444), StringLookup.GetString(-766167540),
        StringLookup.GetString(-766167509), StringLookup.GetString(-766167347), StringLookup.GetString(-766167316), StringLookup.GetString(-766167413),
        StringLookup.GetString(-766167377), StringLookup.GetString(-766093339), StringLookup.GetString(-766093143), StringLookup.GetString(-766092722),
        StringLookup.GetString(-766092460), StringLookup.GetString(-766092188), StringLookup.GetString(-766092004), StringLookup.GetString(-766091724),
        StringLookup.GetString(-766167230), StringLookup.GetString(-766167194), StringLookup.GetString(-766167270), StringLookup.GetString(-765998215),
        StringLookup.GetString(-765998330), StringLookup.GetString(-765998301), StringLookup.GetString(-766167234), StringLookup.GetString(-766167087),
        StringLookup.GetString(-766167052), StringLookup.GetString(-766106910), StringLookup.GetString(-766106730), StringLookup.GetString(-766106290),
        StringLookup.GetString(-766106194), StringLookup.GetString(-766105970), StringLookup.GetString(-766105618), StringLookup.GetString(-766105394),
        StringLookup.GetString(-766105298), StringLookup.GetString(-766167145), StringLookup.GetString(-766167107), StringLookup.GetString(-766166973),
        StringLookup.GetString(-766166935), StringLookup.GetString(-766166928), StringLookup.GetString(-766167033), StringLookup.GetString(-766166994),
        StringLookup.GetString(-766166987), StringLookup.GetString(-766166820), StringLookup.GetString(-766166813), StringLookup.GetString(-766166902),
        StringLookup.GetString(-766166895), StringLookup.GetString(-766166856), StringLookup.GetString(-766166705), StringLookup.GetString(-766105062),
        StringLookup.GetString(-766104802), StringLookup.GetString(-766104558), StringLookup.GetString(-766166698), StringLookup.GetString(-766166672),
        StringLookup.GetString(-766166758), StringLookup.GetString(-766166748), StringLookup.GetString(-766166591), StringLookup.GetString(-766166560),
        StringLookup.GetString(-766166643), StringLookup.GetString(-766104271), StringLookup.GetString(-766103936), StringLookup.GetString(-766103488),
        StringLookup.GetString(-766103290), StringLookup.GetString(-766102817), StringLookup.GetString(-766102533), StringLookup.GetString(-766102374),
        StringLookup.GetString(-766101945), StringLookup.GetString(-766101713), StringLookup.GetString(-766166612), StringLookup.GetString(-766166452),
        StringLookup.GetString(-766166420), StringLookup.GetString(-766166516), StringLookup.GetString(-766001974), StringLookup.GetString(-766002037),
        StringLookup.GetString(-766056706), StringLookup.GetString(-766166484), StringLookup.GetString(-766166330), StringLookup.GetString(-766006964),
        StringLookup.GetString(-766101250), StringLookup.GetString(-766101073), StringLookup.GetString(-766100656), StringLookup.GetString(-766100366),
        StringLookup.GetString(-766099472), StringLookup.GetString(-766115706), StringLookup.GetString(-766115412), StringLookup.GetString(-766115004),
        StringLookup.GetString(-766166301), StringLookup.GetString(-766166399), StringLookup.GetString(-766166354), StringLookup.GetString(-766166193),
        StringLookup.GetString(-766166174), StringLookup.GetString(-766114794), StringLookup.GetString(-766114316), StringLookup.GetString(-766113959),
        StringLookup.GetString(-766166257), StringLookup.GetString(-766166224), StringLookup.GetString(-766166047), StringLookup.GetString(-766166115),
        StringLookup.GetString(-766165942), StringLookup.GetString(-766165906), StringLookup.GetString(-766166016), StringLookup.GetString(-766165978),
        StringLookup.GetString(-766113752), StringLookup.GetString(-766113393), StringLookup.GetString(-766112922), StringLookup.GetString(-766112565),
        StringLookup.GetString(-766112260), StringLookup.GetString(-766112083), StringLookup.GetString(-766111650), StringLookup.GetString(-766165796),
        StringLookup.GetString(-766165772), StringLookup.GetString(-766165844), StringLookup.GetString(-766165692), StringLookup.GetString(-766165636),
        StringLookup.GetString(-766165740), StringLookup.GetString(-766165556), StringLookup.GetString(-766165536), StringLookup.GetString(-766165628),
        StringLookup.GetString(-766165576), StringLookup.GetString(-766165412), StringLookup.GetString(-766165392), StringLookup.GetString(-766165484),
        StringLookup.GetString(-766165449), StringLookup.GetString(-766165289), StringLookup.GetString(-766165257), StringLookup.GetString(-766165334),
        StringLookup.GetString(-766165174), StringLookup.GetString(-766165142), StringLookup.GetString(-766165235), StringLookup.GetString(-766165203),
        StringLookup.GetString(-766165043), StringLookup.GetString(-766165024), StringLookup.GetString(-766165120), StringLookup.GetString(-766165088),
        StringLookup.GetString(-766181309), StringLookup.GetString(-766181277), StringLookup.GetString(-766181373), StringLookup.GetString(-766181338),
        StringLookup.GetString(-766181178), StringLookup.GetString(-766181146), StringLookup.GetString(-766181246), StringLookup.GetString(-766181201),
        StringLookup.GetString(-766181031), StringLookup.GetString(-766180998), StringLookup.GetString(-766181114), StringLookup.GetString(-766111479),
        StringLookup.GetString(-766111214), StringLookup.GetString(-766110920), StringLookup.GetString(-766110502), StringLookup.GetString(-766110328),
        StringLookup.GetString(-766109827), StringLookup.GetString(-766109499), StringLookup.GetString(-766109143), StringLookup.GetString(-766108868),
        StringLookup.GetString(-766108465), StringLookup.GetString(-766108228), StringLookup.GetString(-765985862), StringLookup.GetString(-766058474),
        StringLookup.GetString(-766058187), StringLookup.GetString(-766057830), StringLookup.GetString(-766057462), StringLookup.GetString(-766181086),
        StringLookup.GetString(-765985703), StringLookup.GetString(-766180923), StringLookup.GetString(-766180868), StringLookup.GetString(-766180971),
        StringLookup.GetString(-766180939), StringLookup.GetString(-766180779), StringLookup.GetString(-766180747), StringLookup.GetString(-766180847),
        StringLookup.GetString(-766180803), StringLookup.GetString(-766180666), StringLookup.GetString(-766180625), StringLookup.GetString(-766180728),
        StringLookup.GetString(-766180719), StringLookup.GetString(-766180686), StringLookup.GetString(-766180515), StringLookup.GetString(-766180482),
        StringLookup.GetString(-766180577), StringLookup.GetString(-766180550), StringLookup.GetString(-766180389), StringLookup.GetString(-766180356),
        StringLookup.GetString(-766180473), StringLookup.GetString(-766180424), StringLookup.GetString(-766180263), StringLookup.GetString(-766180252),
        StringLookup.GetString(-766180347), StringLookup.GetString(-766180317), StringLookup.GetString(-766180159), StringLookup.GetString(-766180113),
        StringLookup.GetString(-766180211), StringLookup.GetString(-766180181), StringLookup.GetString(-766180023), StringLookup.GetString(-766180010),
        StringLookup.GetString(-766179979), StringLookup.GetString(-766180054), StringLookup.GetString(-766179890), StringLookup.GetString(-766179871),
        StringLookup.GetString(-766179965), StringLookup.GetString(-766179931), StringLookup.GetString(-766179749), StringLookup.GetString(-766179725),
        StringLookup.GetString(-766179800), StringLookup.GetString(-766179635), StringLookup.GetString(-766179614), StringLookup.GetString(-766179707),
        StringLookup.GetString(-766179656), StringLookup.GetString(-766179493), StringLookup.GetString(-766179458), StringLookup.GetString(-766179567),
        StringLookup.GetString(-766179532), StringLookup.GetString(-766179350), StringLookup.GetString(-766179456), StringLookup.GetString(-766179418),
        StringLookup.GetString(-766179236), StringLookup.GetString(-766179214), StringLookup.GetString(-766179288), StringLookup.GetString(-766179122),
        StringLookup.GetString(-766179100), StringLookup.GetString(-766179174), StringLookup.GetString(-766179151), StringLookup.GetString(-766178968),
        StringLookup.GetString(-766179057), StringLookup.GetString(-766179036), StringLookup.GetString(-766178855), StringLookup.GetString(-766178818),
        StringLookup.GetString(-766178925), StringLookup.GetString(-766178744), StringLookup.GetString(-766178707), StringLookup.GetString(-766178814),
        StringLookup.GetString(-766178777), StringLookup.GetString(-766178596), StringLookup.GetString(-766178574), StringLookup.GetString(-766178648),
        StringLookup.GetString(-766178482), StringLookup.GetString(-766178438), StringLookup.GetString(-766178538), StringLookup.GetString(-766178368),
        StringLookup.GetString(-766178332), StringLookup.GetString(-766178406), StringLookup.GetString(-766178370), StringLookup.GetString(-766178210),
        StringLookup.GetString(-766178191), StringLookup.GetString(-766178260), StringLookup.GetString(-766178110), StringLookup.GetString(-766178054),
        StringLookup.GetString(-766178157), StringLookup.GetString(-766178124), StringLookup.GetString(-766177952), StringLookup.GetString(-766178018),
        StringLookup.GetString(-766177991), StringLookup.GetString(-766177852), StringLookup.GetString(-766177809), StringLookup.GetString(-766177906),
        StringLookup.GetString(-766177875), StringLookup.GetString(-766177703), StringLookup.GetString(-766177676), StringLookup.GetString(-766177749),
        StringLookup.GetString(-766177740), StringLookup.GetString(-766177582), StringLookup.GetString(-766177537), StringLookup.GetString(-766177647),
        StringLookup.GetString(-766177601), StringLookup.GetString(-766177443), StringLookup.GetString(-766177413), StringLookup.GetString(-766177519),
        StringLookup.GetString(-766177486), StringLookup.GetString(-766177325), StringLookup.GetString(-766177398), StringLookup.GetString(-766177364),
        StringLookup.GetString(-766177201), StringLookup.GetString(-766015904), StringLookup.GetString(-766015956), StringLookup.GetString(-766015767),
        StringLookup.GetString(-766177177), StringLookup.GetString(-766177253), StringLookup.GetString(-766177217), StringLookup.GetString(-766177059),
        StringLookup.GetString(-766177029), StringLookup.GetString(-766177127), StringLookup.GetString(-766177114), StringLookup.GetString(-766176957),
        StringLookup.GetString(-766176928), StringLookup.GetString(-766177020), StringLookup.GetString(-766176968), StringLookup.GetString(-766176804),
        StringLookup.GetString(-766176887), StringLookup.GetString(-766176864), StringLookup.GetString(-766176698), StringLookup.GetString(-766176669),
        StringLookup.GetString(-766176751), StringLookup.GetString(-766176561), StringLookup.GetString(-766176515), StringLookup.GetString(-766176597),
        StringLookup.GetString(-766176423), StringLookup.GetString(-766176393), StringLookup.GetString(-766176475), StringLookup.GetString(-766176301),
        StringLookup.GetString(-766176369), StringLookup.GetString(-766176323), StringLookup.GetString(-766176161), StringLookup.GetString(-766176246),
        StringLookup.GetString(-766176219), StringLookup.GetString(-766176036), StringLookup.GetString(-766176116), StringLookup.GetString(-766176093),
        StringLookup.GetString(-766175929), StringLookup.GetString(-766175877), StringLookup.GetString(-766175969), StringLookup.GetString(-766175949),
        StringLookup.GetString(-766175785), StringLookup.GetString(-766175861), StringLookup.GetString(-766175825)
    };

    /// <summary>
    /// Empty constructor; the handler, the configuration and the refreshed subscribers are all
    /// assigned afterwards.
    /// </summary>
    public SettingsValidator()
    {
    }

    /// <summary>
    /// Shared across instances; each named setting holds a channel id that RunValidation resets to
    /// 0 when it is one of the hidden log channel ids.
    /// </summary>
    public static List<string> FeatureSettingNames = new List<string>()
    {
        StringLookup.GetString(-766175677), StringLookup.GetString(-766175647), StringLookup.GetString(-766175729), StringLookup.GetString(-766175699),
        StringLookup.GetString(-766175541), StringLookup.GetString(-766175511), StringLookup.GetString(-766175497), StringLookup.GetString(-766175595),
        StringLookup.GetString(-766175565), StringLookup.GetString(-766175418), StringLookup.GetString(-766175383), StringLookup.GetString(-766175364),
        StringLookup.GetString(-766175473), StringLookup.GetString(-766175470), StringLookup.GetString(-766175451), StringLookup.GetString(-766175288),
        StringLookup.GetString(-766175269), StringLookup.GetString(-766175250), StringLookup.GetString(-766175247), StringLookup.GetString(-766175356),
        StringLookup.GetString(-766175337), StringLookup.GetString(-766175302), StringLookup.GetString(-766175155), StringLookup.GetString(-766175152),
        StringLookup.GetString(-766175133), StringLookup.GetString(-766175114), StringLookup.GetString(-766175207), StringLookup.GetString(-766175188),
        StringLookup.GetString(-766175169), StringLookup.GetString(-766175038), StringLookup.GetString(-766175019), StringLookup.GetString(-766174984),
        StringLookup.GetString(-766175093), StringLookup.GetString(-766175074), StringLookup.GetString(-766175071), StringLookup.GetString(-766175052),
        StringLookup.GetString(-766174905), StringLookup.GetString(-766174870), StringLookup.GetString(-766174851), StringLookup.GetString(-766174976),
        StringLookup.GetString(-766174957), StringLookup.GetString(-766174938), StringLookup.GetString(-766174775), StringLookup.GetString(-766174756),
        StringLookup.GetString(-766174737), StringLookup.GetString(-766174734), StringLookup.GetString(-766174843), StringLookup.GetString(-766174808),
        StringLookup.GetString(-766174789), StringLookup.GetString(-766174642), StringLookup.GetString(-766174639), StringLookup.GetString(-766174620),
        StringLookup.GetString(-766174601), StringLookup.GetString(-766174694), StringLookup.GetString(-766174674), StringLookup.GetString(-766174670),
        StringLookup.GetString(-766174522), StringLookup.GetString(-766174486), StringLookup.GetString(-766174466), StringLookup.GetString(-766174564),
        StringLookup.GetString(-766174534), StringLookup.GetString(-766174376), StringLookup.GetString(-766174362)
    };

    /// <summary>
    /// Adds a subscriber without a lock: it combines the handler into the last observed delegate
    /// and publishes the result with CompareExchange, retrying when another thread swapped the
    /// field in between, so neither change is lost.
    /// </summary>
    public void AddRefreshed(EventHandler e)
    {
        EventHandler eventHandler = this.refreshed;
        EventHandler eventHandler1;
        do
        {
            eventHandler1 = eventHandler;
            // Delegate.Combine builds a new delegate and leaves the observed one untouched, so the
            // exchange can still compare against that snapshot.
            EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler1, e);
            // CompareExchange returns whatever was in the field; if that differs from the
            // snapshot, the write was skipped and the loop retries with the newer value.
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.refreshed, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
    }

    /// <summary>
    /// Mirror of AddRefreshed using Delegate.Remove; removing a handler that was never added leaves
    /// the delegate as it was, and removing the last one sets the field to null.
    /// </summary>
    public void RemoveRefreshed(EventHandler e)
    {
        EventHandler eventHandler = this.refreshed;
        EventHandler eventHandler1;
        do
        {
            eventHandler1 = eventHandler;
            EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler1, e);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.refreshed, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
    }

    /// <summary>
    /// Notifies subscribers after a repair; the field is read once into a local, so the null check
    /// and the call see the same delegate even if a subscriber leaves concurrently.
    /// </summary>
    private void RaiseRefreshed()
    {
        EventHandler eventHandler = this.refreshed;
        if (eventHandler == null)
        {
            return;
        }
        eventHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns 255 when the setting is one of ConfigData.BoostSettings and 0 otherwise, including
    /// when ConfigData is null. Both repair handlers store this result as the setting's new value,
    /// so a boost setting becomes 255 and any other setting becomes 0.
    /// </summary>
    public int ValidateSettingPresence(ECUSetting p0)
    {
        if (this.ConfigData == null)
        {
            return 0;
        }
        if (!this.ConfigData.BoostSettings.Contains(p0))
        {
            return 0;
        }
        return 255;
    }

    /// <summary>
    /// Runs every check in order and rebuilds Issues. Hidden channel ids are reset immediately.
    /// Other findings only add an issue, and some of those carry an action that makes the change
    /// later, when it is invoked.
    /// </summary>
    public void RunValidation()
    {
        // One context serves the whole run; every predicate and repair handler created below
        // refers to it, so ActiveCount and the validator reference stay reachable after this
        // method returns.
        SettingsValidator.ValidationContext context = new SettingsValidator.ValidationContext();
        context.Validator = this;
        this.Issues.Clear();

        // The hidden-channel cleanup runs only when at least one of the two static feature flags
        // on SettingsForm2 is set.
        if (SettingsForm2.HasFeatureBit8 || SettingsForm2.HasFeatureBit64)
        {
            foreach (ECUSetting setting in this.SettingsHandler.SettingsList)
            {
                // Writes each flagged setting's current value back through its setter; the stored
                // number does not change.
                if (setting.ForceDisableFeature)
                {
                    setting.ValueIntNoScaleNativeUnit = setting.ValueIntNoScaleNativeUnit;
                }
            }

            foreach (string name in SettingsValidator.FeatureSettingNames)
            {
                // Names whose current value is not a hidden channel id are skipped. The rest are
                // reset to 0, announced with SendLoadedEvent and reported without a repair action,
                // because the change has already been made.
                if (!FenleLin.Dialogs.SelectLogChannelsDialog.HiddenChannelIds.Contains(this.SettingsHandler[name].ValueIntNoScaleNativeUnit))
                {
                    continue;
                }
                this.SettingsHandler[name].ValueIntNoScaleNativeUnit = 0;
                this.SettingsHandler[name].SendLoadedEvent();
                string text = StringLookup.GetString(-766174451) + name + StringLookup.GetString(-766174447) + Environment.NewLine;
                text = text + StringLookup.GetString(-766174245);
                this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766174210), text, string.Empty));
            }

            // Each axis is checked on its own, so one table can yield up to three issues and up to
            // three SendLoadedEvent calls.
            foreach (string name in this.tableSettingNames)
            {
                TableSetting table = this.SettingsHandler[name].DynamicTable;
                // An axis of size 1 is skipped even if its source id is hidden; only an axis with
                // more than one point has its source cleared to 0.
                if (table.GetXAxis().GetSize() > 1 && FenleLin.Dialogs.SelectLogChannelsDialog.HiddenChannelIds.Contains(table.GetXAxis().GetSourceId()))
                {
                    table.GetXAxis().SetSourceId(0);
                    table.GetSetting().SendLoadedEvent();
                    string text = StringLookup.GetString(-766174293) + name + StringLookup.GetString(-766174275) + Environment.NewLine;
                    text += StringLookup.GetString(-766174088);
                    this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766174210), text, string.Empty));
                }
                if (table.GetYAxis().GetSize() > 1 && FenleLin.Dialogs.SelectLogChannelsDialog.HiddenChannelIds.Contains(table.GetYAxis().GetSourceId()))
                {
                    table.GetYAxis().SetSourceId(0);
                    table.GetSetting().SendLoadedEvent();
                    string text = StringLookup.GetString(-766174293) + name + StringLookup.GetString(-766174184) + Environment.NewLine;
                    text += StringLookup.GetString(-766174088);
                    this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766174210), text, string.Empty));
                }
                if (table.GetZAxis().GetSize() > 1 && FenleLin.Dialogs.SelectLogChannelsDialog.HiddenChannelIds.Contains(table.GetZAxis().GetSourceId()))
                {
                    table.GetZAxis().SetSourceId(0);
                    table.GetSetting().SendLoadedEvent();
                    string text = StringLookup.GetString(-766174293) + name + StringLookup.GetString(-766174013) + Environment.NewLine;
                    text += StringLookup.GetString(-766174088);
                    this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766174210), text, string.Empty));
                }
            }
        }

        // Reported when both named settings hold 1; the first of them is read again below as the
        // active count.
        if (this.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit == 1 && this.SettingsHandler[StringLookup.GetString(-766174066)].ValueIntNoScaleNativeUnit == 1)
        {
            string text = StringLookup.GetString(-766174049) + Environment.NewLine + StringLookup.GetString(-766173862);
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766173943), text, StringLookup.GetString(-766173908)));
        }

        // Example: with an active count of 4 and assignments 2, 0, 3, 1 in the first four slots,
        // the set has four members, all below 4, so nothing is reported. Assignments 0, 1, 1, 3
        // give a set of three, and 0, 1, 2, 4 fail IsBelowCount on 4; each of these cases adds one
        // issue.
        context.ActiveCount = this.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
        int[] assigned = new int[12];
        for (int i = 0; i < 12; i++)
        {
            // Reads twelve settings whose names are a looked-up prefix followed by 1 to 12; all
            // twelve are read even though only the first ActiveCount are checked.
            assigned[i] = this.SettingsHandler[StringLookup.GetString(-766095413) + (i + 1).ToString()].ValueIntNoScaleNativeUnit;
        }
        // Take stops at the twelve slots, so an active count above 12 never matches the set size
        // and always reports. A count of 0 gives an empty set and passes. A negative count, for
        // which Take yields nothing, also reports.
        HashSet<int> distinct = new HashSet<int>(assigned.Take(context.ActiveCount));
        if (distinct.Count != context.ActiveCount || !distinct.All(new Func<int, bool>(context.IsBelowCount)))
        {
            string text = StringLookup.GetString(-766173739) + Environment.NewLine + StringLookup.GetString(-766173800);
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766173623), text, StringLookup.GetString(-766173589)));
        }

        // Records boost values that have already been reported, so each duplicated value yields
        // one issue, which names only the first pair found.
        List<int> reportedBoost = new List<int>();
        for (int i = 0; i < this.ConfigData.BoostSettings.Count; i++)
        {
            // Values that the page catalog marks as unused may repeat, and they are skipped as the
            // outer item.
            if (this.ConfigData.PageCatalog.IsUnused(this.ConfigData.BoostSettings[i].ValueIntNoScaleNativeUnit))
            {
                continue;
            }
            for (int j = 0; j < this.ConfigData.BoostSettings.Count; j++)
            {
                // By operator precedence this reads as (neither name contains the looked-up text)
                // or GEN2. On GEN2 every pair is compared; otherwise any pair in which either name
                // contains the text is exempt.
                if (!this.ConfigData.BoostSettings[i].Name.Contains(StringLookup.GetString(-766173664)) && !this.ConfigData.BoostSettings[j].Name.Contains(StringLookup.GetString(-766173664)) || this.ConfigData.SettingsHandler.isGEN2)
                {
                    // Example: if slots 0, 2 and 3 all hold 7, the pair (0, 2) is reported and 7
                    // is recorded, so (0, 3), (2, 0) and every later pair holding 7 are skipped.
                    if (i != j && this.ConfigData.BoostSettings[i].ValueIntNoScaleNativeUnit == this.ConfigData.BoostSettings[j].ValueIntNoScaleNativeUnit && !reportedBoost.Contains(this.ConfigData.BoostSettings[i].ValueIntNoScaleNativeUnit))
                    {
                        string text = StringLookup.GetString(-766173636) + this.ConfigData.PageCatalog.GetName(this.ConfigData.BoostSettings[i].ValueIntNoScaleNativeUnit) + StringLookup.GetString(-766173501) + Environment.NewLine;
                        text = text + StringLookup.GetString(-766035059) + this.ConfigData.Catalog.GetLabel(this.ConfigData.BoostSettings[i].Name) + StringLookup.GetString(-766173466) + this.ConfigData.Catalog.GetLabel(this.ConfigData.BoostSettings[j].Name) + StringLookup.GetString(-766035059);
                        this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766173452), text, StringLookup.GetString(-766173526)));
                        reportedBoost.Add(this.ConfigData.BoostSettings[i].ValueIntNoScaleNativeUnit);
                    }
                }
            }
        }

        // The same duplicate scan for fuel settings, without the name exemption, with
        // mapDataSource supplying the value name in the message.
        List<int> reportedFuel = new List<int>();
        for (int i = 0; i < this.ConfigData.FuelSettings.Count; i++)
        {
            ECUSetting setting = this.ConfigData.FuelSettings[i];
            int value = setting.ValueIntNoScaleNativeUnit;
            // Only values from 2 to 254 take part; 0, 1 and 255 may repeat freely.
            if (value <= 1 || 255 <= value)
            {
                continue;
            }
            for (int j = 0; j < this.ConfigData.FuelSettings.Count; j++)
            {
                if (i != j && value == this.ConfigData.FuelSettings[j].ValueIntNoScaleNativeUnit && !reportedFuel.Contains(value))
                {
                    string text = StringLookup.GetString(-766173636) + this.ConfigData.mapDataSource.GetName(value) + StringLookup.GetString(-766173501) + Environment.NewLine;
                    text = text + StringLookup.GetString(-766035059) + this.ConfigData.Catalog.GetLabel(setting.Name) + StringLookup.GetString(-766173466) + this.ConfigData.Catalog.GetLabel(this.ConfigData.FuelSettings[j].Name) + StringLookup.GetString(-766035059);
                    this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766173341), text, StringLookup.GetString(-766173436)));
                    reportedFuel.Add(value);
                }
            }
        }

        // Counts how many entries in AllSettings hold each value and, in the same pass, flags
        // values the current ECU type does not support; index i must line up with
        // ConfigData.SettingTypeMasks.
        Dictionary<int, int> usage = new Dictionary<int, int>();
        ECUSettingsHandler.ECUTypes ecuType = this.SettingsHandler.ECUType;
        for (int i = 0; i < this.ConfigData.AllSettings.Count; i++)
        {
            // A fresh handler for each setting, so the repair action of each issue changes the
            // setting that issue was raised for.
            SettingsValidator.SettingChangeHandler handler = new SettingsValidator.SettingChangeHandler();
            handler.context = context;
            handler.setting = this.ConfigData.AllSettings[i];
            int value = handler.setting.ValueIntNoScaleNativeUnit;
            // Values of 10 or less and of 255 or more are neither type-checked nor counted.
            if (value <= 10 || 255 <= value)
            {
                continue;
            }
            // Raised when the mask for slot i lacks some bit of the current ECU type, unless the
            // slot and value form one of the four exempt pairs: slot 4 with 101, 5 with 109, 8
            // with 91, or 10 with 114.
            if ((this.ConfigData.SettingTypeMasks[i] & ecuType) != ecuType
                && (i != 4 || value != 101)
                && (i != 5 || value != 109)
                && (i != 8 || value != 91)
                && (i != 10 || value != 114))
            {
                // Falls back to a looked-up default label when the converter has no output
                // descriptor for the value.
                string label = StringLookup.GetString(-766094640);
                SettingDescriptor descriptor;
                if (this.ConfigData.Converter.TryGetItem((SettingsCatalog.SettingId)value, out descriptor, SettingsCatalog.SettingScope.Output))
                {
                    label = descriptor.GetText();
                }
                string settingName = SettingsCatalog.NormalizeSeparators(handler.setting.Name);
                string text = StringLookup.GetString(-766173224) + label + StringLookup.GetString(-766173216) + Environment.NewLine + StringLookup.GetString(-766173191) + settingName + StringLookup.GetString(-766173305);
                // The repair stores the result of ValidateSettingPresence, so a boost setting
                // becomes 255 and any other setting becomes 0.
                this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766123959), text, StringLookup.GetString(-766123936), StringLookup.GetString(-766123971), new EventHandler(handler.ApplyAndRefresh)));
            }
            // The count is still updated for a value flagged above, so the type check and the
            // usage check are independent of each other.
            if (usage.ContainsKey(value))
            {
                usage[value] = usage[value] + 1;
                // Every occurrence past the fourth adds its own issue: a value held by six
                // settings is counted 1 to 6 and reported at the fifth and the sixth, giving two
                // issues.
                if (usage[value] > 4)
                {
                    string label = StringLookup.GetString(-766094640);
                    SettingDescriptor descriptor;
                    if (this.ConfigData.Converter.TryGetItem((SettingsCatalog.SettingId)value, out descriptor, SettingsCatalog.SettingScope.Output))
                    {
                        label = descriptor.GetText();
                    }
                    string settingName = SettingsCatalog.NormalizeSeparators(this.ConfigData.AllSettings[i].Name);
                    string text = StringLookup.GetString(-766173224) + label + StringLookup.GetString(-766123838) + Environment.NewLine + StringLookup.GetString(-766123801) + settingName + StringLookup.GetString(-766123877);
                    this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766123884), text, StringLookup.GetString(-766123706)));
                }
            }
            else
            {
                usage[value] = 1;
            }
        }

        // Checks each boost and fuel setting against the catalog. The combined sequence is copied
        // with ToList, and all failed checks for one setting feed a single issue, whose repair is
        // the same 255-or-0 store as above.
        foreach (ECUSetting current in this.ConfigData.BoostSettings.Concat(this.ConfigData.FuelSettings).ToList())
        {
            SettingsValidator.SettingFixHandler fix = new SettingsValidator.SettingFixHandler();
            fix.context = context;
            fix.setting = current;
            string name = fix.setting.Name;
            bool valid = true;
            string title = StringLookup.GetString(-766123733);
            string detail = StringLookup.GetString(-766123569);
            // The default title, detail and message are built before the skip below, and they are
            // replaced when the catalog entry check fails.
            string message = StringLookup.GetString(-766173636) + this.ConfigData.Catalog.FormatValue(fix.setting, this.ConfigData) + StringLookup.GetString(-766123608) + Environment.NewLine;
            message = message + StringLookup.GetString(-766035059) + this.ConfigData.Catalog.GetLabel(fix.setting.Name) + StringLookup.GetString(-766123599);
            // Values 0 and 255 are left alone; these are the two values the repair itself writes.
            if (fix.setting.ValueIntNoScaleNativeUnit == 0 || fix.setting.ValueIntNoScaleNativeUnit == 255)
            {
                continue;
            }
            // The setting is invalid when its catalog type flags do not include the current ECU
            // type.
            if (!this.ConfigData.Catalog.GetSettingType(name).HasFlag(this.ConfigData.SettingsHandler.ECUType))
            {
                valid = false;
            }
            // A positive code means some fuel setting must hold that same value. ContainsValue
            // searches FuelSettings for it, and an empty list counts as not found.
            int code = this.ConfigData.Catalog.GetSettingCode(name);
            if (code > 0 && !this.ContainsValue(this.ConfigData.FuelSettings, code))
            {
                valid = false;
            }
            SettingCatalog.SettingEntry entry = this.ConfigData.Catalog.GetEntry(name);
            // A catalog entry that does not match the handler switches the issue to the alternate
            // title, detail and message. The message puts one of two looked-up words in each slot
            // according to IsFormatted, in opposite order for the two slots.
            if (entry != null && !entry.Matches(this.ConfigData.SettingsHandler))
            {
                bool formatted = this.ConfigData.Catalog.IsFormatted(name);
                title = StringLookup.GetString(-766123398);
                detail = StringLookup.GetString(-766123490);
                valid = false;
                message = this.ConfigData.Catalog.GetLabel(fix.setting.Name) + StringLookup.GetString(-766123307) + (formatted ? StringLookup.GetString(-766123377) : StringLookup.GetString(-766123279)) + StringLookup.GetString(-766123364) + (!formatted ? StringLookup.GetString(-766123377) : StringLookup.GetString(-766123279)) + StringLookup.GetString(-766123357) + this.ConfigData.Catalog.FormatValue(fix.setting, this.ConfigData) + StringLookup.GetString(-766054516) + Environment.NewLine + StringLookup.GetString(-766123339) + (!formatted ? StringLookup.GetString(-766123247) : StringLookup.GetString(-766123261)) + StringLookup.GetString(-766123218);
            }
            // At most one issue per setting, even when several checks failed.
            if (!valid)
            {
                this.Issues.Add(new SettingsValidator.ValidationIssue(title, message, detail, StringLookup.GetString(-766123201), new EventHandler(fix.ApplySetting)));
            }
        }

        // When the named setting is non-zero, at least one entry in AllSettings must hold a value
        // from 71 to 81 inclusive; otherwise an issue without a repair is added.
        if (this.SettingsHandler[StringLookup.GetString(-766123069)].ValueIntNoScaleNativeUnit != 0)
        {
            bool found = false;
            for (int i = 0; i < this.ConfigData.AllSettings.Count; i++)
            {
                int value = this.ConfigData.AllSettings[i].ValueIntNoScaleNativeUnit;
                // The bound 82 is exclusive, so 81 counts and 82 does not.
                if (value >= 71 && 82 > value)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766123032), StringLookup.GetString(-766123124), StringLookup.GetString(-766122941)));
            }
        }

        // The repair, ClearFlagFix, writes 0 to this same setting.
        if (this.SettingsHandler[StringLookup.GetString(-766095365)].ValueIntNoScaleNativeUnit == 204)
        {
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766122978), StringLookup.GetString(-766122868), StringLookup.GetString(-766122542), StringLookup.GetString(-766122584), new EventHandler(context.ClearFlagFix)));
        }

        // Reported with no repair action when the setting holds 2.
        if (this.SettingsHandler[StringLookup.GetString(-766122586)].ValueIntNoScaleNativeUnit == 2)
        {
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766122406), StringLookup.GetString(-766122478), StringLookup.GetString(-766122363)));
        }

        // Skipped once the setting holds 170, the value ApplyMemoryFix writes, so applying that
        // repair clears this issue on the next run.
        if (this.SettingsHandler[StringLookup.GetString(-766015832)].ValueIntNoScaleNativeUnit != 170)
        {
            // The map is rebuilt here before asking for a free block of 1500; a result of -1 means
            // no block was found.
            double memoryUsage = this.SettingsHandler.DynamicMemoryHandler.BuildMemoryMap(null);
            int freeSpot = this.SettingsHandler.DynamicMemoryHandler.TryFindFreeSpot(1500);
            // Reported when the usage figure exceeds 0.93 or when no free block exists.
            if (memoryUsage > 0.93 || freeSpot == -1)
            {
                this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766122154), StringLookup.GetString(-766122222), StringLookup.GetString(-766121879), StringLookup.GetString(-766122584), new EventHandler(context.ApplyMemoryFix)));
            }
        }

        // Any non-zero value is reported; ClearOptionFix sets it back to 0.
        if (this.SettingsHandler[StringLookup.GetString(-766168192)].ValueIntNoScaleNativeUnit != 0)
        {
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766121949), StringLookup.GetString(-766121786), StringLookup.GetString(-766121638), StringLookup.GetString(-766121712), new EventHandler(context.ClearOptionFix)));
        }

        // Checked only on GEN2. The repair changes no value; it selects a tree node in the form by
        // key and then raises refreshed.
        if (this.SettingsHandler.isGEN2 && this.nameGuard.IsReserved(this.SettingsHandler[StringLookup.GetString(-766121690)].ValueString))
        {
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766121526), StringLookup.GetString(-766121518), StringLookup.GetString(-766121565), StringLookup.GetString(-766121382), new EventHandler(context.ApplyGen2Fix)));
        }

        List<string> conflicts;
        // Each conflict text that is found becomes its own issue, and all of them share one
        // looked-up detail string.
        if (this.FindInputConflicts(out conflicts))
        {
            string conflictDetail = StringLookup.GetString(-766121352);
            foreach (string conflict in conflicts)
            {
                this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766121436), conflict, conflictDetail));
            }
        }

        // Raised while the static suppressPrompts flag is set; the repair opens a looked-up file
        // name through the shell and then clears the flag.
        if (SettingsForm2.suppressPrompts)
        {
            string documentDetail = StringLookup.GetString(-766121417);
            this.Issues.Add(new SettingsValidator.ValidationIssue(StringLookup.GetString(-766121329), StringLookup.GetString(-766121323), documentDetail, StringLookup.GetString(-766121197), new EventHandler(context.OpenDocumentFix)));
        }

        // The checker adds lines to its message across all entries; the issue is added once, after
        // the scan, if any pair was found.
        SettingsValidator.PairConflictChecker checker = new SettingsValidator.PairConflictChecker();
        checker.owner = context;
        checker.hasConflict = false;
        string checkerTitle = StringLookup.GetString(-766121158);
        checker.message = StringLookup.GetString(-766121002) + Environment.NewLine + StringLookup.GetString(-766120891) + Environment.NewLine + StringLookup.GetString(-766120757);
        string checkerDetail = StringLookup.GetString(-766120824);
        // ForEach calls CheckPairs for every mapDataSource entry, but only entries with code 114
        // do any work.
        this.ConfigData.mapDataSource.Entries.ForEach(new Action<ActuatorTable.ActuatorEntry>(checker.CheckPairs));
        if (checker.hasConflict)
        {
            this.Issues.Add(new SettingsValidator.ValidationIssue(checkerTitle, checker.message, checkerDetail));
        }
    }

    /// <summary>
    /// Returns true if any setting in the list holds the value, using a ValueMatcher instance as
    /// the predicate; an empty list gives false.
    /// </summary>
    private bool ContainsValue(List<ECUSetting> settings, int value)
    {
        SettingsValidator.ValueMatcher matcher = new SettingsValidator.ValueMatcher();
        matcher.targetValue = value;
        return settings.Any(new Func<ECUSetting, bool>(matcher.MatchesValue));
    }

    /// <summary>
    /// Compares the three input selections, together with the mode, option and table code settings,
    /// against LookupTables constants and collects one looked-up text for each clash found. The out
    /// list is always a new list, which is empty when nothing clashes, and the method returns true
    /// when at least one text was collected.
    /// </summary>
    private bool FindInputConflicts(out List<string> conflicts)
    {
        conflicts = new List<string>();
        // Adding 1 to all three selections shifts them equally, so the equality tests below give
        // the same results as they would on the stored values.
        int first = this.SettingsHandler[StringLookup.GetString(-766120633)].ValueIntNoScaleNativeUnit + 1;
        int second = this.SettingsHandler[StringLookup.GetString(-766120583)].ValueIntNoScaleNativeUnit + 1;
        int third = this.SettingsHandler[StringLookup.GetString(-766120693)].ValueIntNoScaleNativeUnit + 1;
        int mode = this.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit;
        int option = this.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit;
        int tableCode = this.SettingsHandler[StringLookup.GetString(-766120501)].ValueIntNoScaleNativeUnit;
        // The three pairwise equalities drive most rules; secondMatchesThird is used only with
        // mode Id20 and a further setting equal to 1.
        bool firstMatchesThird = first == third;
        bool secondMatchesThird = second == third;
        bool firstMatchesSecond = first == second;

        // Option 2 clashes with modes Id1 and Id53, and separately with Id40; each clash adds its
        // own text.
        if ((mode == LookupTables.SignalIds.Id1 || mode == LookupTables.SignalIds.Id53) && option == 2)
        {
            conflicts.Add(StringLookup.GetString(-766120471));
        }
        if (mode == LookupTables.SignalIds.Id40 && option == 2)
        {
            conflicts.Add(StringLookup.GetString(-766120550));
        }
        // With mode Id20 and the first two selections equal, table code Slot3 or Slot1 decides
        // which text is added; other codes add nothing here.
        if (mode == LookupTables.SignalIds.Id20 && firstMatchesSecond)
        {
            if (tableCode == LookupTables.TableCodes.Slot3)
            {
                conflicts.Add(StringLookup.GetString(-766120382));
            }
            else if (tableCode == LookupTables.TableCodes.Slot1)
            {
                conflicts.Add(StringLookup.GetString(-766120445));
            }
        }
        if (mode == LookupTables.SignalIds.Id20 && this.SettingsHandler[StringLookup.GetString(-766120228)].ValueIntNoScaleNativeUnit == 1 && secondMatchesThird)
        {
            conflicts.Add(StringLookup.GetString(-766120209));
        }
        if (mode == LookupTables.SignalIds.Id11 && firstMatchesSecond)
        {
            if (tableCode == LookupTables.TableCodes.Slot3)
            {
                conflicts.Add(StringLookup.GetString(-766120301));
            }
            else if (tableCode == LookupTables.TableCodes.Slot2)
            {
                conflicts.Add(StringLookup.GetString(-766120105));
            }
        }
        // Table code Slot8 with the first two selections equal adds one text, chosen by mode Id20,
        // Id7 or Id3, tested in that order.
        if (tableCode == LookupTables.TableCodes.Slot8 && firstMatchesSecond)
        {
            if (mode == LookupTables.SignalIds.Id20)
            {
                conflicts.Add(StringLookup.GetString(-766120174));
            }
            else if (mode == LookupTables.SignalIds.Id7)
            {
                conflicts.Add(StringLookup.GetString(-766119976));
            }
            else if (mode == LookupTables.SignalIds.Id3)
            {
                conflicts.Add(StringLookup.GetString(-766120059));
            }
        }
        // Slot8 with the first and third selections equal can add both texts: one when one setting
        // is 1 and another is 0, and one when a third setting is 1.
        if (tableCode == LookupTables.TableCodes.Slot8 && firstMatchesThird)
        {
            if (this.SettingsHandler[StringLookup.GetString(-766119869)].ValueIntNoScaleNativeUnit == 1 && this.SettingsHandler[StringLookup.GetString(-766119831)].ValueIntNoScaleNativeUnit == 0)
            {
                conflicts.Add(StringLookup.GetString(-766119822));
            }
            if (this.SettingsHandler[StringLookup.GetString(-766119890)].ValueIntNoScaleNativeUnit == 1)
            {
                conflicts.Add(StringLookup.GetString(-766119887));
            }
        }
        return conflicts.Count > 0;
    }

    /// <summary>
    /// Scans pairs of boost and fuel settings for one specific pair of values. The flag, the two
    /// names and the growing message persist across calls, so one instance serves one whole scan.
    /// </summary>
    private sealed class PairConflictChecker
    {
        public bool hasConflict;

        public string firstName;

        /// <summary>
        /// Together with firstName, holds only the most recent pair found; the message keeps a line
        /// for every pair.
        /// </summary>
        public string secondName;

        public string message;

        public SettingsValidator.ValidationContext owner;

        internal void CheckPairs(ActuatorTable.ActuatorEntry entry)
        {
            // Entries with any code other than 114 are ignored.
            if (entry.Code != 114)
            {
                return;
            }
            SettingsForm2 config = this.owner.Validator.ConfigData;
            // Every boost setting is paired with every fuel setting, and each pair with boost
            // value 112 and fuel value 114 appends one line. If several entries have code 114, the
            // same lines are appended once for each such entry.
            for (int i = 0; i < config.BoostSettings.Count; i++)
            {
                for (int j = 0; j < config.FuelSettings.Count; j++)
                {
                    ECUSetting boost = config.BoostSettings[i];
                    ECUSetting fuel = config.FuelSettings[j];
                    if (boost.ValueIntNoScaleNativeUnit == 112 && fuel.ValueIntNoScaleNativeUnit == 114)
                    {
                        this.hasConflict = true;
                        this.firstName = boost.Name;
                        this.secondName = fuel.Name;
                        this.message = this.message + Environment.NewLine + StringLookup.GetString(-766167983) + config.Catalog.GetLabel(this.firstName) + StringLookup.GetString(-766053725) + config.Catalog.GetLabel(this.secondName) + StringLookup.GetString(-766025016);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repair for the unsupported-type issue; it holds the setting and the run's context, so the
    /// action still works after RunValidation has returned.
    /// </summary>
    private sealed class SettingChangeHandler
    {
        public ECUSetting setting;

        public SettingsValidator.ValidationContext context;

        internal void ApplyAndRefresh(object sender, EventArgs e)
        {
            // The value is written first, then the setting's own listeners are told with
            // SendChangedEvent, and finally refreshed is raised for the validator's subscribers.
            this.setting.ValueIntNoScaleNativeUnit = this.context.Validator.ValidateSettingPresence(this.setting);
            this.setting.SendChangedEvent();
            this.context.Validator.RaiseRefreshed();
        }
    }

    /// <summary>
    /// One finding: title, message and detail text, plus an optional action and its button text.
    /// The three-argument form leaves action null and actionText empty.
    /// </summary>
    public sealed class ValidationIssue
    {
        public string title;

        public string message;

        public string detail;

        public EventHandler action;

        /// <summary>
        /// Empty unless the five-argument constructor sets it.
        /// </summary>
        public string actionText = string.Empty;

        public ValidationIssue(string title, string message, string detail, string actionText, EventHandler action)
        {
            this.title = title;
            this.message = message;
            this.detail = detail;
            this.actionText = actionText;
            // Adding to the null field yields exactly the handler passed in; a null action leaves
            // the field null.
            this.action += action;
        }

        public ValidationIssue(string title, string message, string detail)
        {
            this.title = title;
            this.message = message;
            this.detail = detail;
        }
    }

    /// <summary>
    /// Per-run state shared by the predicates and repair methods created in RunValidation.
    /// </summary>
    private sealed class ValidationContext
    {
        /// <summary>
        /// Set from the active-count setting before IsBelowCount is used in the set check.
        /// </summary>
        public int ActiveCount;

        public SettingsValidator Validator;

        /// <summary>
        /// True only for values from 0 up to ActiveCount minus 1; with ActiveCount 4, values 0 to 3
        /// pass and -1 or 4 fail.
        /// </summary>
        internal bool IsBelowCount(int value)
        {
            if (value < 0)
            {
                return false;
            }
            return value < this.ActiveCount;
        }

        /// <summary>
        /// Clears the setting that RunValidation reports when it holds 204.
        /// </summary>
        internal void ClearFlagFix(object sender, EventArgs e)
        {
            this.Validator.SettingsHandler[StringLookup.GetString(-766095365)].ValueIntNoScaleNativeUnit = 0;
            this.Validator.RaiseRefreshed();
        }

        /// <summary>
        /// Writes 170, the value that makes RunValidation skip the memory check.
        /// </summary>
        internal void ApplyMemoryFix(object sender, EventArgs e)
        {
            this.Validator.SettingsHandler[StringLookup.GetString(-766015832)].ValueIntNoScaleNativeUnit = 170;
            this.Validator.RaiseRefreshed();
        }

        internal void ClearOptionFix(object sender, EventArgs e)
        {
            this.Validator.SettingsHandler[StringLookup.GetString(-766168192)].ValueIntNoScaleNativeUnit = 0;
            this.Validator.RaiseRefreshed();
        }

        internal void ApplyGen2Fix(object sender, EventArgs e)
        {
            // Selects a form node by a looked-up key instead of changing any value.
            this.Validator.ConfigData.SelectTreeNodeByKey(StringLookup.GetString(-766168170));
            this.Validator.RaiseRefreshed();
        }

        internal void OpenDocumentFix(object sender, EventArgs e)
        {
            // Shell execution lets the operating system choose the program for the looked-up file
            // name. The prompt flag is cleared only after Start returns, so an exception from
            // Start leaves the flag set.
            Process.Start(new ProcessStartInfo()
            {
                FileName = StringLookup.GetString(-766168130),
                UseShellExecute = true
            });
            SettingsForm2.suppressPrompts = false;
            this.Validator.RaiseRefreshed();
        }
    }

    /// <summary>
    /// Repair for the catalog issues on boost and fuel settings; it takes the same steps as
    /// SettingChangeHandler, writing 255 for a boost setting and 0 otherwise.
    /// </summary>
    private sealed class SettingFixHandler
    {
        public ECUSetting setting;

        public SettingsValidator.ValidationContext context;

        internal void ApplySetting(object sender, EventArgs e)
        {
            this.setting.ValueIntNoScaleNativeUnit = this.context.Validator.ValidateSettingPresence(this.setting);
            this.setting.SendChangedEvent();
            this.context.Validator.RaiseRefreshed();
        }
    }

    /// <summary>
    /// Equality predicate for ContainsValue, with the target value held in a field so that one
    /// method reference can serve as the Any predicate.
    /// </summary>
    private sealed class ValueMatcher
    {
        public int targetValue;

        internal bool MatchesValue(ECUSetting setting)
        {
            return setting.ValueIntNoScaleNativeUnit == this.targetValue;
        }
    }
}
