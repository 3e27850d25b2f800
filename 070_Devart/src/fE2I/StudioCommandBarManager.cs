/*
 * Customizes the DevExpress bar and docking managers for the shell window. StudioBarManager lets
 * form controls keep single-character mnemonics while MDI children are open. StudioDockManager
 * tracks whether docking is in progress and saves or restores layouts to a stream or a path. After
 * a load it matches dock panels and documents to shell tool windows. Its serializer builds
 * StudioXmlSerializer, then StudioDeserializeHelper, then StudioSerializationContext, and that
 * last step stops saved DockPanel captions and images from being applied on restore.
 */
namespace fE2I
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.IO;
	using System.Windows.Forms;

	using DevExpress.Skins;
	using DevExpress.XtraBars;
	using DevExpress.XtraBars.Docking;
	using DevExpress.XtraBars.Docking.Helpers;
	using DevExpress.XtraEditors.Container;
	using DevExpress.XtraEditors.Registrator;

	internal class StudioBarManager : BarManager
	{
		public StudioBarManager(IContainer container)
			: base(container)
		{
		}

		public StudioBarManager()
		{
		}

		protected override bool ProcessLinkAccelerator(Keys key)
		{
			// This check runs only for an MDI container that has at least one child. For key A,
			// keyText is "A". If a matching control exists on the main form or on a focused owned
			// form, the method returns false and base accelerator handling is never called.
			if (IsMdiContainerManager && ((Form)Form).MdiChildren.Length > 0)
			{
				string keyText = key.ToString();

				// Multi-character key names such as "F5" go straight to the base handling.
				if ((keyText.Length == 0) || (keyText.Length > 1))
				{
					return base.ProcessLinkAccelerator(key);
				}

				List<Control> controls = FindMnemonicControls(Form, keyText[0]);

				foreach (Form ownedForm in ((Form)Form).OwnedForms)
				{
					if (ownedForm.ContainsFocus)
					{
						controls.AddRange(FindMnemonicControls(ownedForm, keyText[0]));
					}
				}

				if (controls.Count >= 1)
				{
					return false;
				}
			}

			return base.ProcessLinkAccelerator(key);
		}

		/// <summary>
		/// Searches depth-first and includes children even when their parent fails the checks. An
		/// apostrophe mnemonic never matches anything.
		/// </summary>
		private List<Control> FindMnemonicControls(Control control, char mnemonic)
		{
			List<Control> result = new List<Control>();

			if ((control != null) && (mnemonic != '\''))
			{
				if (control.CanSelect && control.Visible && control.Enabled && Control.IsMnemonic(mnemonic, control.Text))
				{
					result.Add(control);
				}

				foreach (Control child in control.Controls)
				{
					result.AddRange(FindMnemonicControls(child, mnemonic));
				}
			}

			return result;
		}
	}

	internal class StudioDockLayoutManager : DockLayoutManager
	{
		public StudioDockLayoutManager(DockManager dockManager)
			: base(dockManager)
		{
		}

		internal void InitializeFloatingPanels()
		{
		}
	}

	internal class StudioDockManager : DockManager
	{
		/// <summary>
		/// Set by RaiseStartDocking unless the start is cancelled, and cleared by RaiseEndDocking.
		/// </summary>
		private bool isDocking = false;
		public StudioDockManager(IContainer container)
			: base(container)
		{
		}

		public bool IsDocking
		{
			get
			{
				return isDocking;
			}

			set
			{
				isDocking = value;
			}
		}

		public bool IsRaiseActivePanelChangedSuspended
		{
			get
			{
				// Exposes the base manager's suspendRaiseActivePanelChanged field as read-only.
				return suspendRaiseActivePanelChanged;
			}
		}

		internal void InitializeFloatingPanels()
		{
			((StudioDockLayoutManager)LayoutManager).InitializeFloatingPanels();
		}

		protected override DevExpress.Utils.Serializing.XmlXtraSerializer CreateXmlSerializer()
		{
			return new StudioXmlSerializer();
		}

		protected override DockLayoutManager CreateLayoutManager()
		{
			return new StudioDockLayoutManager(this);
		}

		protected override bool SaveLayoutCore(DevExpress.Utils.Serializing.XtraSerializer serializer, object path)
		{
			Stream stream = path as Stream;

			if (stream != null)
			{
				return serializer.SerializeObject(this, stream, "DockManager");
			}
			else
			{
				// Any path that is not a Stream is used through ToString as a file name. Both
				// branches use the root name "DockManager".
				return serializer.SerializeObject(this, path.ToString(), "DockManager");
			}
		}

		protected override void RestoreLayoutCore(DevExpress.Utils.Serializing.XtraSerializer serializer, object path)
		{
			// Restore is skipped without error when no Form is assigned.
			if (Form == null)
			{
				return;
			}

			Stream stream = path as Stream;

			if (stream != null)
			{
				serializer.DeserializeObject(this, stream, "DockManager");
			}
			else
			{
				serializer.DeserializeObject(this, path.ToString(), "DockManager");
			}
		}

		/// <summary>
		/// Base is not called here. Each panel owned by a shell tool window that is missing from
		/// the given collection is hidden and added to it.
		/// </summary>
		protected override void DestroyUselessPanelsOnDeserialize(ReadOnlyPanelCollection panels)
		{
			if (Panels.Count > 0)
			{
				Dictionary<DockPanel, Devart.Shell.IToolWindow> panelWindows = GetPanelWindows();

				foreach (DockPanel panel in panelWindows.Keys)
				{
					if (!panels.Contains(panel))
					{
						panel.Visible = false;
						panels.Add(panel);
					}
				}
			}
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			if ((Panels.Count == 0) || (Devart.Shell.ServiceManager.Windows.Count == 0))
			{
				return;
			}

			Dictionary<DockPanel, Devart.Shell.IToolWindow> panelWindows = GetPanelWindows();
			List<DockPanel> panelsToRemove = null;

			// Panels with no child panels and no owning tool window are queued for removal.
			foreach (DockPanel panel in Panels)
			{
				if ((panel.Count == 0) && (!panelWindows.ContainsKey(panel)))
				{
					if (panelsToRemove == null)
					{
						panelsToRemove = new List<DockPanel>();
					}

					panelsToRemove.Add(panel);
				}
			}

			for (var index = DocumentManager.View.Documents.Count - 1; index >= 0; index--)
			{
				DevExpress.XtraBars.Docking2010.Views.BaseDocument document = DocumentManager.View.Documents[index];

				// Documents without a Tag get the tool window of their dock panel. Documents whose
				// panel has no tool window have that panel queued once, and the Contains check
				// prevents duplicates.
				if (document.Tag == null)
				{
					DockPanel documentPanel = document.GetDockPanel();

					if (panelWindows.ContainsKey(documentPanel))
					{
						document.Tag = panelWindows[documentPanel];
					}
					else
					{
						if (panelsToRemove == null)
						{
							panelsToRemove = new List<DockPanel>();
						}

						if (!panelsToRemove.Contains(documentPanel))
						{
							panelsToRemove.Add(documentPanel);
						}
					}
				}
			}

			// Removal waits until both loops finish, so neither Panels nor Documents changes while
			// it is being enumerated.
			if (panelsToRemove != null)
			{
				foreach (DockPanel panel in panelsToRemove)
				{
					RemovePanel(panel);
				}
			}
		}

		protected override void RaiseStartDocking(DockPanelCancelEventArgs e)
		{
			base.RaiseStartDocking(e);

			if (!e.Cancel)
			{
				IsDocking = true;
			}
		}

		protected override void RaiseEndDocking(EndDockingEventArgs e)
		{
			base.RaiseEndDocking(e);

			IsDocking = false;
		}

		/// <summary>
		/// Only StudioToolWindow instances are mapped. Dictionary.Add throws if two windows report
		/// the same DockPanel.
		/// </summary>
		private Dictionary<DockPanel, Devart.Shell.IToolWindow> GetPanelWindows()
		{
			Dictionary<DockPanel, Devart.Shell.IToolWindow> result = new Dictionary<DockPanel, Devart.Shell.IToolWindow>(Panels.Count);

			foreach (Devart.Shell.IWindow window in Devart.Shell.ServiceManager.Windows)
			{
				if (window is Devart.Shell.Studio.StudioToolWindow toolWindow)
				{
					result.Add(toolWindow.DockPanel, (Devart.Shell.IToolWindow)toolWindow);
				}
			}

			return result;
		}
	}

	internal class StudioXmlSerializer : DevExpress.Utils.Serializing.XmlXtraSerializer
	{
		protected override DevExpress.Utils.Serializing.Helpers.DeserializeHelper CreateDeserializeHelper(object root, bool useRootProperty)
		{
			return new StudioDeserializeHelper(root, useRootProperty);
		}
	}

	internal class StudioDeserializeHelper : DevExpress.Utils.Serializing.Helpers.DeserializeHelper
	{
		public StudioDeserializeHelper(object root, bool useRootProperty)
			: base(root, useRootProperty)
		{
		}

		protected override DevExpress.Utils.Serializing.Helpers.SerializationContext CreateSerializationContext()
		{
			return new StudioSerializationContext();
		}
	}

	internal class StudioSerializationContext : DevExpress.Utils.Serializing.Helpers.SerializationContext
	{
		protected override bool CanDeserializeProperty(object obj, PropertyDescriptor property)
		{
			// The check compares by type name, so any component type named DockPanel matches.
			// Saved ImageIndex, Text, Header and TabText are never restored, so current captions
			// and images stay. Every other property defers to the base.
			if ((property != null) && (property.ComponentType.Name == "DockPanel"))
			{
				if (property.Name == "ImageIndex" || property.Name == "Text" || property.Name == "Header" || property.Name == "TabText")
				{
					return false;
				}
			}

			return base.CanDeserializeProperty(obj, property);
		}
	}
}
