using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using main;

namespace CaltaVex
{
	/// <summary>
	/// Handles dynamic hiding of specific realtime page items
	/// </summary>
    public class RtItemHideHandler
    {
		/// <summary>
		/// Visibility of one realtime item is driven by one or more setting dependencies, each
		/// holding its own slot in multiDependencyList.
		/// </summary>
		ECURealtimeDataHandler rtDataHandler;
		int rtIndex;
		List<bool> multiDependencyList = new List<bool>();
        int multiDependencyCounter = 0;

		/// <summary>
		/// Item will be visible, if all dependencies are true. Else if any gets true, item become visible.
		/// </summary>
        public bool MatchAll = false;

		/// <summary>
		/// The index is the position of the item in the realtime data handler; it is read on every
		/// dependency event, not checked here.
		/// </summary>
		public RtItemHideHandler(ECURealtimeDataHandler _rtDataHandler, int _index)
        {
            rtDataHandler = _rtDataHandler;
			rtIndex = _index;	
		}

		/// <summary>
		/// Copies the params values into a list so all overloads share one handler shape.
		/// </summary>
		public void AddSettingDependency(ECUSetting ecuSett, params int[] noScaleValuesToCompare)
		{
			List<int> linkToValues = new List<int>();
			foreach (int val in noScaleValuesToCompare)
				linkToValues.Add(val);

			AddSettingDependency(ecuSett, linkToValues);
		}

		/// <summary>
		/// Adds one independent dependency per setting, each with the same compare values, so each
		/// setting gets its own slot.
		/// </summary>
		public void AddSettingDependency(List<ECUSetting> ecuSettings, params int[] noScaleValuesToCompare)
		{
			foreach (ECUSetting mySetting in ecuSettings)
			{
				AddSettingDependency(mySetting, noScaleValuesToCompare);
			}
		}

		public void AddSettingDependency(ECUSetting ecuSett, List<int> noScaleValuesToCompare)
		{
			// The slot index is captured by the handler closure, so slots must only ever be
			// appended, never removed or reordered.
			int listPos = multiDependencyCounter++;
			// A new slot starts false, so the item counts as not matching until the setting fires
			// SettingLoaded or SettingChanged.
			multiDependencyList.Add(false);
			EventHandler actHandler = (sender, e) =>
			{
				bool hide = false;
				// The comparison uses the raw unscaled value, so the compare values must be given
				// in that form, not as displayed values.
				if (noScaleValuesToCompare.Contains(ecuSett.ValueIntNoScaleNativeUnit))
				{
					multiDependencyList[listPos] = true;
				}
				else
				{
					multiDependencyList[listPos] = false;
				}

                // Despite its name, "hide" ends up true when the item should be shown. With
                // MatchAll every slot must be true; otherwise one true slot is enough. With no
                // slots it stays false.
                foreach (bool b in multiDependencyList)
                {
					if (MatchAll)
                    {
						hide = true;
						if (!b)
                        {
							hide = false;
							break; // no need to continue, item should be hidden
                        }
                    }
					else
                    {
						if (b) hide = true;
					}
				}

				// The result is inverted here: HideToUser is true when the dependencies did not
				// match.
				bool hideItem = !hide;
				// The availability update is only queued when HideToUser actually flips, so
				// repeated loads of the same value send nothing.
				if (rtDataHandler[rtIndex].HideToUser != hideItem) //only send update if item visiblitiy has changed
				{
					rtDataHandler[rtIndex].HideToUser = hideItem;
					rtDataHandler.QueSendItemAvailabilityUpdateEvent();
				}

				return;
			};

			// The same handler runs on both a user change and a load from the unit, so visibility
			// follows either path.
			ecuSett.SettingChanged += actHandler;
			ecuSett.SettingLoaded += actHandler;
        }
    }

    /// <summary>
    /// Removes or reinserts a navigation tree node depending on setting values and unit type. The
    /// page is shown when any dependency slot is true. Optional realtime groups can be linked so
    /// they are hidden along with the page.
    /// </summary>
    internal class TabPageHideHandler
    {
        TreeNode itemTreeNode;
        TreeNodeCollection masterTreeNode;
        List<bool> multiDependencyList = new List<bool>();
        int multiDependencyCounter = 0;
        /// <summary>
        /// ALL means no unit type restriction; AddVersionDependency replaces it with the given
        /// mask.
        /// </summary>
        ECUSettingsHandler.ECUTypes ShowForECUTypes = ECUSettingsHandler.ECUTypes.ALL; //by default show for all, but if someone specifies, the user needs to be initially hidden
        ECURealtimeDataHandler realtimeDataHandler = null;
        List<int> linkedRTHandlerGroups = new List<int>();

        /// <summary>
        /// The first overload uses the children of a parent node as the collection the page lives
        /// in; the second takes that collection directly.
        /// </summary>
        public TabPageHideHandler(TreeNode masterTreeNode_, TreeNode itemTreeNode_)
        {
            itemTreeNode = itemTreeNode_;
            masterTreeNode = masterTreeNode_.Nodes;
        }
		
        public TabPageHideHandler(TreeNodeCollection masterTreeNode_, TreeNode itemTreeNode_)
        {
            itemTreeNode = itemTreeNode_;
            masterTreeNode = masterTreeNode_;
        }

        public void AddSettingDependency(ECUSetting ecuSett, params int[] noScaleValuesToCompare)
        {
			List<int> linkToValues = new List<int>();
			foreach (int val in noScaleValuesToCompare)
				linkToValues.Add(val);

			AddSettingDependency(ecuSett, linkToValues);
		}

		public void AddSettingDependency(List<ECUSetting> ecuSettings, params int[] noScaleValuesToCompare)
		{
			foreach (ECUSetting mySetting in ecuSettings)
			{
				AddSettingDependency(mySetting, noScaleValuesToCompare);
			}
		}

        private bool CheckForECUTypeMatch(ECUSettingsHandler.ECUTypes showForECUTypes, ECUSettingsHandler settingsHandler)
        {
            // HasFlag is true when every bit of the current unit type is set in the mask. A type
            // value of zero therefore matches any mask.
            if (showForECUTypes.HasFlag(settingsHandler.ECUType))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Show or hide yTab_ based on ecuVersion, use like this for example: "yTab_HighPressPump.AddVersionDependency(main.settingsHandler.ecuVersion, ECUSettingsHandler.ECUTypes.MS3);"
        /// </summary>
        /// <param name="settHandler">settingsHandler.ecuVersion</param>
        /// <param name="showForECUTypes">bitmask of ECUTypes for which the page should be visible</param>
        public void AddVersionDependency(ECUSettingsHandler settHandler, ECUSettingsHandler.ECUTypes showForECUTypes)
        {
            // Each call appends another slot, and any single true slot shows the page. Two version
            // dependencies therefore combine as OR, not as a restriction.
            ShowForECUTypes = showForECUTypes;
            int listPos = multiDependencyCounter++;
            // The slot is filled from the current unit type at once, since VersionUpdated may
            // already have fired before this handler was attached.
            multiDependencyList.Add(CheckForECUTypeMatch(showForECUTypes, settHandler));
            settHandler.VersionUpdated += delegate (object a, EventArgs b)
            {
                multiDependencyList[listPos] = CheckForECUTypeMatch(showForECUTypes, settHandler);
                UpdatePageVisibility(itemTreeNode);
            };

            // Applies visibility right away so the page is removed when the current unit type does
            // not match.
            UpdatePageVisibility(itemTreeNode);
        }


        private int FindInsertPosition(TreeNode itemTreeNode)
        {
            // Nodes that are not TreeNodeExt get 0, so they can never fall strictly between two
            // neighbours and end up appended.
            int ownTreeNodeNr = 0; //first try to find AddedIndex in TreeNodeExt or use 0 (first in list)
            {
                TreeNodeExt Tnode = itemTreeNode as TreeNodeExt;
                if (Tnode != null)
                {
                    ownTreeNodeNr = Tnode.AddedIndex;
                }
            }

            // The loop stops at Count - 1 because each step also reads the next node. Example:
            // neighbour indices 2 and 5 with own index 3 give position i + 1. An own index equal
            // to a neighbour's index is never matched, because both comparisons are strict.
            for (int i = 0; i < masterTreeNode.Count - 1; i++) //search for correct position (where the next TabNode has a higher Nr)
            {
                TreeNodeExt thisNode = masterTreeNode[i] as TreeNodeExt;
                if (thisNode != null)
                {
                    TreeNodeExt nextNode = masterTreeNode[i + 1] as TreeNodeExt;
                    if (nextNode != null)
                    {
                        if (ownTreeNodeNr > thisNode.AddedIndex && nextNode.AddedIndex > ownTreeNodeNr) //found right place
                        {
                            return (i + 1);
                        }
                    }
                }
            }

            return masterTreeNode.Count; //found no position, so we add at the end
        }

        private void UpdatePageVisibility(TreeNode itemTreeNode)
        {
            // An empty list gives false, so a page with no dependencies is hidden on the first
            // update.
            bool show = multiDependencyList.Contains(true); //show if any value matches
            ShowHidePage(itemTreeNode, show);
            if ((linkedRTHandlerGroups.Count > 0) && (realtimeDataHandler != null))
            {
                foreach (int rtGroup in linkedRTHandlerGroups)
                {
                    // Linked realtime groups follow the page: they are hidden whenever the page is
                    // hidden.
                    realtimeDataHandler.SetGroupHide(rtGroup, !show);
                }
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();    //queues an event that will be executed when the datahandler thread runs next
            }
        }

        /// <summary>
        /// Add a realtimeDataHandler group which will by hided or shown as long as this page is shown or hided
        /// </summary>
        public void AddRTGroupLink(ECURealtimeDataHandler rtDataHandler, int rtGroup)
        {
            // Only one realtime handler is kept; a later call with a different handler replaces it
            // for all groups linked before.
            realtimeDataHandler = rtDataHandler;
            linkedRTHandlerGroups.Add(rtGroup);
        }

        private void ShowHidePage(TreeNode itemTreeNode, bool showPage)
        {
            // Removal and insertion are guarded by Contains, so calling this repeatedly with the
            // same state does not move or duplicate the node.
            if (masterTreeNode.Contains(itemTreeNode) && !showPage)
            {
                masterTreeNode.Remove(itemTreeNode);
            }
            if (!masterTreeNode.Contains(itemTreeNode) & showPage)
            {
                masterTreeNode.Insert(FindInsertPosition(itemTreeNode), itemTreeNode);
            }
        }

        public void AddSettingDependency(ECUSetting ecuSett, List<int> noScaleValuesToCompare)
        {
            // In show-all mode an extra always-true slot is added. Any one true slot shows the
            // page, so the page stays visible whatever the setting holds.
            if (Main.ShowAllSettings)
            { //show all pages if ShowAllPages = true
                multiDependencyCounter++;
                multiDependencyList.Add(true);
            }

            // The counter must advance together with every Add so that listPos equals the slot's
            // list index.
            int listPos = multiDependencyCounter++;
            multiDependencyList.Add(false);
            EventHandler actHandler = delegate (object sender, EventArgs e)
            {
                // There is no initial evaluation here; the slot and the page only update once the
                // setting fires SettingLoaded or SettingChanged.
                multiDependencyList[listPos] = noScaleValuesToCompare.Contains(ecuSett.ValueIntNoScaleNativeUnit);
                UpdatePageVisibility(itemTreeNode);
            };

            ecuSett.SettingChanged += actHandler;
            ecuSett.SettingLoaded += actHandler;
        }
    }
}
