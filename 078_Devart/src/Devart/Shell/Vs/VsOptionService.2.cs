/*
 * Opens the Tools Options dialog, optionally at a given page of the option tree held by the
 * OptionService base class. EditOptions splits a "path:item" string, resolves the path to a page
 * node with FindPageNode, and posts the ToolsOptions command with the page GUID. Any item part is
 * stored in two static fields.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Utils;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
  internal sealed class VsOptionService : OptionService
  {
    #region Overrided Methods

    public override void EditOptions(string navigateTo)
    {
      object navigate;
      if (!String.IsNullOrEmpty(navigateTo))
      {
        string pageNavPath;
        string pageItemNav;
        OptionTreeNode pageNode;
        // Only a colon after the first character splits the string: "Editor\Fonts:Size" gives path
        // "Editor\Fonts" and item "Size", while ":Size" has index 0 and is taken whole as the
        // path.
        int index = navigateTo.IndexOf(':');
        if (index > 0)
        {
          pageNavPath = navigateTo.Substring(0, index);
          pageItemNav = navigateTo.Substring(index + 1);
        }
        else
        {
          pageNavPath = navigateTo;
          pageItemNav = null;
        }
        pageNode = FindPageNode(pageNavPath);
        if (pageNode == null)
        {
          throw new ArgumentException(
            String.Format("The page node does not exist by path '{0}'", pageNavPath));
        }
        if (pageNode.PageGuid == Guid.Empty)
        {
          throw new InvalidOperationException(
            String.Format("The page '{0}' does not have a GUID. The navigation is impossible.", pageNode.PageId));
        }

        navigate = pageNode.PageGuid.ToString();

        // The static fields are written only when an item part is present, so values from an
        // earlier call stay when this call has none.
        if (!String.IsNullOrEmpty(pageItemNav))
        {
          VsOptionService.PageIdToNavigate = pageNode.PageGuid;
          VsOptionService.ItemToNavigate = pageItemNav;
        }
      }
      else
      {
        navigate = null;
      }

      VsServiceProvider serviceProvider = (VsServiceProvider)ServiceManager.Globals[Constants.ServiceProvider];
      IVsUIShell uiShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));

      Guid grCmdSet = VSConstants.GUID_VSStandardCommandSet97;
      // navigate is the page GUID string, or null to open the dialog at no particular page; any
      // nonzero HRESULT becomes an exception.
      int success = uiShell.PostExecCommand(ref grCmdSet, (uint)VSConstants.VSStd97CmdID.ToolsOptions, 0, ref navigate);
      if (success != 0)
      {
        throw new InvalidOperationException("Failed to execute global command 'ToolsOptions'.");
      }
    }

    #endregion

    #region Private Methods

    private OptionTreeNode FindPageNode(string path)
    {
      if (String.IsNullOrEmpty(path))
      {
        return null;
      }

      OptionTreeNode node = this.RootNode;
      int start = 0;
      // Walks the backslash-separated names one level at a time, comparing each case-insensitively
      // with the current node's children. For "A\B" it takes "A" under RootNode and then "B" under
      // that, returning null at the first name with no match.
      while (start < path.Length)
      {
        int end = path.IndexOf('\\', start);
        if (end < 0)
        {
          end = path.Length;
        }
        string name = path.Substring(start, end - start);
        OptionTreeNode child = null;
        foreach (OptionTreeNode n in node.SubNodes)
        {
          if (n.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
          {
            child = n;
            break;
          }
        }
        if (child == null)
        {
          return null;
        }
        node = child;
        start = end + 1;
      }

      // Test whether the found node is a page node
      if (node.ModuleId != Guid.Empty && !String.IsNullOrEmpty(node.PageId))
      {
        return node;
      }

      return null;
    }

    #endregion

    internal static Guid PageIdToNavigate = Guid.Empty;
    internal static string ItemToNavigate = null;
  }
}
