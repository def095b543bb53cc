/*
 * Builds the child pages of a settings tree. Each method creates a helper object, gives it this
 * form as owner and a new DataPanel, adds that panel as a child of the parent node e through
 * AddChildTreeNode, and registers one of the helper's methods with the panel through
 * AddSelectionRequested. The first four methods also set the panel title and use SettingBinder to
 * link entries of AllSettings to the new node. The last four do neither.
 */
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private void AddMainPanelNode(TreeNode e)
    {
        MainPanelBuilder builder = new MainPanelBuilder();
        builder.Host = this;
        builder.Text = StringLookup.GetString(-766506046);
        builder.Value = 0d;
        // The panel must be stored on the builder before the next lines run, because the title,
        // the tree node and the handler registration all read it from builder.Page.
        builder.Page = new DataPanel(StringLookup.GetString(-766506030), this, StringLookup.GetString(-766505992), 4, 205);
        builder.Page.SetTitle(StringLookup.GetString(-765988682));
        TreeNode treeNode = AddChildTreeNode(builder.Page, e);
        // The binder gets both the parent node and the new child node. The third argument is false
        // here and in every other binder call.
        SettingBinder settingBinder = new SettingBinder(e, treeNode, false);
        // This page binds settings 107 and 108. The next three methods bind the same set, 162, 167
        // and 224.
        settingBinder.BindSettingsToValues(AllSettings, new int[] { 107, 108 });
        // The delegate targets this builder instance, so BuildLayout sees the Host, Text, Value
        // and Page assigned above.
        builder.Page.AddSelectionRequested(new EventHandler(builder.BuildLayout));
    }

    private void AddLayoutNode(TreeNode e)
    {
        FormContext context = new FormContext();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766506081), this, StringLookup.GetString(-766506052), 5, 206);
        context.Host.SetTitle(StringLookup.GetString(-765988682));
        TreeNode treeNode = AddChildTreeNode(context.Host, e);
        SettingBinder settingBinder = new SettingBinder(e, treeNode, false);
        // Uses the same setting ids as the parameter and calibration pages.
        settingBinder.BindSettingsToValues(AllSettings, new int[] { 162, 167, 224 });
        context.Host.AddSelectionRequested(new EventHandler(context.BuildLayout));
    }

    private void AddParameterPanelNode(TreeNode e)
    {
        ParameterPanelScope scope = new ParameterPanelScope();
        scope.Owner = this;
        scope.Connection = new DataPanel(StringLookup.GetString(-766505879), this, StringLookup.GetString(-766505972), 5, 207);
        scope.Connection.SetTitle(StringLookup.GetString(-765988682));
        TreeNode treeNode = AddChildTreeNode(scope.Connection, e);
        SettingBinder settingBinder = new SettingBinder(e, treeNode, false);
        settingBinder.BindSettingsToValues(AllSettings, new int[] { 162, 167, 224 });
        scope.Connection.AddSelectionRequested(new EventHandler(scope.BuildParameterPanel));
    }

    private void AddCalibrationNode(TreeNode e)
    {
        CalibrationPageState state = new CalibrationPageState();
        state.Owner = this;
        // Uses the same string id as the main panel's Text, and Scale starts at 0 just as Value
        // does there.
        state.Title = StringLookup.GetString(-766506046);
        state.Scale = 0d;
        state.Container = new DataPanel(StringLookup.GetString(-766505921), this, StringLookup.GetString(-766505776), 5, 208);
        state.Container.SetTitle(StringLookup.GetString(-765988682));
        TreeNode treeNode = AddChildTreeNode(state.Container, e);
        SettingBinder settingBinder = new SettingBinder(e, treeNode, false);
        settingBinder.BindSettingsToValues(AllSettings, new int[] { 162, 167, 224 });
        state.Container.AddSelectionRequested(new EventHandler(state.BuildChannelLayout));
    }

    private void AddMapPageNode(TreeNode e)
    {
        MapPageState state = new MapPageState();
        state.Owner = this;
        state.Store = new DataPanel(StringLookup.GetString(-766505855), this, StringLookup.GetString(-766505809), 6, 209);
        // The new node is not kept because no settings are bound to this page.
        AddChildTreeNode(state.Store, e);
        state.Store.AddSelectionRequested(new EventHandler(state.BuildPageThree));
    }

    private void AddExportNode(TreeNode e)
    {
        ExportHandler handler = new ExportHandler();
        handler.Owner = this;
        handler.ConnectionSource = new DataPanel(StringLookup.GetString(-766505661), this, StringLookup.GetString(-766505646), 7, 210);
        AddChildTreeNode(handler.ConnectionSource, e);
        // A method named OnClick is registered here as the panel's selection handler, not as a
        // click handler.
        handler.ConnectionSource.AddSelectionRequested(new EventHandler(handler.OnClick));
    }

    private void AddAlarmNode(TreeNode e)
    {
        AlarmPageState state = new AlarmPageState();
        state.Owner = this;
        state.Device = new DataPanel(StringLookup.GetString(-766505612), this, StringLookup.GetString(-766505721), 8, 211);
        AddChildTreeNode(state.Device, e);
        state.Device.AddSelectionRequested(new EventHandler(state.BuildLayout));
    }

    private void AddDisplayPageNode(TreeNode e)
    {
        DisplayPageState state = new DisplayPageState();
        state.Owner = this;
        state.PageHost = new DataPanel(StringLookup.GetString(-766505690), this, StringLookup.GetString(-766505674), 9, 212);
        AddChildTreeNode(state.PageHost, e);
        state.PageHost.AddSelectionRequested(new EventHandler(state.BuildToolPanel));
    }
}
