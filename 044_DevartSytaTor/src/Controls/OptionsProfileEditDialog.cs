/*
 * Provides a generic base dialog for editing a TProfile option profile, whose caption is rebuilt
 * from the feature name, profile name and active flag when a different profile is assigned.
 * Derived dialogs call UpdateFormTitle after user edits, which stars the caption and makes a
 * Cancel close ask for confirmation. ApplyFilterHandler and the counting methods filter a tree
 * list and report visible versus total nodes.
 */
using System.ComponentModel;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Controls
{
	public abstract class OptionsProfileEditDialog<TProfile> : Devart.Shell.Controls.SizeableDialog
		where TProfile : class, IOptionProfile
	{
		/// <summary>
		/// Set by UpdateFormTitle and never cleared here; while true, a Cancel close prompts the
		/// user.
		/// </summary>
		private bool isUserSettingsChanged;
		protected TProfile profile;

		public OptionsProfileEditDialog()
		    : base()
		{
			LayoutInfo = LayoutInfo.HasMinimumSize | LayoutInfo.HasMaximumSize | LayoutInfo.SuppressHeightNormalization;
		}

		public bool IsActiveProfile { get; set; }

		public TProfile Profile
		{
			get { return this.profile; }
			set
			{
				// Reassigning the same instance does nothing, and IsActiveProfile is read only
				// when the caption is rebuilt, so it should be set before Profile.
				if (!object.ReferenceEquals(this.profile, value))
				{
					this.profile = value;
					OnProfileChanged();
				}
			}
		}

		protected virtual string Feature
		{
            get { return string.Empty; }
		}

		protected virtual void OnProfileChanged()
		{
			UpdateWindowText();
		}

		private void UpdateWindowText()
		{
			string caption = string.Format(ControlsSR.OptionsProfileEditDialog_CaptionBasePattern, Feature);
            if (this.profile == null || string.IsNullOrEmpty(this.profile.ProfileName))
			{
                Text = caption;
                return;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(ControlsSR.OptionsProfileEditDialog_CaptionSpecProfilePattern, caption, this.profile.ProfileName);
            
            if (IsActiveProfile)
                sb.AppendFormat(" ({0})", ControlsSR.OptionsProfileEditDialog_CaptionActiveProfile);
			
            Text = sb.ToString();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// If the user does not pick the first (Yes) button, the close is cancelled and the
			// dialog stays open.
			if (isUserSettingsChanged && DialogResult == DialogResult.Cancel)
				e.Cancel = !AskAcceptCancelChanges();

			base.OnClosing(e);
		}

		private bool AskAcceptCancelChanges()
		{
			return ServiceManager.Messages.ShowCustomMessage(this, ControlsSR.ProfileOptionsPage_CancelWarning_Msg, null,
				new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 0, 1, MessageBoxIcon.Question) == 0;
		}

		protected void UpdateFormTitle()
		{
			if (!isUserSettingsChanged)
			{
				this.Text = this.Text + " *";
				isUserSettingsChanged = true;
			}
		}

		protected void ApplyFilterHandler(CustomTreeList treeList, ApplyFilterEventArgs e)
		{
			treeList.FindFilterText = e.Value;

			// A root is hidden when no node in its child collection stays visible under the find
			// filter.
			foreach (TreeListNode rootNode in treeList.Nodes)
			{
				int visibleCount = 0;
				treeList.NodesIterator.DoLocalOperation(delegate(TreeListNode node)
					{
						if (node.Visible)
							visibleCount++;
					}, rootNode.Nodes);
				rootNode.Visible = visibleCount > 0;
			}
			
			e.FilteredCount = GetVisibleItemsCount(treeList);
			e.TotalCount = GetItemsCount(treeList);
		}
        
		public int GetVisibleItemsCount(CustomTreeList treeList)
		{

			int count = 0;
			treeList.NodesIterator.DoOperation(delegate(TreeListNode node)
			{
				if (node.Visible)
					count++;
			});
			return count;
		}

		public int GetItemsCount(CustomTreeList treeList)
		{
			// Counts roots plus direct children only: two roots with 3 and 4 children give 2 + 3 +
			// 4 = 9, whereas GetVisibleItemsCount visits every node the iterator reaches.
			int count = treeList.Nodes.Count;
			foreach (TreeListNode node in treeList.Nodes)
				count += node.Nodes.Count;
			return count;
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
