/*
 * Builds a fixed list of setting descriptors at construction, sorts it by descriptor text, indexes
 * it by each descriptor's GetIndex() value, and passes change notifications from the descriptors'
 * attached settings on to its own subscribers. The constructor fills the list, sorts it, stores
 * it, and only then runs BuildIndex and SubscribeToSettings, so both the dictionary and the
 * subscriptions follow the sorted order. Scope queries read the handler's isGEN2 flag when they
 * run, not at construction. Subscribers live in one delegate field that is updated with a
 * compare-and-swap loop. That field is invoked whenever any attached setting raises
 * SettingChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenleLin.ECUCom;

public sealed partial class SettingsCatalog
{
	/// <summary>
	/// Holds every descriptor in the order produced by the constructor's sort, so GetItemsByScope
	/// and the None path of TryGetItem return matches in that order. The field is readonly, so only
	/// a constructor can reassign it.
	/// </summary>
	private readonly List<SettingDescriptor> descriptors;

	/// <summary>
	/// Kept so that queries can read isGEN2 at the moment they run. The constructor also uses this
	/// handler's indexer to fetch the extra argument that some descriptors take.
	/// </summary>
	private ECUSettingsHandler settingsHandler;

	/// <summary>
	/// Filled by BuildIndex. TryGetItem checks it for null first, so a lookup made before it exists
	/// returns false instead of throwing.
	/// </summary>
	private Dictionary<SettingId, SettingDescriptor> descriptorsById;

	/// <summary>
	/// Multicast delegate holding the catalog-change subscribers. It is changed only through the
	/// compare-and-swap loops in AddChangedHandler and RemoveChangedHandler, so concurrent adds and
	/// removes don't overwrite each other.
	/// </summary>
	private EventHandler changedHandlers;

	/// <summary>
	/// A null handler is stored without complaint. It then throws NullReferenceException at the
	/// first handler[...] call further down, before any index or subscription exists.
	/// </summary>
	public SettingsCatalog(ECUSettingsHandler handler)
	{
		settingsHandler = handler;
		// Entries are appended in a fixed order. That order matters only for ties in the later
		// sort, because OrderBy is stable and descriptors with equal text keep their insertion
		// order.
		List<SettingDescriptor> list = new List<SettingDescriptor>();
		// The first four entries are built through item so a scope filter can be attached before
		// the entry is added. The rest use the constructor alone, except those enabled further
		// down.
		SettingDescriptor item = new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766160291), 0);
		// Passes only ScopeZero. The next entry passes the same integer 0 but has different
		// strings and a ScopeOne filter, so the filter is what separates the two in scope queries.
		item.SetFilter((SettingScope scope) => scope == SettingScope.ScopeZero);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160270), 0);
		item.SetFilter((SettingScope scope) => scope == SettingScope.ScopeOne);
		list.Add(item);
		// This entry and two later ones pass an empty first string. Only this one gets a filter,
		// which accepts exactly two scopes: ScopeTwo or ScopeFive.
		item = new SettingDescriptor(string.Empty, StringLookup.GetString(-766160360), 11);
		item.SetFilter((SettingScope scope) => scope == SettingScope.ScopeTwo || scope == SettingScope.ScopeFive);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766160349), 160);
		// This filter is negative: every scope except ScopeThree passes. The three filters above
		// each name only the scopes they accept.
		item.SetFilter((SettingScope scope) => scope != SettingScope.ScopeThree);
		list.Add(item);
		// From here on, most entries get no SetFilter call in this code. How an unfiltered entry
		// answers Matches is decided inside SettingDescriptor.
		list.Add(new SettingDescriptor(string.Empty, StringLookup.GetString(-766160180), 10));
		// The runs that follow share a first string and differ in their second string and integer.
		// The integers in a run are neither contiguous nor ordered, and the later text sort
		// decides display order anyway.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160165), 21));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160132), 22));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160227), 23));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160194), 24));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160033), 25));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160016), 26));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160111), 51));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766160078), 52));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159917), 53));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159884), 54));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159979), 55));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159946), 56));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159785), 57));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159864), 58));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159831), 59));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159670), 60));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159636), 69));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160285), StringLookup.GetString(-766159730), 70));
		// The entries sharing this first string carry the integers 61–68, 83–86, 71–82 and 13–20.
		// Together with the 0 on the very first entry, which uses the same first string, these are
		// exactly the values IsSupportedId accepts.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159712), 61));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159543), 62));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159534), 63));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159493), 64));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159612), 65));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159571), 66));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159562), 67));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159393), 68));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159368), 83));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159487), 84));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159445), 85));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159435), 86));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159265), 71));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159238), 72));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159355), 73));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159328), 74));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159157), 75));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159146), 76));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159119), 77));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159204), 78));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159193), 79));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159038), 80));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158994), 81));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159094), 82));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159082), 13));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766159045), 14));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158912), 15));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158891), 16));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158854), 17));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158961), 18));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158956), 19));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160318), StringLookup.GetString(-766158919), 20));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158770), StringLookup.GetString(-766158754), 101));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158770), StringLookup.GetString(-766158748), 157));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158770), StringLookup.GetString(-766158848), 161));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158811), StringLookup.GetString(-766158654), 91));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158811), StringLookup.GetString(-766158609), 92));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766158708), 93));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158698), StringLookup.GetString(-766158663), 102));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158698), StringLookup.GetString(-766158524), 103));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158698), StringLookup.GetString(-766158481), 104));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158698), StringLookup.GetString(-766158582), 105));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158698), StringLookup.GetString(-766158571), 110));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158698), StringLookup.GetString(-766158531), 111));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158343), 106));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158440), 132));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158420), 133));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158409), 141));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158247), 135));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158234), 153));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158370), StringLookup.GetString(-766158310), 154));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766158143), 107));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766158087), 108));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766158166), 162));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766158003), 224));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766157959), 167));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766158034), 244));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766158275), StringLookup.GetString(-766157873), 245));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157865), StringLookup.GetString(-766157854), 109));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157865), StringLookup.GetString(-766157833), 156));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157865), StringLookup.GetString(-766157924), 230));
		list.Add(new SettingDescriptor(string.Empty, StringLookup.GetString(-766157917), 114));
		// From here, some entries take a fourth argument fetched through the handler's indexer
		// with a looked-up key. Each of these indexer calls runs once, here, during construction.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157736), 115, handler[StringLookup.GetString(-766157716)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157711), 116, handler[StringLookup.GetString(-766157819)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157782), 117, handler[StringLookup.GetString(-766157762)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157629), 118, handler[StringLookup.GetString(-766157609)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157572), 119, handler[StringLookup.GetString(-766157696)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157675), 120, handler[StringLookup.GetString(-766157639)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157490), 121, handler[StringLookup.GetString(-766157486)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157465), 122, handler[StringLookup.GetString(-766157557)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157552), 123, handler[StringLookup.GetString(-766157532)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157367), 124, handler[StringLookup.GetString(-766157346)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157340), 218, handler[StringLookup.GetString(-766157431)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157409), 219, handler[StringLookup.GetString(-766157404)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157238), 220, handler[StringLookup.GetString(-766157217)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157211), 221, handler[StringLookup.GetString(-766157302)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157296), 222, handler[StringLookup.GetString(-766157275)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157899), StringLookup.GetString(-766157109), 223, handler[StringLookup.GetString(-766157104)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766062784), 204));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766062731), 205));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766062790), 206));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766062609), 207));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766157184), 208));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766157128), 209));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766156976), 210));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766157048), 211));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766157024), 212));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766157082), StringLookup.GetString(-766156840), 213));
		// Entries in this group use their handler keys in pairs; the first two, for example, pass
		// the same key. So one handler entry can back two descriptors.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766156921), 142, handler[StringLookup.GetString(-766156888)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766156866), 143, handler[StringLookup.GetString(-766156888)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766173096), 144, handler[StringLookup.GetString(-766173079)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766173057), 145, handler[StringLookup.GetString(-766173079)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766173159), 146, handler[StringLookup.GetString(-766173142)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766173136), 147, handler[StringLookup.GetString(-766173142)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172966), 148, handler[StringLookup.GetString(-766172949)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172943), 149, handler[StringLookup.GetString(-766172949)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766173029), 150, handler[StringLookup.GetString(-766173012)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766173006), 97, handler[StringLookup.GetString(-766173012)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172836), 98, handler[StringLookup.GetString(-766172819)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172813), 99, handler[StringLookup.GetString(-766172819)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172899), 163, handler[StringLookup.GetString(-766172871)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172736), 164, handler[StringLookup.GetString(-766172871)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172699), 165, handler[StringLookup.GetString(-766172799)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172760), 166, handler[StringLookup.GetString(-766172799)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172595), 232, handler[StringLookup.GetString(-766172566)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766156816), StringLookup.GetString(-766172558), 233, handler[StringLookup.GetString(-766172641)]));
		// Entries with this first string also appear near the top and once in the middle of the
		// list. Their scattered positions matter only for ties in the later sort.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172633), 96));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172478), 131));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172435), 152));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172426), 199));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172527), 134));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172344), 138));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172318), 231));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172392), 140));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172380), 169));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172223), 155));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172181), 112));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172165), 190));
		// SetEnabled(true) is called only on entries built through item, after construction and
		// before adding. Every other entry keeps whatever state the SettingDescriptor constructor
		// gives it.
		item = new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172260), 242, handler[StringLookup.GetString(-766172250)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172092), 243, handler[StringLookup.GetString(-766172050)]);
		item.SetEnabled(true);
		list.Add(item);
		list.Add(new SettingDescriptor(StringLookup.GetString(-766160344), StringLookup.GetString(-766172148), 246));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766172113), StringLookup.GetString(-766172109), 151));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766172113), StringLookup.GetString(-766171927), 200));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766172020), StringLookup.GetString(-766172001), 139));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766172020), StringLookup.GetString(-766171825), 168));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171889), 136));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171858), 137));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171699), 180));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171668), 181));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171765), 182));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171734), 183));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171791), StringLookup.GetString(-766171575), 95));
		// Ten consecutive entries in this group are enabled one by one. The four that follow in
		// the same group are added without SetEnabled.
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171528), 39, handler[StringLookup.GetString(-766171633)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171601), 40, handler[StringLookup.GetString(-766171594)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171434), 41, handler[StringLookup.GetString(-766171395)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171491), 42, handler[StringLookup.GetString(-766171484)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171324), 43, handler[StringLookup.GetString(-766171285)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171381), 44, handler[StringLookup.GetString(-766171374)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171342), 45, handler[StringLookup.GetString(-766171175)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171143), 46, handler[StringLookup.GetString(-766171264)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171232), 47, handler[StringLookup.GetString(-766171209)]);
		item.SetEnabled(true);
		list.Add(item);
		item = new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171049), 48, handler[StringLookup.GetString(-766171009)]);
		item.SetEnabled(true);
		list.Add(item);
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766171120), 27, handler[StringLookup.GetString(-766171077)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766170915), 28, handler[StringLookup.GetString(-766170888)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766170982), 29, handler[StringLookup.GetString(-766170971)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766171562), StringLookup.GetString(-766170809), 30, handler[StringLookup.GetString(-766170782)]));
		// The handler keys here repeat four entries apart, so the second half of this group points
		// to the same four handler entries as the first half.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170861), 191, handler[StringLookup.GetString(-766170819)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170685), 192, handler[StringLookup.GetString(-766170643)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170637), 225, handler[StringLookup.GetString(-766170723)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170717), 226, handler[StringLookup.GetString(-766170547)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170541), 193, handler[StringLookup.GetString(-766170819)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170499), 194, handler[StringLookup.GetString(-766170643)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170617), 227, handler[StringLookup.GetString(-766170723)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170876), StringLookup.GetString(-766170591), 228, handler[StringLookup.GetString(-766170547)]));
		// All four of these entries use one handler key, and the next four share a different one.
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170409), 195, handler[StringLookup.GetString(-766170486)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170477), 196, handler[StringLookup.GetString(-766170486)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170442), 197, handler[StringLookup.GetString(-766170486)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170263), 198, handler[StringLookup.GetString(-766170486)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170356), 87, handler[StringLookup.GetString(-766170336)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170167), 88, handler[StringLookup.GetString(-766170336)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170131), 89, handler[StringLookup.GetString(-766170336)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170421), StringLookup.GetString(-766170239), 90, handler[StringLookup.GetString(-766170336)]));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766170046), 170));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169987), 171));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766170094), 172));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766170057), 201));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169876), 202));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169983), 173));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169927), 229));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169771), 174));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169856), 203));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766170203), StringLookup.GetString(-766169793), 177));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169628), 235));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169714), 236));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169688), 237));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169678), 238));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169508), 239));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169498), 240));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169600), 241));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169639), StringLookup.GetString(-766169558), 234));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169398), StringLookup.GetString(-766169366), 178));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766169398), StringLookup.GetString(-766169469), 179));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169414), 31));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169237), 32));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169335), 33));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169286), 34));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169128), 35));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169206), 36));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766169175), 37));
		list.Add(new SettingDescriptor(StringLookup.GetString(-765988542), StringLookup.GetString(-766168997), 38));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168966), StringLookup.GetString(-766169077), 158));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168966), StringLookup.GetString(-766169066), 159));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168966), StringLookup.GetString(-766169039), 175));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168966), StringLookup.GetString(-766168868), 176));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168857), StringLookup.GetString(-766168946), 184));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168857), StringLookup.GetString(-766168913), 185));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168767), StringLookup.GetString(-766168733), 186));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168767), StringLookup.GetString(-766168825), 187));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168767), StringLookup.GetString(-766168773), 188));
		list.Add(new SettingDescriptor(StringLookup.GetString(-766168767), StringLookup.GetString(-766168609), 189));
		// The unsorted list is only an intermediate. ToList produces the sorted copy that replaces
		// it. The sort key is GetText() compared with AppUtilities.NaturalStringComparer, so the
		// integers passed above have no effect on order.
		List<SettingDescriptor> sorted = list;
		sorted = sorted.OrderBy((SettingDescriptor descriptor) => descriptor.GetText(), new AppUtilities.NaturalStringComparer()).ToList();
		// Must be assigned before SubscribeToSettings, which walks this field rather than taking a
		// parameter.
		descriptors = sorted;
		// BuildIndex walks the sorted list. When two descriptors report the same index, the later
		// one in sorted order is the one the dictionary keeps.
		BuildIndex(sorted);
		// Runs last, so every descriptor is already in the list and the index before any
		// SettingChanged can reach OnSettingChanged through this catalog.
		SubscribeToSettings();
	}

	/// <summary>
	/// Static, so it needs no instance; it answers from the value alone and never looks at the
	/// descriptors list. It accepts thirty-three values: 0, 13–20, 61–68, 71–82 and 83–86. For
	/// example, 75 returns true and 70 returns false.
	/// </summary>
	public static bool IsSupportedId(int id)
	{
		// No two arms overlap, so their order doesn't change the result. Any value not listed,
		// including negatives and values above 86, falls through to false.
		return id switch
		{
			0 => true,
			13 or 14 or 15 or 16 or 17 or 18 or 19 or 20 => true,
			61 or 62 or 63 or 64 or 65 or 66 or 67 or 68 or 83 or 84 or 85 or 86 => true,
			71 or 72 or 73 or 74 or 75 or 76 or 77 or 78 or 79 or 80 or 81 or 82 => true,
			_ => false,
		};
	}

	/// <summary>
	/// Builds a fresh dictionary on each call, so calling it again drops the earlier entries.
	/// Duplicate indices don't throw, because assigning through the indexer overwrites the existing
	/// value.
	/// </summary>
	private void BuildIndex(List<SettingDescriptor> items)
	{
		SettingDescriptor descriptor = default(SettingDescriptor);
		this.descriptorsById = new Dictionary<SettingId, SettingDescriptor>();
		foreach (SettingDescriptor item in items)
		{
			descriptor = item;
			// The int from GetIndex() is cast to SettingId without any range check, so a value
			// with no named enum member still becomes a key.
			this.descriptorsById[(SettingId)descriptor.GetIndex()] = descriptor;
		}
	}

	/// <summary>
	/// Has two lookup paths. For SettingId.None, it scans the sorted list for the first descriptor
	/// that matches scope and isGEN2 and whose index equals (int)SettingId.None. For any other id
	/// it reads the dictionary, and the scope argument is not used.
	/// </summary>
	public bool TryGetItem(SettingId id, out SettingDescriptor descriptor, SettingScope scope)
	{
		if (id == SettingId.None)
		{
			// FirstOrDefault returns the earliest match in text order. If nothing matches it gives
			// null, which makes the method return false.
			descriptor = descriptors.FirstOrDefault((SettingDescriptor candidate) => candidate.Matches(scope, settingsHandler.isGEN2) && candidate.GetIndex() == (int)id);
			return descriptor != null;
		}
		// Assigned here because an out parameter must be set on every path, including the one
		// where the dictionary is null and TryGetValue never runs.
		descriptor = null;
		// The && short-circuits: a null dictionary returns false and leaves descriptor null. A
		// missing key likewise returns false, because TryGetValue sets descriptor to null.
		return this.descriptorsById != null && this.descriptorsById.TryGetValue(id, out descriptor);
	}

	/// <summary>
	/// Attaches OnSettingChanged to each descriptor whose Setting is non-null; descriptors without
	/// a Setting never trigger catalog notifications. Each subscription holds a delegate that
	/// targets this catalog, so the setting keeps the catalog reachable while the subscription
	/// lasts.
	/// </summary>
	private void SubscribeToSettings()
	{
		SettingDescriptor descriptor = default(SettingDescriptor);
		foreach (SettingDescriptor item in descriptors)
		{
			descriptor = item;
			if (descriptor.Setting != null)
			{
				// If two descriptors return the same Setting object, that object gets two
				// subscriptions, and one change raises the catalog notification twice.
				descriptor.Setting.SettingChanged += OnSettingChanged;
			}
		}
	}

	/// <summary>
	/// Adds a handler without a lock. It reads the field, builds a combined delegate, and publishes
	/// it only if the field still holds the value it read. Example: thread A reads X; thread B
	/// installs X+b first; A's exchange then finds X+b, not X, so it returns X+b and A retries by
	/// combining onto X+b. Neither handler is lost. A null handler leaves the list unchanged,
	/// because Combine then returns the other operand.
	/// </summary>
	public void AddChangedHandler(EventHandler handler)
	{
		EventHandler current = this.changedHandlers;
		EventHandler expected;
		do
		{
			expected = current;
			// Delegates are immutable, so Combine builds a new instance, and any reader still
			// holding the old value keeps a consistent list.
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			// Returns the value the field held before the exchange. Equality with expected
			// therefore means the swap happened and the loop can stop.
			current = Interlocked.CompareExchange(ref this.changedHandlers, updated, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Uses the same retry loop as AddChangedHandler, but with Delegate.Remove, which drops the
	/// last occurrence of the handler. Removing a handler that isn't present returns the original
	/// delegate, and the exchange still completes. Removing the only remaining handler sets the
	/// field to null.
	/// </summary>
	public void RemoveChangedHandler(EventHandler handler)
	{
		EventHandler current = this.changedHandlers;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref this.changedHandlers, updated, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Raises the catalog notification with this catalog as sender and EventArgs.Empty. With no
	/// subscribers the field is null and nothing runs.
	/// </summary>
	private void OnChanged()
	{
		// The ?. operator reads the field once, so a concurrent removal between the check and the
		// call can't cause a null invocation. Handlers run synchronously on the calling thread.
		this.changedHandlers?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Re-filters on every call and returns a new list, so callers can add to or remove from it
	/// without touching the catalog. The descriptors inside are the same shared objects. isGEN2 is
	/// read during the call, once for each descriptor tested.
	/// </summary>
	public List<SettingDescriptor> GetItemsByScope(SettingScope scope)
	{
		return descriptors.Where((SettingDescriptor descriptor) => descriptor.Matches(scope, this.settingsHandler.isGEN2)).ToList();
	}

	/// <summary>
	/// Applies three replacements in sequence, and each Replace sees the output of the one before
	/// it. Reordering them can therefore change the result when a replacement produces text that a
	/// later pattern matches. Uses no instance state, and a null text throws
	/// NullReferenceException.
	/// </summary>
	public static string NormalizeSeparators(string text)
	{
		return text.Replace(StringLookup.GetString(-766168589), StringLookup.GetString(-766168679)).Replace(StringLookup.GetString(-766168682), StringLookup.GetString(-766168644)).Replace(StringLookup.GetString(-766168502), StringLookup.GetString(-766168496));
	}

	/// <summary>
	/// Ignores the sender and args from the setting and raises one catalog-level notification.
	/// Subscribers learn that something changed, but not which setting.
	/// </summary>
	private void OnSettingChanged(object sender, EventArgs args)
	{
		OnChanged();
	}
}
