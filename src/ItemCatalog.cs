/*
 * Holds a set of catalog items loaded at construction and answers exact lookups by name and ranked
 * searches by substring. AddItem writes to both the ordered list and the name index, so the two
 * agree as long as every addition goes through it. Search scans the list rather than the index and
 * puts prefix matches ahead of other substring matches.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps items in insertion order in a list, plus a case-insensitive index by name for exact
/// lookups.
/// </summary>
public sealed class ItemCatalog
{
    /// <summary>
    /// Sets the order for GetItems and Search, and keeps every added item, including ones whose
    /// names repeat.
    /// </summary>
    private readonly List<CatalogItem> items;

    private readonly Dictionary<string, CatalogItem> itemsByName;

    public ItemCatalog()
    {
        items = new List<CatalogItem>();
        // Keys compare ordinally and ignore case, so "Abc" and "ABC" map to the same entry.
        itemsByName = new Dictionary<string, CatalogItem>(StringComparer.OrdinalIgnoreCase);
        // Runs last because AddItem needs both collections to exist.
        LoadDefaults();
    }

    public IReadOnlyList<CatalogItem> GetItems()
    {
        // Returns the live list through a read-only interface, so later additions show up in it.
        return items;
    }

    public void AddItem(CatalogItem e)
    {
        items.Add(e);
        // The indexer overwrites instead of throwing on a duplicate name. The index then keeps the
        // last item with that name while the list keeps all of them. A null name throws.
        itemsByName[e.GetName()] = e;
    }

    public CatalogItem FindByName(string e)
    {
        // A missing name leaves value at the type's default, so the caller gets that default
        // rather than an exception. A null argument throws.
        itemsByName.TryGetValue(e, out var value);
        return value;
    }

    public List<CatalogItem> Search(string e)
    {
        // A null or empty query returns a new copy of the whole list in insertion order.
        if (string.IsNullOrEmpty(e))
        {
            return new List<CatalogItem>(items);
        }
        List<CatalogItem> list = new List<CatalogItem>();
        List<CatalogItem> list2 = new List<CatalogItem>();
        foreach (CatalogItem item in items)
        {
            // Prefix matches go to the first list. The else-if puts each item in at most one list,
            // so no item appears twice.
            if (item.GetName().StartsWith(e, StringComparison.OrdinalIgnoreCase))
            {
                list.Add(item);
            }
            else if (item.GetName().IndexOf(e, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                list2.Add(item);
            }
        }
        // Example: query "ab" over "xab", "abc", "dab" gives "abc" first, then "xab" and "dab" in
        // insertion order.
        list.AddRange(list2);
        return list;
    }

    private void LoadDefaults()
    {
        // Each of the twenty-two entries is built from four strings fetched by key from
        // StringLookup. The order here is the catalog's insertion order, and through AddItem it
        // decides which item the index keeps for a repeated name.
        AddItem(new CatalogItem(StringLookup.GetString(-766032139), StringLookup.GetString(-766034297), StringLookup.GetString(-766034271), StringLookup.GetString(-766034100)));
        AddItem(new CatalogItem(StringLookup.GetString(-766034049), StringLookup.GetString(-766034167), StringLookup.GetString(-766034132), StringLookup.GetString(-766034126)));
        AddItem(new CatalogItem(StringLookup.GetString(-766034042), StringLookup.GetString(-766034027), StringLookup.GetString(-766050230), StringLookup.GetString(-766050199)));
        AddItem(new CatalogItem(StringLookup.GetString(-766032322), StringLookup.GetString(-766050056), StringLookup.GetString(-766050162), StringLookup.GetString(-766050158)));
        AddItem(new CatalogItem(StringLookup.GetString(-766032175), StringLookup.GetString(-766049970), StringLookup.GetString(-766049941), StringLookup.GetString(-766049934)));
        AddItem(new CatalogItem(StringLookup.GetString(-766049986), StringLookup.GetString(-766049847), StringLookup.GetString(-766049822), StringLookup.GetString(-766049912)));
        AddItem(new CatalogItem(StringLookup.GetString(-766049728), StringLookup.GetString(-766049701), StringLookup.GetString(-766049677), StringLookup.GetString(-766049768)));
        AddItem(new CatalogItem(StringLookup.GetString(-766032004), StringLookup.GetString(-766049569), StringLookup.GetString(-766049542), StringLookup.GetString(-766049653)));
        AddItem(new CatalogItem(StringLookup.GetString(-766032208), StringLookup.GetString(-766049601), StringLookup.GetString(-766049446), StringLookup.GetString(-766049438)));
        AddItem(new CatalogItem(StringLookup.GetString(-766049514), StringLookup.GetString(-766049503), StringLookup.GetString(-766049342), StringLookup.GetString(-766049321)));
        AddItem(new CatalogItem(StringLookup.GetString(-766049379), StringLookup.GetString(-766049367), StringLookup.GetString(-766049216), StringLookup.GetString(-766049173)));
        AddItem(new CatalogItem(StringLookup.GetString(-766049257), StringLookup.GetString(-766049245), StringLookup.GetString(-766049061), StringLookup.GetString(-766049025)));
        AddItem(new CatalogItem(StringLookup.GetString(-766049109), StringLookup.GetString(-766049113), StringLookup.GetString(-766048944), StringLookup.GetString(-766048907)));
        AddItem(new CatalogItem(StringLookup.GetString(-766032249), StringLookup.GetString(-766048824), StringLookup.GetString(-766048801), StringLookup.GetString(-766048784)));
        AddItem(new CatalogItem(StringLookup.GetString(-766048879), StringLookup.GetString(-766048850), StringLookup.GetString(-766048844), StringLookup.GetString(-766048686)));
        AddItem(new CatalogItem(StringLookup.GetString(-766048768), StringLookup.GetString(-766048742), StringLookup.GetString(-766048709), StringLookup.GetString(-766048576)));
        AddItem(new CatalogItem(StringLookup.GetString(-766032342), StringLookup.GetString(-766048528), StringLookup.GetString(-766048639), StringLookup.GetString(-766048598)));
        AddItem(new CatalogItem(StringLookup.GetString(-766031228), StringLookup.GetString(-766048439), StringLookup.GetString(-766048406), StringLookup.GetString(-766048385)));
        AddItem(new CatalogItem(StringLookup.GetString(-766030100), StringLookup.GetString(-766048457), StringLookup.GetString(-766048286), StringLookup.GetString(-766048384)));
        AddItem(new CatalogItem(StringLookup.GetString(-766031024), StringLookup.GetString(-766031091), StringLookup.GetString(-766048145), StringLookup.GetString(-766048138)));
        AddItem(new CatalogItem(StringLookup.GetString(-766048231), StringLookup.GetString(-766048238), StringLookup.GetString(-766048206), StringLookup.GetString(-766048040)));
        AddItem(new CatalogItem(StringLookup.GetString(-766048011), StringLookup.GetString(-766048113), StringLookup.GetString(-766048112), StringLookup.GetString(-766048089)));
    }
}
