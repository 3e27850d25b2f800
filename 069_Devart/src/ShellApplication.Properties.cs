/*
 * Exposes the GUI mode kept in the init parameters and implements the settings hooks by node name.
 * Shortcuts, ToolbarCustomization, WindowLayouts and FindAndReplace are exported, imported or
 * reset through their own managers, but only when settings management is enabled, and shortcuts
 * are further gated by their own feature flag. It also supplies the keyboard option page and the
 * Shell option group.
 */
using System;

using Devart.Shell;
using Devart.Shell.Studio;

public partial class ShellApplication : IUserSettings, IDisposable
{
    public override GUIMode GuiMode
    {
        get { return ((ProductShellParameters)this.InitParameters).GuiMode; }
    }

    public override void SetGuiMode(GUIMode value)
    {
        ProductShellParameters initParams = (ProductShellParameters)this.InitParameters;
        GUIMode current = initParams.GuiMode;
        // Acts only on a real change: console mode installs a ShowError overload as the message
        // loop idle handler, and any other mode clears it.
        if (current != value)
        {
            initParams.GuiMode = value;
            MessageLoop.SetHandler(value == GUIMode.Console ? new MessageLoop.IdleHandler(ShowError) : null);
        }
    }

    public void ExportSettings(string nodeName, System.Xml.XmlTextWriter writer)
    {
        IShellFeatures features = InitParameters.Features;
        if (!features.SettingsManagment)
            return;
        if (nodeName == "Shortcuts")
        {
            if (features.Shortcuts)
                ((ShortcutManager)ServiceManager.Shortcuts).WriteXml(writer);
        }
        else if (nodeName == "ToolbarCustomization")
            LayoutManager.SaveToolbars(writer);
        else if (nodeName == "WindowLayouts")
            LayoutManager.SaveWindowLayout(
                GetActiveToolWindow(), writer);
        else if (nodeName == "FindAndReplace")
            FindReplaceSettings.WriteXml(writer);
    }

    public void ImportSettings(string nodeName, System.Xml.XmlTextReader reader)
    {
        IShellFeatures features = InitParameters.Features;
        if (!features.SettingsManagment)
            return;
        if (nodeName == "Shortcuts")
        {
            if (features.Shortcuts)
                ImportShortcuts(reader);
        }
        else
        {
            // Layout stays suspended for the whole import and is resumed in finally even if
            // reading throws; a Shortcuts node never reaches this branch.
            IWorkspaceHost service = ServiceManager.Windows as IWorkspaceHost;
            service.SuspendLayout();
            try
            {
                service.LockUnlockLayout();
                if (nodeName == "ToolbarCustomization")
                    LayoutManager.LoadToolbars(reader);
                else if (nodeName == "WindowLayouts")
                {
                    LayoutManager.LoadWindowLayout(reader);
                    // If the layout reader stopped short of the end element, Skip moves past the
                    // rest of the node so the caller continues from the next node.
                    if (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                        reader.Skip();
                    // A VS2003 layout is applied again after it is loaded.
                    if (LayoutManager.GetCurrentLayout() == WindowsLayout.VS2003)
                        LayoutManager.ApplyLayout(LayoutManager.GetCurrentLayout());
                }
                else if (nodeName == "FindAndReplace")
                    FindReplaceSettings.ReadXml(reader);
            }
            finally
            {
                service.ResumeLayout();
            }
        }
    }

    public void ResetSettings(string nodeName)
    {
        IShellFeatures features = InitParameters.Features;
        if (!features.SettingsManagment)
            return;
        if (nodeName == "ToolbarCustomization")
        {
            // Resets both the command bar service and each bar the user customized in the bar
            // manager.
            ResetToolbars();
            ClearToolStrips();
        }
        else if (nodeName == "WindowLayouts")
            RestoreWindowLayout();
        else if (nodeName == "Shortcuts")
        {
            if (features.Shortcuts)
                ((ShortcutManager)ServiceManager.Shortcuts).ResetSettings(nodeName);
        }
        else if (nodeName == "FindAndReplace")
            FindReplaceSettings.Reset();
    }
    public override IOptionPage CreateOptionPage(string page)
    {
        IShellFeatures features = InitParameters.Features;
        // EnvKeyboard is matched case-insensitively; with the options window or shortcuts off,
        // this returns null rather than falling back to the base page.
        if (String.Compare(page, "EnvKeyboard", StringComparison.InvariantCultureIgnoreCase) == 0)
        {
            if (features.OptionsWindow && features.Shortcuts)
                return new KeyboardOptionPage();
            else
                return null;
        }
        else
            return base.CreateOptionPage(page);
    }
    public override IOptionGroup CreateOptionGroup(string group)
    {
        // Only the Shell group, matched case-insensitively, is replaced by StudioShellOptionGroup.
        if (String.Compare(group, "Shell", StringComparison.InvariantCultureIgnoreCase) == 0)
            return new StudioShellOptionGroup();
        else
            return base.CreateOptionGroup(group);
    }
}
