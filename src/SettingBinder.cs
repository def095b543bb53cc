/*
 * Shows or hides one tree node in a parent collection according to a set of visibility conditions.
 * Each condition can come from a setting value, a predicate on a setting, or the ECU type. Each
 * Bind call reserves its own slot in visibilityFlags, and its event handler rewrites only that
 * slot before recalculating. The node is shown while any slot is true. Showing inserts the node by
 * IndexedTreeNode order and can then re-sort the collection by text; hiding removes it. Registered
 * realtime groups are hidden and shown along with the node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Helpers;
#pragma warning disable CS0168

#pragma warning disable CS0618

internal sealed class SettingBinder
{
	/// <summary>
	/// Slot counter: each Bind call takes the current value as its own index into visibilityFlags
	/// and then increments it, so the counter matches the list length.
	/// </summary>
	private int nextIndex;

	private TreeNode node;

	private readonly bool sortOnInsert;

	private TreeNodeCollection parentNodes;

	private ECURealtimeDataHandler realtimeDataHandler;

	/// <summary>
	/// One flag per binding, OR-ed together; an empty list means the node is hidden.
	/// </summary>
	private List<bool> visibilityFlags = new List<bool>();

	private ECUSettingsHandler.ECUTypes ecuTypes = ECUSettingsHandler.ECUTypes.ALL;

	private List<int> realtimeGroups = new List<int>();

	public SettingBinder(TreeNode parent, TreeNode node, bool sortOnInsert = false)
	{
		this.node = node;
		this.sortOnInsert = sortOnInsert;
		parentNodes = parent.Nodes;
	}

	public SettingBinder(TreeNodeCollection parentNodes, TreeNode node)
	{
		this.node = node;
		this.parentNodes = parentNodes;
	}

	public void BindSettingToValues(ECUSetting setting, int[] values)
	{
		var list = new List<int>();
		foreach (var item in values)
		{
			list.Add(item);
		}
		BindSettingToValueList(setting, list);
	}

	public void BindSettingsToValues(List<ECUSetting> settings, int[] values)
	{
		foreach (var item in settings)
		{
			BindSettingToValues(item, values);
		}
	}

	/// <summary>
	/// HasFlag is true only when every bit of the handler's current ECU type is also set in types.
	/// </summary>
	private bool MatchesEcuType(ECUSettingsHandler.ECUTypes types, ECUSettingsHandler settingsHandler)
	{
		return types.HasFlag(settingsHandler.ECUType);
	}

	public void BindVersionUpdates(ECUSettingsHandler settingsHandler, ECUSettingsHandler.ECUTypes types)
	{
		ecuTypes = types;
		// The version handler re-evaluates the ECU type and rewrites just this slot.
		int num = nextIndex++;
		visibilityFlags.Add(MatchesEcuType(types, settingsHandler));
		settingsHandler.VersionUpdated += delegate
		{
			visibilityFlags[num] = MatchesEcuType(types, settingsHandler);
			UpdateVisibility(node);
		};
		// Applied at once, unlike the setting bindings, which stay false until their first
		// SettingChanged or SettingLoaded event.
		UpdateVisibility(node);
	}

	/// <summary>
	/// Places the node between the first adjacent pair of indexed siblings whose indexes bracket
	/// its own, using strict comparisons. Example: siblings indexed 1, 3, 5 and a node indexed 4
	/// give 2. An equal index, a non-indexed node (treated as 0), or no bracketing pair appends the
	/// node at the end.
	/// </summary>
	private int GetInsertIndex(TreeNode treeNode)
	{
		IndexedTreeNode indexedNode = null;
		int num = 0;
		if (treeNode is IndexedTreeNode val)
		{
			indexedNode = val;
			num = indexedNode.GetIndex();
		}
		for (int i = 0; i < parentNodes.Count - 1; i++)
		{
			if (parentNodes[i] is IndexedTreeNode val2 && parentNodes[i + 1] is IndexedTreeNode val3 && num > val2.GetIndex() && val3.GetIndex() > num)
			{
				return i + 1;
			}
		}
		return parentNodes.Count;
	}

	private void UpdateVisibility(TreeNode treeNode)
	{
		// Realtime groups get the inverse of show, then one availability update is queued for all
		// of them.
		bool show = visibilityFlags.Contains(true);
		SetNodeVisible(treeNode, show);
		if (realtimeGroups.Count <= 0 || realtimeDataHandler == null)
		{
			return;
		}
		foreach (int item in realtimeGroups)
		{
			realtimeDataHandler.SetGroupHide(item, !show);
		}
		realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
	}

	public void AddRealtimeGroup(ECURealtimeDataHandler handler, int group)
	{
		realtimeDataHandler = handler;
		realtimeGroups.Add(group);
	}

	private void SetNodeVisible(TreeNode treeNode, bool visible)
	{
		// At most one branch acts, so calling this repeatedly with the same value leaves the
		// collection unchanged.
		if (parentNodes.Contains(treeNode) && !visible)
		{
			parentNodes.Remove(treeNode);
		}
		if (!parentNodes.Contains(treeNode) && visible)
		{
			parentNodes.Insert(GetInsertIndex(treeNode), treeNode);
			if (sortOnInsert)
			{
				// Sorting by text overrides the position chosen by GetInsertIndex.
				SortNodes(parentNodes);
			}
		}
	}

	private void SortNodes(TreeNodeCollection nodes)
	{
		try
		{
			// The items are copied out before Clear so they can be re-added in natural-text order;
			// any exception is caught and not passed on.
			TreeNode[] array = nodes.Cast<TreeNode>().OrderBy((TreeNode x) => x.Text, new NaturalStringComparer())
				.ToArray();
			nodes.Clear();
			nodes.AddRange(array);
		}
		catch (Exception)
		{
		}
	}

	public void BindSettingToValueList(ECUSetting setting, List<int> values)
	{
		// When main.Main.ShowAllSettings is set, the binding counts as permanently true and no events are
		// attached, which shows the node whatever the setting holds.
		if (main.Main.ShowAllSettings)
		{
			nextIndex = nextIndex + 1;
			visibilityFlags.Add(item: true);
			return;
		}
		int num = nextIndex++;
		visibilityFlags.Add(item: false);
		EventHandler changeHandler = delegate
		{
			// Compared against the raw native-unit integer, not the scaled display value.
			visibilityFlags[num] = values.Contains(setting.ValueIntNoScaleNativeUnit);
			UpdateVisibility(node);
		};
		setting.SettingChanged += changeHandler;
		setting.SettingLoaded += changeHandler;
	}

	public void BindSettingToVersionPredicate(ECUSettingsHandler settingsHandler, ECUSetting setting, Func<ECUSetting, bool> predicate)
	{
		// Unlike BindSettingToPredicate, this predicate also runs again on every version update of
		// settingsHandler.
		if (main.Main.ShowAllSettings)
		{
			nextIndex = nextIndex + 1;
			visibilityFlags.Add(item: true);
			return;
		}
		int num = nextIndex++;
		visibilityFlags.Add(item: false);
		EventHandler changeHandler = delegate
		{
			visibilityFlags[num] = predicate(setting);
			UpdateVisibility(node);
		};
		settingsHandler.VersionUpdated += changeHandler;
		setting.SettingChanged += changeHandler;
		setting.SettingLoaded += changeHandler;
	}

	public void BindSettingToPredicate(ECUSetting setting, Func<ECUSetting, bool> predicate)
	{
		if (main.Main.ShowAllSettings)
		{
			nextIndex = nextIndex + 1;
			visibilityFlags.Add(item: true);
			return;
		}
		int num = nextIndex++;
		visibilityFlags.Add(item: false);
		EventHandler changeHandler = delegate
		{
			visibilityFlags[num] = predicate(setting);
			UpdateVisibility(node);
		};
		setting.SettingChanged += changeHandler;
		setting.SettingLoaded += changeHandler;
	}

	public void BindSettingsToPredicate(List<ECUSetting> settings, Func<ECUSetting, bool> predicate)
	{
		foreach (var item in settings)
		{
			BindSettingToPredicate(item, predicate);
		}
	}
}
