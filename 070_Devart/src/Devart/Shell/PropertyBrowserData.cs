/*
 * Shows the designer verbs of the component selected in an attached property grid as a row of
 * clickable links. UpdateVerbs asks GetVerbs for the verbs, replaces the old links with new ones,
 * and reports whether any links are present. GetVerbs takes the verbs from the site's menu command
 * service, falling back to the component's designer. Each link stores its verb, and a click
 * invokes it.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;

namespace Devart.Shell
{
	internal class PropertyBrowserData: PanelControl
	{
		private PropertyGridControl propertyGrid;
		private FlowLayoutPanel pnLinks;

		public PropertyBrowserData()
		{
			pnLinks = new FlowLayoutPanel();
			SuspendLayout();
			// 
			// pnLinks
			// 
			pnLinks.Dock = DockStyle.Fill;
			pnLinks.Name = "pnLinks";
			Controls.Add(pnLinks);
			ResumeLayout(false);
			PerformLayout();
		}

		public PropertyGridControl GetPropertyGrid()
		{
			return propertyGrid;
		}

		/// <summary>
		/// Setting the same grid again does nothing. Changing the grid does not rebuild the links;
		/// UpdateVerbs must be called for that.
		/// </summary>
		public void SetPropertyGrid(PropertyGridControl value)
		{
			if (propertyGrid == value)
				return;

			propertyGrid = value;
		}

		public bool UpdateVerbs()
		{
			DesignerVerbCollection verbs = GetVerbs();
			// Without verbs, the existing links are kept and false is returned.
			if (verbs == null)
				return false;
			// The old links are copied out so they can be unhooked and disposed after the panel is
			// cleared, since Clear only removes them.
			Control[] oldLinks = new Control[pnLinks.Controls.Count];
			pnLinks.Controls.CopyTo(oldLinks, 0);
			foreach(Devart.Shell.Controls.LinkLabel cnt in pnLinks.Controls)
				cnt.LinkClicked -= OnVerbLinkClicked;
			pnLinks.SuspendLayout();
			Devart.Shell.Controls.LinkLabel ctrl = null;
			pnLinks.Controls.Clear();
			foreach (Control oldLink in oldLinks)
				oldLink.Dispose();
			foreach (DesignerVerb verb in verbs)
			{
				ctrl = new Devart.Shell.Controls.LinkLabel();
				ctrl.AutoSize = true;
				ctrl.Text = verb.Text;
				ctrl.LinkClicked += OnVerbLinkClicked;
				// The link spans the whole text and carries the verb for OnVerbLinkClicked.
				ctrl.Links.Add(0, verb.Text.Length, verb);
				pnLinks.Controls.Add(ctrl);
			}
			pnLinks.ResumeLayout();
			// True when at least one verb produced a link.
			return pnLinks.Controls.Count > 0;
		}

		private DesignerVerbCollection GetVerbs()
		{
			if (DesignMode)//This class isn't used at design-time
				return null;
			if (GetPropertyGrid() == null)
				return null;
			// Only a Component has a Site, so any other selection yields no verbs.
			System.ComponentModel.Component item = GetPropertyGrid().SelectedObject as System.ComponentModel.Component;
			if (item == null)
				return null;
			DesignerVerbCollection verbs = new DesignerVerbCollection();

			System.ComponentModel.ISite site = item.Site;
			if (site == null)
				return null;
			IMenuCommandService menu = site.GetService(typeof (
				IMenuCommandService)) as IMenuCommandService;
			// If the menu command service exists, its verbs are used even when there are none, and
			// the designer is consulted only when that service is missing.
			if (menu != null)
			{
				DesignerVerb[] localVerbs = new DesignerVerb[menu.Verbs.Count];
				menu.Verbs.CopyTo(localVerbs, 0);
				verbs.AddRange(localVerbs);
			}
			else
			{
				IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					IDesigner designer = host.GetDesigner(item);
					if (designer != null)
					{
						DesignerVerb[] localVerbs = new DesignerVerb[designer.Verbs.Count];
						designer.Verbs.CopyTo(localVerbs, 0);
						verbs.AddRange(localVerbs);
					}
				}
			}
			return verbs;
		}
		
		/// <summary>
		/// LinkData holds the DesignerVerb stored when the link was made.
		/// </summary>
		private void OnVerbLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) 
		{
			((DesignerVerb)e.Link.LinkData).Invoke();
		}
	}
}
