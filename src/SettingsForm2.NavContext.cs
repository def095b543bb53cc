/*
 * Picks a help topic for a settings screen and builds a chart dialog, both as nested helpers of
 * SettingsForm2. NavContext.HandleUnitChanged reads the integer value of the setting behind its
 * Sender selector. It maps that value through one large switch to a string key fetched from
 * StringLookup and passes the key to the owning form's MapHelpTopic.
 * ChartDialogHandler.OpenChartDialog lays out a selector, two inputs and a ten-series TableGraph
 * on DialogHost and stores the selector, layout and graph on a BoostControlUpdater. It then hooks
 * that updater's OnSelectorChanged to four events and runs it once.
 */
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class NavContext
    {
        /// <summary>
        /// Has the shape of an EventHandler, but ignores both of its arguments and works from the
        /// Sender member instead. It makes at most one MapHelpTopic call. Every case in the switch
        /// ends in return, and only a value with no case label reaches the single call after the
        /// switch. The topic depends only on the selector's ValueIntNoScaleNativeUnit, except for
        /// value 0, where the setting's Name decides. If Sender is anything other than exactly a
        /// SettingSelectorControl, the method returns without doing anything.
        /// </summary>
        internal void HandleUnitChanged(object e, EventArgs p)
        {
            // This is an exact type comparison, not an is check, so an instance of a class derived
            // from SettingSelectorControl fails the test and nothing happens. Sender must not be
            // null here, because calling GetType on a null reference throws
            // NullReferenceException.
            if (Sender.GetType() == typeof(SettingSelectorControl))
            {
                // If Sender yields the same object it gave for the type test above, this as cast
                // cannot produce null, so selector is used without a further check.
                SettingSelectorControl selector = Sender as SettingSelectorControl;
                // Switches on the bound setting's integer value. C# rejects duplicate case labels
                // at compile time, so a value can belong to only one topic, and the textual order
                // of the case blocks has no effect on which one runs. Many blocks repeat an
                // identical call; for example, 61 and 62 pass the same key. Stacking such labels
                // into one block would not change the behavior.
                switch (selector.GetSetting().ValueIntNoScaleNativeUnit)
                {
                    // Value 0 is the only case that looks beyond the number. It tests the
                    // setting's Name for two substrings in turn and picks a topic from the first
                    // one that matches.
                    case 0:
                        // String.Contains performs an ordinal, case-sensitive test. Because this
                        // check runs first, a name that holds both substrings gets this branch's
                        // topic rather than the next one's.
                        if (selector.GetSetting().Name.Contains(StringLookup.GetString(-766071648)))
                        {
                            // Topic used only when value 0 meets a name containing the first
                            // substring.
                            Owner.MapHelpTopic(StringLookup.GetString(-766304533));
                        }
                        else if (selector.GetSetting().Name.Contains(StringLookup.GetString(-766071622)))
                        {
                            // Reached only when the first substring is absent from the name.
                            Owner.MapHelpTopic(StringLookup.GetString(-766304638));
                        }
                        else
                        {
                            // Neither substring is present, so this falls back to the same key
                            // used by the large group under case 1 and by the call after the
                            // switch.
                            Owner.MapHelpTopic(StringLookup.GetString(-766304583));
                        }
                        // Leaves the method so that the default call after the switch is not made
                        // as well; C# also forbids falling out of one case section into the next.
                        return;
                    // These stacked labels share one call: 1 to 9, 27 to 30, 39 to 50, 87 to 90,
                    // 94, 96, 100, 112, 113, 125 to 130, 175 to 177, 190, 199, 201, 202, 214 to
                    // 217, 230 and 231. Their key equals both the case-0 fallback and the default
                    // after the switch, so these values end in the same topic as a value with no
                    // case at all.
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 94:
                    case 96:
                    case 100:
                    case 112:
                    case 113:
                    case 125:
                    case 126:
                    case 127:
                    case 128:
                    case 129:
                    case 130:
                    case 175:
                    case 176:
                    case 177:
                    case 190:
                    case 199:
                    case 201:
                    case 202:
                    case 214:
                    case 215:
                    case 216:
                    case 217:
                    case 230:
                    case 231:
                        // Same key as the case-0 fallback and the default after the switch.
                        Owner.MapHelpTopic(StringLookup.GetString(-766304583));
                        return;
                    // The twelve values 61 to 68 and 83 to 86 are each written as a separate
                    // block, but all of them pass this same key.
                    case 61:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 62:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 63:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 64:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 65:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 66:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 67:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 68:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 83:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 84:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 85:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    case 86:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304448));
                        return;
                    // The twelve consecutive values 71 to 82 share one key.
                    case 71:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 72:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 73:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 74:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 75:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 76:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 77:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 78:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 79:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 80:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 81:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    case 82:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304392));
                        return;
                    // Values 51 to 60, plus 69 and 70, share one key. The values 61 to 68 in
                    // between go to a different topic, so this group is not one contiguous range.
                    case 51:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 52:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 53:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 54:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 55:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 56:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 57:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 58:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 59:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 60:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 69:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    case 70:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304494));
                        return;
                    // Values 21 to 26 share one key; 27 to 30, which come right after them, belong
                    // to the group under case 1.
                    case 21:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304318));
                        return;
                    case 22:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304318));
                        return;
                    case 23:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304318));
                        return;
                    case 24:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304318));
                        return;
                    case 25:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304318));
                        return;
                    case 26:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304318));
                        return;
                    // Values 10, 11 and 12 each get a key of their own.
                    case 11:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304261));
                        return;
                    // Although 152 sits among the low values here, its key is used by no other
                    // case; its neighbours 151 and 153 map to other topics further down.
                    case 152:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304356));
                        return;
                    case 12:
                        Owner.MapHelpTopic(StringLookup.GetString(-766304330));
                        return;
                    case 10:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255005));
                        return;
                    // The eight values 31 to 38 share one key.
                    case 31:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 32:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 33:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 34:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 35:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 36:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 37:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    case 38:
                        Owner.MapHelpTopic(StringLookup.GetString(-766255101));
                        return;
                    // Values 91 and 92 share a key, while 93 is grouped later with 204 to 207.
                    case 91:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254902));
                        return;
                    case 92:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254902));
                        return;
                    // Value 101 has its own key, while 102 to 105, which follow it, share a
                    // different one.
                    case 101:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254849));
                        return;
                    case 102:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254954));
                        return;
                    case 103:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254954));
                        return;
                    case 104:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254954));
                        return;
                    case 105:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254954));
                        return;
                    // Values 106, 107 and 108 each map to a distinct key.
                    case 106:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254760));
                        return;
                    case 107:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254734));
                        return;
                    case 108:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254788));
                        return;
                    // Value 109 shares its key with 156, which appears only here and not next to
                    // 155 or 157.
                    case 109:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254593));
                        return;
                    case 156:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254593));
                        return;
                    // Values 110 and 111 share a key.
                    case 110:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254703));
                        return;
                    case 111:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254703));
                        return;
                    // Value 114 has a key of its own; 112 and 113 before it belong to the group
                    // under case 1.
                    case 114:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254518));
                        return;
                    // The sixteen values 115 to 124 and 218 to 223, in two runs, share one key.
                    case 115:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 116:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 117:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 118:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 119:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 120:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 121:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 122:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 123:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 124:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 218:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 219:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 220:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 221:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 222:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    case 223:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254483));
                        return;
                    // Values 131 to 135 each get a distinct key, though the key for 134 is reused
                    // by 157 and 161.
                    case 131:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254592));
                        return;
                    case 132:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254532));
                        return;
                    case 133:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254383));
                        return;
                    // Same key as cases 157 and 161, so these three values lead to one topic.
                    case 134:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254451));
                        return;
                    case 135:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254406));
                        return;
                    // Values 136, 137 and 180 to 183 share one key.
                    case 136:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254232));
                        return;
                    case 137:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254232));
                        return;
                    case 180:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254232));
                        return;
                    case 181:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254232));
                        return;
                    case 182:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254232));
                        return;
                    case 183:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254232));
                        return;
                    // Value 138 has its own key.
                    case 138:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254330));
                        return;
                    // Value 139 shares its key with 168.
                    case 139:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254142));
                        return;
                    case 168:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254142));
                        return;
                    // Values 140 and 141 each map to a distinct key.
                    case 140:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254208));
                        return;
                    case 141:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254147));
                        return;
                    // The fourteen values 142 to 150, 97 to 99, 232 and 233 share one key.
                    case 142:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 143:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 144:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 145:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 146:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 147:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 148:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 149:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 150:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 97:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 98:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 99:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 232:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    case 233:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253985));
                        return;
                    // Value 151 has its own key.
                    case 151:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253953));
                        return;
                    // Values 153 and 154 share a key; 152 is handled near case 11.
                    case 153:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254042));
                        return;
                    case 154:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254042));
                        return;
                    // Value 155 has its own key.
                    case 155:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253848));
                        return;
                    // Value 157, like 161 below, reuses the key of case 134.
                    case 157:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254451));
                        return;
                    // Values 158 and 159 share a key; 160 has its own.
                    case 158:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253923));
                        return;
                    case 159:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253923));
                        return;
                    case 160:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253899));
                        return;
                    case 161:
                        Owner.MapHelpTopic(StringLookup.GetString(-766254451));
                        return;
                    case 162:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253713));
                        return;
                    // Value 224 is placed between 162 and 163 and has a key of its own.
                    case 224:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253807));
                        return;
                    // Values 163 to 166 share a key; 167 has its own.
                    case 163:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253604));
                        return;
                    case 164:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253604));
                        return;
                    case 165:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253604));
                        return;
                    case 166:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253604));
                        return;
                    case 167:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253686));
                        return;
                    // Values 169, 170 and 173 each have their own key, while 171 and 172 share
                    // one.
                    case 169:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253490));
                        return;
                    case 170:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253471));
                        return;
                    case 171:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253524));
                        return;
                    case 172:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253524));
                        return;
                    case 173:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253345));
                        return;
                    // Value 229 has its own key, and so do 174, 203 and 200 below it.
                    case 229:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253437));
                        return;
                    case 174:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253237));
                        return;
                    case 203:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253194));
                        return;
                    case 200:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253249));
                        return;
                    // Values 186 to 189 share a key; 184 and 185 after them share another.
                    case 186:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253075));
                        return;
                    case 187:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253075));
                        return;
                    case 188:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253075));
                        return;
                    case 189:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253075));
                        return;
                    case 185:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253183));
                        return;
                    case 184:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253183));
                        return;
                    // Values 191 to 194 and 225 to 228 share one key.
                    case 193:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 194:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 191:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 192:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 227:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 228:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 225:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    case 226:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253127));
                        return;
                    // Values 178 and 179 share a key.
                    case 178:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252967));
                        return;
                    case 179:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252967));
                        return;
                    // Values 195 to 198 share a key.
                    case 195:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253046));
                        return;
                    case 196:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253046));
                        return;
                    case 197:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253046));
                        return;
                    case 198:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253046));
                        return;
                    // Value 95 has its own key.
                    case 95:
                        Owner.MapHelpTopic(StringLookup.GetString(-766253020));
                        return;
                    // Values 204 to 207 share their key with 93.
                    case 204:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252839));
                        return;
                    case 205:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252839));
                        return;
                    case 206:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252839));
                        return;
                    case 207:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252839));
                        return;
                    case 93:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252839));
                        return;
                    // Values 208 to 213 share a key.
                    case 208:
                    case 209:
                    case 210:
                    case 211:
                    case 212:
                    case 213:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252918));
                        return;
                    // The eight values 13 to 20 share a key.
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252879));
                        return;
                    // Values 234 to 241 share a key; 242 to 245 follow in two pairs with separate
                    // keys.
                    case 234:
                    case 235:
                    case 236:
                    case 237:
                    case 238:
                    case 239:
                    case 240:
                    case 241:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252715));
                        return;
                    // Values 244 and 245 come before 242 and 243 in the source. This order has no
                    // effect, because the labels are distinct.
                    case 244:
                    case 245:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252787));
                        return;
                    case 242:
                    case 243:
                        Owner.MapHelpTopic(StringLookup.GetString(-766252739));
                        return;
                }
                // Reached only for a value with no case label, such as a negative one or one above
                // 245. It uses the same key as the group under case 1 and the case-0 fallback.
                Owner.MapHelpTopic(StringLookup.GetString(-766304583));
            }
        }
    }

    /// <summary>
    /// Holds the two references OpenChartDialog needs. One is the panel it lays controls onto. The
    /// other is the form whose SettingsHandler, RealtimeData and DefaultTheme it reads. Both must
    /// be assigned before the method is called, since it dereferences them without checks.
    /// </summary>
    private sealed class ChartDialogHandler
    {
        /// <summary>
        /// Has the shape of an EventHandler and ignores its arguments. It fills DialogHost through
        /// a single SettingsLayout. The first group holds a two-entry selector and two inputs, and
        /// a second group holds the graph. Each call creates a fresh updater, fresh controls and
        /// fresh event subscriptions.
        /// </summary>
        internal void OpenChartDialog(object e, EventArgs p)
        {
            // The updater's OnSelectorChanged is the handler wired at the end. The updater's
            // Builder, Selector and Slider fields are all filled before that handler is first run.
            BoostControlUpdater updater = new BoostControlUpdater();
            // Gives the updater a reference back to this handler.
            updater.Context = this;
            // Every group and control below is added through this one builder, in the order of the
            // calls.
            updater.Builder = new SettingsLayout(DialogHost);
            updater.Builder.AddGroup(StringLookup.GetString(-766259543), false, false);
            // Stored on the updater, unlike the two inputs below, which stay in locals.
            updater.Selector = new SettingComboBox2();
            // Adds two entries with the integers 0 and 1. The null is typed as ParameterSlot, so
            // the call binds to the overload that takes that type.
            updater.Selector.AddItem(StringLookup.GetString(-766052996), 0, (ParameterSlot)null);
            updater.Selector.AddItem(StringLookup.GetString(-766259377), 1, (ParameterSlot)null);
            // Binds the selector to a setting fetched by key from the owner's SettingsHandler. The
            // selector's GetSetting result is subscribed to further down.
            updater.Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766259360)]);
            // The selector goes through AddOneLineControl with no trailing number, while the two
            // inputs below go through CreateOneLineControl with 10.
            updater.Builder.AddOneLineControl(updater.Selector, StringLookup.GetString(-766259453), string.Empty);
            // Each input is bound to its own setting key and then handed to the layout; no field
            // keeps a reference to it.
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766259422)]);
            updater.Builder.CreateOneLineControl(input, StringLookup.GetString(-766260455), string.Empty, 10);
            // Second input, bound under a different key from the first.
            EcuSettingInput input2 = new EcuSettingInput();
            input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766259258)]);
            updater.Builder.CreateOneLineControl(input2, StringLookup.GetString(-766260285), string.Empty, 10);
            // Opens the second group, which holds only the graph.
            updater.Builder.AddGroup(StringLookup.GetString(-766260173), false, false);
            updater.Slider = new TableGraph();
            // The fixed size of 750 by 400 is set before the graph is added to the layout.
            updater.Slider.Width = 750;
            updater.Slider.Height = 400;
            // The graph receives RealtimeData twice: here through BindRealtimeHandler, and again
            // through Channels below.
            updater.Slider.BindRealtimeHandler(Owner.RealtimeData);
            // The owner's DefaultTheme serves as the graph's log source.
            updater.Slider.BindLogSource(Owner.DefaultTheme);
            // The X range follows the speed unit. Exactly MPH gets one pair of values, and every
            // other value of xsv gets the other.
            if (UnitSettings.xsv == UnitSettings.UnitsSpeed.MPH)
            {
                // 200 over 10 divisions, so XMax divided by XDivisions is 20.
                updater.Slider.XMax = 200.0;
                updater.Slider.XDivisions = 10;
            }
            else
            {
                // 300 over 12 divisions, so XMax divided by XDivisions is 25.
                updater.Slider.XMax = 300.0;
                updater.Slider.XDivisions = 12;
            }
            // Same RealtimeData object as the one bound above, now set as the channel source.
            updater.Slider.Channels = Owner.RealtimeData;
            // The Y channel is a fixed index, while the X channel on the next line is looked up by
            // key.
            updater.Slider.YChannelIndex = 1248;
            // Looks the channel up by string key in RealtimeData and stores the result of its uui
            // call as the X index.
            updater.Slider.XChannelIndex = Owner.RealtimeData[StringLookup.GetString(-766260026)].uui();
            // Ten series follow, each added as a triple of a Y setting, an X setting and a name.
            // The three lists grow in lockstep, so position i of each list comes from the same
            // triple. When inserting or removing a series, change all three lists together in that
            // order, or they fall out of step.
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259206)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259325)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766260069));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259282)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259273)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259900));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259118)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259077)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259955));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259194)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259153)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259914));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258998)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258989)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259713));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258946)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259065)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259784));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766259038)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258869)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259615));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258858)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258817)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259670));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258918)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258909)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259501));
            updater.Slider.YValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258738)]);
            updater.Slider.XValueSettings.Add(Owner.SettingsHandler[StringLookup.GetString(-766258729)]);
            updater.Slider.SeriesNames.Add(StringLookup.GetString(-766259556));
            // Added with empty strings for both text arguments, after all ten series are in place.
            updater.Builder.CreateOneLineControl(updater.Slider, string.Empty, string.Empty, 10);
            // A single delegate for OnSelectorChanged is attached to four sources below, so the
            // same method runs whichever of them fires.
            EventHandler value = new EventHandler(updater.OnSelectorChanged);
            // This setting is looked up under a key different from the selector's own, and a
            // change to it also triggers OnSelectorChanged.
            Owner.SettingsHandler[StringLookup.GetString(-766261402)].SettingChanged += value;
            // Triggers the handler when the selector's own setting is loaded.
            updater.Selector.GetSetting().SettingLoaded += value;
            // Triggers the handler on a committed selection in the combo box.
            updater.Selector.AddSelectionCommitted(value);
            // Triggers the handler when the whole SettingsHandler finishes loading.
            Owner.SettingsHandler.LoadingCompleted += value;
            // Runs OnSelectorChanged once right away, with the form as sender and EventArgs.Empty,
            // instead of waiting for the first of the four events.
            value(Owner, EventArgs.Empty);
        }

        /// <summary>
        /// Panel passed to SettingsLayout; it must be set before OpenChartDialog runs.
        /// </summary>
        public DataPanel DialogHost;

        /// <summary>
        /// Form whose SettingsHandler, RealtimeData and DefaultTheme are read throughout
        /// OpenChartDialog, so it must not be null there.
        /// </summary>
        public SettingsForm2 Owner;
    }

    private sealed partial class AlarmNodeState
    {
        /// <summary>
        /// Panel reference held by AlarmNodeState, paired with Owner in the same way as in
        /// ChartDialogHandler.
        /// </summary>
        public DataPanel ContentHost;

        /// <summary>
        /// Owning form of AlarmNodeState.
        /// </summary>
        public SettingsForm2 Owner;
    }
}
