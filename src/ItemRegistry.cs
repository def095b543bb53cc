/*
 * Builds a fixed table of 197 entries and answers lookups against it by integer id. Each entry
 * pairs a file name, a display name, an id and an EntryKind. The constructor fills the public
 * Entries list once, in a fixed order, with both names fetched from StringLookup.GetString. The
 * three query methods then scan that list from the start and act on matching Ids. IsAllowed
 * accepts ids 0 and 255 outright and otherwise accepts only Default entries. GetFileName and
 * GetDisplayName return a name regardless of kind, each with its own fallback for ids that have no
 * entry.
 */
using System.Collections.Generic;
using System.Text;

public sealed partial class ItemRegistry
{
    /// <summary>
    /// Every lookup scans this list in the order the constructor built it. The field is public and
    /// the list is writable, so outside code that adds, removes or reorders entries changes what
    /// the three queries return. GetFileName and GetDisplayName stop at the first matching Id, so a
    /// later entry with a repeated id would never be returned by them.
    /// </summary>
    public List<RegistryEntry> Entries = new List<RegistryEntry>();

    /// <summary>
    /// Appends every entry with one Add call each, so Entries ends with 197 items. Each call
    /// fetches both names through StringLookup.GetString when the registry is constructed, so every
    /// new ItemRegistry repeats all of those lookups. Ids are not added in numeric order. Lookups
    /// compare Ids by equality, so the order matters only if an id appears twice.
    /// </summary>
    public ItemRegistry()
    {
        // Arguments go file name key first, then display name key, then id, then kind, matching
        // the RegistryEntry constructor. Swapping the first two would swap what GetFileName and
        // GetDisplayName return for that id.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065392), StringLookup.GetString(-766065352), 46, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065355), StringLookup.GetString(-766065186), 1, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065173), StringLookup.GetString(-766065271), 83, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065255), StringLookup.GetString(-766065229), 184, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065064), StringLookup.GetString(-766065026), 181, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065149), StringLookup.GetString(-766065094), 63, EntryKind.Default));
        // Optional entries stay in the table, so GetFileName(81) and GetDisplayName(81) still find
        // this entry. IsAllowed(81) returns false, because it accepts only Default.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064951), StringLookup.GetString(-766064930), 81, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064928), StringLookup.GetString(-766064907), 82, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766065017), StringLookup.GetString(-766064979), 32, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064965), StringLookup.GetString(-766064813), 21, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064799), StringLookup.GetString(-766064871), 22, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064873), StringLookup.GetString(-766064689), 23, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064675), StringLookup.GetString(-766064651), 24, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064765), StringLookup.GetString(-766064711), 140, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064567), StringLookup.GetString(-766064540), 26, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064522), StringLookup.GetString(-766064604), 73, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064434), StringLookup.GetString(-766064399), 64, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064505), StringLookup.GetString(-766064456), 48, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064311), StringLookup.GetString(-766064301), 139, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064273), StringLookup.GetString(-766064379), 98, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064361), StringLookup.GetString(-766064334), 108, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064187), StringLookup.GetString(-766064131), 5, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064245), StringLookup.GetString(-766064221), 7, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064207), StringLookup.GetString(-766064043), 27, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064031), StringLookup.GetString(-766064009), 163, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064103), StringLookup.GetString(-766064094), 174, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766064078), StringLookup.GetString(-766063930), 10, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063917), StringLookup.GetString(-766063880), 36, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063881), StringLookup.GetString(-766063971), 37, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063955), StringLookup.GetString(-766063952), 35, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063793), StringLookup.GetString(-766063788), 39, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063773), StringLookup.GetString(-766063863), 40, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063847), StringLookup.GetString(-766063828), 38, EntryKind.Default));
        // Ids 141 to 152 are added in groups of three out of ascending order. No lookup relies on
        // order, so this is harmless as long as each id appears once.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063813), StringLookup.GetString(-766063680), 142, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063649), StringLookup.GetString(-766063643), 143, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063627), StringLookup.GetString(-766063720), 141, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063721), StringLookup.GetString(-766063684), 145, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063541), StringLookup.GetString(-766063535), 146, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063519), StringLookup.GetString(-766063500), 144, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063613), StringLookup.GetString(-766063576), 148, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063577), StringLookup.GetString(-766063411), 149, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063395), StringLookup.GetString(-766063392), 147, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063361), StringLookup.GetString(-766063484), 151, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063469), StringLookup.GetString(-766063431), 152, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063287), StringLookup.GetString(-766063268), 150, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063253), StringLookup.GetString(-766063241), 91, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063335), StringLookup.GetString(-766063302), 95, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063157), StringLookup.GetString(-766063124), 96, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063107), StringLookup.GetString(-766063215), 169, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063199), StringLookup.GetString(-766063026), 97, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063009), StringLookup.GetString(-766062983), 90, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766063094), StringLookup.GetString(-766063045), 99, EntryKind.Default));
        // This entry and the next pass the same display-name key, so ids 186 and 178 get the same
        // display name but separate file names.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062900), StringLookup.GetString(-766062890), 186, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062854), StringLookup.GetString(-766062890), 178, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062974), StringLookup.GetString(-766062913), 173, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062784), StringLookup.GetString(-766062750), 127, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062731), StringLookup.GetString(-766062825), 128, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062790), StringLookup.GetString(-766062628), 129, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062609), StringLookup.GetString(-766062719), 130, EntryKind.Default));
        // Ids 61 and 72 share one display-name key and are both Optional. Both therefore resolve
        // to the same display name, and both are rejected by IsAllowed.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062700), StringLookup.GetString(-766062521), 61, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062486), StringLookup.GetString(-766062521), 72, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062570), StringLookup.GetString(-766062542), 183, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062393), StringLookup.GetString(-766062343), 137, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062455), StringLookup.GetString(-766062424), 59, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062405), StringLookup.GetString(-766062242), 191, EntryKind.Default));
        // Extended entries such as 112 and 115 can still be resolved by name, but IsAllowed
        // returns false for them, just as it does for Optional ones.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062240), StringLookup.GetString(-766062217), 112, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062310), StringLookup.GetString(-766062303), 115, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062284), StringLookup.GetString(-766062125), 105, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062088), StringLookup.GetString(-766062201), 104, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062164), StringLookup.GetString(-766062005), 107, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062000), StringLookup.GetString(-766061953), 106, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766062076), StringLookup.GetString(-766062017), 65, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061888), StringLookup.GetString(-766061829), 66, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061940), StringLookup.GetString(-766061913), 67, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061752), StringLookup.GetString(-766061813), 9, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061794), StringLookup.GetString(-766061619), 68, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061603), StringLookup.GetString(-766061684), 69, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061668), StringLookup.GetString(-766061493), 70, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061477), StringLookup.GetString(-766061553), 176, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061540), StringLookup.GetString(-766061364), 175, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061351), StringLookup.GetString(-766061430), 207, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061415), StringLookup.GetString(-766061391), 138, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061243), StringLookup.GetString(-766061208), 136, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061189), StringLookup.GetString(-766061292), 185, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061256), StringLookup.GetString(-766061119), 187, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061100), StringLookup.GetString(-766061057), 43, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061170), StringLookup.GetString(-766061167), 2, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061137), StringLookup.GetString(-766060992), 80, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060971), StringLookup.GetString(-766061055), 11, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766061040), StringLookup.GetString(-766060852), 44, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060837), StringLookup.GetString(-766060809), 45, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060922), StringLookup.GetString(-766060893), 182, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060727), StringLookup.GetString(-766060703), 88, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060687), StringLookup.GetString(-766060796), 13, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060782), StringLookup.GetString(-766060748), 33, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060603), StringLookup.GetString(-766060571), 179, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060555), StringLookup.GetString(-766060629), 180, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060614), StringLookup.GetString(-766060474), 31, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060461), StringLookup.GetString(-766060419), 30, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060531), StringLookup.GetString(-766060500), 74, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060482), StringLookup.GetString(-766060323), 75, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060305), StringLookup.GetString(-766060402), 76, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060400), StringLookup.GetString(-766060353), 77, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060223), StringLookup.GetString(-766060192), 78, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060174), StringLookup.GetString(-766060271), 79, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060253), StringLookup.GetString(-766060085), 190, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060069), StringLookup.GetString(-766060038), 172, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060148), StringLookup.GetString(-766060115), 111, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060100), StringLookup.GetString(-766059939), 110, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059924), StringLookup.GetString(-766060030), 57, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766060013), StringLookup.GetString(-766059832), 56, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059816), StringLookup.GetString(-766059894), 84, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059875), StringLookup.GetString(-766059697), 85, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059694), StringLookup.GetString(-766059772), 86, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059753), StringLookup.GetString(-766059559), 87, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059540), StringLookup.GetString(-766059647), 92, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059632), StringLookup.GetString(-766059595), 93, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059452), StringLookup.GetString(-766059399), 94, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059512), StringLookup.GetString(-766059487), 8, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059469), StringLookup.GetString(-766059305), 89, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059270), StringLookup.GetString(-766059362), 58, EntryKind.Default));
        // This is the only Special entry (id 131), and the next line holds the only Custom entry
        // (id 132). In this class neither kind differs in behaviour from any other non-Default
        // kind: both are rejected by IsAllowed and both resolve by name.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059357), StringLookup.GetString(-766059185), 131, EntryKind.Special));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059172), StringLookup.GetString(-766059144), 132, EntryKind.Custom));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059147), StringLookup.GetString(-766059237), 162, EntryKind.Default));
        // The same key is passed for both names, so id 6 gets identical file and display name
        // strings.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059219), StringLookup.GetString(-766059219), 6, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059204), StringLookup.GetString(-766059045), 41, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059029), StringLookup.GetString(-766059126), 159, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766059110), StringLookup.GetString(-766059079), 160, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058935), StringLookup.GetString(-766058927), 161, EntryKind.Default));
        // Ids 121 to 126 form a block of six Extended entries. All of them resolve through
        // GetFileName and GetDisplayName but fail IsAllowed.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058907), StringLookup.GetString(-766059001), 126, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058968), StringLookup.GetString(-766058809), 125, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058796), StringLookup.GetString(-766066297), 123, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058868), StringLookup.GetString(-766058843), 124, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058829), StringLookup.GetString(-766066064), 121, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058646), StringLookup.GetString(-766066155), 122, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058750), StringLookup.GetString(-766058708), 109, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058691), StringLookup.GetString(-766058531), 34, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058513), StringLookup.GetString(-766058606), 164, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766058588), StringLookup.GetString(-766074793), 165, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074759), StringLookup.GetString(-766074836), 166, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074818), StringLookup.GetString(-766074663), 135, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074665), StringLookup.GetString(-766074637), 62, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074749), StringLookup.GetString(-766074729), 14, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074695), StringLookup.GetString(-766074548), 199, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074531), StringLookup.GetString(-766074522), 15, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074505), StringLookup.GetString(-766074597), 16, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074579), StringLookup.GetString(-766074576), 200, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074431), StringLookup.GetString(-766074390), 17, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074373), StringLookup.GetString(-766074481), 18, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074479), StringLookup.GetString(-766074460), 201, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074443), StringLookup.GetString(-766074274), 19, EntryKind.Default));
        // This entry and the one for id 155 two lines below use the same display-name key, so
        // GetDisplayName(153) and GetDisplayName(155) return equal strings.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074257), StringLookup.GetString(-766074253), 153, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074363), StringLookup.GetString(-766074322), 154, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074305), StringLookup.GetString(-766074253), 155, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074173), StringLookup.GetString(-766074132), 156, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074115), StringLookup.GetString(-766074239), 157, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074221), StringLookup.GetString(-766074180), 158, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074035), StringLookup.GetString(-766074012), 206, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073997), StringLookup.GetString(-766074093), 20, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766074074), StringLookup.GetString(-766073876), 49, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073881), StringLookup.GetString(-766073961), 50, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073928), StringLookup.GetString(-766073732), 28, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073845), StringLookup.GetString(-766073663), 29, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073648), StringLookup.GetString(-766073611), 195, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073728), StringLookup.GetString(-766073690), 196, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073678), StringLookup.GetString(-766073503), 197, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073477), StringLookup.GetString(-766073557), 177, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073543), StringLookup.GetString(-766073375), 168, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073345), StringLookup.GetString(-766073425), 198, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073423), StringLookup.GetString(-766073239), 202, EntryKind.Default));
        // Ids 71, 101 and 60 are Optional, so for these three ids IsAllowed returns false while
        // the name lookups still succeed.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073222), StringLookup.GetString(-766073319), 71, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073325), StringLookup.GetString(-766073149), 101, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073129), StringLookup.GetString(-766000188), 60, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073099), StringLookup.GetString(-766073188), 167, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073173), StringLookup.GetString(-766073000), 205, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073003), StringLookup.GetString(-766072976), 113, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073086), StringLookup.GetString(-766073043), 114, EntryKind.Extended));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766073025), StringLookup.GetString(-766072866), 133, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072864), StringLookup.GetString(-766072945), 134, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072943), StringLookup.GetString(-766072911), 102, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072768), StringLookup.GetString(-766072736), 103, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072705), StringLookup.GetString(-766072801), 188, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072786), StringLookup.GetString(-766072626), 189, EntryKind.Default));
        // Five consecutive Optional entries cover ids 53, 55, 52, 54 and 51. For example,
        // IsAllowed(52) is false even though GetFileName(52) finds an entry.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072611), StringLookup.GetString(-766072582), 53, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072695), StringLookup.GetString(-766072682), 55, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072667), StringLookup.GetString(-766072511), 52, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072496), StringLookup.GetString(-766072452), 54, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072565), StringLookup.GetString(-766072541), 51, EntryKind.Optional));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072515), StringLookup.GetString(-766072351), 47, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072334), StringLookup.GetString(-766072428), 192, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072413), StringLookup.GetString(-766072252), 193, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072237), StringLookup.GetString(-766072316), 194, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072300), StringLookup.GetString(-766072117), 203, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072103), StringLookup.GetString(-766072084), 204, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072070), StringLookup.GetString(-766072171), 42, EntryKind.Default));
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766072157), StringLookup.GetString(-766071970), 170, EntryKind.Default));
        // This is the last row. Ids in the table run from 1 to 207 without covering every value in
        // that range. Neither 0 nor 255 has an entry, which is why all three lookups handle those
        // ids through early returns or fallbacks.
        Entries.Add(new RegistryEntry(StringLookup.GetString(-766071956), StringLookup.GetString(-766072057), 171, EntryKind.Default));
    }

    /// <summary>
    /// Decides acceptance by id. Ids 255 and 0 are accepted before any scan. Otherwise it walks the
    /// entries and returns true at the first one whose Id matches and whose Kind is Default. A
    /// match of another kind does not end the loop, so a later Default entry with the same id would
    /// still be accepted. For example, IsAllowed(46) matches the first entry added, which is
    /// Default, and returns true. IsAllowed(81) matches an Optional entry, scans on, finds nothing
    /// else and returns false.
    /// </summary>
    public bool IsAllowed(int id)
    {
        RegistryEntry entry;
        bool result;

        // These two checks must come before the scan. With no entry for 255 or 0 in the table,
        // removing them would make both ids fall through to false.
        if (id == 255)
            return true;
        if (id == 0)
            return true;

        // This is a linear scan, so each call costs up to Entries.Count comparisons, currently 197
        // when an id is unknown or has no Default entry.
        foreach (RegistryEntry candidate in Entries)
        {
            if (candidate.Id == id)
            {
                entry = candidate;
                // Only Default qualifies. Matches of kind Optional, Extended, Special or Custom
                // are passed over, and the loop continues.
                if (entry.Kind == EntryKind.Default)
                    return result = true;
            }
        }

        // Reached for unknown ids, negative ids, and ids whose matching entries are all
        // non-Default.
        return false;
    }

    /// <summary>
    /// Returns the FileName of the first entry whose Id matches, without checking Kind, so Optional
    /// and Extended ids resolve too. Unlike the other two methods, it has no early case for 0 or
    /// 255. Because neither is in the table, both ids fall through to the fallback string, as any
    /// unknown id does. For example, GetFileName(81) returns the file name of the Optional entry
    /// for 81, even though IsAllowed(81) is false.
    /// </summary>
    public string GetFileName(int id)
    {
        RegistryEntry entry;
        string result;

        foreach (RegistryEntry candidate in Entries)
        {
            if (candidate.Id == id)
            {
                entry = candidate;
                return result = entry.FileName;
            }
        }

        // The fallback string is fetched on each miss instead of being stored. A caller can tell a
        // miss apart only by comparing the result with the same lookup, because this method never
        // returns null or an empty marker of its own.
        return result = StringLookup.GetString(-766094640);
    }

    /// <summary>
    /// Works like GetFileName but reads DisplayName, and signals a miss with string.Empty instead
    /// of a looked-up string. Ids 0 and 255 return empty before any scan. Kind is ignored, so an
    /// Optional id still gets its display name. For example, GetDisplayName(186) and
    /// GetDisplayName(178) return equal strings, because both entries were built from one
    /// display-name key.
    /// </summary>
    public string GetDisplayName(int id)
    {
        RegistryEntry entry;
        string result;

        // This early return gives the same result an unmatched scan would produce, since neither
        // id has an entry. If an entry with Id 0 or 255 were ever added to Entries, this check
        // would still hide its display name.
        if (id == 0 || id == 255)
            return string.Empty;

        foreach (RegistryEntry candidate in Entries)
        {
            if (candidate.Id == id)
            {
                entry = candidate;
                return result = entry.DisplayName;
            }
        }

        // Unknown and negative ids end here with an empty string, which callers cannot distinguish
        // from an entry whose looked-up display name is itself empty.
        return string.Empty;
    }

    /// <summary>
    /// Holds one table row. All four fields are public and writable, so code that reaches an entry
    /// through Entries can change its names, id or kind. The registry's lookups see that change on
    /// their next scan, because they read the fields directly each time.
    /// </summary>
    public sealed class RegistryEntry
    {
        /// <summary>
        /// This field is returned as-is by GetFileName. Nothing here checks it for null or
        /// emptiness.
        /// </summary>
        public string FileName;
        public string DisplayName;
        /// <summary>
        /// All three lookups match on this field by plain equality, with no range check. In the
        /// table as built, values run from 1 to 207.
        /// </summary>
        public int Id;
        /// <summary>
        /// Only the Default value makes IsAllowed return true. The name lookups never read this
        /// field.
        /// </summary>
        public EntryKind Kind;

        /// <summary>
        /// Parameters come in the order file name, display name, id, kind, which is the order every
        /// constructor call in ItemRegistry relies on. The body assigns them in a different order,
        /// which has no effect because each field is set exactly once.
        /// </summary>
        public RegistryEntry(string fileName, string displayName, int id, EntryKind kind)
        {
            DisplayName = displayName;
            FileName = fileName;
            Id = id;
            Kind = kind;
        }
    }
}
