/*
 * Builds the settings form's groups of settings. Each entry is looked up in SettingsHandler under
 * a key returned by StringLookup.GetString and appended to one of seven group lists. For every
 * entry in the first five groups, an ECUTypes mask is appended to settingEcuTypes right after the
 * entry itself. Those five groups are then joined into AllSettings in the same order their masks
 * were recorded (base, primary, secondary, Index, extended), so if both lists start empty,
 * position i of settingEcuTypes belongs to position i of AllSettings. Pdm1Settings and
 * Pdm2Settings get no masks and stay out of AllSettings.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;
using ECUTypes = FenleLin.ECUCom.ECUSettingsHandler.ECUTypes;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Runs straight through with no branches. Which group a setting joins, and its position there,
    /// is fixed by the order of the calls in this method. Nothing is cleared here, so calling it a
    /// second time appends every entry and every mask again. The masked groups would then hold
    /// duplicates, and AllSettings would gain a second copy of all five groups.
    /// </summary>
    private void PopulateSettings()
    {
        // Opens the base group of 30 entries, which become AllSettings positions 0 to 29. Each
        // group Add is paired with a settingEcuTypes Add on the next line. A setting inserted into
        // any masked group needs its own mask added immediately after it, or every later mask
        // shifts one place away from its setting.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479988)]);
        // The first three base entries carry ALL. These are the first three values in
        // settingEcuTypes, matching AllSettings positions 0, 1 and 2.
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479980)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479940)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // From here the base masks list their types explicitly. This mask names seven types: V1,
        // PRO, RACE and SPORT, plus the three GEN2 variants. It leaves out STREET and MINI, and
        // the next base entry carries the same seven-type mask.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479804)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479764)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        // This mask and the next drop SPORT but keep GEN2_SPORT. A change to one of these paired
        // masks does not carry over to its neighbour, because each mask is a separate literal.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479756)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766154286)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        // This is the widest explicit base mask, at eight types, and the only one in the method
        // that includes MINI. It leaves out GEN2_SPORT.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479844)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.STREET | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.MINI | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // This mask is the previous eight-type mask with MINI removed, leaving seven types with
        // STREET still included.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766003030)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.STREET | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // This is the narrowest mixed mask in the base group: PRO, GEN2_PRO and GEN2_RACE only.
        // Its entry sits at AllSettings position 9 (counting from the three ALL entries at 0 to 2
        // and the six explicit masks at 3 to 8).
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479836)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // This entry and the next carry five types: PRO, RACE, SPORT, GEN2_PRO and GEN2_RACE.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479667)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479658)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // The next two masks swap SPORT for GEN2_SPORT and otherwise match the previous pair.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479617)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479720)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        // This entry and the next narrow to four types: PRO, RACE, GEN2_PRO and GEN2_RACE.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479711)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479542)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // The remaining fourteen base entries each carry PRO on its own. Every earlier explicit
        // base mask pairs PRO with GEN2_PRO, and these do not.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479533)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479492)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479611)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479570)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479561)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479408)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479367)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479486)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479445)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479436)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479267)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479258)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479345)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        // This is the last base entry, at AllSettings position 29. Thirty masks have been appended
        // by this point.
        this.baseSettings.Add(this.SettingsHandler[StringLookup.GetString(-766479320)]);
        this.settingEcuTypes.Add(ECUTypes.PRO);
        // Opens the primary group of 12 entries, which become AllSettings positions 30 to 41. For
        // example, this first primary entry lands at AllSettings[30], and the ALL appended next is
        // settingEcuTypes[30], because exactly 30 base masks came before it.
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478776)]);
        // The first four primary entries carry ALL.
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478768)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478728)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478848)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // The next two primary masks name eight types, including STREET and GEN2_SPORT but not
        // MINI.
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478808)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.STREET | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478800)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.STREET | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        // This entry and the next narrow to five types, dropping STREET, SPORT and GEN2_SPORT from
        // the previous mask.
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478632)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478624)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // The last four primary entries carry PRO together with GEN2_PRO, at AllSettings positions
        // 38 to 41.
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478712)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478704)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478663)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.primarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478526)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        // Opens the secondary group of 16 entries, which become AllSettings positions 42 to 57.
        // The first eight masks repeat the pattern of the primary group's first eight: four ALL,
        // two eight-type masks and two five-type masks. Keeping the two groups alike therefore
        // means editing both sets of literals.
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479311)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479143)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479135)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479223)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // These two eight-type masks match the primary group's at the same relative place, and
        // they correspond to AllSettings positions 46 and 47.
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479215)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.STREET | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479175)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.STREET | ECUTypes.RACE | ECUTypes.SPORT | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE | ECUTypes.GEN2_SPORT);
        // These two five-type masks correspond to AllSettings positions 48 and 49.
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479039)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478999)]);
        this.settingEcuTypes.Add(ECUTypes.V1 | ECUTypes.PRO | ECUTypes.RACE | ECUTypes.GEN2_PRO | ECUTypes.GEN2_RACE);
        // The last eight secondary entries carry PRO together with GEN2_PRO. That is twice as many
        // as in the primary group, covering AllSettings positions 50 to 57.
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478991)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479079)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766479070)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478901)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478892)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478851)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478970)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        this.secondarySettings.Add(this.SettingsHandler[StringLookup.GetString(-766478929)]);
        this.settingEcuTypes.Add(ECUTypes.PRO | ECUTypes.GEN2_PRO);
        // Opens the Index group of six entries, which become AllSettings positions 58 to 63. Every
        // one of them carries ALL.
        this.IndexSettings.Add(this.SettingsHandler[StringLookup.GetString(-766382033)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.IndexSettings.Add(this.SettingsHandler[StringLookup.GetString(-766381873)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.IndexSettings.Add(this.SettingsHandler[StringLookup.GetString(-766381841)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.IndexSettings.Add(this.SettingsHandler[StringLookup.GetString(-766381937)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.IndexSettings.Add(this.SettingsHandler[StringLookup.GetString(-766381905)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.IndexSettings.Add(this.SettingsHandler[StringLookup.GetString(-766381745)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // Opens the extended group of 98 entries, which become AllSettings positions 64 to 161.
        // Every mask in this group is ALL. Even so, each still needs its own Add, since alignment
        // depends on the count of masks and not their values.
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766252152)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766251941)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766251985)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766251789)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766251847)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766251662)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249637)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249605)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249701)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249669)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249509)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249477)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249573)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249541)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478485)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478473)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478573)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478529)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478373)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478361)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478461)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478417)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478261)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478249)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478220)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766478319)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // The extended group continues with the same pairing. This entry sits at AllSettings
        // position 90, that is 64 plus the 26 extended entries before it.
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505495)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505482)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505581)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505552)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505379)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505350)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505465)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505436)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505279)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505234)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505333)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505304)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505291)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505134)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505089)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505188)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505159)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505018)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504989)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505088)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766505043)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504886)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504873)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504844)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504943)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504898)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504741)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504712)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504827)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504798)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504625)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504596)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // Halfway through the extended group, this entry is at AllSettings position 122. Removing
        // any extended entry above without its mask would leave this mask describing the entry
        // after it.
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249125)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249093)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249189)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249157)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248997)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248965)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249061)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766249029)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248869)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248837)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248932)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248899)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248738)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248705)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248816)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248783)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248622)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248589)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248684)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766248651)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // Extended entries keep the ALL pairing through to the end of the group.
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504695)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504663)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504503)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504471)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504567)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504535)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504375)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504343)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504439)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504407)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504246)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504213)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504308)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504275)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504114)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504081)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504192)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766504159)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766503998)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // This is the last extended entry, at AllSettings position 161. When both lists start
        // empty, settingEcuTypes holds 162 masks after the next line: 30 + 12 + 16 + 6 + 98.
        this.extendedSettings.Add(this.SettingsHandler[StringLookup.GetString(-766503965)]);
        this.settingEcuTypes.Add(ECUTypes.ALL);
        // Opens Pdm1Settings with 20 entries and no settingEcuTypes Add after any of them. That
        // keeps the mask list at exactly one value per entry of the five masked groups. These
        // entries are never copied into AllSettings.
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251230)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251061)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251052)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251011)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251130)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251089)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250936)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250927)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250886)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766251005)]);
        // Pdm1Settings continues with bare lookups. Adding a mask here would append past the 162
        // masks and leave settingEcuTypes longer than AllSettings.
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250963)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250953)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250799)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250757)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250875)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250833)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250679)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250669)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250627)]);
        this.Pdm1Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250745)]);
        // Opens Pdm2Settings with 20 entries, built the same way as Pdm1Settings: no masks and no
        // copy into AllSettings.
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250719)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250550)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250541)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250500)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250619)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250578)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250569)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250416)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250375)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250494)]);
        // Pdm2Settings continues. Its entries stay reachable only through this list, since no
        // combined list collects them.
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250452)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250442)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250288)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250246)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250364)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250322)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250168)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250158)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250116)]);
        this.Pdm2Settings.Add(this.SettingsHandler[StringLookup.GetString(-766250234)]);
        // The groups are joined only after every group list is filled, so each one is complete
        // when copied in. The AddRange order must match the order in which masks were appended. If
        // primary were added first, AllSettings[0] would be a primary entry while
        // settingEcuTypes[0] still held the first base entry's ALL.
        this.AllSettings.AddRange(this.baseSettings);
        this.AllSettings.AddRange(this.primarySettings);
        // Secondary follows primary, so its first entry lands at AllSettings[42], next to the 42
        // masks recorded before the secondary group's.
        this.AllSettings.AddRange(this.secondarySettings);
        this.AllSettings.AddRange(this.IndexSettings);
        // Extended comes last, filling AllSettings positions 64 to 161. The two Pdm lists are not
        // added, so AllSettings has the same 162 entries as settingEcuTypes has masks.
        this.AllSettings.AddRange(this.extendedSettings);
    }
}
