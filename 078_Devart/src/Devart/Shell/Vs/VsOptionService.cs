/*
 * Opens the IDE's Tools/Options dialog, optionally on a page chosen by a shell option path. A path
 * has the form "A\B" or "A\B:rest": the part before the first colon is matched segment by segment
 * against the option page tree, the matched page's GUID is passed to the ToolsOptions command, and
 * a non-empty remainder is stored in two static fields together with that GUID. Unknown or
 * GUID-less pages raise exceptions rather than opening a default page.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.Win32;
using Microsoft.VisualStudio.TextManager.Interop;


namespace Devart.Shell.Vs
{
    using Devart.Shell;

    sealed class VsOptionService : OptionService
    {
        /// <summary>
        /// Set together with NavigateOptionsPath by EditOptions only when a path carries a part
        /// after the colon; they are left unchanged otherwise.
        /// </summary>
        internal static Guid NavigateOptionsGuid = Guid.Empty;
        internal static string NavigateOptionsPath = null;

        public override bool EditOptions(object context, string path, IOptionGroup group, bool save)
        {
            object option_page_guid;

            if (!string.IsNullOrEmpty(path))
            {
                string path1;
                string path2;
                // A colon at index 0 is not treated as a separator, so ":x" is looked up whole;
                // "Env\Fonts:Size" gives path1 "Env\Fonts" and path2 "Size".
                int index1 = path.IndexOf(':');
                if (index1 > 0)
                {
                    path1 = path.Substring(0, index1);
                    path2 = path.Substring(index1 + 1);
                }
                else
                {
                    path1 = path;
                    path2 = null;
                }

                OptionPageNode opn1 = FindOptionPageNodeByName(path1);
                if (opn1 == null)
                {
                    throw new ArgumentException(String.Format("The page node does not exist by path '{0}'", path1));
                }
                if (opn1.Guid == Guid.Empty)
                {
                    throw new InvalidOperationException(String.Format("The page '{0}' does not have a GUID. The navigation is impossible.", opn1.Caption));
                }
                // The GUID is passed as its string form; a null argument, used for an empty path,
                // opens the dialog without choosing a page.
                option_page_guid = opn1.Guid.ToString();

                if (!string.IsNullOrEmpty(path2))
                {
                    NavigateOptionsGuid = opn1.Guid;
                    NavigateOptionsPath = path2;
                }
            }
            else
            {
                option_page_guid = null;
            }

            VsServiceProvider service_provider = (VsServiceProvider)ServiceManager.Globals[GlobalServiceType.ServiceProvider];
            IVsUIShell ui_shell = (IVsUIShell)service_provider.GetService(typeof(SVsUIShell));

            Guid group_id = VSConstants.GUID_VSStandardCommandSet97;
            // PostExecCommand queues the command, so the dialog opens after this method returns;
            // any result other than S_OK becomes an exception, and otherwise the method always
            // returns true.
            int err = ui_shell.PostExecCommand(ref group_id, (uint)VSConstants.VSStd97CmdID.ToolsOptions, 0, ref option_page_guid);
            if (err != VSConstants.S_OK)
            {
                throw new InvalidOperationException("Failed to execute global command 'ToolsOptions'.");
            }

            return true;
        }

        // It searches an option page node by its hierarchical path.
        // If the given path is invalid or there is no page node by the path, it returns null.
        private OptionPageNode FindOptionPageNodeByName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            OptionPageNode root = GetRootOptionPage();

            int offs = 0;
            while (offs < path.Length)
            {
                // Segments are split on backslashes; an empty segment, as in "A\\B", matches no
                // child and ends the search with null.
                int next = path.IndexOf('\\', offs);
                if (next < 0)
                {
                    next = path.Length;
                }

                string name = path.Substring(offs, next - offs);
                OptionPageNode found = null;

                foreach (OptionPageNode child in root.ChildOptionPages)
                {
                    // Names are compared ignoring case under the current culture, and the first
                    // matching child wins.
                    if (child.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        found = child;
                        break;
                    }
                }

                if (found == null)
                {
                    return null;
                }
                root = found;
                offs = next + 1;
            }

            // A node reached by the path but lacking a page GUID or caption counts as not found.
            if (root.PageGuid == Guid.Empty || string.IsNullOrEmpty(root.Caption))
            {
                return null;
            }

            return root;
        }
    }
}
