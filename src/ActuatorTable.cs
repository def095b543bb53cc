/*
 * Holds a fixed catalogue of actuator entries and looks up a code's name or description. Each
 * entry pairs a name and a description with a numeric code and an operand kind. The constructor
 * fills Entries in a set order, and GetName and GetDescription scan that list from the start, so
 * when a code appears more than once the earliest entry decides the answer. Names and descriptions
 * come from StringLookup by numeric id rather than being written inline. Neither lookup reads the
 * operand kind stored on each entry, so callers that need it must read Entries directly.
 */
using System.Collections.Generic;
using System.Text;

public sealed partial class ActuatorTable
{
    /// <summary>
    /// This list is public and mutable, so entries added after construction are searched too, but
    /// only after the built-in ones. Removing or reordering items changes which duplicate a lookup
    /// finds, because both lookups return the first match.
    /// </summary>
    public List<ActuatorEntry> Entries = new List<ActuatorEntry>();

    /// <summary>
    /// Fills the table in one fixed order, and that order is part of the behavior because lookups
    /// stop at the first entry with a matching code. Most entries carry a Float operand. Several
    /// codes are listed twice, once as U8 and once as Float, and most OnOff entries are grouped
    /// further down.
    /// </summary>
    public ActuatorTable()
    {
        // Code 0 with OperandKind.None is the only built-in entry with no operand, and its
        // description is empty, so GetDescription(0) returns the same empty string as an unknown
        // code.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052996), string.Empty, 0, OperandKind.None));
        // This line and the next both use code 1, with different name ids and empty descriptions.
        // GetName(1) returns this Float entry's name, and the U8 entry below can only be reached
        // through Entries.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766053109), string.Empty, 1, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766053100), string.Empty, 1, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052919), StringLookup.GetString(-766052910), 112, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052896), StringLookup.GetString(-766052873), 123, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052989), StringLookup.GetString(-766052950), 124, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052954), StringLookup.GetString(-766052787), 125, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052775), StringLookup.GetString(-766052767), 111, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052740), StringLookup.GetString(-766052857), 235, OperandKind.Float));
        // Code 232 here and code 231 below pass the same description id to StringLookup.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052823), StringLookup.GetString(-766052657), 232, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052646), StringLookup.GetString(-766052615), 153, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052617), StringLookup.GetString(-766052689), 155, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052673), StringLookup.GetString(-766052657), 231, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052512), StringLookup.GetString(-766052594), 156, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052581), StringLookup.GetString(-766052551), 233, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052403), StringLookup.GetString(-766052373), 234, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052353), StringLookup.GetString(-766052452), 158, OperandKind.Float));
        // Code 121 is listed as Float and then U8 under different name ids but the same
        // description id, so GetName(121) gives this Float entry's name and never the next line's.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052436), StringLookup.GetString(-766052283), 121, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052257), StringLookup.GetString(-766052283), 121, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052344), StringLookup.GetString(-766052335), 162, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052305), StringLookup.GetString(-766052130), 237, OperandKind.Float));
        // Code 160 appears twice with identical name and description ids, differing only in
        // operand kind. Lookups return the same text either way, and the Float entry is found
        // first.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052118), StringLookup.GetString(-766052215), 160, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052118), StringLookup.GetString(-766052215), 160, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052199), StringLookup.GetString(-766052163), 202, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052018), StringLookup.GetString(-766052000), 201, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051983), StringLookup.GetString(-766052075), 206, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766052058), StringLookup.GetString(-766051880), 205, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051863), StringLookup.GetString(-766051967), 204, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051950), StringLookup.GetString(-766051768), 203, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051751), StringLookup.GetString(-766051732), 130, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051720), StringLookup.GetString(-766051829), 131, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051833), StringLookup.GetString(-766051798), 132, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051802), StringLookup.GetString(-766051639), 133, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051643), StringLookup.GetString(-766051608), 134, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051612), StringLookup.GetString(-766051593), 135, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051709), StringLookup.GetString(-766051690), 136, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051678), StringLookup.GetString(-766051659), 137, OperandKind.Float));
        // Code 166 follows the same pattern as 160: identical ids, with Float first.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051519), StringLookup.GetString(-766051458), 166, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051519), StringLookup.GetString(-766051458), 166, OperandKind.U8));
        // Code 113 appears here as U8 and again further down as Float, with other name and
        // description ids. Because this entry comes first, both GetName(113) and
        // GetDescription(113) answer from it, and no lookup ever returns the later Float entry.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051571), StringLookup.GetString(-766051527), 113, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051382), StringLookup.GetString(-766051350), 150, OperandKind.Float));
        // Code 154 uses one name id for both its U8 and Float entries, but the description ids
        // differ. GetDescription(154) returns this U8 entry's description, so swapping these two
        // lines would change the answer.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051335), StringLookup.GetString(-766051426), 154, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051335), StringLookup.GetString(-766051411), 154, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051396), StringLookup.GetString(-766051224), 113, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051208), StringLookup.GetString(-766051309), 114, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051281), StringLookup.GetString(-766051110), 127, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051114), StringLookup.GetString(-766051198), 164, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051181), StringLookup.GetString(-766051148), 163, OperandKind.Float));
        // Codes 151 and 152 are each a Float and U8 pair with identical ids, with Float first.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051008), StringLookup.GetString(-766050964), 151, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051008), StringLookup.GetString(-766050964), 151, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050947), StringLookup.GetString(-766051047), 152, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050947), StringLookup.GetString(-766051047), 152, OperandKind.U8));
        // Code 165 reverses the usual order, listing U8 before Float with identical ids. The
        // returned text is the same, but the first matching row is the U8 one.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051030), StringLookup.GetString(-766051023), 165, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766051030), StringLookup.GetString(-766051023), 165, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050879), StringLookup.GetString(-766050844), 115, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050827), StringLookup.GetString(-766050904), 116, OperandKind.Float));
        // Code 103 follows the pattern of 154: the same name id and different description ids,
        // with the U8 entry first, so both lookups use it.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050887), StringLookup.GetString(-766050748), 103, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050887), StringLookup.GetString(-766050733), 103, OperandKind.Float));
        // Code 122 is another Float and U8 pair with identical ids.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050718), StringLookup.GetString(-766050790), 122, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050718), StringLookup.GetString(-766050790), 122, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050796), StringLookup.GetString(-766050753), 101, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050611), StringLookup.GetString(-766050584), 102, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050586), StringLookup.GetString(-766050687), 94, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050657), StringLookup.GetString(-766050630), 95, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050488), StringLookup.GetString(-766050477), 96, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050463), StringLookup.GetString(-766050548), 97, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050534), StringLookup.GetString(-766050523), 98, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050509), StringLookup.GetString(-766050338), 99, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050324), StringLookup.GetString(-766050317), 100, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050419), StringLookup.GetString(-766050376), 147, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766050377), StringLookup.GetString(-766066592), 145, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066562), StringLookup.GetString(-766066632), 146, OperandKind.Float));
        // Codes 117, 118 and 144 each appear as consecutive Float and U8 pairs with identical ids.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066637), StringLookup.GetString(-766066479), 117, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066637), StringLookup.GetString(-766066479), 117, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066462), StringLookup.GetString(-766066560), 118, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066462), StringLookup.GetString(-766066560), 118, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066543), StringLookup.GetString(-766066497), 144, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066543), StringLookup.GetString(-766066497), 144, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066368), StringLookup.GetString(-766066324), 120, OperandKind.Float));
        // The OnOff entries start here. Code 228 is followed by a Float entry for 161, so the
        // OnOff codes are not contiguous in the list.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066310), StringLookup.GetString(-766088011), 228, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066388), StringLookup.GetString(-766066379), 161, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066238), StringLookup.GetString(-766066194), 225, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066177), StringLookup.GetString(-766066297), 222, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066284), StringLookup.GetString(-766066243), 223, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066102), StringLookup.GetString(-766066083), 227, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066071), StringLookup.GetString(-766066064), 220, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066163), StringLookup.GetString(-766066155), 221, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066142), StringLookup.GetString(-766066124), 226, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065984), StringLookup.GetString(-766065948), 224, OperandKind.OnOff));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065935), StringLookup.GetString(-766066046), 167, OperandKind.OnOff));
        // Codes 229 and 230 each appear as U8 then Float, with one name id and two description
        // ids, so their descriptions come from the U8 entries.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066032), StringLookup.GetString(-766066009), 229, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766066032), StringLookup.GetString(-766065994), 229, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065850), StringLookup.GetString(-766065811), 230, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065850), StringLookup.GetString(-766065796), 230, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065908), StringLookup.GetString(-766065863), 126, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065869), StringLookup.GetString(-766065712), 236, OperandKind.Float));
        // Code 159 uses different name ids for its Float and U8 entries but the same description
        // id, so GetName(159) returns the Float name.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065695), StringLookup.GetString(-766065768), 159, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065751), StringLookup.GetString(-766065768), 159, OperandKind.U8));
        // Code 119 is a Float and U8 pair with identical ids, with Float first.
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065600), StringLookup.GetString(-766065580), 119, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065600), StringLookup.GetString(-766065580), 119, OperandKind.U8));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065565), StringLookup.GetString(-766065634), 110, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065621), StringLookup.GetString(-766065610), 210, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065468), StringLookup.GetString(-766065425), 211, OperandKind.Float));
        this.Entries.Add(new ActuatorEntry(StringLookup.GetString(-766065411), StringLookup.GetString(-766065508), 212, OperandKind.Float));
    }
    /// <summary>
    /// Scans Entries in insertion order, so the cost grows with the table and the first entry with
    /// an equal Code wins. For example, GetName(121) stops at the Float entry for 121 before
    /// reaching its U8 twin.
    /// </summary>
    public string GetName(int code)
    {
        foreach (var item in this.Entries)
        {
            if (item.Code == code)
            {
                return item.Name;
            }
        }
        // When no code matches, the name comes from a fixed StringLookup id rather than from any
        // entry.
        return StringLookup.GetString(-766094640);
    }
    /// <summary>
    /// Uses the same first-match scan as GetName but returns the Description field. A miss yields
    /// string.Empty, which callers cannot tell apart from a matching entry whose description is
    /// empty, such as code 0 or code 1.
    /// </summary>
    public string GetDescription(int code)
    {
        foreach (var item in this.Entries)
        {
            if (item.Code == code)
            {
                return item.Description;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Holds the data for one table row. Its fields are public and writable, so a change made
    /// through Entries is seen by later lookups. Code is not unique across the table, and Kind
    /// tells which operand type a given row describes.
    /// </summary>
    public sealed class ActuatorEntry
    {
        public string Name;
        public string Description;
        public int Code;
        /// <summary>
        /// In the built-in rows this is None, Float, U8 or OnOff, and the lookups in this class
        /// ignore it.
        /// </summary>
        public OperandKind Kind;
        public ActuatorEntry(string name, string description, int code, OperandKind kind)
        {
            this.Name = name;
            this.Description = description;
            this.Code = code;
            this.Kind = kind;
        }
    }
}
