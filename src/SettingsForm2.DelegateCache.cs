/*
 * Builds and refreshes a four-column grid of the in-use ECU settings held in the shared static
 * settingsCache. Each row has a name, a value or description, a button that selects a matching
 * node in the owner's navigation tree, and an action button that writes a chosen value. BuildGrid
 * must run first: it creates the layout builder and the header row, and hooks the owner's resize.
 * RefreshRows then rebuilds every row below the header, and FitGridHeight sizes the grid to its
 * row count. Each row's buttons get small handler objects that hold that row's setting and tree
 * node. EditorState separately shows or hides layout groups from three combo box values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
private sealed partial class ConfigHost
{
/// <summary>
/// Rebuilds the rows, then logs the owner's hmd counter and increments it. The value printed is the
/// one before the increment: if hmd is 4, the log shows 4 and hmd becomes 5.
/// </summary>
internal void ShowLoopResult(object sender , EventArgs e )
{
RefreshRows ( ) ;
string format = StringLookup . GetString ( - 766301243 ) ;
int count = Owner . hmd ;
Owner . hmd = count + 1 ;
Console . WriteLine ( string . Format ( format , count ) ) ;
}

/// <summary>
/// Order matters here: Builder must exist before AddGroup and AddOneLineControl, and the header row
/// inserted at index 0 is what RefreshRows checks for and preserves. FixedRows = 1 keeps that
/// header row fixed.
/// </summary>
internal void BuildGrid(object sender , EventArgs e )
{
Builder = new SettingsLayout ( Host ) ;
Builder . AddGroup ( StringLookup . GetString ( - 766301186 ) , false , false ) ;
Grid . AutoStretchColumnsToFitWidth = true ;
Grid . AutoStretchRowsToFitHeight = false ;
Grid . SelectionMode = GridSelectionMode . Row ;
Grid . ColumnsCount = 4 ;
Grid . FixedRows = 1 ;
Grid . ClipboardMode = ClipboardMode . Copy ;
Grid . BorderStyle = System . Windows . Forms . BorderStyle . None ;
// Grid size is scaled through ScaleManager, while the column widths set below are raw pixel
// values.
Grid . Width = ScaleManager . ScaleInt ( 750 ) ;
Grid . Height = ScaleManager . ScaleInt ( 300 ) ;
Builder . AddOneLineControl ( Grid , string . Empty , string . Empty , Array . Empty < Control > ( ) ) ;
// One view instance is shared by all four header cells, so a change to it affects every header.
SourceGrid . Cells . Views . ColumnHeader headerView = new SourceGrid . Cells . Views . ColumnHeader ( ) ;
DevAge . Drawing . VisualElements . ColumnHeader headerBackground = new DevAge . Drawing . VisualElements . ColumnHeader ( ) ;
headerBackground . BackColor = Color . Gray ;
headerBackground . Border = DevAge . Drawing . RectangleBorder . NoBorder ;
headerView . Background = headerBackground ;
// Header text uses a bold copy of the owner's dataGrid font.
headerView . Font = new Font ( Owner . dataGrid . Font , FontStyle . Bold ) ;
Grid . Rows . Insert ( 0 ) ;
Grid [ 0 , 0 ] = new SourceGrid . Cells . ColumnHeader ( StringLookup . GetString ( - 765988722 ) ) ;
Grid [ 0 , 1 ] = new SourceGrid . Cells . ColumnHeader ( StringLookup . GetString ( - 766301285 ) ) ;
Grid [ 0 , 2 ] = new SourceGrid . Cells . ColumnHeader ( StringLookup . GetString ( - 765994819 ) ) ;
Grid [ 0 , 3 ] = new SourceGrid . Cells . ColumnHeader ( StringLookup . GetString ( - 766301270 ) ) ;
Grid [ 0 , 0 ] . View = headerView ;
Grid [ 0 , 1 ] . View = headerView ;
Grid [ 0 , 2 ] . View = headerView ;
Grid [ 0 , 3 ] . View = headerView ;
Grid . Columns [ 0 ] . Width = 200 ;
Grid . Columns [ 1 ] . Width = 450 ;
Grid . Columns [ 2 ] . Width = 100 ;
Grid . Columns [ 3 ] . Width = 100 ;
Builder . Relayout ( ) ;
// Each call adds one more subscription, so a resize then runs FitGridHeight once for every
// BuildGrid call made.
Owner . SizeChanged += HandleResize;
}

internal void HandleResize(object sender , EventArgs e )
{
FitGridHeight ( ) ;
}

/// <summary>
/// Clears the data rows, drops unused settings from the cache, then walks the in-use settings
/// sorted by Name and files each into one category: Pdm1/Pdm2, boost, fuel, predefined or OBD2. Any
/// other setting gets no row. state.Value is the current row index; it starts at 0 (the header) and
/// is incremented before each insert, so the first data row is 1.
/// </summary>
internal void RefreshRows()
{
StateBlock state = default ( StateBlock ) ;
IEnumerator < ECUSetting > settings ;
// Both dictionaries are keyed by a setting's raw integer value and are read by the Pdm branch
// below.
Dictionary < int , string > statusMessages = Owner . GetStatusMessages ( ) , errorDescriptions = Owner . GetErrorDescriptions ( ) ;
Owner . GetTreeRootNodes ( ) ;
state . Value = 0 ;
// Without the header row that BuildGrid inserts, nothing is rebuilt.
if ( Grid . Rows . Count < 1 ) return ;
// Keeps only header row 0; with 6 rows this calls RemoveRange(1, 5).
if ( Grid . Rows . Count > 1 ) Grid . Rows . RemoveRange ( 1 , Grid . Rows . Count - 1 ) ;
for ( int index = 0 ;
index < SettingsForm2 . settingsCache . Count ;
index ++ )
{
if ( ! SettingsForm2 . settingsCache [ index ] . IsInUse )
{
SettingsForm2 . settingsCache . Remove ( SettingsForm2 . settingsCache [ index ] ) ;
// Stepping back one makes the next pass check the item that shifted into the removed slot; without
// it, the item after each removed one would be skipped.
index -- ;
}
}
// Each delegate is created on first use and kept in a DelegateCache static field, so later
// refreshes reuse it.
settings = SettingsForm2 . settingsCache . Where ( DelegateCache . IsSettingInUseFilter ?? ( DelegateCache . IsSettingInUseFilter = DelegateCache . Instance . IsSettingInUse ) ) . OrderBy ( DelegateCache . SettingNameSelector ?? ( DelegateCache . SettingNameSelector = e => e . Name ) ) . GetEnumerator ( ) ;
// The finally block disposes the enumerator even if building a row throws.
try
{
while ( settings . MoveNext ( ) )
{
SettingNameFilter filter = new SettingNameFilter ( ) ;
filter . Context = this ;
filter . TargetSetting = settings . Current ;
bool addAction = true ;
// A value of -1 means no value has been chosen yet; AddActionButton later turns it into 255 for
// settings in BoostSettings and 0 otherwise.
int newValue = - 1 ;
if ( filter . TargetSetting . ECUIndex == ECUSetting . ControllerId . Pdm1 || filter . TargetSetting . ECUIndex == ECUSetting . ControllerId . Pdm2 )
{
TreeSelectionSync sync = new TreeSelectionSync ( ) ;
sync . lat = filter ;
state . Value ++ ;
Grid . Rows . Insert ( state . Value ) ;
Grid [ state . Value , 0 ] = new SourceGrid . Cells . Cell ( ) ;
Grid [ state . Value , 1 ] = new SourceGrid . Cells . Cell ( ) ;
if ( sync . lat . TargetSetting . ECUIndex == ECUSetting . ControllerId . Pdm1 || sync . lat . TargetSetting . ECUIndex == ECUSetting . ControllerId . Pdm2 )
{
Grid [ state . Value , 0 ] . Value = sync . lat . TargetSetting . Name ;
string statusMessage ;
// The status table is tried first and sets the action value to 255. The error table sets it to 0.
// If neither has the value, a fallback text is shown and the action value stays -1.
if ( statusMessages . TryGetValue ( sync . lat . TargetSetting . ValueIntNoScaleNativeUnit , out statusMessage ) )
{
Grid [ state . Value , 1 ] . Value = statusMessage ;
newValue = 255 ;
}
else
{
string errorDescription ;
if ( errorDescriptions . TryGetValue ( sync . lat . TargetSetting . ValueIntNoScaleNativeUnit , out errorDescription ) )
{
Grid [ state . Value , 1 ] . Value = errorDescription ;
newValue = 0 ;
}
else Grid [ state . Value , 1 ] . Value = StringLookup . GetString ( - 766084963 ) ;
}
}
// The tree is searched using the name in column 0. Column 2 gets a button only when a node is
// found and a plain cell otherwise, so the column is filled either way.
sync . TargetNode = Owner . FindBestNode ( Owner . navigationTree . Nodes , Grid [ state . Value , 0 ] . Value . ToString ( ) ) ;
if ( sync . TargetNode != null )
{
Grid [ state . Value , 2 ] = new SourceGrid . Cells . Button ( StringLookup . GetString ( - 765994819 ) ) ;
CustomEvents syncEvents = new CustomEvents ( ) ;
syncEvents . Click += sync . OnSelectionRequested ;
Grid [ state . Value , 2 ] . AddController ( syncEvents ) ;
}
else Grid [ state . Value , 2 ] = new SourceGrid . Cells . Cell ( ) ;
}
else
{
// When this is false, the column 0 text set here is kept instead of being replaced by the found
// node's text.
bool useNodeText = true ;
if ( Owner . BoostSettings . Any ( filter . MatchesSettingName ) )
{
TreeSelectionHandler2 boostHandler = new TreeSelectionHandler2 ( ) ;
boostHandler . Context = filter ;
state . Value ++ ;
Grid . Rows . Insert ( state . Value ) ;
Grid [ state . Value , 0 ] = new SourceGrid . Cells . Cell ( ) ;
Grid [ state . Value , 1 ] = new SourceGrid . Cells . Cell ( ) ;
// The display name comes from Owner.hht.mxy when it has an entry for the setting's name; otherwise
// the raw name is used.
if ( Owner . hht . mxy . ContainsKey ( boostHandler . Context . TargetSetting . Name ) ) Grid [ state . Value , 0 ] . Value = Owner . hht . mxy [ boostHandler . Context . TargetSetting . Name ] ;
else Grid [ state . Value , 0 ] . Value = boostHandler . Context . TargetSetting . Name ;
Grid [ state . Value , 1 ] . Value = Owner . PageCatalog . rph ( boostHandler . Context . TargetSetting . ValueIntNoScaleNativeUnit ) ;
string label = Grid [ state . Value , 0 ] . Value . ToString ( ) ;
// This chain turns the display label into the key used to search the tree. The first test that
// matches wins. Several branches keep only the first run of digits from the label.
if ( label . Contains ( StringLookup . GetString ( - 766071652 ) ) )
{
int number ;
// If the extracted characters do not parse, or BuildSettingLabel returns null or empty, the label
// is left as it was.
if ( int . TryParse ( new string ( label . SkipWhile ( DelegateCache . CharFilterOne ?? ( DelegateCache . CharFilterOne = DelegateCache . Instance . NotDigitCharOne ) ) . TakeWhile ( DelegateCache . CharFilterTwo ?? ( DelegateCache . CharFilterTwo = DelegateCache . Instance . DigitCharOne ) ) . ToArray ( ) ) , out number ) )
{
string settingLabel = Owner . BuildSettingLabel ( number ) ;
if ( ! string . IsNullOrEmpty ( settingLabel ) ) label = settingLabel ;
}
}
else if ( label . StartsWith ( StringLookup . GetString ( - 766301256 ) ) )
{
string digits = new string ( label . SkipWhile ( DelegateCache . CharFilterThree ?? ( DelegateCache . CharFilterThree = DelegateCache . Instance . NotDigitCharTwo ) ) . TakeWhile ( c => char . IsDigit ( c ) ) . ToArray ( ) ) ;
label = StringLookup . GetString ( - 766301262 ) + digits ;
}
else if ( label . StartsWith ( StringLookup . GetString ( - 766301107 ) ) )
{
// Skipping non-digits and then taking digits keeps the first digit run: "ab12c3" gives "12", and a
// label with no digits gives "".
string digits = new string ( label . SkipWhile ( c => ! char . IsDigit ( c ) ) . TakeWhile ( c => char . IsDigit ( c ) ) . ToArray ( ) ) ;
label = StringLookup . GetString ( - 766301092 ) + digits ;
}
else if ( label . StartsWith ( StringLookup . GetString ( - 766173664 ) ) )
{
string digits = new string ( label . SkipWhile ( DelegateCache . CharFilterSeven ?? ( DelegateCache . CharFilterSeven = DelegateCache . Instance . NotDigitCharFour ) ) . TakeWhile ( DelegateCache . CharFilterEight ?? ( DelegateCache . CharFilterEight = DelegateCache . Instance . DigitCharFour ) ) . ToArray ( ) ) ;
label = StringLookup . GetString ( - 766000783 ) + digits ;
}
else if ( label . StartsWith ( StringLookup . GetString ( - 766210811 ) ) )
{
// These labels map to a fixed key, and the row keeps its own caption rather than the node text.
label = StringLookup . GetString ( - 766168170 ) ;
useNodeText = false ;
}
else if ( label . StartsWith ( StringLookup . GetString ( - 766098836 ) ) )
{
label = StringLookup . GetString ( - 766301085 ) ;
useNodeText = false ;
}
boostHandler . Node = Owner . FindBestNode ( Owner . navigationTree . Nodes , label ) ;
if ( boostHandler . Node != null )
{
// When allowed, column 0 shows the text of the matched tree node in place of the display name.
if ( useNodeText ) Grid [ state . Value , 0 ] . Value = boostHandler . Node . Text ;
Grid [ state . Value , 2 ] = new SourceGrid . Cells . Button ( StringLookup . GetString ( - 765994819 ) ) ;
CustomEvents boostEvents = new CustomEvents ( ) ;
boostEvents . Click += boostHandler . SelectTreeNode ;
Grid [ state . Value , 2 ] . AddController ( boostEvents ) ;
}
else Grid [ state . Value , 2 ] = new SourceGrid . Cells . Cell ( ) ;
}
else if ( Owner . FuelSettings . Any ( filter . MatchesSettingLabel ) )
{
TreeSelectionHandler fuelHandler = new TreeSelectionHandler ( ) ;
fuelHandler . Owner = filter ;
state . Value ++ ;
Grid . Rows . Insert ( state . Value ) ;
Grid [ state . Value , 0 ] = new SourceGrid . Cells . Cell ( ) ;
Grid [ state . Value , 1 ] = new SourceGrid . Cells . Cell ( ) ;
// The fuel display name comes from Owner.hht.mxx, falling back to the raw setting name. The value
// text comes from mapDataSource.qsq applied to the raw value.
if ( Owner . hht . mxx . ContainsKey ( fuelHandler . Owner . TargetSetting . Name ) ) Grid [ state . Value , 0 ] . Value = Owner . hht . mxx [ fuelHandler . Owner . TargetSetting . Name ] ;
else Grid [ state . Value , 0 ] . Value = fuelHandler . Owner . TargetSetting . Name ;
Grid [ state . Value , 1 ] . Value = Owner . mapDataSource . qsq ( fuelHandler . Owner . TargetSetting . ValueIntNoScaleNativeUnit ) ;
// The tree key is built from the setting's raw name, not from the display label. Some tests are
// case-insensitive through ToLower and Contains; others are case-sensitive StartsWith checks. Each
// appends the name's first digit run to a fixed prefix.
string nodeName = fuelHandler . Owner . TargetSetting . Name ;
if ( nodeName . ToLower ( ) . Contains ( StringLookup . GetString ( - 766099124 ) ) ) nodeName = StringLookup . GetString ( - 766301170 ) + new string ( nodeName . SkipWhile ( c => ! char . IsDigit ( c ) ) . TakeWhile ( c => char . IsDigit ( c ) ) . ToArray ( ) ) ;
else if ( nodeName . ToLower ( ) . Contains ( StringLookup . GetString ( - 766099108 ) ) ) nodeName = StringLookup . GetString ( - 766301168 ) + new string ( nodeName . SkipWhile ( DelegateCache . CharFilterEleven ?? ( DelegateCache . CharFilterEleven = DelegateCache . Instance . NotDigitCharSix ) ) . TakeWhile ( c => char . IsDigit ( c ) ) . ToArray ( ) ) ;
else if ( nodeName . ToLower ( ) . Contains ( StringLookup . GetString ( - 766099084 ) ) ) nodeName = StringLookup . GetString ( - 766301141 ) + new string ( nodeName . SkipWhile ( c => ! char . IsDigit ( c ) ) . TakeWhile ( c => char . IsDigit ( c ) ) . ToArray ( ) ) ;
else if ( nodeName . ToLower ( ) . Contains ( StringLookup . GetString ( - 766099199 ) ) ) nodeName = StringLookup . GetString ( - 766301121 ) + new string ( nodeName . SkipWhile ( DelegateCache . CharFilterFifteen ?? ( DelegateCache . CharFilterFifteen = DelegateCache . Instance . NotDigitCharEight ) ) . TakeWhile ( c => char . IsDigit ( c ) ) . ToArray ( ) ) ;
else if ( nodeName . StartsWith ( StringLookup . GetString ( - 766301107 ) ) ) nodeName = StringLookup . GetString ( - 766301092 ) + new string ( nodeName . SkipWhile ( DelegateCache . CharFilterSeventeen ?? ( DelegateCache . CharFilterSeventeen = DelegateCache . Instance . NotDigitCharNine ) ) . TakeWhile ( DelegateCache . CharFilterEighteen ?? ( DelegateCache . CharFilterEighteen = DelegateCache . Instance . DigitCharNine ) ) . ToArray ( ) ) ;
else if ( nodeName . ToLower ( ) . Contains ( StringLookup . GetString ( - 766099094 ) ) ) nodeName = StringLookup . GetString ( - 766065863 ) ;
else if ( nodeName . StartsWith ( StringLookup . GetString ( - 766300988 ) ) ) { nodeName = StringLookup . GetString ( - 766301085 ) ;
useNodeText = false ;
}
fuelHandler . Node = Owner . FindBestNode ( Owner . navigationTree . Nodes , nodeName ) ;
if ( fuelHandler . Node != null )
{
if ( useNodeText ) Grid [ state . Value , 0 ] . Value = fuelHandler . Node . Text ;
Grid [ state . Value , 2 ] = new SourceGrid . Cells . Button ( StringLookup . GetString ( - 765994819 ) ) ;
CustomEvents fuelEvents = new CustomEvents ( ) ;
fuelEvents . Click += fuelHandler . SelectTreeNode ;
Grid [ state . Value , 2 ] . AddController ( fuelEvents ) ;
}
else Grid [ state . Value , 2 ] = new SourceGrid . Cells . Cell ( ) ;
// Fuel rows add their action button here with -1, which resolves to 0 unless BoostSettings
// contains the setting.
AddActionButton ( fuelHandler . Owner . TargetSetting , - 1 , ref state ) ;
}
else if ( filter . TargetSetting . IsPreDef )
{
TreeNodeSelector selector = new TreeNodeSelector ( ) ;
selector . Host = filter ;
string caption = selector . Host . TargetSetting . Name ;
// The continue skips this setting before a row index is used, and it also skips the action button
// at the end of the loop.
if ( selector . Host . TargetSetting . Name == StringLookup . GetString ( - 766099295 ) && Owner . SettingsHandler . isGEN2 ) continue ;
state . Value ++ ;
Grid . Rows . Insert ( state . Value ) ;
Grid [ state . Value , 0 ] = new SourceGrid . Cells . Cell ( ) ;
Grid [ state . Value , 1 ] = new SourceGrid . Cells . Cell ( ) ;
string settingName = selector . Host . TargetSetting . Name ;
// Two specific names get fixed captions and action value 255. A third gets a caption and no action
// button. All other names keep their own name as the caption.
if ( settingName == StringLookup . GetString ( - 766099302 ) )
{
caption = StringLookup . GetString ( - 766300958 ) ;
newValue = 255 ;
}
else if ( settingName == StringLookup . GetString ( - 766099213 ) )
{
caption = StringLookup . GetString ( - 766301028 ) ;
newValue = 255 ;
}
else if ( settingName == StringLookup . GetString ( - 766099295 ) )
{
addAction = false ;
caption = StringLookup . GetString ( - 766301005 ) ;
}
Grid [ state . Value , 0 ] . Value = caption ;
if ( selector . Host . TargetSetting . Name . ToLower ( ) . Contains ( StringLookup . GetString ( - 766300824 ) ) )
{
// For names containing this text, the value column shows one of two fixed strings, chosen by
// whether the raw value is zero.
Grid [ state . Value , 1 ] . Value = selector . Host . TargetSetting . ValueIntNoScaleNativeUnit == 0 ? StringLookup . GetString ( - 766300903 ) : StringLookup . GetString ( - 766300830 ) ;
}
else
{
// Otherwise the first entry of tuneData.pjr that matches the setting's value supplies the
// description. Without a match, a zero value gets one text and any other value gets the fallback.
ChartData match = Owner . tuneData . pjr ( StringLookup . GetString ( - 766300721 ) ) . FirstOrDefault ( selector . Host . MatchesSettingValue ) ;
if ( match != null ) Grid [ state . Value , 1 ] . Value = match . GetDescription ( ) ;
else if ( selector . Host . TargetSetting . ValueIntNoScaleNativeUnit == 0 ) Grid [ state . Value , 1 ] . Value = StringLookup . GetString ( - 766300711 ) ;
else Grid [ state . Value , 1 ] . Value = StringLookup . GetString ( - 766084963 ) ;
}
// Predefined rows all look up the same fixed tree key, not their own names.
selector . TargetNode = Owner . FindBestNode ( Owner . navigationTree . Nodes , StringLookup . GetString ( - 766300701 ) ) ;
if ( selector . TargetNode != null )
{
Grid [ state . Value , 2 ] = new SourceGrid . Cells . Button ( StringLookup . GetString ( - 765994819 ) ) ;
CustomEvents selectorEvents = new CustomEvents ( ) ;
selectorEvents . Click += selector . OnNodeSelected ;
Grid [ state . Value , 2 ] . AddController ( selectorEvents ) ;
}
else Grid [ state . Value , 2 ] = new SourceGrid . Cells . Cell ( ) ;
// Column 3 gets a plain cell first; the AddActionButton call at the end of the loop replaces it
// when addAction is still true.
if ( newValue == - 1 ) Grid [ state . Value , 3 ] = new SourceGrid . Cells . Cell ( ) ;
}
else if ( filter . TargetSetting . IsOBD2Setting )
{
TreeSelectionHandler3 obdHandler = new TreeSelectionHandler3 ( ) ;
obdHandler . Context = filter ;
// Names that start with the given prefix lose their first four characters before being shown.
string obdName = obdHandler . Context . TargetSetting . Name . StartsWith ( StringLookup . GetString ( - 766300687 ) ) ? obdHandler . Context . TargetSetting . Name . Substring ( 4 ) : obdHandler . Context . TargetSetting . Name ;
state . Value ++ ;
Grid . Rows . Insert ( state . Value ) ;
Grid [ state . Value , 0 ] = new SourceGrid . Cells . Cell ( obdName ) ;
Grid [ state . Value , 1 ] = new SourceGrid . Cells . Cell ( ) ;
obdHandler . TargetNode = Owner . FindBestNode ( Owner . navigationTree . Nodes , StringLookup . GetString ( - 766300788 ) ) ;
if ( obdHandler . TargetNode != null )
{
Grid [ state . Value , 2 ] = new SourceGrid . Cells . Button ( StringLookup . GetString ( - 765994819 ) ) ;
CustomEvents obdEvents = new CustomEvents ( ) ;
obdEvents . Click += obdHandler . SelectTreeNode ;
Grid [ state . Value , 2 ] . AddController ( obdEvents ) ;
}
else Grid [ state . Value , 2 ] = new SourceGrid . Cells . Cell ( ) ;
if ( newValue == - 1 ) Grid [ state . Value , 3 ] = new SourceGrid . Cells . Cell ( ) ;
}
else addAction = false ;
}
// Runs for every branch except the skipped predefined name and uncategorised settings.
if ( addAction ) AddActionButton ( filter . TargetSetting , newValue , ref state ) ;
}
}
finally
{
if ( settings != null ) { settings . Dispose ( ) ;
}
}
FitGridHeight ( ) ;
}

/// <summary>
/// Writes an action button into column 3 of the current row. The handler captures the setting and
/// the target value. A value of -1 resolves to 255 for a setting in BoostSettings and 0 otherwise,
/// so a fuel setting passed -1 writes 0.
/// </summary>
internal void AddActionButton(ECUSetting setting , int newValue , ref StateBlock state)
{
CellValueHandler handler = new CellValueHandler ( ) ;
handler . Host = this ;
handler . Setting = setting ;
handler . NewValue = newValue ;
if ( handler . NewValue == - 1 )
{
if ( Owner . BoostSettings . Contains ( handler . Setting ) ) handler . NewValue = 255 ;
else handler . NewValue = 0 ;
}
Grid [ state . Value , 3 ] = new SourceGrid . Cells . Button ( StringLookup . GetString ( - 766123201 ) ) ;
CustomEvents events = new CustomEvents ( ) ;
EventHandler clickHandler = handler . OnCellValueChanged ;
// The CustomEvents instance is new, so removing the handler first leaves exactly one subscription.
events . Click -= clickHandler ;
events . Click += clickHandler ;
Grid [ state . Value , 3 ] . AddController ( events ) ;
}

/// <summary>
/// Sets the height to row height times row count; for example, a DefaultHeight of 20 with 6 rows
/// gives 120. RelayoutPending is set first so Relayout runs even when the height did not change.
/// </summary>
internal void FitGridHeight()
{
if ( Grid == null ) return ;
int height = Grid . DefaultHeight * Grid . RowsCount ;
if ( Grid . Height != height ) Grid . Height = height ;
Builder . RelayoutPending = true ;
Builder . Relayout ( ) ;
}
}

private sealed class EditorState
{
public SettingsLayout GridManager ;
public SettingComboBox2 ModeSetting , ChannelSetting , OptionSetting ;
public EditorBuilder Context ;
/// <summary>
/// Does nothing while settings are loading. Otherwise it hides all four groups and then shows only
/// those that apply. A mode value of 0 shows group 500, plus 501 when the channel value is
/// non-zero. Any other mode shows group 600, plus 601 when the option value is 0. For example, mode
/// 1 with option 0 shows 600 and 601.
/// </summary>
internal void UpdateSettingStates(object sender , EventArgs e )
{
if ( Context . Owner . SettingsHandler . IsLoading ) return ;
GridManager . HideGroup ( 500 ) ;
GridManager . HideGroup ( 501 ) ;
GridManager . HideGroup ( 600 ) ;
GridManager . HideGroup ( 601 ) ;
if ( ModeSetting . GetSetting ( ) . ValueIntNoScaleNativeUnit == 0 )
{
GridManager . ShowGroup ( 500 ) ;
if ( ChannelSetting . GetSetting ( ) . ValueIntNoScaleNativeUnit != 0 ) GridManager . ShowGroup ( 501 ) ;
}
else
{
GridManager . ShowGroup ( 600 ) ;
if ( OptionSetting . GetSetting ( ) . ValueIntNoScaleNativeUnit == 0 ) GridManager . ShowGroup ( 601 ) ;
}
GridManager . Relayout ( ) ;
}
}

private sealed partial class GridBindingState
{
public SettingsLayout Controller ;
public List < SettingDescriptor > CandidateList ;
public List < SettingComboBox2 > ChannelSwitches ;
public PageStateA10 Context ;
}
}
