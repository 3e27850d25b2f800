using System;
using Devart.Shell;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace YX
{ /// <summary>
    /// IOptionsHelper implementation - the helper object for working with the options in 
    /// the Tools -> Options dialog
    /// </summary>
    internal sealed class OptionsHelper 
        : yXR
    {
        /// <summary>
        /// Set here and left for the options page to read once it opens, so it can select the
        /// requested tab.
        /// </summary>
        internal static Guid PendingPageId = Guid.Empty;
        internal static string PendingPageSearcher = null;
        #region IOptionsHelper Members

        /// <summary>
        /// Shows the options dialog page by the path
        /// </summary>
        /// <param name="path">The path to the options dialog page
        /// To show the option dialog page with child controls in particular tab use the extended syntax
        /// EditOptions("Options\ToolWindow:Child Options")</param>
        /// <exception cref="ArgumentException">if the path page does not exist</exception>
        /// <exception cref="InvalidOperationException">if the page has no GUID or the command cannot be executed</exception>
        public override bool EditOptions(object owner, string path, IOptionGroup group, bool modal)
        {
            object target;
            Guid cmdGroup;

            if (!string.IsNullOrEmpty(path))
            {
                string pagePath, pageSearcher;

                // n > 0: a colon at index 0 makes the whole string the page path. Example:
                // "Options\ToolWindow:Child Options" gives the page "Options\ToolWindow" and the
                // tab "Child Options".
                int n = path.IndexOf(':');
                if (n > 0)
                {
                    pagePath = path.Substring(0, n);
                    pageSearcher = path.Substring(n + 1);
                }
                else
                {
                    pagePath = path;
                    pageSearcher = null;
                }

              sXf pageNode = FindPageNode(pagePath);
                if (pageNode == null)
                    throw new ArgumentException(string.Format("The page node does not exist by path '{0}'",
                      pagePath));
                if (pageNode.DAF == Guid.Empty)
                    throw new InvalidOperationException(
                      string.Format("The page '{0}' does not have a GUID. The navigation is impossible.",
                      pageNode.VAp));

                // The page GUID string is the ToolsOptions command argument and opens the dialog
                // on that page; a null argument opens it with no page selected.
                target = pageNode.DAF.ToString();
                if (!string.IsNullOrEmpty(pageSearcher))
                {//pass the tab to the property page object
                    // Set only when a tab is named; without one, any earlier pending values stay
                    // as they were.
                    PendingPageId = pageNode.DAF;
                    PendingPageSearcher = pageSearcher;
                }
            }
            else
                target = null;

            IVsUIShell service = (IVsUIShell)((Devart.Shell.Vs.VsServiceProvider)ServiceManager.Globals[sT.Hml]).GetService(typeof(SVsUIShell));

            cmdGroup = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
            // PostExecCommand only queues the command, so this returns before the dialog appears;
            // owner, group and modal are not used.
            if (service.PostExecCommand(ref cmdGroup, (uint)VSConstants.VSStd97CmdID.ToolsOptions, 0, ref target) != VSConstants.S_OK)
                throw new InvalidOperationException("Failed to execute global command 'ToolsOptions'.");

            return true;
        }

        // XPath of the node should be separated by '\'
        private sXf FindPageNode(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

          sXf node = EA7();
            int start = 0;
            // Walks the path one '\' segment at a time. Example: "A\B" matches the child "A" of
            // the root, then its child "B".
            while (start < path.Length)
            {
                int end = path.IndexOf('\\', start);
                // The last segment runs to the end of the string.
                if (end < 0) end = path.Length;
                string nodeName = path.Substring(start, end - start);

              sXf n = null;
              // The first child whose name matches, ignoring case, is taken.
              foreach (sXf child in node.bAv)
                    if (child.HAP.Equals(nodeName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        n = child;
                        break;
                    }

                if (n == null)
                    return null;
                else
                    node = n;

                // A trailing '\' moves start past the end and ends the loop.
                start = end + 1;
            }

            // Only a node with a GUID and a name counts as a page; otherwise null is returned and
            // EditOptions throws ArgumentException.
            if (node.uA2 == Guid.Empty || string.IsNullOrEmpty(node.VAp))
                return null;
            else
                return node;
        }

        #endregion
    }
}
