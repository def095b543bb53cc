/*
 * Builds the analog-input branches of the Main form's settings tree. Most methods create a
 * SettingsPanelPage, insert it under a parent node with AddSettingsPage, and attach a
 * TabPageHideHandler that ties the node's visibility to either a setting's value or a set of ECU
 * types. The page's controls are not built at that point: they are built in the page's
 * CreatePageEvent, where an AutoFormGenerator receives one AddAINSensorPage call per input and is
 * then laid out with ArangeControls. GetAINPageName composes a per-input label from settings named
 * "<prefix> <number> ...". The single-input page variant recomputes that label whenever those
 * settings change. isSensorClassVisibleToUser is a standalone filter over sensor class numbers.
 */
using System;
using System.Reflection;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Windows.Forms;


namespace main
{
	public partial class Main : System.Windows.Forms.Form 
	{

	/// <summary>
	/// Groups TracMod inputs 1 to 8, all of the 0-5V input type, on one page. Its visibility is
	/// tied to "HaveCAN TracMod" holding one of the four listed values, the same set used by the
	/// TracMod temperature page and by the single-input page for TracMod prefixes.
	/// </summary>
	private void AddSettingsPage_TracModuleAIN(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		// The last constructor argument is a distinct number for each grouped page in this file.
		// The single-input pages and the AIN 1-2 temperature page share 137.
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("TracMod 0-5V inputs",this,"settings-inputs-ain_0_to_5v",130);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddSettingDependency(settingsHandler["HaveCAN TracMod"], new int[]{1,2,172,255});

		// Because this runs inside CreatePageEvent, the realtimeDataHandler lookups below happen
		// when the page is created, not when the tree is built.
		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			// Arguments in order: input number, input type, settings prefix, display title, no
			// extra setting (null), and the realtime index of that input's voltage channel. The
			// prefix is the same one that GetAINPageName joins with the number to form keys such
			// as "TracMod AIN 1 Name".
			AddAINSensorPage(AutoForm,1, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 1 voltage"].Index);		
			AddAINSensorPage(AutoForm,2, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 2 voltage"].Index);	
			AddAINSensorPage(AutoForm,3, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 3 voltage"].Index);		
			AddAINSensorPage(AutoForm,4, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 4 voltage"].Index);		
			AddAINSensorPage(AutoForm,5, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 5 voltage"].Index);		
			AddAINSensorPage(AutoForm,6, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 6 voltage"].Index);		
			AddAINSensorPage(AutoForm,7, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 7 voltage"].Index);	
			AddAINSensorPage(AutoForm,8, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TracMod AIN", "TracMod AIN",null, realtimeDataHandler["TracMod Ain 8 voltage"].Index);		
			
			// Called once after every sensor has been added, so the layout covers all of the
			// inputs.
			AutoForm.ArangeControls();
		});
	}


	/// <summary>
	/// User AIN 5 to 8 page. The ECU-type flags are combined with bitwise OR, so a match on any one
	/// of PRO, RACE or SPORT satisfies the dependency.
	/// </summary>
	private void AddSettingsPage_ProAIN5t8(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN 5-8 (0-5V)",this,"settings-inputs-ain_0_to_5v",131);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT);

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			AddAINSensorPage(AutoForm,5, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN5 input voltage"].Index);
			AddAINSensorPage(AutoForm,6, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN6 input voltage"].Index);
			AddAINSensorPage(AutoForm,7, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN7 input voltage"].Index);
			AddAINSensorPage(AutoForm,8, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN8 input voltage"].Index);	
			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// Single-input page for the analog input on the TPS pin. It uses input number 1 under the "TPS
	/// AIN" prefix and depends on "TPS Used" being 1.
	/// </summary>
	private void AddSettingsPage_TPSAIN(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN on TPS input",this,"settings-inputs-ain_on_tps_input",170);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddSettingDependency(settingsHandler["TPS Used"], new int[]{1});

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			AddAINSensorPage(AutoForm,1, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TPS AIN", "AIN on TPS input",null, realtimeDataHandler["TPS input voltage"].Index);		
	
			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// User AIN 9 to 12 page, tied to the PRO ECU type only.
	/// </summary>
	private void AddSettingsPage_ProAIN9t12(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN 9-12 (0-5V)",this,"settings-inputs-ain_0_to_5v",132);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO);

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			AddAINSensorPage(AutoForm,9, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN9 input voltage"].Index);
			AddAINSensorPage(AutoForm,10, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN10 input voltage"].Index);
			AddAINSensorPage(AutoForm,11, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN11 input voltage"].Index);
			AddAINSensorPage(AutoForm,12, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN12 input voltage"].Index);		
	
			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// User AIN 13 to 18 page, tied to the PRO ECU type only. At six inputs it is the largest
	/// user-input group on one page.
	/// </summary>
	private void AddSettingsPage_ProAIN13t18(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN 13-18 (0-5V)",this,"settings-inputs-ain_0_to_5v",133);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO);

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			AddAINSensorPage(AutoForm,13, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN13 input voltage"].Index);
			AddAINSensorPage(AutoForm,14, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN14 input voltage"].Index);
			AddAINSensorPage(AutoForm,15, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN15 input voltage"].Index);
			AddAINSensorPage(AutoForm,16, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN16 input voltage"].Index);	
			AddAINSensorPage(AutoForm,17, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN17 input voltage"].Index);
			AddAINSensorPage(AutoForm,18, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN18 input voltage"].Index);
		
	
			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// User AIN 19 to 22 page. Unlike the other user groups it passes WIRED_TEMP and uses the
	/// temperature icon, while still reading each input's voltage channel.
	/// </summary>
	private void AddSettingsPage_ProAIN19t22(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN 19-22 (Temperature)",this,"settings-inputs-ain_temperature",134);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO);

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);			
			
			AddAINSensorPage(AutoForm,19, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN19 input voltage"].Index);
			AddAINSensorPage(AutoForm,20, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN20 input voltage"].Index);
			AddAINSensorPage(AutoForm,21, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN21 input voltage"].Index);
			AddAINSensorPage(AutoForm,22, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "USERAIN", "User AIN",null, realtimeDataHandler["USER AIN22 input voltage"].Index);
						
			AutoForm.ArangeControls();		
		});
	}

	/// <summary>
	/// TracMod temperature inputs 1 to 4. It passes an empty icon string and a realtime index of 0
	/// for every input, so no voltage channel is looked up here.
	/// </summary>
	private void AddSettingsPage_TracModuleTemp(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("TracMod temp inputs",this,"",135);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddSettingDependency(settingsHandler["HaveCAN TracMod"], new int[]{1,2,172,255});

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			AddAINSensorPage(AutoForm,1, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "TracMod Temp", "TracMod temperature input",null, 0);		
			AddAINSensorPage(AutoForm,2, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "TracMod Temp", "TracMod temperature input",null, 0);	
			AddAINSensorPage(AutoForm,3, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "TracMod Temp", "TracMod temperature input",null, 0);		
			AddAINSensorPage(AutoForm,4, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "TracMod Temp", "TracMod temperature input",null, 0);		
	
			AutoForm.ArangeControls();
		});
	}


	/// <summary>
	/// E-throttle module inputs 1 to 4, tied to "HaveCAN DBW1" with the same four values used for
	/// TracMod.
	/// </summary>
	private void AddSettingsPage_CANDBWAIN(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("CAN E-Throttle Module inputs",this,"settings-inputs-ain_0_to_5v",136);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		tabHideHandlerTab.AddSettingDependency(settingsHandler["HaveCAN DBW1"], new int[]{1,2,172,255});

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			// The group box is added before the four sensors, so they are placed after this
			// heading.
			AutoForm.AddGroupBox("CAN DWM Module Analog inputs");

			AddAINSensorPage(AutoForm,1, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "EThrottleModAIN", "E-Throttle Module AIN",null,realtimeDataHandler["E-throttle Mod AIN1 voltage"].Index);		
			AddAINSensorPage(AutoForm,2, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "EThrottleModAIN", "E-Throttle Module AIN",null,realtimeDataHandler["E-throttle Mod AIN2 voltage"].Index);		
			AddAINSensorPage(AutoForm,3, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "EThrottleModAIN", "E-Throttle Module AIN",null,realtimeDataHandler["E-throttle Mod AIN3 voltage"].Index);		
			AddAINSensorPage(AutoForm,4, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "EThrottleModAIN", "E-Throttle Module AIN",null,realtimeDataHandler["E-throttle Mod AIN4 voltage"].Index);		
				
			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// Returns pageName, followed in parentheses by the user-given Name if one is set, or else by
	/// the short name of the configured Class. For example, with "User AIN", "USERAIN" and 5, a
	/// "USERAIN 5 Name" of "Oil" gives "User AIN (Oil)". The Name and Class settings are
	/// dereferenced without a null check, so both must exist for the given prefix and number.
	/// </summary>
	private string GetAINPageName(string pageName, string settingsPrefix, int inputNumber)
	{
		string newPageText = pageName;
	
		// A non-empty Name wins outright, and the Class is not consulted at all.
		if(settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" Name"].ValueString != "") 
		{
			newPageText += " ("+settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" Name"].ValueString+")";
		} 
		else if ((settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" UseInputAsDIN Enable"] == null) ||  settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" UseInputAsDIN Enable"].ValueIntNoScaleNativeUnit != 2)
		{
			// Reached only when no Name is set and the "UseInputAsDIN Enable" setting is either
			// absent or has a raw value other than 2. When that value is 2, the plain pageName is
			// returned. The raw Class value is mapped to a short name by AINFunctionsHandler.
			string inputType = AINFunctionsHandler.GetShortNameFromIndex(settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" Class"].ValueIntNoScaleNativeUnit);

			// An empty short name means nothing is appended, so the label stays as pageName alone.
			if(inputType != "")
			{
				newPageText += " ("+inputType+")";
			}
		}

		return newPageText;
	}

	/// <summary>
	/// Creates one page for a single input, labelled by GetAINPageName and given an icon that
	/// follows inputType. It then adds a visibility dependency chosen by the prefix, and keeps the
	/// label current as the input's settings change. A prefix not matched below gets no dependency.
	/// Both raw and output realtime indices are passed on to the page builder.
	/// </summary>
	private void AddSettingsPage_AINPageNEWNEWNEW(System.Windows.Forms.TreeNode treeNodeParent, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes inputType, string pageName, string settingsPrefix, int inputNumber, string pageTitle, int rawValueRTIndex, int outputValueRTIndex)
	{
		string pageIconString = inputType == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP ? "settings-inputs-ain_temperature" : "settings-inputs-ain_0_to_5v";
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage(GetAINPageName(pageName,settingsPrefix,inputNumber),this,pageIconString,137);
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);

		// differing dependancies depending on the prefix
		if(settingsPrefix == "USERAIN")
		{
			// For USERAIN the ECU types depend on the input number. Inputs 1 and 2 allow the
			// widest set, 3 and 4 get no dependency, 5 to 8 allow PRO, RACE, SPORT and GEN2_RACE,
			// and every other number, including 9 and above, allows only PRO and GEN2_RACE.
			switch (inputNumber)
			{
				case 1:
				case 2:
					tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.V1 | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.STREET | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE);
					break;

				case 3:
				case 4:
					// no dependancies! all
					break;

				case 5:
				case 6:
				case 7:
				case 8:
					tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE);
					break;

				default:
					tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE);
					break;
			}
		}
		else if(settingsPrefix == "CANTEMP" || settingsPrefix == "CANAIN")
		{
			// Both CAN input prefixes depend on "HaveCAN Input1". Its accepted values are 1, 172
			// and 255, which omits the 2 accepted by the TracMod and E-throttle dependencies.
			tabHideHandlerTab.AddSettingDependency(settingsHandler["HaveCAN Input1"], new int[]{1,172,255});
		}
		else if(settingsPrefix == "TracMod AIN" || settingsPrefix == "TracMod Temp")
		{
			tabHideHandlerTab.AddSettingDependency(settingsHandler["HaveCAN TracMod"], new int[]{1,2,172,255});
		}
		else if(settingsPrefix == "TPS AIN")
		{
			tabHideHandlerTab.AddSettingDependency(settingsHandler["TPS Used"], new int[]{1});
		}
		else if(settingsPrefix == "EThrottleModAIN")
		{
			tabHideHandlerTab.AddSettingDependency(settingsHandler["HaveCAN DBW1"], new int[]{1,2,172,255});
		}

		
		// A single handler is shared by up to three settings. It recomputes the label, stores it
		// in the node's Tag, copies it to the page's Name, and then asks UpdateTreeNodeName to
		// refresh the node. It captures this call's node, page and arguments, so each page
		// refreshes only its own label.
		EventHandler ainNameClassChanged = new System.EventHandler(delegate(object sender, EventArgs e)
		{
			thisNode.Tag = GetAINPageName(pageName, settingsPrefix, inputNumber);
			SettingsPage.Name = thisNode.Tag as string;
			UpdateTreeNodeName(thisNode);
		});

		// Name and Class changes both affect GetAINPageName's result, so each must trigger the
		// refresh.
		settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" Name"].SettingChanged += ainNameClassChanged;
		settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" Class"].SettingChanged += ainNameClassChanged;
		// Not every input has a DIN enable setting. It is subscribed only when present, which
		// matches the null check in GetAINPageName.
		if(settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" UseInputAsDIN Enable"] != null)
			settingsHandler[settingsPrefix+" "+inputNumber.ToString()+" UseInputAsDIN Enable"].SettingChanged += ainNameClassChanged;

		// This overload also receives the SettingsPage and both realtime indices, unlike the
		// grouped pages, which pass a single voltage index.
		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);

			AddAINSensorPage(AutoForm, SettingsPage, inputNumber, inputType,settingsPrefix,pageTitle,null,rawValueRTIndex,outputValueRTIndex);
	
			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// User AIN 1 and 2 as temperature inputs on one page. Each passes a "DIN PinFunc" setting (3
	/// and 4) as the extra argument, along with a realtime index of 0.
	/// </summary>
	private void AddSettingsPage_AINUser12Sensors(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN 1-2 (temperature)",this,"settings-inputs-ain_temperature",137);	
		TreeNode thisNode = AddSettingsPage(SettingsPage,treeNodeParent);
		
		CaltaVex.TabPageHideHandler tabHideHandlerTab = new CaltaVex.TabPageHideHandler(treeNodeParent, thisNode);
		// This is the same ECU set as the single-input case for USERAIN 1 and 2, minus GEN2_RACE.
		tabHideHandlerTab.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.V1 | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.STREET | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT);

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);
			
			AddAINSensorPage(AutoForm,1, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "USERAIN", "User AIN (temperature)",settingsHandler["DIN PinFunc 3"],0);
			AddAINSensorPage(AutoForm,2, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "USERAIN", "User AIN (temperature)",settingsHandler["DIN PinFunc 4"],0);

			AutoForm.ArangeControls();
		});
	}

	/// <summary>
	/// Returns false for class 0 and for the fifteen listed class numbers, and true for every other
	/// value, including negative ones. For example, 101 returns false and 104 returns true.
	/// </summary>
	private bool isSensorClassVisibleToUser(int sensorClass)
	{
		if(sensorClass == 101 ||
			sensorClass == 102 ||
			sensorClass == 120 ||
			sensorClass == 201 ||
			sensorClass == 202 ||
			sensorClass == 203 ||
			sensorClass == 204 ||
			sensorClass == 205 ||
			sensorClass == 206 ||
			sensorClass == 103 ||
			sensorClass == 117 ||
			sensorClass == 118 ||
			sensorClass == 119 ||		
			sensorClass == 229 ||
			sensorClass == 230)
			return false;

		if(sensorClass == 0)
			return false;

		return true;
	}

	/// <summary>
	/// User AIN 3 and 4 on one page, with no TabPageHideHandler attached. This matches the
	/// single-input variant, which adds no dependency for USERAIN 3 and 4.
	/// </summary>
	private void AddSettingsPage_AINUser34Sensors(System.Windows.Forms.TreeNode treeNodeParent)	
	{	
		CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("AIN 3-4 (0-5V)",this,"settings-inputs-ain_0_to_5v",138);	
		AddSettingsPage(SettingsPage,treeNodeParent);

		SettingsPage.CreatePageEvent += new System.EventHandler(delegate(object senderCreatePage, EventArgs egCreatePage)
		{
			CaltaVex.AutoFormGenerator AutoForm = new CaltaVex.AutoFormGenerator(SettingsPage);



			// Unlike the temperature pair, these inputs pass both a "DIN PinFunc" setting (5 and
			// 6) and their voltage channel's realtime index.
			AddAINSensorPage(AutoForm,3, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",settingsHandler["DIN PinFunc 5"], realtimeDataHandler["USER AIN3 input voltage"].Index);
			AddAINSensorPage(AutoForm,4, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V, "USERAIN", "User AIN",settingsHandler["DIN PinFunc 6"], realtimeDataHandler["USER AIN4 input voltage"].Index);

			AutoForm.ArangeControls();
		});
	}
}
}
