/*
 * Extends the dock manager to use CustomDockLayoutManager and CustomXmlSerializer, and to save or
 * restore layouts to a Stream or a path under the root name "DockManager". After loading, it
 * matches dock panels against the StudioToolWindow entries in ServiceManager.Windows. Empty panels
 * and document panels with no matching tool window are removed, and each matched document receives
 * its tool window in Tag. IsDocking is true from an uncancelled start of docking until docking
 * ends.
 */
using DevExpress.Utils.Serializing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking.Helpers;
using DevExpress.XtraBars.Docking2010.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Devart.Shell.Studio
{
	internal class CustomDockManager : DockManager
	{
		const string SerializationObjectName = "DockManager";

		public CustomDockManager(IContainer container) : base(container) { }

		public bool IsDocking
		{
			get;
			set;
		}

		public bool SuspendRaiseActivePanelChanged
		{
			// Exposes the inherited suppression flag as read-only.
			get { return this.suspendRaiseActivePanelChanged; }
		}

		internal void UpdateInvisibleCollection()
		{
			((CustomDockLayoutManager)LayoutManager).UpdateInvisibleCollection();
		}

		protected override XmlXtraSerializer CreateXmlSerializer()
		{
			return new CustomXmlSerializer();
		}

		protected override DockLayoutManager CreateLayoutManager()
		{
			return new CustomDockLayoutManager(this);
		}

		protected override bool SaveLayoutCore(XtraSerializer serializer, object path)
		{
			// A Stream target is written to directly; any other object is used as a file path
			// through ToString().
			var res = path as Stream;
			if (res != null)
				return serializer.SerializeObject(this, res, SerializationObjectName);

			return serializer.SerializeObject(this, path.ToString(), SerializationObjectName);
		}

		protected override void RestoreLayoutCore(XtraSerializer serializer, object path)
		{
			// Restoring is skipped while the manager has no form.
			if (Form == null)
				return;

			var res = path as Stream;
			if (res != null)
			{
				serializer.DeserializeObject(this, res, SerializationObjectName);
				return;
			}

			serializer.DeserializeObject(this, path.ToString(), SerializationObjectName);
		}

		protected override void DestroyUselessPanelsOnDeserialize(ReadOnlyPanelCollection collection)
		{
			// Panels that belong to a tool window but are missing from the collection are hidden
			// and added to it.
			if (Panels.Count > 0)
			{
				foreach (var panel in GetUsedPanels().Keys)
				{
					if (!collection.Contains(panel))
					{
						panel.Visible = false;
						collection.Add(panel);
					}
				}
			}
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			// No reconciliation happens when there are no panels or no windows to match them
			// against.
			if (Panels.Count == 0 || ServiceManager.Windows.Count == 0)
				return;

			var toolWindows = GetUsedPanels();

			List<DockPanel> panelsToDel = null;
			foreach (DockPanel panel in Panels)
			{
				// Marks for removal any panel without child panels that no tool window owns.
				if (panel.Count == 0 && !toolWindows.ContainsKey(panel))
				{
					if (panelsToDel == null)
						panelsToDel = new List<DockPanel>();
					panelsToDel.Add(panel);
				}
			}

			// Walks the documents from last to first and skips any that already carry a Tag. For
			// example, a document whose panel is owned by a tool window gets that window in Tag;
			// otherwise its panel is queued once, since the Contains check stops duplicates.
			for (var i = DocumentManager.View.Documents.Count - 1; i >= 0; i--)
			{
				var document = DocumentManager.View.Documents[i];
				if (document.Tag != null)
					continue;

				var panel = document.GetDockPanel();
				if (toolWindows.ContainsKey(panel))
					document.Tag = toolWindows[panel];
				else
				{
					if (panelsToDel == null)
						panelsToDel = new List<DockPanel>();
					if (!panelsToDel.Contains(panel))
						panelsToDel.Add(panel);
				}
			}

			// Panels are removed only after both loops, so the collections walked above are not
			// changed while they are being enumerated.
			if (panelsToDel != null)
			{
				foreach (var panel in panelsToDel)
				{
					RemovePanel(panel);
				}
			}
		}

		protected override void RaiseStartDocking(DockPanelCancelEventArgs e)
		{
			base.RaiseStartDocking(e);

			// A cancelled start leaves IsDocking unchanged, while RaiseEndDocking always clears
			// it.
			if (!e.Cancel)
				IsDocking = true;
		}

		protected override void RaiseEndDocking(EndDockingEventArgs e)
		{
			base.RaiseEndDocking(e);

			IsDocking = false;
		}

		Dictionary<DockPanel, IToolWindow> GetUsedPanels()
		{
			// Maps each tool window's panel to its window; Dictionary.Add throws if two tool
			// windows report the same DockPanel.
			var toolWindows = new Dictionary<DockPanel, IToolWindow>(Panels.Count);

			foreach (IWindow window in ServiceManager.Windows)
			{
				var tw = window as StudioToolWindow;
				if (tw != null)
					toolWindows.Add(tw.DockPanel, tw);
			}

			return toolWindows;
		}
	}
}
