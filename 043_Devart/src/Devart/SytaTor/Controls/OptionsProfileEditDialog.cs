/*
 * Base dialog for editing an option profile. Assigning a new Profile rebuilds the window caption
 * from the subclass's Feature name, the profile name and the active flag. Subclasses call
 * UpdateFormTitle after an edit to add an asterisk and mark the dialog dirty, and closing with
 * Cancel while dirty asks the user to confirm. Helpers filter a two-level tree list and report how
 * many items are visible versus the total.
 */
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ShellResources = Devart.Shell.ControlsSR;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Controls
{
    public class OptionsProfileEditDialog : SizeableDialog
    {
        /// <summary>
        /// Set only by UpdateFormTitle, and it gates the cancel confirmation in OnClosing.
        /// </summary>
        private bool isCaptionDirty;
        private IOptionProfile profile;
        private bool isActiveProfile;

        public OptionsProfileEditDialog()
        {
            this.LayoutInfo = (Devart.Shell.Common.Utils.LayoutInfo.CorrectSize | Devart.Shell.Common.Utils.LayoutInfo.Sizeable | Devart.Shell.Common.Utils.LayoutInfo.SizeFromLayout);
        }

        /// <summary>
        /// The setter does not refresh the caption, so set this before Profile if the caption
        /// should show the active suffix.
        /// </summary>
        public bool IsActiveProfile
        {
            get
            {
                return this.isActiveProfile;
            }

            set
            {
                this.isActiveProfile = value;
            }
        }

        public IOptionProfile Profile
        {
            get
            {
                return this.profile;
            }

            set
            {
                // The comparison is by reference, so assigning the same profile again does not
                // rebuild the caption.
                if (this.profile != value)
                {
                    this.profile = value;
                    OnProfileChanged();
                }
            }
        }

        protected virtual string Feature
        {
            get
            {
                return string.Empty;
            }
        }

        protected virtual void OnProfileChanged()
        {
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // Feature is empty unless a subclass overrides it, so the base pattern is filled with
            // an empty string.
            string captionBase = string.Format(ShellResources.OptionsProfileEditDialog_CaptionBasePattern, this.Feature);

            if (this.profile == null || string.IsNullOrEmpty(this.profile.ProfileName))
            {
                this.Text = captionBase;
            }
            else
            {
                var sb = new StringBuilder();
                sb.AppendFormat(ShellResources.OptionsProfileEditDialog_CaptionSpecProfilePattern, captionBase, this.profile.ProfileName);
                if (IsActiveProfile)
                {
                    sb.AppendFormat(" ({0})", ShellResources.OptionsProfileEditDialog_CaptionActiveProfile);
                }

                this.Text = sb.ToString();
            }
        }

        protected T GetProfile<T>() where T : IOptionProfile
        {
            return (T)this.Profile;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Only a Cancel result is checked, so other dialog results close without a prompt even
            // when the dialog is dirty.
            if (this.isCaptionDirty && this.DialogResult == DialogResult.Cancel)
            {
                e.Cancel = !ConfirmCancelDlg();
            }
            base.OnClosing(e);
        }

        private bool ConfirmCancelDlg()
        {
            // ShowMessage returns the index of the chosen button, and 0 is Yes, so true means the
            // user agreed to discard changes.
            return ServiceManager.Messages.ShowMessage(this, ShellResources.ProfileOptionsPage_CancelWarning_Msg,
                null, new string[] { Shell.GlossaryRes.YesButton, Shell.GlossaryRes.NoButton }, 0, 1, MessageIcon.Warning) == 0;
        }

        protected void UpdateFormTitle()
        {
            // This guard keeps repeated edits from appending more than one asterisk.
            if (this.isCaptionDirty == false)
            {
                this.Text += " *";
                this.isCaptionDirty = true;
            }
        }

        protected void ApplyFilterHandler(CustomTreeList treeList, ApplyFilterEventArgs e)
        {
            treeList.FindFilterText = e.Value;

            // Only top-level nodes are updated: each one stays visible only if at least one direct
            // child is visible. A group with no children is always hidden.
            foreach (TreeListNode node in treeList.Nodes)
            {
                int visibleChildren = 0;
                treeList.NodesIterator.DoLocalOperation(child =>
                {
                    if (child.Visible)
                    {
                        visibleChildren++;
                    }
                }, node.Nodes);
                node.Visible = visibleChildren > 0;
            }

            e.FilteredCount = GetVisibleItemsCount(treeList);
            e.TotalCount = GetItemsCount(treeList);
        }

        /// <summary>
        /// Counts visible nodes at every level, so visible group nodes are included in the filtered
        /// count.
        /// </summary>
        public int GetVisibleItemsCount(CustomTreeList treeList)
        {
            int result = 0;
            treeList.NodesIterator.DoOperation(node =>
            {
                if (node.Visible)
                {
                    result++;
                }
            });
            return result;
        }

        /// <summary>
        /// Counts top-level nodes plus their direct children only. For example, two groups with 3
        /// and 4 children give 2 + 3 + 4 = 9.
        /// </summary>
        public int GetItemsCount(CustomTreeList treeList)
        {
            int result = treeList.Nodes.Count;
            foreach (TreeListNode node in treeList.Nodes)
            {
                result += node.Nodes.Count;
            }

            return result;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OptionsProfileEditDialog
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "OptionsProfileEditDialog";
            this.ResumeLayout(false);

        }
    }
}
