/*
 * A panel that lists the designer verbs of the object selected in an attached PropertyGridControl
 * as link labels; clicking a link invokes its verb. The host calls PopulateVerbs after the
 * selection changes and uses its result to decide whether any links exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;

namespace Devart.Shell.Studio
{
	internal class PropertyVerbsControl : PanelControl
	{
		#region Fields

		private PropertyGridControl fPropertyGridControl;
		private FlowLayoutPanel pnLinks;

		#endregion

		#region Constructor

		public PropertyVerbsControl()
		{
			pnLinks = new FlowLayoutPanel();

			SuspendLayout();

			pnLinks.Dock = DockStyle.Fill;
			pnLinks.Name = "pnLinks";
			Controls.Add(pnLinks);

			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Assigning a grid only stores it; the links are rebuilt only by PopulateVerbs.
		/// </summary>
		public PropertyGridControl PropertyGridControl
		{
			get { return fPropertyGridControl; }
			set
			{
				if (fPropertyGridControl == value)
				{
					return;
				}
				fPropertyGridControl = value;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// When no verb collection is available, the existing links stay and false is returned.
		/// Otherwise old labels are unhooked and disposed, and each verb gets a label whose link
		/// spans its whole text and carries the verb as LinkData.
		/// </summary>
		public bool PopulateVerbs()
		{
			DesignerVerbCollection verbs = GetVerbs();
			if (verbs == null)
			{
				return false;
			}
			
			
			foreach (Devart.Shell.Controls.LinkLabel ll in pnLinks.Controls)
			{
				ll.LinkClicked -= new LinkLabelLinkClickedEventHandler(editor_LinkClicked);
			}
			pnLinks.SuspendLayout();
			Devart.Shell.Controls.LinkLabel llbl = null;
			Control[] oldLinks = new Control[pnLinks.Controls.Count];
			pnLinks.Controls.CopyTo(oldLinks, 0);
			pnLinks.Controls.Clear();
			foreach (Control oldLink in oldLinks)
			{
				oldLink.Dispose();
			}
			foreach (DesignerVerb verb in verbs)
			{
				llbl = new Devart.Shell.Controls.LinkLabel();
				llbl.AutoSize = true;
				llbl.Text = verb.Text;
				llbl.LinkClicked += new LinkLabelLinkClickedEventHandler(editor_LinkClicked);
				llbl.Links.Add(0, verb.Text.Length, verb);
				pnLinks.Controls.Add(llbl);
			}

			pnLinks.ResumeLayout();
			return (pnLinks.Controls.Count > 0);
		}

		/// <summary>
		/// Returns null in design mode, with no grid, or for a selection that is not a sited
		/// Component. The site's IMenuCommandService verbs are preferred, then the verbs of the
		/// designer from IDesignerHost; the collection is empty when neither service exists.
		/// </summary>
		private DesignerVerbCollection GetVerbs()
		{
			if (DesignMode)
			{
				return null;
			}
			if (PropertyGridControl == null)
			{
				return null;
			}
			Component com = PropertyGridControl.SelectedObject as Component;
			if (com == null)
			{
				return null;
			}
			DesignerVerbCollection Verbs = new DesignerVerbCollection();
			ISite comSite = com.Site;
			if (comSite == null)
			{
				return null;
			}

			IMenuCommandService vms = (IMenuCommandService)comSite.GetService(typeof(IMenuCommandService));
			if (vms != null)
			{
				DesignerVerb[] dvs = new DesignerVerb[vms.Verbs.Count];
				vms.Verbs.CopyTo(dvs, 0);
				Verbs.AddRange(dvs);
			}
			else
			{
				IDesignerHost dh = (IDesignerHost)comSite.GetService(typeof(IDesignerHost));
				if (dh != null)
				{
					IDesigner d = dh.GetDesigner(com);
					if (d != null)
					{
						DesignerVerb[] dvs = new DesignerVerb[d.Verbs.Count];
						d.Verbs.CopyTo(dvs, 0);
						Verbs.AddRange(dvs);
					}
				}
			}
			return Verbs;
		}

		/// <summary>
		/// LinkData is the DesignerVerb stored by PopulateVerbs.
		/// </summary>
		private void editor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((DesignerVerb)e.Link.LinkData).Invoke();
		}

		#endregion
	}
}
