/*
 * Builds the channel settings page when the form loads. OnFormLoad creates a ChannelPageHandler
 * and gives it a SettingsLayout over Item. It then fills that layout across six groups with
 * captions, buttons, combo boxes, inputs, check boxes and two table panels, and binds each control
 * to a setting looked up in Owner.SettingsHandler by a name from StringLookup. Some controls are
 * kept on handler properties, while the rest live only in their layout rows. Finally it subscribes
 * the handler's ApplyModeLayout and RebuildGenerationLayout to selection commits, setting load and
 * change events, and the settings handler's loading and version events, then runs both once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class FormLayoutBuilder
    {
        /// <summary>
        /// Runs as the form's Load handler. Each call creates a new handler and a new
        /// SettingsLayout and subscribes again to every Owner.SettingsHandler event it touches, so
        /// it is meant to run once per form.
        /// </summary>
        internal void OnFormLoad(object sender, EventArgs e)
        {
            // The handler gets a back-reference to this builder through DataSource. Its
            // LayoutPanel is assigned before any row is built because CreateSettingPanel later
            // passes handler.LayoutPanel to each table panel.
            ChannelPageHandler handler = new ChannelPageHandler();
            handler.DataSource = this;
            handler.LayoutPanel = new SettingsLayout(Item);
            SettingsLayout layout = handler.LayoutPanel;

            // First group. The second group repeats this sequence of rows with its own setting ids
            // and row numbers, plus a two-line note label and two more count entries.
            layout.AddGroup(GetText(-766414578), false, false);
            // The caption and the tag button use the same row number, 17, just as the second
            // group's pair both use 27.
            handler.FirstCaption = CreateCaption(GetText(-766414574));
            layout.CreateOneLineControl(handler.FirstCaption, string.Empty, string.Empty, 17, Array.Empty<Control>());
            handler.FirstTagSource = CreateTagButton();
            layout.CreateOneLineControl(handler.FirstTagSource, string.Empty, string.Empty, 17, Array.Empty<Control>());
            // Only the tag button's Click is wired here; OnFirstTagChanged runs on the handler
            // each time the button is pressed.
            handler.FirstTagSource.Click += new EventHandler(handler.OnFirstTagChanged);

            // Each tuple is (text id, stored value, version id or 0). This box stores 0, 1 or 10.
            // The second group's CountSelector reuses the first two text ids for the same values 0
            // and 1.
            handler.LayoutSelector = CreateComboBox(-766000761, (-766414356, 0, 0), (-766414452, 1, 0), (-766414421, 10, 0));
            layout.CreateOneLineControl(handler.LayoutSelector, GetText(-766414412), string.Empty, 10, Array.Empty<Control>());

            // The row caption is looked up with the same id the combo box is bound to, so the
            // label shows the setting's name string.
            SettingComboBox2 modeSelector = CreateComboBox(-766000447, (-766414245, 0, 0), (-766414231, 1, 0));
            layout.CreateOneLineControl(modeSelector, GetText(-766000447), string.Empty, 10, Array.Empty<Control>());

            handler.ExtraFlagSelector = CreateComboBox(-766000714, (-766247476, 0, 0), (-766247467, 1, 0));
            layout.CreateOneLineControl(handler.ExtraFlagSelector, GetText(-766247429), string.Empty, 11, Array.Empty<Control>());

            EcuSettingInput firstLowInput = CreateInput(-766000540);
            // Unlike most rows, the low and high inputs pass a non-empty trailing text. The second
            // group's pair reuses both caption ids and both trailing ids, and differs only in
            // bound settings and row number.
            layout.CreateOneLineControl(firstLowInput, GetText(-766247548), GetText(-766247520), 1111, Array.Empty<Control>());
            EcuSettingInput firstHighInput = CreateInput(-766000622);
            layout.CreateOneLineControl(firstHighInput, GetText(-766247340), GetText(-766205634), 1111, Array.Empty<Control>());
            SettingCheckBox firstCheckBox = CreateCheckBox(-766414234);
            layout.CreateOneLineControl(firstCheckBox, GetText(-766414325), string.Empty, 11, Array.Empty<Control>());

            // EighthOption is kept on the handler because it feeds RebuildGenerationLayout below.
            handler.EighthOption = CreateComboBox(-766414142, (-766414314, 0, 0), (-766414279, 1, 0));
            layout.CreateOneLineControl(handler.EighthOption, GetText(-766414111), string.Empty, 12, Array.Empty<Control>());

            // The table panel gets its primary setting from this id. Its secondary setting,
            // realtime source and display options come from CreateSettingPanel.
            EcuSettingPanel firstTablePanel = CreateSettingPanel(handler, -766414177);
            // The last text passed here is looked up with the same id CreateSettingPanel uses as
            // the realtime-data key.
            layout.AddTableControl(firstTablePanel, GetText(-766414160), GetText(-766414009), GetText(-766088011), 13);

            layout.AddGroup(GetText(-766413971), false, false);
            handler.SecondCaption = CreateCaption(GetText(-766413966));
            layout.CreateOneLineControl(handler.SecondCaption, string.Empty, string.Empty, 27, Array.Empty<Control>());
            handler.SecondTagSource = CreateTagButton();
            layout.CreateOneLineControl(handler.SecondTagSource, string.Empty, string.Empty, 27, Array.Empty<Control>());
            handler.SecondTagSource.Click += new EventHandler(handler.OnSecondTagChanged);

            // Two lookups joined by Environment.NewLine produce one label spread over two lines.
            Label noteLabel = CreateCaption(GetText(-766414048) + Environment.NewLine + GetText(-766413843));
            layout.CreateOneLineControl(noteLabel, string.Empty, string.Empty, 25, Array.Empty<Control>());

            // Display order follows the tuple list, not the values. The entries appear as 0, 1, 3,
            // 4, 2, so picking the last entry stores 2.
            handler.CountSelector = CreateComboBox(-766000736, (-766414356, 0, 0), (-766414452, 1, 0), (-766413920, 3, 0), (-766413903, 4, 0), (-766052996, 2, 0));
            layout.CreateOneLineControl(handler.CountSelector, GetText(-766413734), string.Empty, 20, Array.Empty<Control>());

            SettingComboBox2 secondModeSelector = CreateComboBox(-766000374, (-766414245, 0, 0), (-766414231, 1, 0));
            layout.CreateOneLineControl(secondModeSelector, GetText(-766000374), string.Empty, 21, Array.Empty<Control>());

            handler.SubCountSelector = CreateComboBox(-766000385, (-766247476, 0, 0), (-766247467, 1, 0));
            layout.CreateOneLineControl(handler.SubCountSelector, GetText(-766247429), string.Empty, 211, Array.Empty<Control>());

            EcuSettingInput secondLowInput = CreateInput(-766000467);
            layout.CreateOneLineControl(secondLowInput, GetText(-766247548), GetText(-766247520), 1211, Array.Empty<Control>());
            EcuSettingInput secondHighInput = CreateInput(-766000293);
            layout.CreateOneLineControl(secondHighInput, GetText(-766247340), GetText(-766205634), 1211, Array.Empty<Control>());
            SettingCheckBox secondCheckBox = CreateCheckBox(-766413727);
            layout.CreateOneLineControl(secondCheckBox, GetText(-766413709), string.Empty, 22, Array.Empty<Control>());

            // EleventhOption mirrors EighthOption in the first group, with the same items and
            // caption but its own setting and row number.
            handler.EleventhOption = CreateComboBox(-766413794, (-766414314, 0, 0), (-766414279, 1, 0));
            layout.CreateOneLineControl(handler.EleventhOption, GetText(-766414111), string.Empty, 23, Array.Empty<Control>());

            EcuSettingPanel secondTablePanel = CreateSettingPanel(handler, -766413763);
            layout.AddTableControl(secondTablePanel, GetText(-766413602), GetText(-766414009), GetText(-766088011), 24);

            layout.AddGroup(GetText(-766413595), false, false);
            // FirstOption's list order is its display order. The values are neither sorted nor
            // contiguous: the first entries store 0, 1, 37, 120, 2. Entries with a non-zero third
            // field, such as value 120, get a Version parsed by CreateComboBox. Several entries
            // share one version id. The bound setting id is reused below for a SettingLoaded
            // subscription.
            handler.FirstOption = CreateComboBox(-766427037,
                (-766413685, 0, 0), (-766413655, 1, 0), (-766413636, 37, 0), (-766413497, 120, -766015100),
                (-766413444, 2, 0), (-766413564, 96, -766015702), (-766413536, 17, 0), (-766413514, 117, 0),
                (-766343997, 97, -766015702), (-766413318, 35, 0), (-766413410, 130, 0), (-766413238, 81, -766344579),
                (-766413192, 48, 0), (-766413292, 61, 0), (-766413120, 64, -766413170), (-766413158, 42, 0),
                (-766413126, 32, 0), (-766412966, 99, -766344852), (-766343551, 126, 0), (-766412954, 44, -766016214),
                (-766413039, 108, -766366570), (-766413024, 105, -766096019), (-766412857, 33, 0), (-766412832, 60, 0),
                (-766412926, 51, 0), (-766412893, 72, -766344579), (-766412727, 55, 0), (-766412717, 87, -766017115),
                (-766412699, 21, 0), (-766412769, 132, 0), (-766412598, 30, 0), (-766412564, 22, 0),
                (-766412658, 98, -766344852), (-766412625, 50, 0), (-766412476, 85, -766256989), (-766412536, 101, -766344852),
                (-766412523, 112, -766366570), (-766344828, 58, 0), (-766343681, 111, -766366570), (-766412483, 86, -766302084),
                (-766412328, 71, -766412298), (-766343565, 118, 0), (-766412414, 38, 0), (-766412382, 39, 0),
                (-766412223, 123, 0), (-766412182, 31, 0), (-766412284, 68, -766344289), (-766412251, 107, -766366570),
                (-766412082, 84, -766256989), (-766412053, 43, 0), (-766412149, 89, -766005057), (-766412127, 83, -766256989),
                (-766343844, 103, -766302084), (-766411964, 19, 0), (-766411927, 20, 0), (-766411913, 65, -766017064),
                (-766412003, 66, -766017064), (-766411997, 27, 0), (-766343892, 106, -766096019), (-766411830, 100, -766344852),
                (-766411823, 18, 0), (-766411784, 34, 0), (-766411892, 82, -766256989), (-766411853, 49, 0),
                (-766343621, 119, 0), (-766344540, 63, 0), (-766411684, 41, -766016214), (-766344345, 45, -766016214),
                (-766411655, 131, -766003586), (-766344224, 67, -766017064), (-766411769, 52, 0), (-766411740, 115, -765993504),
                (-766344780, 40, 0), (-766344596, 73, -766344579), (-766411570, 36, 0), (-766411540, 28, 0),
                (-766411629, 125, 0), (-766411592, 56, 0), (-766411409, 113, -766366570), (-766343589, 116, 0),
                (-766411518, 69, -766344913), (-766411477, 121, -766016056), (-766411466, 23, 0), (-766411294, 47, 0),
                (-766344394, 70, -766344913), (-766411362, 25, 0), (-766411344, 24, 0), (-766344711, 57, 0),
                (-766411171, 29, 0), (-766411148, 122, 0), (-766344006, 124, -766015100), (-766411235, 102, -766302084),
                (-766411230, 53, 0), (-766411068, 59, 0), (-766411125, 114, -765993504), (-766411105, 110, -766366570),
                (-766411099, 54, 0), (-766410918, 62, 0), (-766344175, 88, -766017115), (-766410896, 80, -766344579),
                (-766343838, 104, -766096019), (-766410991, 133, 0), (-766410970, 134, 0), (-766410805, 135, 0),
                (-766410800, 136, 0), (-766410779, 137, 0), (-766410870, 138, 0), (-766410849, 139, 0),
                (-766410844, 127, 0), (-766427063, 128, 0), (-766427042, 129, 0));
            // Added with AddOneLineControl, which takes no row number, unlike the
            // CreateOneLineControl rows around it.
            layout.AddOneLineControl(handler.FirstOption, GetText(-766427125), string.Empty, Array.Empty<Control>());

            // The values here (104, 112, 117, 129, 115, 139) also occur in FirstOption's list.
            // None of these entries carries a version.
            SettingComboBox2 subOptionSelector = CreateComboBox(-766426957,
                (-766427120, 0, 0), (-766427089, 1, 0), (-766427076, 104, 0), (-766426939, 112, 0),
                (-766426922, 117, 0), (-766426888, 129, 0), (-766427004, 115, 0), (-766426967, 139, 0));
            layout.CreateOneLineControl(subOptionSelector, GetText(-766426796), string.Empty, 31, Array.Empty<Control>());

            // Some text ids here also appear in FirstOption's list with a different value. For
            // example, the text stored as 130 in FirstOption is stored as 192 here. Others keep
            // their value: the text stored as 129 in subOptionSelector is 129 here too. The same
            // displayed text can therefore write different numbers depending on which box it is
            // picked in.
            handler.SecondOption = CreateComboBox(-766424711,
                (-766013126, 0, 0), (-766426778, 1, 0), (-766426854, 146, 0), (-766426664, 108, 0),
                (-766426642, 102, 0), (-766426738, 107, 0), (-766426702, 157, 0), (-766426504, 135, 0),
                (-766426618, 133, 0), (-766426566, 119, 0), (-766426421, 184, -766015100), (-766426387, 101, 0),
                (-766426377, 116, 0), (-766426466, 158, -766344913), (-766426440, 144, 0), (-766426280, 183, -766017115),
                (-766413410, 192, 0), (-766426261, 114, 0), (-766426366, 147, 0), (-766426322, 169, -766017115),
                (-766426314, 166, -766426121), (-766426237, 190, -766016056), (-766426195, 170, -766017115), (-766426042, 188, -766015100),
                (-766426003, 159, -766344579), (-766426103, 152, 0), (-766426093, 110, 0), (-766426055, 194, -766016056),
                (-766425920, 132, 0), (-766425900, 145, 0), (-766425883, 118, 0), (-766425870, 162, -766344579),
                (-766426888, 129, 0), (-766412717, 167, -766017115), (-766426939, 112, 0), (-766426922, 117, 0),
                (-766425969, 196, 0), (-766425953, 121, 0), (-766425947, 163, -766256989), (-766425780, 173, -766005057),
                (-766425762, 165, -766256989), (-766425739, 131, 0), (-766425835, 128, 0), (-766425655, 181, 0),
                (-766425601, 134, 0), (-766425691, 142, 0), (-766425528, 136, 0), (-766343844, 178, -766302084),
                (-766412003, 156, -766017064), (-766425518, 104, 0), (-766411830, 175, -766344852), (-766425477, 171, -766017115),
                (-766411853, 123, 0), (-766425556, 126, 0), (-766425552, 185, 0), (-766425402, 195, -766003586),
                (-766344376, 122, -766016214), (-766344345, 150, -766016214), (-766425357, 111, 0), (-766425431, 174, -766015702),
                (-766425423, 172, -766005057), (-766425251, 191, 0), (-766425218, 154, -766413170), (-766425341, 177, -766302084),
                (-766411477, 189, -766016056), (-766425304, 148, -766016214), (-766411230, 130, 0), (-766411068, 137, 0),
                (-766425289, 151, -766016214), (-766425127, 124, -766001832), (-766425116, 125, 0), (-766425213, 155, -766001832),
                (-766425196, 141, 0), (-766425179, 138, 0), (-766425015, 143, 0), (-766424996, 168, -766017115),
                (-766424992, 103, 0), (-766424969, 109, 0), (-766425062, 113, 0), (-766425025, 106, 0),
                (-766424894, 120, 0), (-766424880, 180, -765993504), (-766424833, 182, 0), (-766424943, 197, 0),
                (-766424921, 198, 0), (-766424755, 199, 0), (-766424749, 200, 0));
            // Uses the same caption id as subOptionSelector, so both rows show the same label.
            layout.CreateOneLineControl(handler.SecondOption, GetText(-766426796), string.Empty, 32, Array.Empty<Control>());

            EcuSettingInput limitInput = CreateInput(-766424803);
            layout.CreateOneLineControl(limitInput, GetText(-766424771), GetText(-766119314), 241, Array.Empty<Control>());
            EcuSettingInput firstExtraInput = CreateInput(-766424635);
            // All three extra inputs share row number 1000001. Only the third one passes a
            // trailing text.
            layout.CreateOneLineControl(firstExtraInput, GetText(-766424580), string.Empty, 1000001, Array.Empty<Control>());
            EcuSettingInput secondExtraInput = CreateInput(-766424703);
            layout.CreateOneLineControl(secondExtraInput, GetText(-766424648), string.Empty, 1000001, Array.Empty<Control>());
            EcuSettingInput thirdExtraInput = CreateInput(-766424499);
            layout.CreateOneLineControl(thirdExtraInput, GetText(-766424479), GetText(-766000775), 1000001, Array.Empty<Control>());
            // AnchorControl is an ordinary bound input. It is kept on the handler so the handler's
            // methods can reach it.
            handler.AnchorControl = CreateInput(-766424458);
            layout.CreateOneLineControl(handler.AnchorControl, GetText(-766424556), string.Empty, 35, Array.Empty<Control>());

            SettingComboBox2 switchSelector = CreateComboBox(-766424368, (-765986108, 0, 0), (-766424517, 1, 0));
            layout.CreateOneLineControl(switchSelector, GetText(-766424330), string.Empty, 12211, Array.Empty<Control>());

            // HeaderPanel starts hidden, with a fixed height of 22 that the tag buttons do not
            // set. It is added directly to Item's controls rather than through a layout row.
            handler.HeaderPanel = new AutoSizeButton
            {
                Visible = false,
                BackColor = Color.Transparent,
                Text = GetText(-766424432),
                Width = 140,
                Height = 22
            };
            Item.Controls.Add(handler.HeaderPanel);
            // The Click goes to this builder's OnResetClicked, not to a handler method.
            handler.HeaderPanel.Click += new EventHandler(OnResetClicked);
            // PositionTagLabel is registered as the layout's change callback, right after the
            // button that sits outside the layout rows is added.
            layout.AddChangedHandler(new EventHandler(handler.PositionTagLabel));

            // The two source selectors share one caption id and differ in bound setting, item
            // texts and row number.
            SettingComboBox2 firstSourceSelector = CreateComboBox(-766424233, (-766424409, 0, 0), (-766424245, 1, 0));
            layout.CreateOneLineControl(firstSourceSelector, GetText(-766424206), string.Empty, 123, Array.Empty<Control>());
            SettingComboBox2 secondSourceSelector = CreateComboBox(-766424105, (-766424292, 0, 0), (-766424264, 1, 0));
            layout.CreateOneLineControl(secondSourceSelector, GetText(-766424206), string.Empty, 111, Array.Empty<Control>());

            EcuSettingInput firstDelayInput = CreateInput(-766424080);
            layout.CreateOneLineControl(firstDelayInput, GetText(-766424167), string.Empty, 33, Array.Empty<Control>());
            EcuSettingInput secondDelayInput = CreateInput(-766424150);
            layout.CreateOneLineControl(secondDelayInput, GetText(-766423990), string.Empty, 34, Array.Empty<Control>());

            // Fourth group. EnableSelector, FourthOption and FifthOption are kept on the handler
            // because they feed ApplyModeLayout below.
            layout.AddGroup(GetText(-766423970), false, false);
            SettingComboBox2 typeSelector = CreateComboBox(-766423914, (-766160180, 0, 0), (-766423939, 1, 0), (-766423862, 2, 0));
            layout.CreateOneLineControl(typeSelector, GetText(-766423743), string.Empty, 40, Array.Empty<Control>());

            handler.EnableSelector = CreateComboBox(-766423800, (-766423700, 0, 0), (-766258239, 1, 0));
            layout.CreateOneLineControl(handler.EnableSelector, GetText(-766423970), string.Empty, 99001, Array.Empty<Control>());

            // FourthOption displays its entries in the order 0, 3, 5, 1, 2, 4, 6, so list position
            // and stored value differ from the second entry onward.
            handler.FourthOption = CreateComboBox(-766423551,
                (-766423700, 0, 0), (-766423791, 3, 0), (-766423756, 5, 0), (-766423557, 1, 0),
                (-766423652, 2, 0), (-766423478, 4, 0), (-766423466, 6, 0));
            layout.CreateOneLineControl(handler.FourthOption, GetText(-766423518), string.Empty, 99101, Array.Empty<Control>());

            EcuSettingInput rangeInput = CreateInput(-766423345);
            layout.CreateOneLineControl(rangeInput, GetText(-766423327), GetText(-766423409), 99102, Array.Empty<Control>());
            EcuSettingInput lowerLimitInput = CreateInput(-766017068);
            // The lower and upper limit inputs share a trailing text id and row number, and differ
            // only in bound setting and caption.
            layout.CreateOneLineControl(lowerLimitInput, GetText(-766423382), GetText(-766423230), 99104, Array.Empty<Control>());
            EcuSettingInput upperLimitInput = CreateInput(-766017151);
            layout.CreateOneLineControl(upperLimitInput, GetText(-766423186), GetText(-766423230), 99104, Array.Empty<Control>());

            // Both polarity selectors have identical item lists. Only FifthOption is kept on the
            // handler and wired to ApplyModeLayout.
            SettingComboBox2 firstPolaritySelector = CreateComboBox(-766423250, (-766423291, 0, 0), (-766299448, 1, 0));
            layout.CreateOneLineControl(firstPolaritySelector, GetText(-766423088), string.Empty, 99101, Array.Empty<Control>());
            handler.FifthOption = CreateComboBox(-766423056, (-766423291, 0, 0), (-766299448, 1, 0));
            layout.CreateOneLineControl(handler.FifthOption, GetText(-766423121), string.Empty, 99101, Array.Empty<Control>());

            EcuSettingInput firstThresholdInput = CreateInput(-766422968);
            layout.CreateOneLineControl(firstThresholdInput, GetText(-766422940), GetText(-766423029), 99103, Array.Empty<Control>());
            EcuSettingInput secondThresholdInput = CreateInput(-766423000);
            layout.CreateOneLineControl(secondThresholdInput, GetText(-766422844), GetText(-766423029), 99103, Array.Empty<Control>());

            // The last two groups use only AddOneLineControl, so none of their rows passes a row
            // number.
            layout.AddGroup(GetText(-766422805), false, false);
            EcuSettingInput groupInput = CreateInput(-766422785);
            layout.AddOneLineControl(groupInput, GetText(-766422883), GetText(-766422875), Array.Empty<Control>());

            layout.AddGroup(GetText(-766422707), false, false);
            SettingCheckBox firstFlag = CreateCheckBox(-766422679);
            layout.AddOneLineControl(firstFlag, GetText(-766422660), string.Empty, Array.Empty<Control>());
            SettingCheckBox secondFlag = CreateCheckBox(-766422769);
            layout.AddOneLineControl(secondFlag, GetText(-766422762), string.Empty, Array.Empty<Control>());
            SettingCheckBox thirdFlag = CreateCheckBox(-766415834);
            layout.AddOneLineControl(thirdFlag, GetText(-766415678), string.Empty, Array.Empty<Control>());
            EcuSettingInput lastInput = CreateInput(-766415636);
            layout.AddOneLineControl(lastInput, GetText(-766415631), GetText(-766375147), Array.Empty<Control>());

            // One delegate instance is subscribed to many sources below. A single edit or load can
            // raise it more than once, and it runs each time.
            EventHandler modeLayoutHandler = new EventHandler(handler.ApplyModeLayout);
            handler.FirstOption.AddSelectionCommitted(modeLayoutHandler);
            // This key is the same one FirstOption is bound to. A load of that setting's value
            // therefore re-applies the mode layout, and the commit subscription above covers picks
            // made in the box.
            Owner.SettingsHandler[GetText(-766427037)].SettingLoaded += modeLayoutHandler;
            Owner.SettingsHandler[GetText(-766422723)].SettingChanged += modeLayoutHandler;
            Owner.SettingsHandler[GetText(-766095579)].SettingChanged += modeLayoutHandler;
            // Each of the four boxes is hooked twice: once for a committed pick, and once for its
            // bound setting's SettingLoaded, reached through GetSetting.
            foreach (SettingComboBox2 comboBox in new[] { handler.EnableSelector, handler.FourthOption, handler.FifthOption, handler.SecondOption })
            {
                comboBox.AddSelectionCommitted(modeLayoutHandler);
                comboBox.GetSetting().SettingLoaded += modeLayoutHandler;
            }

            // RebuildGenerationLayout follows LayoutSelector and CountSelector both on commit and
            // on load. The SettingLoaded keys below are the same ids those two boxes were bound
            // to.
            EventHandler generationLayoutHandler = new EventHandler(handler.RebuildGenerationLayout);
            handler.LayoutSelector.AddSelectionCommitted(generationLayoutHandler);
            handler.CountSelector.AddSelectionCommitted(generationLayoutHandler);
            Owner.SettingsHandler[GetText(-766000761)].SettingLoaded += generationLayoutHandler;
            Owner.SettingsHandler[GetText(-766000736)].SettingLoaded += generationLayoutHandler;
            foreach (SettingComboBox2 comboBox in new[] { handler.EighthOption, handler.EleventhOption, handler.ExtraFlagSelector, handler.SubCountSelector })
            {
                comboBox.AddSelectionCommitted(generationLayoutHandler);
                comboBox.GetSetting().SettingLoaded += generationLayoutHandler;
            }
            // A change to any of these eight settings, none of which has a control built here,
            // also rebuilds the generation layout.
            foreach (int settingId in new[] { -766076356, -766076208, -766076172, -766076248, -766076084, -766076064, -766076156, -766076104 })
            {
                Owner.SettingsHandler[GetText(settingId)].SettingChanged += generationLayoutHandler;
            }

            // LoadingCompleted raises both layout handlers. VersionUpdated raises the generation
            // rebuild and ResetChannelList, but not the mode layout.
            Owner.SettingsHandler.LoadingCompleted += modeLayoutHandler;
            Owner.SettingsHandler.LoadingCompleted += generationLayoutHandler;
            Owner.SettingsHandler.VersionUpdated += generationLayoutHandler;
            Owner.SettingsHandler.VersionUpdated += new EventHandler(handler.ResetChannelList);
            // Both handlers are called directly once, with Owner as sender and EventArgs.Empty, so
            // the page is laid out for the current values without waiting for an event. The
            // generation layout runs first and the mode layout second.
            generationLayoutHandler(Owner, EventArgs.Empty);
            modeLayoutHandler(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Every visible text and every setting or realtime key in this builder comes from
        /// StringLookup by id. Where one id serves as both a caption and a key, changing it changes
        /// both.
        /// </summary>
        private static string GetText(int id)
        {
            return StringLookup.GetString(id);
        }

        /// <summary>
        /// White, auto-sized text label used for both group captions and the two-line note.
        /// </summary>
        private static Label CreateCaption(string text)
        {
            return new Label
            {
                ForeColor = Color.White,
                AutoSize = true,
                Text = text
            };
        }

        /// <summary>
        /// Both tag buttons get the same text id and width 140. Unlike HeaderPanel, they start
        /// visible and leave the height unset.
        /// </summary>
        private static AutoSizeButton CreateTagButton()
        {
            return new AutoSizeButton
            {
                Visible = true,
                BackColor = Color.Transparent,
                Text = GetText(-766414396),
                Width = 140
            };
        }

        /// <summary>
        /// Adds the items in list order, then binds the box to the setting named by settingId. A
        /// Version of 0 marks an item with no version. For example, (-766413685, 0, 0) adds a plain
        /// item storing 0, while (-766413497, 120, -766015100) adds an item storing 120 along with
        /// a Version built from the text at -766015100.
        /// </summary>
        private SettingComboBox2 CreateComboBox(int settingId, params (int Text, int Value, int Version)[] items)
        {
            SettingComboBox2 comboBox = new SettingComboBox2();
            foreach ((int Text, int Value, int Version) item in items)
            {
                if (item.Version == 0)
                {
                    // The cast to ParameterSlot selects the AddItem overload whose third parameter
                    // has that type, and passes null to it.
                    comboBox.AddItem(GetText(item.Text), item.Value, (ParameterSlot)null);
                }
                else
                {
                    // The version text is fetched through StringLookup like any other text, then
                    // passed to the Version constructor.
                    comboBox.AddItem(GetText(item.Text), item.Value, new Version(GetText(item.Version)));
                }
            }
            // Binding comes last, after every item exists. The setting is indexed by its looked-up
            // name on each call, so a repeated id binds to the same setting entry.
            comboBox.BindSetting(Owner.SettingsHandler[GetText(settingId)]);
            return comboBox;
        }

        private EcuSettingInput CreateInput(int settingId)
        {
            EcuSettingInput input = new EcuSettingInput();
            // Same pattern as CreateCheckBox: look up the setting by name, then bind the new
            // control to it.
            input.Bind(Owner.SettingsHandler[GetText(settingId)]);
            return input;
        }

        private SettingCheckBox CreateCheckBox(int settingId)
        {
            SettingCheckBox checkBox = new SettingCheckBox();
            checkBox.BindSetting(Owner.SettingsHandler[GetText(settingId)]);
            return checkBox;
        }

        /// <summary>
        /// Both table panels share the secondary setting fixed below and differ only in
        /// primarySettingId. The handler argument is used only for its LayoutPanel, so it must
        /// already be assigned when this is called.
        /// </summary>
        private EcuSettingPanel CreateSettingPanel(ChannelPageHandler handler, int primarySettingId)
        {
            EcuSettingPanel panel = new EcuSettingPanel();
            panel.SetSecondarySetting(Owner.SettingsHandler[GetText(-766414090)]);
            panel.SetPrimarySetting(Owner.SettingsHandler[GetText(primarySettingId)]);
            // The value index comes from the uui() result of the realtime entry named by
            // -766088011. AddTableControl receives this same string as its last text.
            panel.SetValueIndex(Owner.RealtimeData[GetText(-766088011)].uui());
            panel.realtimeHandler = Owner.RealtimeData;
            panel.SetDisplayOptions(handler.LayoutPanel);
            panel.settingsHandler = Owner.SettingsHandler;
            // connectionInfo is filled from Owner.DefaultTheme.
            panel.connectionInfo = Owner.DefaultTheme;
            return panel;
        }
    }
}
