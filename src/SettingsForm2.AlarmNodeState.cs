/*
 * Builds two kinds of settings pages inside SettingsForm2 and adds small handlers that rename
 * panels and copy settings into realtime items. BuildLayout and BuildPage each wrap a host panel
 * in a SettingsLayout and add group headings and rows of combo boxes, text boxes and inputs. Each
 * control is bound by key to an entry of the form's SettingsHandler. The controls that later
 * handlers need are kept on a per-page state object. Each method then subscribes that object's
 * methods to RealtimeData and SettingsHandler events and calls the dependent handler once straight
 * away, so that final step has to come after every bound control exists. RefreshValues copies
 * twenty indexed settings into RealtimeData, and ApplyPageValue and ApplyIndexedValue rename a
 * panel using a label the form builds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CaltaVex;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    private sealed partial class AlarmNodeState
    {
        /// <summary>
        /// Has the (sender, EventArgs) shape so it can be attached to an event, but it reads
        /// neither argument. Each call builds a new MainLayoutState and a new set of controls and
        /// adds new subscriptions with +=, so a second call would leave a second set of handlers
        /// attached to Owner's realtime data and settings.
        /// </summary>
        internal void BuildLayout(object e, System.EventArgs p)
        {
            // MainLayoutState carries the layout, the status label, both mode combo boxes and the
            // ReadingLatched value, and Watched links it back to this node. The handlers
            // subscribed at the end of this method are methods of this object, so this is the
            // state they share.
            MainLayoutState state = new MainLayoutState
            {
                Watched = this
            };
            // Every group and row on this page goes through this one layout, in call sequence. No
            // call below names a group, so a row's place among the AddGroup calls is all that ties
            // it to a heading.
            state.ButtonGroup = new SettingsLayout(ContentHost);
            // ReadingLatched starts at zero before any handler is subscribed, so the first
            // ApplyReading call begins from a known value.
            state.ReadingLatched = 0;
            // Every heading, caption, row text and combo entry text in this method comes from
            // StringLookup by integer key. Both boolean arguments are false for every AddGroup
            // call made here.
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766255406), false, false);
            // The note is drawn in red and sits alone in the first group, with an empty caption
            // and an empty second text.
            Label noteLabel = new Label
            {
                ForeColor = Color.Red,
                AutoSize = true,
                Text = StringLookup.GetString(-766255475)
            };
            // AddOneLineControl takes the control, a caption, a second text and an array of extra
            // controls. Every call in this method passes an empty array, so no row here carries
            // extras.
            state.ButtonGroup.AddOneLineControl(noteLabel, string.Empty, string.Empty, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766255296), false, false);
            // StatusLabel is created with no text and stored on state rather than in a local, so
            // it stays reachable through the object whose methods are subscribed below. It is
            // placed right after the white caption label in the same group.
            state.StatusLabel = new Label
            {
                AutoSize = true
            };
            Label captionLabel = new Label
            {
                ForeColor = Color.White,
                AutoSize = true,
                Text = StringLookup.GetString(-766255274)
            };
            state.ButtonGroup.AddOneLineControl(captionLabel, string.Empty, string.Empty, new Control[0]);
            state.ButtonGroup.AddOneLineControl(state.StatusLabel, string.Empty, string.Empty, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766271395), false, false);
            // Each SettingComboBox2 goes through the same three steps: add entries as (text,
            // integer, optional third argument), bind to the setting found by key in
            // Owner.SettingsHandler, then add it to the layout. The integer is the value of that
            // entry. Here the first entry carries 3 and the second 1, so list order does not
            // follow numeric order.
            SettingComboBox2 firstSelector = new SettingComboBox2();
            firstSelector.AddItem(StringLookup.GetString(-766271392), 3, (ParameterSlot)null);
            firstSelector.AddItem(StringLookup.GetString(-766271481), 1, (ParameterSlot)null);
            firstSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766271436)]);
            state.ButtonGroup.AddOneLineControl(firstSelector, StringLookup.GetString(-766271267), string.Empty, new Control[0]);
            SettingComboBox2 secondSelector = new SettingComboBox2();
            secondSelector.AddItem(StringLookup.GetString(-766094721), 1, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766094841), 3, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766271260), 5, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766271248), 10, (ParameterSlot)null);
            // Values jump from 10 to 200 and 201. They are passed on as given, and nothing in this
            // method checks their range.
            secondSelector.AddItem(StringLookup.GetString(-766271319), 200, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766271168), 201, (ParameterSlot)null);
            secondSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766271223)]);
            state.ButtonGroup.AddOneLineControl(secondSelector, StringLookup.GetString(-766271187), string.Empty, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766271179), false, false);
            // SecondModeSetting is stored on state because its setting's load event and its
            // selection-commit event are wired to ApplyMode further down.
            state.SecondModeSetting = new SettingComboBox2();
            // Four of the fourteen entries (values 7, 9, 6 and 8) pass a Version built from the
            // same looked-up string as their third argument, and every other entry passes null.
            // Taken together the values cover 0 to 13, each used once, but they are listed out of
            // numeric order.
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766271033), 7, new Version(StringLookup.GetString(-766003586)));
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270998), 2, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270977), 5, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766271100), 9, new Version(StringLookup.GetString(-766003586)));
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766271063), 4, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766271042), 0, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270888), 6, new Version(StringLookup.GetString(-766003586)));
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270850), 3, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270930), 1, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270779), 8, new Version(StringLookup.GetString(-766003586)));
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270746), 10, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270820), 11, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270798), 12, (ParameterSlot)null);
            state.SecondModeSetting.AddItem(StringLookup.GetString(-766270616), 13, (ParameterSlot)null);
            state.SecondModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766270706)]);
            state.ButtonGroup.AddOneLineControl(state.SecondModeSetting, StringLookup.GetString(-766256680), string.Empty, new Control[0]);
            // The value-0 entry here uses the same lookup key as the value-0 entries of
            // fourthSelector, ModeSetting and the first selector on the channel page, so all four
            // show the same text for 0.
            SettingComboBox2 thirdSelector = new SettingComboBox2();
            thirdSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            thirdSelector.AddItem(StringLookup.GetString(-766270677), 1, (ParameterSlot)null);
            thirdSelector.AddItem(StringLookup.GetString(-766270486), 2, (ParameterSlot)null);
            thirdSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766270574)]);
            // CreateOneLineControl takes an extra integer before the extras array. The calls in
            // this method pass 90, 101, 102 and 104 to 115, with no number repeated.
            state.ButtonGroup.CreateOneLineControl(thirdSelector, StringLookup.GetString(-766270392), StringLookup.GetString(-766270369), 101, new Control[0]);
            SettingComboBox2 fourthSelector = new SettingComboBox2();
            fourthSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            fourthSelector.AddItem(StringLookup.GetString(-766270450), 1, (ParameterSlot)null);
            fourthSelector.AddItem(StringLookup.GetString(-766270432), 2, (ParameterSlot)null);
            fourthSelector.AddItem(StringLookup.GetString(-766270268), 3, (ParameterSlot)null);
            fourthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766270215)]);
            state.ButtonGroup.CreateOneLineControl(fourthSelector, StringLookup.GetString(-766270307), string.Empty, 102, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766270299), false, false);
            // The warning is red and opens its group ahead of the selectors and inputs that
            // follow.
            Label warningLabel = new Label
            {
                ForeColor = Color.Red,
                AutoSize = true,
                Text = StringLookup.GetString(-766270131)
            };
            state.ButtonGroup.AddOneLineControl(warningLabel, string.Empty, string.Empty, new Control[0]);
            SettingComboBox2 fifthSelector = new SettingComboBox2();
            // This combo has a single entry, value 0, so it offers only one choice.
            fifthSelector.AddItem(StringLookup.GetString(-766270014), 0, (ParameterSlot)null);
            fifthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766270080)]);
            state.ButtonGroup.AddOneLineControl(fifthSelector, StringLookup.GetString(-766270033), string.Empty, new Control[0]);
            SettingComboBox2 sixthSelector = new SettingComboBox2();
            sixthSelector.AddItem(StringLookup.GetString(-766270028), 0, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256147), 1, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256141), 2, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256231), 3, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256209), 4, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256203), 5, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256037), 6, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256031), 7, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256009), 8, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256099), 9, (ParameterSlot)null);
            sixthSelector.AddItem(StringLookup.GetString(-766256093), 10, (ParameterSlot)null);
            sixthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766269857)]);
            state.ButtonGroup.AddOneLineControl(sixthSelector, StringLookup.GetString(-766269830), string.Empty, new Control[0]);
            // EcuSettingInput is bound with Bind rather than BindSetting. Its row takes 90, which
            // sits below the 101-and-up numbers of the other CreateOneLineControl rows.
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766269941)]);
            state.ButtonGroup.CreateOneLineControl(firstInput, StringLookup.GetString(-766269916), StringLookup.GetString(-766269755), 90, new Control[0]);
            SettingComboBox2 seventhSelector = new SettingComboBox2();
            seventhSelector.AddItem(StringLookup.GetString(-766269708), 0, (ParameterSlot)null);
            seventhSelector.AddItem(StringLookup.GetString(-766269783), 1, (ParameterSlot)null);
            seventhSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766269631)]);
            state.ButtonGroup.CreateOneLineControl(seventhSelector, StringLookup.GetString(-766269571), StringLookup.GetString(-766269676), 104, new Control[0]);
            // Only values 7 and 8 are offered here.
            SettingComboBox2 eighthSelector = new SettingComboBox2();
            eighthSelector.AddItem(StringLookup.GetString(-766269568), 7, (ParameterSlot)null);
            eighthSelector.AddItem(StringLookup.GetString(-766269539), 8, (ParameterSlot)null);
            eighthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766269526)]);
            state.ButtonGroup.CreateOneLineControl(eighthSelector, StringLookup.GetString(-766269367), StringLookup.GetString(-766269353), 105, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766269395), false, false);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766269392)]);
            state.ButtonGroup.AddOneLineControl(secondInput, StringLookup.GetString(-766269229), StringLookup.GetString(-766269197), new Control[0]);
            SettingComboBox2 ninthSelector = new SettingComboBox2();
            ninthSelector.AddItem(StringLookup.GetString(-766269258), 0, (ParameterSlot)null);
            ninthSelector.AddItem(StringLookup.GetString(-766269080), 2, (ParameterSlot)null);
            ninthSelector.AddItem(StringLookup.GetString(-766269083), 3, (ParameterSlot)null);
            ninthSelector.AddItem(StringLookup.GetString(-766269070), 4, (ParameterSlot)null);
            ninthSelector.AddItem(StringLookup.GetString(-766269169), 5, (ParameterSlot)null);
            ninthSelector.AddItem(StringLookup.GetString(-766269156), 6, (ParameterSlot)null);
            ninthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766269143)]);
            state.ButtonGroup.AddOneLineControl(ninthSelector, StringLookup.GetString(-766268989), StringLookup.GetString(-766268957), new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766269038), false, false);
            SettingComboBox2 tenthSelector = new SettingComboBox2();
            tenthSelector.AddItem(StringLookup.GetString(-766269017), 0, (ParameterSlot)null);
            tenthSelector.AddItem(StringLookup.GetString(-766268861), 1, (ParameterSlot)null);
            tenthSelector.AddItem(StringLookup.GetString(-766268913), 2, (ParameterSlot)null);
            tenthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766268877)]);
            state.ButtonGroup.AddOneLineControl(tenthSelector, StringLookup.GetString(-766268690), string.Empty, new Control[0]);
            // The eleventh to fourteenth selectors share lookup keys for values 3, 4 and 5.
            // Several also share keys for 6, 10, 15 and 20, so changing one looked-up text
            // relabels that value in every combo that uses it.
            SettingComboBox2 eleventhSelector = new SettingComboBox2();
            eleventhSelector.AddItem(StringLookup.GetString(-766268785), 3, (ParameterSlot)null);
            eleventhSelector.AddItem(StringLookup.GetString(-766268774), 4, (ParameterSlot)null);
            eleventhSelector.AddItem(StringLookup.GetString(-766268779), 5, (ParameterSlot)null);
            eleventhSelector.AddItem(StringLookup.GetString(-766268767), 6, (ParameterSlot)null);
            eleventhSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766268739)]);
            state.ButtonGroup.CreateOneLineControl(eleventhSelector, StringLookup.GetString(-766268576), StringLookup.GetString(-766268661), 106, new Control[0]);
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766268625)]);
            state.ButtonGroup.CreateOneLineControl(thirdInput, StringLookup.GetString(-766268437), StringLookup.GetString(-766268539), 107, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766268505), false, false);
            // ModeSetting is stored on state for the same reason as SecondModeSetting: both feed
            // the shared mode handler.
            state.ModeSetting = new SettingComboBox2();
            state.ModeSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            state.ModeSetting.AddItem(StringLookup.GetString(-766268352), 1, (ParameterSlot)null);
            state.ModeSetting.AddItem(StringLookup.GetString(-766268306), 2, (ParameterSlot)null);
            state.ModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766268404)]);
            state.ButtonGroup.CreateOneLineControl(state.ModeSetting, StringLookup.GetString(-766268383), string.Empty, 108, new Control[0]);
            // The fourth and fifth inputs pass the same looked-up text as the second text of their
            // rows.
            EcuSettingInput fourthInput = new EcuSettingInput();
            fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766268211)]);
            state.ButtonGroup.CreateOneLineControl(fourthInput, StringLookup.GetString(-766268164), StringLookup.GetString(-766000775), 109, new Control[0]);
            EcuSettingInput fifthInput = new EcuSettingInput();
            fifthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766268283)]);
            state.ButtonGroup.CreateOneLineControl(fifthInput, StringLookup.GetString(-766268227), StringLookup.GetString(-766000775), 110, new Control[0]);
            // The values are 3, 4 and 5, then steps of ten from 10 to 80, for eleven entries in
            // all.
            SettingComboBox2 twelfthSelector = new SettingComboBox2();
            twelfthSelector.AddItem(StringLookup.GetString(-766268785), 3, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268774), 4, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268779), 5, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268092), 10, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268080), 20, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268052), 30, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268040), 40, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268044), 50, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268159), 60, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268130), 70, (ParameterSlot)null);
            twelfthSelector.AddItem(StringLookup.GetString(-766268117), 80, (ParameterSlot)null);
            twelfthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766268104)]);
            state.ButtonGroup.CreateOneLineControl(twelfthSelector, StringLookup.GetString(-766267931), StringLookup.GetString(-766268011), 111, new Control[0]);
            EcuSettingInput sixthInput = new EcuSettingInput();
            sixthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766267878)]);
            state.ButtonGroup.CreateOneLineControl(sixthInput, StringLookup.GetString(-766267711), StringLookup.GetString(-766267663), 112, new Control[0]);
            // This combo offers every value from 3 to 15 in order, thirteen entries.
            SettingComboBox2 thirteenthSelector = new SettingComboBox2();
            thirteenthSelector.AddItem(StringLookup.GetString(-766268785), 3, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766268774), 4, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766268779), 5, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766268767), 6, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267561), 7, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267549), 8, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267521), 9, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766268092), 10, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267637), 11, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267641), 12, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267629), 13, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267601), 14, (ParameterSlot)null);
            thirteenthSelector.AddItem(StringLookup.GetString(-766267589), 15, (ParameterSlot)null);
            thirteenthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766267593)]);
            state.ButtonGroup.CreateOneLineControl(thirteenthSelector, StringLookup.GetString(-766267405), StringLookup.GetString(-766267486), 113, new Control[0]);
            EcuSettingInput seventhInput = new EcuSettingInput();
            seventhInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766267272)]);
            state.ButtonGroup.CreateOneLineControl(seventhInput, StringLookup.GetString(-766267376), StringLookup.GetString(-766119773), 114, new Control[0]);
            // Offers 3, 4, 5, 10, 15 and 20, reusing the lookup keys the sibling combos use for
            // those values.
            SettingComboBox2 fourteenthSelector = new SettingComboBox2();
            fourteenthSelector.AddItem(StringLookup.GetString(-766268785), 3, (ParameterSlot)null);
            fourteenthSelector.AddItem(StringLookup.GetString(-766268774), 4, (ParameterSlot)null);
            fourteenthSelector.AddItem(StringLookup.GetString(-766268779), 5, (ParameterSlot)null);
            fourteenthSelector.AddItem(StringLookup.GetString(-766268092), 10, (ParameterSlot)null);
            fourteenthSelector.AddItem(StringLookup.GetString(-766267589), 15, (ParameterSlot)null);
            fourteenthSelector.AddItem(StringLookup.GetString(-766268080), 20, (ParameterSlot)null);
            fourteenthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766267330)]);
            state.ButtonGroup.CreateOneLineControl(fourteenthSelector, StringLookup.GetString(-766267138), StringLookup.GetString(-766267486), 115, new Control[0]);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766267219), false, false);
            // The button is autosized, transparent and made visible explicitly. Its row has an
            // empty caption and a looked-up second text.
            AutoSizeButton sendButton = new AutoSizeButton
            {
                Visible = true,
                BackColor = Color.Transparent,
                Text = StringLookup.GetString(-766267210),
                AutoSize = true
            };
            state.ButtonGroup.AddOneLineControl(sendButton, string.Empty, StringLookup.GetString(-766267054), new Control[0]);
            // The click handler is attached only after the button is added to the layout. No click
            // handler exists before this line.
            sendButton.Click += new EventHandler(HandleSendClick);
            state.ButtonGroup.AddGroup(StringLookup.GetString(-766267033), false, false);
            SettingComboBox2 fifteenthSelector = new SettingComboBox2();
            fifteenthSelector.AddItem(StringLookup.GetString(-766267123), 0, (ParameterSlot)null);
            fifteenthSelector.AddItem(StringLookup.GetString(-766267076), 1, (ParameterSlot)null);
            fifteenthSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766266937)]);
            state.ButtonGroup.AddOneLineControl(fifteenthSelector, StringLookup.GetString(-766266886), StringLookup.GetString(-766267005), new Control[0]);
            // Realtime updates go to ApplyReading and a disconnect goes to ResetState, both
            // methods of the state built here. These delegates keep that object, and the controls
            // it holds, reachable from Owner.RealtimeData.
            Owner.RealtimeData.UpdateEvent += new EventHandler(state.ApplyReading);
            Owner.RealtimeData.DisconnectedEvent += new EventHandler(state.ResetState);
            // One delegate instance serves five sources: the load event and the commit event of
            // each of the two mode combo boxes, and the end of a full settings load. Whichever one
            // fires, ApplyMode runs against the same state.
            EventHandler modeHandler = new EventHandler(state.ApplyMode);
            // These subscriptions come after both BindSetting calls, so GetSetting is called on
            // each combo only after it has been bound.
            state.SecondModeSetting.GetSetting().SettingLoaded += modeHandler;
            state.SecondModeSetting.AddSelectionCommitted(modeHandler);
            state.ModeSetting.GetSetting().SettingLoaded += modeHandler;
            state.ModeSetting.AddSelectionCommitted(modeHandler);
            Owner.SettingsHandler.LoadingCompleted += modeHandler;
            // Calling the handler once now, with Owner as sender and empty args, applies the
            // current mode without waiting for a load or a user choice. It runs last, so every
            // control on the page already exists when it does.
            modeHandler.Invoke(this.Owner, System.EventArgs.Empty);
        }

        /// <summary>
        /// Queues one command for the MAINECU controller with the fixed number 5302, two zeros and
        /// a null last argument. Nothing on the page is read first, so every click queues the same
        /// command.
        /// </summary>
        internal void HandleSendClick(object e, System.EventArgs p)
        {
            this.Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 5302, 0, 0, null);
        }
    }
    /// <summary>
    /// Holds the panel, the form and the page number for one channel page. BuildPage fills the
    /// panel, and ApplyPageValue renames it.
    /// </summary>
    private sealed class ChannelNodeState2
    {
        public DataPanel TargetPanel;
        public SettingsForm2 ParentForm;
        /// <summary>
        /// Converted to decimal text and spliced into every setting key on the page. For PageIndex
        /// 12, each key is the shared looked-up prefix, then "12", then a row-specific suffix, so
        /// two pages never share a setting.
        /// </summary>
        public int PageIndex;
        /// <summary>
        /// Renames TargetPanel to whatever ParentForm.BuildSettingLabel returns for this page. It
        /// ignores both arguments, so it works with any EventHandler-shaped event.
        /// </summary>
        internal void ApplyPageValue(object e, System.EventArgs p)
        {
            TargetPanel.Rename(ParentForm.BuildSettingLabel(PageIndex));
        }
        /// <summary>
        /// Lays out one channel page and wires its handlers. The order matters: the per-channel
        /// loop must fill the context lists before the visibility handler is attached to them and
        /// called at the end.
        /// </summary>
        internal void BuildPage(object e, EventArgs p)
        {
            // ChannelContext8 collects the layout, the mode combo and four per-channel lists.
            // ApplyVisibility, which is subscribed at the end of this method, is one of its
            // methods.
            ChannelContext8 context = new ChannelContext8
            {
                Context = this
            };
            context.Layout = new SettingsLayout(TargetPanel);
            context.Layout.AddGroup(StringLookup.GetString(-766301285), false, false);
            SettingTextBox nameBox = new SettingTextBox();
            // The key is formed as prefix, then PageIndex, then suffix. Every page-level setting
            // below uses this same pattern, changing only the suffix.
            nameBox.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299592)]);
            context.Layout.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, new Control[0]);
            SettingComboBox2 firstSelector = new SettingComboBox2();
            firstSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            firstSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            firstSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299450)]);
            context.Layout.AddOneLineControl(firstSelector, StringLookup.GetString(-766299436), string.Empty, new Control[0]);
            // The four lists are created before the loop, and each pass adds exactly one item to
            // each. After the loop every list holds five entries, and index i in any of them
            // belongs to the same channel.
            context.Selectors = new List<SettingComboBox2>();
            context.FirstExtras = new List<EcuSettingInput>();
            context.ExtraControls = new List<CaltaVex.SettingGUIOneLineControl>();
            context.SecondExtras = new List<ChannelSelector>();
            // Five channels per page, indexed 0 to 4. i picks the key text and the optional parts:
            // channel 0 gets a compare source, channels 0 to 2 get a secondary input, and channels
            // 3 and 4 get neither.
            for (int i = 0; i < 5; i++)
            {
                // Each channel gets its own ChannelRangeMonitor, so the handlers subscribed in
                // this pass are bound to that object and not to the loop variable. Channel points
                // back at the shared context.
                ChannelRangeMonitor monitor = new ChannelRangeMonitor
                {
                    Channel = context
                };
                // num is the one-based channel number. It labels the group and is the id of the
                // main row, and num + 10000 is the id of the secondary row, so channels 0 to 2 use
                // 10001 to 10003.
                int num = i + 1;
                // ChannelKey gets an empty value first so it is set even if no case matches. Since
                // i only runs from 0 to 4, every pass does match.
                monitor.ChannelKey = string.Empty;
                switch (i)
                {
                    case 0:
                        monitor.ChannelKey = StringLookup.GetString(-766018744);
                        break;
                    case 1:
                        monitor.ChannelKey = StringLookup.GetString(-766018752);
                        break;
                    case 2:
                        monitor.ChannelKey = StringLookup.GetString(-766088676);
                        break;
                    case 3:
                        monitor.ChannelKey = StringLookup.GetString(-766280023);
                        break;
                    case 4:
                        monitor.ChannelKey = StringLookup.GetString(-766280031);
                        break;
                }
                // The group title is a shared looked-up prefix followed by ChannelKey. This
                // AddGroup overload also takes num.
                monitor.Channel.Layout.AddGroup(StringLookup.GetString(-766299399) + monitor.ChannelKey, num, false, false);
                monitor.Source = new ChannelSelector(ParentForm.RealtimeData);
                // Per-channel keys insert a middle part and ChannelKey between the page number and
                // the suffix. This suffix is the same one whose SettingChanged event drives
                // LinkScale below, so both refer to one setting entry.
                monitor.Source.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299510) + monitor.ChannelKey + StringLookup.GetString(-766299515)]);
                monitor.Selector = new SettingComboBox2();
                // The two flags passed are i < 3 and i == 0, so channels 0, 1 and 2 fill their
                // combo differently from 3 and 4, and channel 0 differs again.
                ParentForm.PopulateOptions(monitor.Selector, i < 3, i == 0);
                monitor.Selector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299510) + monitor.ChannelKey + StringLookup.GetString(-766299489)]);
                // Adding each selector here is what later lets the visibility loop subscribe to
                // all five channel selectors.
                monitor.Channel.Selectors.Add(monitor.Selector);
                monitor.PrimaryInput = new EcuSettingInput();
                monitor.PrimaryInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299510) + monitor.ChannelKey + StringLookup.GetString(-766299479)]);
                monitor.Channel.FirstExtras.Add(monitor.PrimaryInput);
                // Each primary input's setting is added to TargetPanel.settings. Channel 0 also
                // adds its compare source's setting, so one page adds six settings in this loop.
                TargetPanel.settings.Add(monitor.PrimaryInput.GetSetting());
                monitor.StatusLabel = new Label
                {
                    Text = StringLookup.GetString(-766299464),
                    ForeColor = Color.Red,
                    TextAlign = ContentAlignment.MiddleLeft
                };
                // The main row holds Source as its control, with Selector and PrimaryInput as
                // extras. Its returned row object is kept in ExtraControls, the only
                // CreateOneLineControl result this file keeps.
                SettingGUIOneLineControl row = monitor.Channel.Layout.CreateOneLineControl(monitor.Source, StringLookup.GetString(-766299319), string.Empty, num, new Control[]
                {
                    monitor.Selector,
                    monitor.PrimaryInput
                });
                // The red status label starts with a looked-up text and is set as the description
                // control of the Source row.
                monitor.Channel.Layout.SetDescriptionControl(monitor.Source, monitor.StatusLabel);
                monitor.Channel.ExtraControls.Add(row);
                // CompareSource is reset to null on every pass, so only channel 0 ends up with a
                // selector.
                monitor.CompareSource = null;
                if (i == 0)
                {
                    monitor.CompareSource = new ChannelSelector(ParentForm.RealtimeData);
                    monitor.CompareSource.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299510) + monitor.ChannelKey + StringLookup.GetString(-766299304)]);
                    TargetPanel.settings.Add(monitor.CompareSource.GetSetting());
                }
                // This Add runs on every pass, adding null for channels 1 to 4. That keeps
                // SecondExtras aligned by index with the other three lists.
                monitor.Channel.SecondExtras.Add(monitor.CompareSource);
                monitor.SecondaryInput = null;
                // Only channels 0 to 2 get a secondary input, placed in its own row with id num +
                // 10000 and no extras.
                if (i < 3)
                {
                    monitor.SecondaryInput = new EcuSettingInput();
                    monitor.SecondaryInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299510) + monitor.ChannelKey + StringLookup.GetString(-766299283)]);
                    monitor.Channel.Layout.CreateOneLineControl(monitor.SecondaryInput, StringLookup.GetString(-766299265), string.Empty, num + 10000, new Control[0]);
                }
                // One LinkScale delegate is shared by two triggers: realtime item availability
                // changing and this channel's source setting changing.
                EventHandler linkHandler = new EventHandler(monitor.LinkScale);
                // LastState and Index are set after the controls exist but before any subscription
                // or the immediate call below, so the first LinkScale and UpdateStatus calls
                // already see them.
                monitor.LastState = false;
                monitor.Index = i;
                this.ParentForm.RealtimeData.UpdateEvent += new EventHandler(monitor.UpdateStatus);
                this.ParentForm.RealtimeData.ItemAvailabilityUpdateEvent += linkHandler;
                this.ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766299510) + monitor.ChannelKey + StringLookup.GetString(-766299515)].SettingChanged += linkHandler;
                // Calling LinkScale once now, with the form as sender, applies the current source
                // without waiting for either event.
                linkHandler(this.ParentForm, System.EventArgs.Empty);
            }
            // Runs after the loop, so all five channel groups already exist. The three calls use
            // the same keys as channels 0 to 2, paired with 1, 2 and 3, which match their num
            // values.
            ParentForm.ConfigureRow(context.Layout, PageIndex, StringLookup.GetString(-766018744), 1);
            ParentForm.ConfigureRow(context.Layout, PageIndex, StringLookup.GetString(-766018752), 2);
            ParentForm.ConfigureRow(context.Layout, PageIndex, StringLookup.GetString(-766088676), 3);
            context.Layout.AddGroup(StringLookup.GetString(-766299392), false, false);
            // The mode combo always offers seventeen values: 0 to 6, 10, 21 to 24 and 31 to 35.
            context.ModeSelector = new SettingComboBox2();
            context.ModeSelector.AddItem(StringLookup.GetString(-766018744), 0, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299349), 1, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299336), 2, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299338), 3, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299176), 4, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299156), 5, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299151), 6, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299258), 10, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299217), 21, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299210), 22, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299056), 23, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299013), 24, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299131), 31, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299103), 32, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766298943), 33, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766298910), 34, (ParameterSlot)null);
            context.ModeSelector.AddItem(StringLookup.GetString(-766299006), 35, (ParameterSlot)null);
            // Pages 1 to 5 and 11 to 15 also get values 102 to 105. The same page set decides the
            // extra text box below, so changing one list without the other makes the two disagree.
            if (PageIndex == 1 || PageIndex == 2 || PageIndex == 3 || PageIndex == 4 || PageIndex == 5 || PageIndex == 11 || PageIndex == 12 || PageIndex == 13 || PageIndex == 14 || PageIndex == 15)
            {
                context.ModeSelector.AddItem(StringLookup.GetString(-766298975), 102, (ParameterSlot)null);
                context.ModeSelector.AddItem(StringLookup.GetString(-766298810), 103, (ParameterSlot)null);
                context.ModeSelector.AddItem(StringLookup.GetString(-766298757), 104, (ParameterSlot)null);
                context.ModeSelector.AddItem(StringLookup.GetString(-766298864), 105, (ParameterSlot)null);
            }
            context.ModeSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298827)]);
            context.Layout.AddOneLineControl(context.ModeSelector, StringLookup.GetString(-766298683), string.Empty, new Control[0]);
            if (PageIndex == 1 || PageIndex == 2 || PageIndex == 3 || PageIndex == 4 || PageIndex == 5 || PageIndex == 11 || PageIndex == 12 || PageIndex == 13 || PageIndex == 14 || PageIndex == 15)
            {
                SettingTextBox noteBox = new SettingTextBox();
                noteBox.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298645)]);
                // On those same pages an extra text row is added with id 2001.
                context.Layout.CreateOneLineControl(noteBox, StringLookup.GetString(-766298627), string.Empty, 2001, new Control[0]);
            }

            // The first and second inputs pass the same looked-up second text to their rows.
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298738)]);

            context.Layout.AddOneLineControl(firstInput, StringLookup.GetString(-766298722), StringLookup.GetString(-765987528), new Control[0]);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298718)]);
            context.Layout.AddOneLineControl(secondInput, StringLookup.GetString(-766298701), StringLookup.GetString(-765987528), new Control[0]);
            // Offers 0, 1, 101 and 102.
            SettingComboBox2 secondSelector = new SettingComboBox2();
            secondSelector.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766298536), 1, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766298537), 101, (ParameterSlot)null);
            secondSelector.AddItem(StringLookup.GetString(-766298616), 102, (ParameterSlot)null);
            secondSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298578)]);
            context.Layout.AddOneLineControl(secondSelector, StringLookup.GetString(-766298573), string.Empty, new Control[0]);
            SettingComboBox2 thirdSelector = new SettingComboBox2();
            thirdSelector.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
            thirdSelector.AddItem(StringLookup.GetString(-766298432), 1, (ParameterSlot)null);
            thirdSelector.AddItem(StringLookup.GetString(-766298396), 2, (ParameterSlot)null);
            thirdSelector.AddItem(StringLookup.GetString(-766298472), 3, (ParameterSlot)null);
            thirdSelector.AddItem(StringLookup.GetString(-766298434), 4, (ParameterSlot)null);
            thirdSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298284)]);
            context.Layout.AddOneLineControl(thirdSelector, StringLookup.GetString(-766298248), string.Empty, new Control[0]);
            // flag and flag2 choose which of the two page-selector groups follow. Pages 1 to 10
            // give flag2 only. Pages 23 to 28 give neither. Every other page gives both. For
            // example, page 5 gets only the second group, page 25 gets none, and pages 0 and 12
            // get both.
            bool flag = false;
            bool flag2 = false;
            int num2 = PageIndex;
            if (num2 < 1 || num2 > 10)
            {
                if (num2 < 23 || num2 > 28)
                {
                    flag = true;
                    flag2 = true;
                }
                else
                {
                    flag = false;
                    flag2 = false;
                }
            }
            else
            {
                flag = false;
                flag2 = true;
            }
            if (flag)
            {
                context.Layout.AddGroup(StringLookup.GetString(-766298357), false, false);
                SettingComboBox2 pageSelector = new SettingComboBox2();
                // Both optional groups are built the same way: PageKind.Single entries, the same
                // row caption and AddControlButton with 1111. Only their headings and setting key
                // suffixes differ.
                ParentForm.AddPageEntries(pageSelector, PageKind.Single);
                pageSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298350)]);
                context.Layout.AddOneLineControl(pageSelector, StringLookup.GetString(-766298333), string.Empty, new Control[0]);
                ParentForm.AddControlButton(pageSelector, TargetPanel, context.Layout, 1111);
            }
            if (flag2)
            {
                context.Layout.AddGroup(StringLookup.GetString(-766298168), false, false);
                SettingComboBox2 pageSelector2 = new SettingComboBox2();
                ParentForm.AddPageEntries(pageSelector2, PageKind.Single);
                pageSelector2.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298134)]);
                context.Layout.AddOneLineControl(pageSelector2, StringLookup.GetString(-766298333), string.Empty, new Control[0]);
                ParentForm.AddControlButton(pageSelector2, TargetPanel, context.Layout, 1111);
            }
            // ApplyVisibility is attached to the mode setting's load event and commit event, to
            // the load event and commit event of each channel selector, and to the end of a full
            // settings load.
            EventHandler visibilityHandler = new EventHandler(context.ApplyVisibility);
            // The key is rebuilt with the same suffix used when binding ModeSelector, so this is
            // the setting that combo shows.
            ParentForm.SettingsHandler[StringLookup.GetString(-766299603) + PageIndex.ToString() + StringLookup.GetString(-766298827)].SettingLoaded += visibilityHandler;
            context.ModeSelector.AddSelectionCommitted(visibilityHandler);
            // This loop has to come after the channel loop, since Selectors is filled there. It
            // reaches all five channel combo boxes.
            foreach (SettingComboBox2 current in context.Selectors)
            {
                current.GetSetting().SettingLoaded += visibilityHandler;
                current.AddSelectionCommitted(visibilityHandler);
            }
            this.ParentForm.SettingsHandler.LoadingCompleted += visibilityHandler;
            // The handler is called once now, after every control exists, so the page starts with
            // its visibility already applied.
            visibilityHandler.Invoke(this.ParentForm, System.EventArgs.Empty);
        }
    }
    /// <summary>
    /// Copies settings for one EcuTarget into RealtimeData items whose names begin with that
    /// target's PDM prefix.
    /// </summary>
    private sealed class SettingsWatchContext
    {
        public SettingsForm2 SettingsForm;
        public FenleLin.ECUCom.ECUSetting.ControllerId EcuTarget;
        /// <summary>
        /// Reads only the settings handler and EcuTarget, never its arguments, so it can hang off
        /// any EventHandler-shaped event.
        /// </summary>
        internal void RefreshValues(object e, System.EventArgs p)
        {
            // While settings are loading nothing is written and no availability event is queued,
            // so the copy happens only when a later call finds loading finished.
            if (!this.SettingsForm.SettingsHandler.IsLoading)
            {
                // i runs from 1 to 20 inclusive, and each index feeds three realtime items, so one
                // call makes sixty writes.
                for (int i = 1; i <= 20; i++)
                {
                    // For each i one setting, found by formatting i into a looked-up pattern and
                    // indexed by EcuTarget, has its ValueString copied into three items. The item
                    // names differ only in their final suffix. With i = 7, all three item names
                    // contain "7" and get the same text.
                    this.SettingsForm.RealtimeData[this.SettingsForm.GetPdmPrefix(this.EcuTarget) + StringLookup.GetString(-766348397) + i.ToString() + StringLookup.GetString(-766198554)].SetValueString(this.SettingsForm.SettingsHandler[string.Format(StringLookup.GetString(-766348369), i), this.EcuTarget].ValueString);
                    this.SettingsForm.RealtimeData[this.SettingsForm.GetPdmPrefix(this.EcuTarget) + StringLookup.GetString(-766348397) + i.ToString() + StringLookup.GetString(-766198627)].SetValueString(this.SettingsForm.SettingsHandler[string.Format(StringLookup.GetString(-766348369), i), this.EcuTarget].ValueString);
                    this.SettingsForm.RealtimeData[this.SettingsForm.GetPdmPrefix(this.EcuTarget) + StringLookup.GetString(-766348397) + i.ToString() + StringLookup.GetString(-766348213)].SetValueString(this.SettingsForm.SettingsHandler[string.Format(StringLookup.GetString(-766348369), i), this.EcuTarget].ValueString);
                }
                // The availability event is queued once, after all sixty writes, not once per
                // write.
                this.SettingsForm.RealtimeData.QueSendItemAvailabilityUpdateEvent();
            }
        }
    }
    private sealed partial class BankNodeState
    {
        public DataPanel PanelHost;
        public SettingsForm2 Form;
        public int ItemIndex;
        /// <summary>
        /// Renames PanelHost to whatever Form.BuildIndexedLabel returns for ItemIndex. It ignores
        /// both arguments, like ApplyPageValue.
        /// </summary>
        internal void ApplyIndexedValue(object e, System.EventArgs p)
        {
            this.PanelHost.Rename(this.Form.BuildIndexedLabel(this.ItemIndex));
        }
    }
}
