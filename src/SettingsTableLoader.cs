/*
 * Builds the dynamic tables of a shared settings handler from the values stored in a settings
 * file. LoadSettingsAndBuildTables fills a fresh, temporary handler with item definitions, then
 * defaults, then the file at the given path. It then raises the shared handler's IsLoading flag
 * and makes one bind call per table. Each BindTable overload turns setting names into counts and
 * realtime indices and ends in the integer overload, which copies two axis lists and a source
 * table into the target's DynamicTable; BindDefaultTable builds a single-row table from a plain
 * list instead. The shared handler must be set through SetSettingsHandler before loading, since
 * every load path reads it.
 */
using System.IO;
using System.Windows.Forms;
using FenleLin.ECUCom;

/// <summary>
/// Its only state is the shared handler reference; every load reads from a temporary handler and
/// writes its results into this shared one.
/// </summary>
public sealed class SettingsTableLoader
{
    /// <summary>
    /// Shared handler whose RTDataHandler supplies the realtime items for axis linking and whose
    /// settings receive the built dynamic tables; it stays null until SetSettingsHandler runs.
    /// </summary>
    private ECUSettingsHandler settings_handler_;

    public ECUSettingsHandler GetSettingsHandler()
    {
        return settings_handler_;
    }

    /// <summary>
    /// Must be called before LoadSettingsAndBuildTables, GetRealtimeDataHandler or
    /// BindDefaultTable, which all dereference the stored handler without a null check.
    /// </summary>
    public void SetSettingsHandler(ECUSettingsHandler value)
    {
        settings_handler_ = value;
    }

    /// <summary>
    /// Reads through to the shared handler on each call rather than caching, so it follows any
    /// later SetSettingsHandler call; with no handler set, the member access throws
    /// NullReferenceException.
    /// </summary>
    public ECURealtimeDataHandler GetRealtimeDataHandler()
    {
        return GetSettingsHandler().RTDataHandler;
    }

    /// <summary>
    /// Runs in a fixed order: item definitions, defaults file, default snapshot, the file at path,
    /// a second pass over the defaults file, and then the table binds. The counts, realtime indices
    /// and branch conditions used by the binds are all read from the temporary handler, so they
    /// reflect the state left by those loads.
    /// </summary>
    public void LoadSettingsAndBuildTables(string path)
    {
        // A fresh handler holds the file's values; this method touches the shared handler only to
        // set IsLoading, look up the target DynamicTable objects and send the completion event.
        ECUSettingsHandler eCUSettingsHandler = new ECUSettingsHandler();
        // Gives the temporary handler the same RTDataHandler instance as the shared one, which is
        // also the object BindTable indexes through GetRealtimeDataHandler when it links axes.
        eCUSettingsHandler.RTDataHandler = GetSettingsHandler().RTDataHandler;
        // Loads item definitions first, ahead of every settings file load and every indexer lookup
        // on this handler.
        eCUSettingsHandler.LoadItemsFromXMLFile(true);
        // The path is the executable's directory with a looked-up string appended directly and no
        // separator added, so that string has to supply its own leading separator.
        eCUSettingsHandler.LoadSettingsFromFile(Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766094136), false, false, false); // to make sure we have defaults
        // These two calls sit between the defaults load and the load of path, so the values
        // reported and saved as defaults are those of the defaults file, before the caller's file
        // changes them.
        eCUSettingsHandler.SendLoadedEventForAllUpdatedSettings();
        eCUSettingsHandler.SaveCurrentAsDefaultSettings();
        // Loads the file the caller asked for, after the default snapshot, so the snapshot keeps
        // the defaults-file values.
        eCUSettingsHandler.LoadSettingsFromFile(path, false, false, false);
        // Reads the defaults file again through a different overload, passing the
        // loadedFileSoftwareVersion value as it stands after loading path, ControllerId.ANY and a
        // true flag.
        eCUSettingsHandler.LoadSettingsFromFile(Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766094136), eCUSettingsHandler.loadedFileSoftwareVersion, ECUSetting.ControllerId.ANY, true, false, false);
        // Raised on the shared handler before any DynamicTable is touched and cleared only after
        // the last bind; no try/finally surrounds the binds, so an exception from any of them
        // leaves the flag set and skips the completion event.
        GetSettingsHandler().IsLoading = true;
        // Nine string arguments select the overload that reads both realtime indices and both
        // counts from settings; the first argument names the target and the fourth names the
        // source table, which here is the same name as the target.
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766094103), StringLookup.GetString(-766094086), StringLookup.GetString(-766094204), StringLookup.GetString(-766094103), StringLookup.GetString(-766094161), StringLookup.GetString(-766094153), StringLookup.GetString(-766093985), StringLookup.GetString(-766093957), StringLookup.GetString(-766094073));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766094024), StringLookup.GetString(-766093875), StringLookup.GetString(-766093845), StringLookup.GetString(-766094024), StringLookup.GetString(-766093942), StringLookup.GetString(-766093930), StringLookup.GetString(-766093902), StringLookup.GetString(-766093742), StringLookup.GetString(-766093710));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766093801), StringLookup.GetString(-766093764), StringLookup.GetString(-766093606), StringLookup.GetString(-766093801), StringLookup.GetString(-766093575), StringLookup.GetString(-766093691), StringLookup.GetString(-766093663), StringLookup.GetString(-766093503), StringLookup.GetString(-766093471));
        // From this call on, the fourth argument differs from the first for many binds, so a
        // target can take its data from a differently named source table.
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766093562), StringLookup.GetString(-766093535), StringLookup.GetString(-766093373), StringLookup.GetString(-766093339), StringLookup.GetString(-766093435), StringLookup.GetString(-766093401), StringLookup.GetString(-766093223), StringLookup.GetString(-766093185), StringLookup.GetString(-766093291));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766093120), StringLookup.GetString(-766093079), StringLookup.GetString(-766093175), StringLookup.GetString(-766093143), StringLookup.GetString(-766093129), StringLookup.GetString(-766092969), StringLookup.GetString(-766092937), StringLookup.GetString(-766093013), StringLookup.GetString(-766092849));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766092808), StringLookup.GetString(-766092928), StringLookup.GetString(-766092881), StringLookup.GetString(-766092722), StringLookup.GetString(-766092693), StringLookup.GetString(-766092790), StringLookup.GetString(-766092759), StringLookup.GetString(-766092596), StringLookup.GetString(-766092561));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766092665), StringLookup.GetString(-766092628), StringLookup.GetString(-766092472), StringLookup.GetString(-766092460), StringLookup.GetString(-766092418), StringLookup.GetString(-766092518), StringLookup.GetString(-766092506), StringLookup.GetString(-766092346), StringLookup.GetString(-766092314));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766092389), StringLookup.GetString(-766092380), StringLookup.GetString(-766092220), StringLookup.GetString(-766092188), StringLookup.GetString(-766092286), StringLookup.GetString(-766092254), StringLookup.GetString(-766092094), StringLookup.GetString(-766092058), StringLookup.GetString(-766092134));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766092109), StringLookup.GetString(-766091940), StringLookup.GetString(-766091908), StringLookup.GetString(-766092004), StringLookup.GetString(-766091974), StringLookup.GetString(-766091814), StringLookup.GetString(-766091782), StringLookup.GetString(-766091874), StringLookup.GetString(-766091854));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766091669), StringLookup.GetString(-766091660), StringLookup.GetString(-766091756), StringLookup.GetString(-766091724), StringLookup.GetString(-766091566), StringLookup.GetString(-766091534), StringLookup.GetString(-766091630), StringLookup.GetString(-766091594), StringLookup.GetString(-766091414));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766091517), StringLookup.GetString(-766091477), StringLookup.GetString(-766091318), StringLookup.GetString(-765998215), StringLookup.GetString(-766091287), StringLookup.GetString(-766091384), StringLookup.GetString(-766091369), StringLookup.GetString(-766107574), StringLookup.GetString(-766107539));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766107643), StringLookup.GetString(-766107603), StringLookup.GetString(-766107444), StringLookup.GetString(-765998330), StringLookup.GetString(-766107413), StringLookup.GetString(-766107510), StringLookup.GetString(-766107479), StringLookup.GetString(-766107316), StringLookup.GetString(-766107281));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766107385), StringLookup.GetString(-766107345), StringLookup.GetString(-766107186), StringLookup.GetString(-765998301), StringLookup.GetString(-766107155), StringLookup.GetString(-766107252), StringLookup.GetString(-766107221), StringLookup.GetString(-766107058), StringLookup.GetString(-766107039));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766107111), StringLookup.GetString(-766107102), StringLookup.GetString(-766106942), StringLookup.GetString(-766106910), StringLookup.GetString(-766107008), StringLookup.GetString(-766106976), StringLookup.GetString(-766106816), StringLookup.GetString(-766106780), StringLookup.GetString(-766106856));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766106831), StringLookup.GetString(-766106658), StringLookup.GetString(-766106638), StringLookup.GetString(-766106730), StringLookup.GetString(-766106552), StringLookup.GetString(-766106516), StringLookup.GetString(-766106624), StringLookup.GetString(-766106568), StringLookup.GetString(-766106416));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766106483), StringLookup.GetString(-766106466), StringLookup.GetString(-766106458), StringLookup.GetString(-766106290), StringLookup.GetString(-766106284), StringLookup.GetString(-766106244), StringLookup.GetString(-766106364), StringLookup.GetString(-766106336), StringLookup.GetString(-766106164));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766106131), StringLookup.GetString(-766106114), StringLookup.GetString(-766106234), StringLookup.GetString(-766106194), StringLookup.GetString(-766106188), StringLookup.GetString(-766106020), StringLookup.GetString(-766106012), StringLookup.GetString(-766106112), StringLookup.GetString(-766106068));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766105907), StringLookup.GetString(-766105890), StringLookup.GetString(-766105882), StringLookup.GetString(-766105970), StringLookup.GetString(-766105964), StringLookup.GetString(-766105924), StringLookup.GetString(-766105788), StringLookup.GetString(-766105760), StringLookup.GetString(-766105844));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766105811), StringLookup.GetString(-766105794), StringLookup.GetString(-766105658), StringLookup.GetString(-766105618), StringLookup.GetString(-766105612), StringLookup.GetString(-766105700), StringLookup.GetString(-766105692), StringLookup.GetString(-766105536), StringLookup.GetString(-766105492));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766105587), StringLookup.GetString(-766105570), StringLookup.GetString(-766105562), StringLookup.GetString(-766105394), StringLookup.GetString(-766105388), StringLookup.GetString(-766105348), StringLookup.GetString(-766105468), StringLookup.GetString(-766105440), StringLookup.GetString(-766105268));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766105235), StringLookup.GetString(-766105218), StringLookup.GetString(-766105338), StringLookup.GetString(-766105298), StringLookup.GetString(-766105292), StringLookup.GetString(-766105124), StringLookup.GetString(-766105116), StringLookup.GetString(-766105216), StringLookup.GetString(-766105172));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766105011), StringLookup.GetString(-766105006), StringLookup.GetString(-766104962), StringLookup.GetString(-766105062), StringLookup.GetString(-766105052), StringLookup.GetString(-766104896), StringLookup.GetString(-766104852), StringLookup.GetString(-766104948), StringLookup.GetString(-766104916));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766104767), StringLookup.GetString(-766104746), StringLookup.GetString(-766104718), StringLookup.GetString(-766104802), StringLookup.GetString(-766104776), StringLookup.GetString(-766104636), StringLookup.GetString(-766104608), StringLookup.GetString(-766104704), StringLookup.GetString(-766104672));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766104507), StringLookup.GetString(-766104470), StringLookup.GetString(-766104458), StringLookup.GetString(-766104558), StringLookup.GetString(-766104516), StringLookup.GetString(-766104360), StringLookup.GetString(-766104348), StringLookup.GetString(-766104444), StringLookup.GetString(-766104412));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766104231), StringLookup.GetString(-766104217), StringLookup.GetString(-766104292), StringLookup.GetString(-766104271), StringLookup.GetString(-766104108), StringLookup.GetString(-766104183), StringLookup.GetString(-766104146), StringLookup.GetString(-766103993), StringLookup.GetString(-766103952));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766104018), StringLookup.GetString(-766103862), StringLookup.GetString(-766103827), StringLookup.GetString(-766103936), StringLookup.GetString(-766103903), StringLookup.GetString(-766103740), StringLookup.GetString(-766103705), StringLookup.GetString(-766103778), StringLookup.GetString(-766103755));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766103583), StringLookup.GetString(-766103668), StringLookup.GetString(-766103634), StringLookup.GetString(-766103488), StringLookup.GetString(-766103456), StringLookup.GetString(-766103550), StringLookup.GetString(-766103516), StringLookup.GetString(-766103334), StringLookup.GetString(-766103312));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766103381), StringLookup.GetString(-766103222), StringLookup.GetString(-766103200), StringLookup.GetString(-766103290), StringLookup.GetString(-766103238), StringLookup.GetString(-766103088), StringLookup.GetString(-766103050), StringLookup.GetString(-766103136), StringLookup.GetString(-766102950));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766103031), StringLookup.GetString(-766103023), StringLookup.GetString(-766102992), StringLookup.GetString(-766102817), StringLookup.GetString(-766102788), StringLookup.GetString(-766102885), StringLookup.GetString(-766102854), StringLookup.GetString(-766102691), StringLookup.GetString(-766102672));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766102744), StringLookup.GetString(-766102721), StringLookup.GetString(-766102563), StringLookup.GetString(-766102533), StringLookup.GetString(-766102649), StringLookup.GetString(-766102619), StringLookup.GetString(-766102461), StringLookup.GetString(-766102427), StringLookup.GetString(-766102521));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766102466), StringLookup.GetString(-766102312), StringLookup.GetString(-766102279), StringLookup.GetString(-766102374), StringLookup.GetString(-766102343), StringLookup.GetString(-766102182), StringLookup.GetString(-766102149), StringLookup.GetString(-766102256), StringLookup.GetString(-766102219));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766102033), StringLookup.GetString(-766102131), StringLookup.GetString(-766102110), StringLookup.GetString(-766101945), StringLookup.GetString(-766101894), StringLookup.GetString(-766101985), StringLookup.GetString(-766101964), StringLookup.GetString(-766101779), StringLookup.GetString(-766101882));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766101836), StringLookup.GetString(-766101677), StringLookup.GetString(-766101751), StringLookup.GetString(-766101713), StringLookup.GetString(-766101565), StringLookup.GetString(-766101511), StringLookup.GetString(-766101601), StringLookup.GetString(-766101431), StringLookup.GetString(-766101405));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766101486), StringLookup.GetString(-766101444), StringLookup.GetString(-766101283), StringLookup.GetString(-766101250), StringLookup.GetString(-766101347), StringLookup.GetString(-766101314), StringLookup.GetString(-766101153), StringLookup.GetString(-766101132), StringLookup.GetString(-766101207));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766101053), StringLookup.GetString(-766101011), StringLookup.GetString(-766101106), StringLookup.GetString(-766101073), StringLookup.GetString(-766100914), StringLookup.GetString(-766100881), StringLookup.GetString(-766100992), StringLookup.GetString(-766100955), StringLookup.GetString(-766100774));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766100748), StringLookup.GetString(-766100834), StringLookup.GetString(-766100801), StringLookup.GetString(-766100656), StringLookup.GetString(-766100609), StringLookup.GetString(-766100720), StringLookup.GetString(-766100687), StringLookup.GetString(-766100522), StringLookup.GetString(-766100597));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766100571), StringLookup.GetString(-766100406), StringLookup.GetString(-766100394), StringLookup.GetString(-766100366), StringLookup.GetString(-766100452), StringLookup.GetString(-766100424), StringLookup.GetString(-766100284), StringLookup.GetString(-766100252), StringLookup.GetString(-766100348));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766100295), StringLookup.GetString(-766100156), StringLookup.GetString(-766100122), StringLookup.GetString(-766100200), StringLookup.GetString(-766100168), StringLookup.GetString(-766100006), StringLookup.GetString(-766099972), StringLookup.GetString(-766100078), StringLookup.GetString(-766099896));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766099869), StringLookup.GetString(-766099954), StringLookup.GetString(-766099936), StringLookup.GetString(-766099774), StringLookup.GetString(-766099742), StringLookup.GetString(-766099836), StringLookup.GetString(-766099802), StringLookup.GetString(-766099620), StringLookup.GetString(-766099598));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766099667), StringLookup.GetString(-766099660), StringLookup.GetString(-766099502), StringLookup.GetString(-766099472), StringLookup.GetString(-766099556), StringLookup.GetString(-766099526), StringLookup.GetString(-766115752), StringLookup.GetString(-766115718), StringLookup.GetString(-766115812));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766115789), StringLookup.GetString(-766115622), StringLookup.GetString(-766115592), StringLookup.GetString(-766115706), StringLookup.GetString(-766115678), StringLookup.GetString(-766115520), StringLookup.GetString(-766115474), StringLookup.GetString(-766115584), StringLookup.GetString(-766115550));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766115367), StringLookup.GetString(-766115360), StringLookup.GetString(-766115442), StringLookup.GetString(-766115412), StringLookup.GetString(-766115256), StringLookup.GetString(-766115242), StringLookup.GetString(-766115212), StringLookup.GetString(-766115306), StringLookup.GetString(-766115128));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766115089), StringLookup.GetString(-766115188), StringLookup.GetString(-766115168), StringLookup.GetString(-766115004), StringLookup.GetString(-766114970), StringLookup.GetString(-766115046), StringLookup.GetString(-766115010), StringLookup.GetString(-766114858), StringLookup.GetString(-766114930));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766114885), StringLookup.GetString(-766114726), StringLookup.GetString(-766114704), StringLookup.GetString(-766114794), StringLookup.GetString(-766114614), StringLookup.GetString(-766114592), StringLookup.GetString(-766114682), StringLookup.GetString(-766114640), StringLookup.GetString(-766114454));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766114535), StringLookup.GetString(-766114504), StringLookup.GetString(-766114338), StringLookup.GetString(-766114316), StringLookup.GetString(-766114392), StringLookup.GetString(-766114226), StringLookup.GetString(-766114204), StringLookup.GetString(-766114274), StringLookup.GetString(-766114104));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766114073), StringLookup.GetString(-766114173), StringLookup.GetString(-766114138), StringLookup.GetString(-766113959), StringLookup.GetString(-766113926), StringLookup.GetString(-766114019), StringLookup.GetString(-766114000), StringLookup.GetString(-766113833), StringLookup.GetString(-766113906));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766113862), StringLookup.GetString(-766113702), StringLookup.GetString(-766113679), StringLookup.GetString(-766113752), StringLookup.GetString(-766113587), StringLookup.GetString(-766113564), StringLookup.GetString(-766113637), StringLookup.GetString(-766113610), StringLookup.GetString(-766113439));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766113519), StringLookup.GetString(-766113487), StringLookup.GetString(-766113304), StringLookup.GetString(-766113393), StringLookup.GetString(-766113372), StringLookup.GetString(-766113189), StringLookup.GetString(-766113166), StringLookup.GetString(-766113235), StringLookup.GetString(-766113064));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766113144), StringLookup.GetString(-766113112), StringLookup.GetString(-766112945), StringLookup.GetString(-766112922), StringLookup.GetString(-766112997), StringLookup.GetString(-766112974), StringLookup.GetString(-766112791), StringLookup.GetString(-766112892), StringLookup.GetString(-766112833));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766112657), StringLookup.GetString(-766112759), StringLookup.GetString(-766112726), StringLookup.GetString(-766112565), StringLookup.GetString(-766112534), StringLookup.GetString(-766112629), StringLookup.GetString(-766112596), StringLookup.GetString(-766112447), StringLookup.GetString(-766112410));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766112496), StringLookup.GetString(-766112454), StringLookup.GetString(-766112293), StringLookup.GetString(-766112260), StringLookup.GetString(-766112357), StringLookup.GetString(-766112324), StringLookup.GetString(-766112163), StringLookup.GetString(-766112142), StringLookup.GetString(-766112233));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766112063), StringLookup.GetString(-766112021), StringLookup.GetString(-766112116), StringLookup.GetString(-766112083), StringLookup.GetString(-766111924), StringLookup.GetString(-766111891), StringLookup.GetString(-766111986), StringLookup.GetString(-766111965), StringLookup.GetString(-766111784));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766111758), StringLookup.GetString(-766111844), StringLookup.GetString(-766111811), StringLookup.GetString(-766111650), StringLookup.GetString(-766111619), StringLookup.GetString(-766111714), StringLookup.GetString(-766111681), StringLookup.GetString(-766111532), StringLookup.GetString(-766111607));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766111581), StringLookup.GetString(-766111413), StringLookup.GetString(-766111382), StringLookup.GetString(-766111479), StringLookup.GetString(-766111466), StringLookup.GetString(-766111435), StringLookup.GetString(-766111276), StringLookup.GetString(-766111241), StringLookup.GetString(-766111318));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766111166), StringLookup.GetString(-766111128), StringLookup.GetString(-766111115), StringLookup.GetString(-766111214), StringLookup.GetString(-766111171), StringLookup.GetString(-766111014), StringLookup.GetString(-766111001), StringLookup.GetString(-766111080), StringLookup.GetString(-766111047));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766110881), StringLookup.GetString(-766110856), StringLookup.GetString(-766110952), StringLookup.GetString(-766110920), StringLookup.GetString(-766110778), StringLookup.GetString(-766110746), StringLookup.GetString(-766110842), StringLookup.GetString(-766110790), StringLookup.GetString(-766110626));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766110601), StringLookup.GetString(-766110690), StringLookup.GetString(-766110660), StringLookup.GetString(-766110502), StringLookup.GetString(-766110490), StringLookup.GetString(-766110588), StringLookup.GetString(-766110558), StringLookup.GetString(-766110396), StringLookup.GetString(-766110362));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766110435), StringLookup.GetString(-766110404), StringLookup.GetString(-766110254), StringLookup.GetString(-766110328), StringLookup.GetString(-766110292), StringLookup.GetString(-766110142), StringLookup.GetString(-766110088), StringLookup.GetString(-766110190), StringLookup.GetString(-766110004));
        // The value of this setting chooses how the next two targets are built: exactly 1 binds
        // them as full tables from stored data, and any other value, including 0 or a negative
        // one, fills them with single-row tables of 8 columns with realtime index 18.
        if (eCUSettingsHandler[StringLookup.GetString(-766109957)].ValueIntNoScaleNativeUnit == 1)
        {
            // Both full-table binds use the all-names overload, so their sizes and realtime
            // sources also come from the loaded settings.
            BindTable(eCUSettingsHandler, StringLookup.GetString(-766110056), StringLookup.GetString(-766110043), StringLookup.GetString(-766109863), StringLookup.GetString(-766109827), StringLookup.GetString(-766109921), StringLookup.GetString(-766109901), StringLookup.GetString(-766109737), StringLookup.GetString(-766109809), StringLookup.GetString(-766109785));
            BindTable(eCUSettingsHandler, StringLookup.GetString(-766109612), StringLookup.GetString(-766109579), StringLookup.GetString(-766109651), StringLookup.GetString(-766109499), StringLookup.GetString(-766109445), StringLookup.GetString(-766109549), StringLookup.GetString(-766109365), StringLookup.GetString(-766109337), StringLookup.GetString(-766109421));
        }
        else
        {
            // Uses the same two target keys as the BindTable calls in the other branch, so each of
            // these targets is written exactly once, whichever branch runs.
            BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766110056), StringLookup.GetString(-766109244), StringLookup.GetString(-766109214), 8, 18);
            BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766109612), StringLookup.GetString(-766109312), StringLookup.GetString(-766109280), 8, 18);
        }
        // Unconditional binds resume here with the all-names overload.
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766109120), StringLookup.GetString(-766109079), StringLookup.GetString(-766109175), StringLookup.GetString(-766109143), StringLookup.GetString(-766109129), StringLookup.GetString(-766108969), StringLookup.GetString(-766108937), StringLookup.GetString(-766109013), StringLookup.GetString(-766108849));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766108808), StringLookup.GetString(-766108918), StringLookup.GetString(-766108909), StringLookup.GetString(-766108868), StringLookup.GetString(-766108733), StringLookup.GetString(-766108692), StringLookup.GetString(-766108683), StringLookup.GetString(-766108782), StringLookup.GetString(-766108737));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766108591), StringLookup.GetString(-766108559), StringLookup.GetString(-766108632), StringLookup.GetString(-766108465), StringLookup.GetString(-766108444), StringLookup.GetString(-766108517), StringLookup.GetString(-766108494), StringLookup.GetString(-766108307), StringLookup.GetString(-766108392));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766108216), StringLookup.GetString(-766108182), StringLookup.GetString(-766108285), StringLookup.GetString(-766108228), StringLookup.GetString(-766108077), StringLookup.GetString(-766108148), StringLookup.GetString(-766108123), StringLookup.GetString(-766107950), StringLookup.GetString(-766108017));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766107983), StringLookup.GetString(-766107813), StringLookup.GetString(-766107780), StringLookup.GetString(-765985862), StringLookup.GetString(-766107875), StringLookup.GetString(-766107842), StringLookup.GetString(-766107681), StringLookup.GetString(-766107660), StringLookup.GetString(-766107735));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766058429), StringLookup.GetString(-766058390), StringLookup.GetString(-766058488), StringLookup.GetString(-766058474), StringLookup.GetString(-766058446), StringLookup.GetString(-766058288), StringLookup.GetString(-766058242), StringLookup.GetString(-766058352), StringLookup.GetString(-766058318));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766058135), StringLookup.GetString(-766058125), StringLookup.GetString(-766058220), StringLookup.GetString(-766058187), StringLookup.GetString(-766058028), StringLookup.GetString(-766057995), StringLookup.GetString(-766058090), StringLookup.GetString(-766057909), StringLookup.GetString(-766057888));
        // This test is for 0 rather than 1: only 0 binds full tables, and every other value falls
        // to single-row tables with 12 columns and realtime index 260.
        if (eCUSettingsHandler[StringLookup.GetString(-766057958)].ValueIntNoScaleNativeUnit == 0)
        {
            // Each full table here gets its size and realtime sources from settings, as in the
            // unconditional binds.
            BindTable(eCUSettingsHandler, StringLookup.GetString(-766057940), StringLookup.GetString(-766057780), StringLookup.GetString(-766057757), StringLookup.GetString(-766057830), StringLookup.GetString(-766057793), StringLookup.GetString(-766057642), StringLookup.GetString(-766057715), StringLookup.GetString(-766057672), StringLookup.GetString(-766057517));
            BindTable(eCUSettingsHandler, StringLookup.GetString(-766057597), StringLookup.GetString(-766057562), StringLookup.GetString(-766057392), StringLookup.GetString(-766057462), StringLookup.GetString(-766057438), StringLookup.GetString(-766057252), StringLookup.GetString(-766057226), StringLookup.GetString(-766057308), StringLookup.GetString(-766057134));
        }
        else
        {
            // Targets the same two keys as the full-table branch but in the opposite order; each
            // call writes its own target.
            BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766057597), StringLookup.GetString(-766057211), StringLookup.GetString(-766057170), 12, 260);
            BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766057940), StringLookup.GetString(-766057015), StringLookup.GetString(-766057008), 12, 260);
        }
        // String count names with integer realtime indices select the overload that reads and
        // clamps the counts but uses 61 and 20 directly as the column and row data sources.
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056985), StringLookup.GetString(-766002398), StringLookup.GetString(-766002184), StringLookup.GetString(-766001974), StringLookup.GetString(-766002534), StringLookup.GetString(-766002512), 61, 20, StringLookup.GetString(-766057082));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766057035), StringLookup.GetString(-766002242), StringLookup.GetString(-766002060), StringLookup.GetString(-766002037), StringLookup.GetString(-766002346), StringLookup.GetString(-766002420), 61, 20, StringLookup.GetString(-766056876));
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056957), StringLookup.GetString(-766056926), StringLookup.GetString(-766056744), StringLookup.GetString(-766056706), StringLookup.GetString(-766056814), StringLookup.GetString(-766056632), 61, 20, StringLookup.GetString(-766056594));
        // Literal counts select the integer overload directly: a 6 by 6 table with column source
        // 69 and row source 18, with no count settings read and no clamping against the source
        // table's ArraySizeX or ArraySizeY.
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056675), StringLookup.GetString(-766056670), StringLookup.GetString(-766056501), StringLookup.GetString(-766056496), 6, 6, 69, 18, 0);
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056474), StringLookup.GetString(-766056576), StringLookup.GetString(-766056543), StringLookup.GetString(-766056474), 6, 6, 61, 103, 0);
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056379), StringLookup.GetString(-766056351), StringLookup.GetString(-766056448), StringLookup.GetString(-766056379), 6, 6, 61, 20, 0);
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056401), StringLookup.GetString(-766056245), StringLookup.GetString(-766056214), StringLookup.GetString(-766056401), 6, 6, 61, 20, 0);
        // 8 by 8 tables; as with the 6 by 6 binds above, these literal sizes are passed through
        // unchecked.
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056311), StringLookup.GetString(-766056298), StringLookup.GetString(-766056266), StringLookup.GetString(-766056311), 8, 8, 61, 280, 0);
        BindTable(eCUSettingsHandler, StringLookup.GetString(-766056084), StringLookup.GetString(-766056191), StringLookup.GetString(-766056154), StringLookup.GetString(-766056084), 8, 8, 61, 206, 0);
        // The remaining targets are always single-row tables built from plain lists, whatever the
        // settings hold; the two integers are the column count and the column axis realtime index,
        // for example 8 columns with index 61 here.
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055973), StringLookup.GetString(-766055941), StringLookup.GetString(-766056059), 8, 61);
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766056031), StringLookup.GetString(-766055864), StringLookup.GetString(-766055841), 8, 18);
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055833), StringLookup.GetString(-766055921), StringLookup.GetString(-766055913), 8, 18);
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055888), StringLookup.GetString(-766055716), StringLookup.GetString(-766055709), 8, 18);
        // This list-based table uses 12 columns with realtime index 17, while the calls around it
        // mostly use 8 columns.
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055797), StringLookup.GetString(-766055788), StringLookup.GetString(-766055747), 12, 17);
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055609), StringLookup.GetString(-766055559), StringLookup.GetString(-766055653), 8, 18);
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055618), StringLookup.GetString(-766055459), StringLookup.GetString(-766055451), 12, 18);
        BindDefaultTable(eCUSettingsHandler, StringLookup.GetString(-766055552), StringLookup.GetString(-766055505), StringLookup.GetString(-766055497), 12, 17);
        // Cleared only after the last bind, so IsLoading stays true on the shared handler across
        // every table write.
        GetSettingsHandler().IsLoading = false;
        // Sent after the flag is cleared, so listeners run with IsLoading already false.
        GetSettingsHandler().SendLoadingCompletedEvent();
    }

    /// <summary>
    /// Reads the column and row counts from settings and caps each one at the source table's stored
    /// dimensions, then passes on the realtime indices unchanged.
    /// </summary>
    private void BindTable(ECUSettingsHandler settings_handler, string target_setting, string column_axis_name, string row_axis_name, string source_table_name, string column_count_name, string row_count_name, int column_rt_index, int row_rt_index, string last_valid_name)
    {
        int column_count = settings_handler[column_count_name].ValueIntNoScaleNativeUnit;
        int row_count = settings_handler[row_count_name].ValueIntNoScaleNativeUnit;
        int last_valid = settings_handler[last_valid_name].ValueIntNoScaleNativeUnit;
        // Only counts above the stored size are lowered: a column-count setting of 20 against an
        // ArraySizeX of 16 becomes 16, while 10 stays 10, and zero or negative values pass through
        // as they are.
        if (column_count > settings_handler[source_table_name].ArraySizeX)
        {
            column_count = settings_handler[source_table_name].ArraySizeX;
        }
        if (row_count > settings_handler[source_table_name].ArraySizeY)
        {
            row_count = settings_handler[source_table_name].ArraySizeY;
        }
        // Calls the integer overload, where the counts are used exactly as computed here.
        BindTable(settings_handler, target_setting, column_axis_name, row_axis_name, source_table_name, column_count, row_count, column_rt_index, row_rt_index, last_valid);
    }

    /// <summary>
    /// Entry point for most binds: it reads the two realtime indices from settings and then hands
    /// off to the overload that reads and clamps the counts, so every size and data source of such
    /// a table comes from the loaded data.
    /// </summary>
    private void BindTable(ECUSettingsHandler settings_handler, string target_setting, string column_axis_name, string row_axis_name, string source_table_name, string column_count_name, string row_count_name, string column_rt_index_name, string row_rt_index_name, string last_valid_name)
    {
        // The indices come from the temporary handler, but they are used to index the shared
        // RTDataHandler and are stored as axis data sources.
        int column_rt_index = settings_handler[column_rt_index_name].ValueIntNoScaleNativeUnit;
        int row_rt_index = settings_handler[row_rt_index_name].ValueIntNoScaleNativeUnit;
        BindTable(settings_handler, target_setting, column_axis_name, row_axis_name, source_table_name, column_count_name, row_count_name, column_rt_index, row_rt_index, last_valid_name);
    }

    /// <summary>
    /// Does the actual copy: it takes the axis lists and the source table from settings_handler but
    /// writes into a DynamicTable looked up on the shared handler, so source and target are
    /// different handler instances in every call from LoadSettingsAndBuildTables. Counts are used
    /// as given, with no check against the lists or the table.
    /// </summary>
    private void BindTable(ECUSettingsHandler settings_handler, string target_setting, string column_axis_name, string row_axis_name, string source_table_name, int column_count, int row_count, int column_rt_index, int row_rt_index, int last_valid)
    {
        // Both axis lists and the source table are fetched from the handler passed in, before the
        // link calls run.
        EcuTable list = settings_handler[column_axis_name].GetList();
        EcuTable list2 = settings_handler[row_axis_name].GetList();
        MapTable table = settings_handler[source_table_name].GetTable();
        // Ties each axis setting's scale and range to the realtime item at the index that is also
        // stored as that axis's AxisDataSource below, so both refer to one realtime item.
        settings_handler[column_axis_name].LinkScaleAndRangeToRTDataItem(GetRealtimeDataHandler()[column_rt_index], false);
        settings_handler[row_axis_name].LinkScaleAndRangeToRTDataItem(GetRealtimeDataHandler()[row_rt_index], false);
        // The target key is target_setting plus a fixed looked-up suffix, resolved on the shared
        // handler rather than on settings_handler; BindDefaultTableStatic builds its key the same
        // way.
        TableSetting dynamicTable = GetSettingsHandler()[target_setting + StringLookup.GetString(-766055342)].DynamicTable;
        // Sets up the table as a single Z layer, with X and Y cell counts equal to the column and
        // row counts used for the data copy below.
        dynamicTable.ZAxis.AxisCellCount = 1;
        dynamicTable.XAxis.AxisCellCount = column_count;
        dynamicTable.YAxis.AxisCellCount = row_count;
        // Stores the raw realtime indices as data sources, the same indices passed to the link
        // calls above.
        dynamicTable.XAxis.AxisDataSource = column_rt_index;
        dynamicTable.YAxis.AxisDataSource = row_rt_index;
        // Each axis gets its list together with the same count just written to AxisCellCount, so
        // the axis values are loaded for the cell count set above.
        dynamicTable.XAxis.SetFromOldECUSettingsList(list, column_count);
        dynamicTable.YAxis.SetFromOldECUSettingsList(list2, row_count);
        // Writes only the first page; GetDisplayValues is asked for exactly column_count by
        // row_count values, for example 6 by 6 for the literal-size binds.
        dynamicTable.TablePages[0].SetTableDataAndSize(table.GetDisplayValues(column_count, row_count));
    }

    /// <summary>
    /// Instance shortcut that always writes to the shared handler from GetSettingsHandler while
    /// reading the lists from the handler passed in.
    /// </summary>
    private void BindDefaultTable(ECUSettingsHandler settings_handler, string target_setting, string column_axis_name, string source_list_name, int column_count, int column_rt_index)
    {
        BindDefaultTableStatic(settings_handler, GetSettingsHandler(), target_setting, column_axis_name, source_list_name, column_count, column_rt_index);
    }

    /// <summary>
    /// Builds a one-row table: the X axis comes from column_axis_name and the single row of data
    /// from source_list_name, both read from settings_handler, and the result goes into
    /// target_settings_handler. Because it is public and static, it takes both handlers explicitly
    /// and does not depend on a loader instance.
    /// </summary>
    public static void BindDefaultTableStatic(ECUSettingsHandler settings_handler, ECUSettingsHandler target_settings_handler, string target_setting, string column_axis_name, string source_list_name, int column_count, int column_rt_index)
    {
        EcuTable list = settings_handler[column_axis_name].GetList();
        EcuTable list2 = settings_handler[source_list_name].GetList();
        // Uses the same suffixed key as BindTable, looked up on the handler passed as target.
        TableSetting dynamicTable = target_settings_handler[target_setting + StringLookup.GetString(-766055342)].DynamicTable;
        dynamicTable.ZAxis.AxisCellCount = 1;
        dynamicTable.XAxis.AxisCellCount = column_count;
        // The Y axis is fixed at one cell with data source 61, whatever column_rt_index is, and it
        // is given no axis list; only X is filled from a list, and no axis is linked to a realtime
        // item here.
        dynamicTable.YAxis.AxisCellCount = 1;
        dynamicTable.XAxis.AxisDataSource = column_rt_index;
        dynamicTable.YAxis.AxisDataSource = 61;
        dynamicTable.XAxis.SetFromOldECUSettingsList(list, column_count);
        // Copies the source list into a column_count by 1 array, for example 8 by 1 for the
        // 8-column calls, which becomes the table data on the first page.
        dynamicTable.TablePages[0].SetTableDataAndSize(list2.get2DArrayCopy(column_count, 1));
    }
}
