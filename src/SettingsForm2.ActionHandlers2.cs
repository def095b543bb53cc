/*
 * Refreshes a settings form from the controller's version data and holds the event handlers that
 * reshape its layout and send one command. RefreshVersionInfo reads
 * Owner.SettingsHandler.ecuVersion and the static HasFeatureBit flags. It fills the info labels,
 * hides or shows layout groups 999 and 99, and builds a feature description. It then sets
 * ForceDisableFeature, and for some settings ForceDisableValue, on a long list of settings looked
 * up by name. ApplyLoadedState and FinishLoadHandler do nothing while the settings handler is
 * loading, and re-derive group visibility or relayout once it is done. AvailabilityContext builds
 * a one-field layout bound to a single setting, and NavContext logs and queues command 5101
 * carrying its FeatureIndex.
 */
using FenleLin.ECUCom.ECUSetting;
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ActionHandlers2
    {
        /// <summary>
        /// Has the (object, EventArgs) shape of an EventHandler, so it can be attached to an event
        /// directly. Every label, group state and flag is assigned outright from the current
        /// ecuVersion, isGEN2, IsOnline and the static feature flags, and the feature text starts
        /// empty on each call. Because of that, calling it again after the connection or version
        /// data changes re-derives the whole state rather than adding to the previous one.
        /// </summary>
        internal void RefreshVersionInfo(object e, EventArgs p)
        {
            // Uses the default ToString of fwVersion, so the label shows whatever that type's
            // default formatting produces.
            this.FwVersionLabel.Text = this.Owner.SettingsHandler.ecuVersion.fwVersion.ToString();
            // The checksum is formatted with a format string fetched by ID and prefixed with
            // another looked-up string. The same prefix ID is used for the unique-ID label below,
            // so both labels share one prefix.
            this.FwChecksumLabel.Text = StringLookup.GetString(-766055151) + this.Owner.SettingsHandler.ecuVersion.fwChecksum.ToString(StringLookup.GetString(-766383754));
            // String concatenation converts hwUniqueID with ToString, and a null reference
            // contributes nothing, so a null ID leaves only the prefix in the label.
            this.HwUniqueIdLabel.Text = StringLookup.GetString(-766055151) + this.Owner.SettingsHandler.ecuVersion.hwUniqueID;
            this.BootloaderLabel.Text = this.Owner.SettingsHandler.ecuVersion.bootloaderVersion.ToString();
            // bool.ToString renders the keys flag as "True" or "False".
            this.KeysSetLabel.Text = this.Owner.SettingsHandler.ecuVersion.hasKeysSet.ToString();
            // Local accumulator, so text from an earlier refresh never leaks into this one; the
            // chain below appends at most one base piece and the bit-0 check may append a second.
            string featuresText = string.Empty;
            // Group 999 stays visible only when all three tests pass: keys not yet set, GEN2
            // hardware, and an online connection. Any single failing condition forces it hidden;
            // for example, a GEN2 unit that is online but already has keys set gets true here.
            bool hideKeyGroup = false;
            if (this.Owner.SettingsHandler.ecuVersion.hasKeysSet)
                hideKeyGroup = true;
            if (!this.Owner.SettingsHandler.isGEN2)
                hideKeyGroup = true;
            if (!this.Owner.SettingsHandler.IsOnline)
                hideKeyGroup = true;
            // Group 999 is re-evaluated on every refresh, so it reappears automatically once all
            // three conditions hold again.
            this.Layout.SetGroupHidden(999, hideKeyGroup);
            // Group 99 is hidden exactly when the hardware is not GEN2, independent of keys or
            // connection state.
            this.Layout.SetGroupHidden(99, !this.Owner.SettingsHandler.isGEN2);
            // An else-if chain, so only the first true flag in the order 64, 2, 4, 8 contributes
            // text. For example, if both HasFeatureBit2 and HasFeatureBit8 are set, only the bit-2
            // string is appended.
            if (SettingsForm2.HasFeatureBit64)
            {
                featuresText += StringLookup.GetString(-766383857);
            }
            else if (SettingsForm2.HasFeatureBit2)
            {
                featuresText += StringLookup.GetString(-766383827);
            }
            else if (SettingsForm2.HasFeatureBit4)
            {
                featuresText += StringLookup.GetString(-766383670);
            }
            else if (SettingsForm2.HasFeatureBit8)
            {
                featuresText += StringLookup.GetString(-766383646);
            }
            else
            {
                // Fallback text when none of the four static feature flags is set, so the label
                // never gets an empty base piece.
                featuresText += StringLookup.GetString(-766383718);
            }
            // Tests bit 0 of the firmware feature bits directly rather than through a static flag,
            // and runs after the chain regardless of which branch was taken. Masking with 0x01
            // yields 0 or 1, so the > 0 test is true only when that bit is set.
            if ((this.Owner.SettingsHandler.ecuVersion.fwFeatureBits & 0x01) > 0)
            {
                featuresText += StringLookup.GetString(-766383687);
            }
            // The label is written once, after both pieces are appended.
            this.FeaturesLabel.Text = featuresText;
            // Only a non-GEN2 unit with hwRevision of 11 or lower gets the first text. Any GEN2
            // unit, and a non-GEN2 unit at revision 12 or higher, gets the second; for example,
            // non-GEN2 revision 11 takes the first branch and revision 12 the second.
            if ((this.Owner.SettingsHandler.isGEN2 == false) && (this.Owner.SettingsHandler.ecuVersion.hwRevision <= 11))
            {
                this.CalibrationLabel.Text = StringLookup.GetString(-766383547);
            }
            else
            {
                this.CalibrationLabel.Text = StringLookup.GetString(-766383536);
            }
            // The indexer looks up a setting by a name fetched by ID. The non-short-circuit | on
            // bools evaluates all four flags and yields true if any is set, so this setting is
            // flagged for any of the four feature variants.
            this.Owner.SettingsHandler[StringLookup.GetString(-766272936)].ForceDisableFeature = SettingsForm2.HasFeatureBit64 | SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4 | SettingsForm2.HasFeatureBit8;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383508)].ForceDisableFeature = SettingsForm2.HasFeatureBit64 | SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4 | SettingsForm2.HasFeatureBit8;
            // Flagged only by HasFeatureBit64, unlike the two settings above, which react to any
            // of the four flags.
            this.Owner.SettingsHandler[StringLookup.GetString(-766385589)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            // Flagged by bit 2 or bit 4 only; bits 64 and 8 leave it unflagged.
            this.Owner.SettingsHandler[StringLookup.GetString(-766385468)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            // Covers indexes 1 through 12 inclusive, building each name as prefix + index +
            // suffix; for example, index 3 produces prefix + "3" + suffix. Each of these twelve
            // settings gets ForceDisableValue 0xFF (255) and a ForceDisableFeature driven by bit 2
            // or bit 4.
            for (int index = 1; index <= 12; index++)
            {
                // The name is built twice per iteration, once here and once on the next line. Both
                // expressions must stay identical, or the value and the feature flag end up on
                // different settings.
                this.Owner.SettingsHandler[StringLookup.GetString(-766385318) + index.ToString() + StringLookup.GetString(-766365870)].ForceDisableValue = 0xFF;
                this.Owner.SettingsHandler[StringLookup.GetString(-766385318) + index.ToString() + StringLookup.GetString(-766365870)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            }

            // These settings react to bits 64, 2 or 4, but not to bit 8.
            this.Owner.SettingsHandler[StringLookup.GetString(-766383608)].ForceDisableFeature = SettingsForm2.HasFeatureBit64 | SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383587)].ForceDisableFeature = SettingsForm2.HasFeatureBit64 | SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            this.Owner.SettingsHandler[StringLookup.GetString(-766059147)].ForceDisableFeature = SettingsForm2.HasFeatureBit64 | SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383560)].ForceDisableFeature = SettingsForm2.HasFeatureBit64 | SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            // From here the flags depend on bit 2 or bit 4, except the last entry of this block,
            // which also includes bit 8.
            this.Owner.SettingsHandler[StringLookup.GetString(-766383422)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383560)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;

            this.Owner.SettingsHandler[StringLookup.GetString(-766383382)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            this.Owner.SettingsHandler[StringLookup.GetString(-766349144)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4;
            // The only setting in this block that bit 8 also flags.
            this.Owner.SettingsHandler[StringLookup.GetString(-766383372)].ForceDisableFeature = SettingsForm2.HasFeatureBit2 | SettingsForm2.HasFeatureBit4 | SettingsForm2.HasFeatureBit8;

            // A long run of settings gated by HasFeatureBit64 alone. With that flag clear, each of
            // them gets false, so a refresh after the flag changes also clears earlier flags.
            this.Owner.SettingsHandler[StringLookup.GetString(-766319455)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766123069)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766315765)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766313729)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383460)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383452)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383284)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383256)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383244)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766275020)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766280479)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766320589)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766431243)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766375018)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766375846)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766376225)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;

            // Two more settings gated by bit 64 alone.
            this.Owner.SettingsHandler[StringLookup.GetString(-766417153)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766342819)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;

            // Another bit-64 run. The first three names here get only the feature flag; the
            // remaining ten also receive ForceDisableValue 0xFF just below.
            this.Owner.SettingsHandler[StringLookup.GetString(-766383344)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383304)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383168)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383128)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383106)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383228)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383190)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383184)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383034)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382996)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382990)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383080)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383058)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;

            // Sets 0xFF (255) as ForceDisableValue on the last ten settings of the preceding run,
            // in the same order, leaving the first three of that run without a value. Adding a
            // name to that run does not give it a value unless a matching line is added here.
            this.Owner.SettingsHandler[StringLookup.GetString(-766383128)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383106)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383228)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383190)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383184)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383034)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382996)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382990)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383080)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383058)].ForceDisableValue = 0xFF;

            // A further bit-64 run without any ForceDisableValue assignment.
            this.Owner.SettingsHandler[StringLookup.GetString(-766362278)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766362110)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766361738)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766383051)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382893)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382863)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382945)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382915)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382757)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766017003)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766016976)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766016803)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;

            // The largest bit-64 run. The part from key ID -766382033 onward also gets
            // ForceDisableValue 0xFF in the block that follows, while the earlier entries in this
            // run get the feature flag only.
            this.Owner.SettingsHandler[StringLookup.GetString(-766382727)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382842)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382813)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382656)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382612)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382712)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382700)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382672)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382500)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382472)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382588)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382560)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382391)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382382)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382341)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382460)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382419)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382410)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382241)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382216)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382335)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382293)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382283)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382113)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382087)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382205)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382163)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382153)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381999)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381957)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382075)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766382033)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381873)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381841)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381937)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381905)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381745)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381713)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381706)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381795)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381788)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381621)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381614)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381575)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381696)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381673)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381634)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381499)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381460)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381453)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381542)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381535)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381368)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381345)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381338)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381427)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381420)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381381)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381246)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381207)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381200)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381305)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381266)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381259)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381092)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381085)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381174)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381167)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381127)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380991)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380951)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380943)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381031)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381023)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380855)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380847)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380807)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380926)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380885)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380876)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380707)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380698)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380785)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380760)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380751)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380582)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380573)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380660)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380651)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380610)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380473)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380448)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380535)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380526)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380485)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380348)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380307)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380298)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380385)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380360)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380223)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380182)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380173)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380260)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380251)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380082)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380073)].ForceDisableFeature = SettingsForm2.HasFeatureBit64;

            // Assigns 0xFF (255) as ForceDisableValue to the settings of the preceding run
            // starting at key ID -766382033, in the same order as they were flagged. The names are
            // repeated rather than shared, so each ID here must match one flagged above for the
            // flag and the value to land on the same setting.
            this.Owner.SettingsHandler[StringLookup.GetString(-766382033)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381873)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381841)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381937)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381905)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381745)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381713)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381706)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381795)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381788)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381621)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381614)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381575)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381696)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381673)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381634)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381499)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381460)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381453)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381542)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381535)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381368)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381345)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381338)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381427)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381420)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381381)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381246)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381207)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381200)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381305)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381266)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381259)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381092)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381085)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381174)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381167)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381127)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380991)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380951)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380943)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381031)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766381023)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380855)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380847)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380807)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380926)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380885)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380876)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380707)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380698)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380785)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380760)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380751)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380582)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380573)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380660)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380651)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380610)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380473)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380448)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380535)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380526)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380485)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380348)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380307)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380298)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380385)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380360)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380223)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380182)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380173)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380260)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380251)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380082)].ForceDisableValue = 0xFF;
            this.Owner.SettingsHandler[StringLookup.GetString(-766380073)].ForceDisableValue = 0xFF;
            // Looks up a realtime-data entry by name and passes the negation of HasFeatureBit64 to
            // its uue method, so it receives false when that flag is set and true otherwise.
            this.Owner.RealtimeData[StringLookup.GetString(-766380048)].uue(!SettingsForm2.HasFeatureBit64);
        }
        /// <summary>
        /// Returns at once while the settings handler is loading, so groups are not toggled against
        /// partially loaded values. Once loading has finished, it hides both groups first and then
        /// shows each only if its condition holds. Each call therefore produces a visibility
        /// derived solely from the current values, with nothing left over from an earlier call.
        /// </summary>
        internal void ApplyLoadedState(object e, EventArgs p)
        {
            if (this.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            this.Layout.HideGroup(100);
            this.Layout.HideGroup(210);
            // Group 100 is shown only when the integer read through ValueIntNoScaleNativeUnit on
            // this panel's own setting equals exactly 1. Any other value, such as 0 or 2, leaves
            // it hidden.
            if (this.Panel.GetSetting().ValueIntNoScaleNativeUnit == 1)
            {
                this.Layout.ShowGroup(100);
            }
            // Group 210 depends on a different setting looked up by name and is shown only when
            // that integer equals 0. For example, a panel value of 2 with this setting at 0 shows
            // only group 210.
            if (this.Owner.SettingsHandler[StringLookup.GetString(-766120648)].ValueIntNoScaleNativeUnit == 0)
            {
                this.Layout.ShowGroup(210);
            }
            // Relayout runs after both visibility decisions, so the layout is recalculated once
            // with the final state of both groups.
            this.Layout.Relayout();
        }
    }

    /// <summary>
    /// Carries the data panel and owning form into its OnOpenDialog handler; both fields must be
    /// assigned before the handler fires, since the method dereferences them without a check.
    /// </summary>
    private sealed class AvailabilityContext
    {
        public DataPanel SourceContext;
        public SettingsForm2 Owner;
        /// <summary>
        /// Each call constructs a new SettingsLayout over SourceContext with one group and one
        /// bound text field, then lays it out. The method keeps no reference to the layout or the
        /// text box afterwards.
        /// </summary>
        internal void OnOpenDialog(object e, EventArgs p)
        {
            // The declared variable starts as null and is then pointed at the new box, so textBox
            // and newBox refer to the same control.
            SettingTextBox textBox = null;
            SettingsLayout layout = new SettingsLayout(this.SourceContext);
            // The group title comes from the string lookup; the two false arguments are passed
            // through to AddGroup unchanged.
            layout.AddGroup(StringLookup.GetString(-766369395), false, false);
            SettingTextBox newBox = new SettingTextBox();
            textBox = newBox;
            // Binds the text box to one setting from the owner's settings handler, fetched by a
            // looked-up name, so the field works on that handler's setting.
            textBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766369362)]);
            // Adds the bound box as a single-line control with a looked-up caption and an empty
            // string as the third argument.
            layout.AddOneLineControl(textBox, StringLookup.GetString(-765988722), string.Empty);
            layout.Relayout();
        }
    }

    /// <summary>
    /// Relayouts the held SettingsLayout once loading is complete. It reaches the settings handler
    /// through Host.Owner, so Host and its Owner must be set before the event fires.
    /// </summary>
    private sealed class FinishLoadHandler
    {
        public SettingsLayout PanelBuilder;
        public ContextHost Host;
        internal void OnFinishLoad(object e, EventArgs p)
        {
            // Skips the relayout while loading is still in progress; the relayout happens on a
            // call made after IsLoading has become false.
            if (this.Host.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            this.PanelBuilder.Relayout();
        }
    }

    private sealed partial class NavContext
    {
        /// <summary>
        /// Sent as a ushort, so in an unchecked context only the low 16 bits survive. For example,
        /// 65537 would go out as 1 and -1 as 65535.
        /// </summary>
        public int FeatureIndex;
        public SettingsForm2 Owner;
        public Control Sender;
        /// <summary>
        /// Writes a console trace and then queues one command, in that order, so the trace line
        /// appears even if queueing fails.
        /// </summary>
        internal void SendOverride(object e, EventArgs p)
        {
            // The trace is a looked-up prefix followed by the decimal FeatureIndex.
            Console.WriteLine(StringLookup.GetString(-766304576) + FeatureIndex.ToString());
            // Targets ControllerId.MAINECU with command number 5101, FeatureIndex as the first
            // 16-bit argument, 0 as the second, and null as the last argument. All of them are
            // handed to the owning form's QueueCommandWithMask.
            Owner.QueueCommandWithMask(ControllerId.MAINECU, 5101, (ushort)FeatureIndex, (ushort)0, null);
        }
    }
}
