/*
 * Base class for shell windows: it holds the window service with its document manager, a help
 * context and a selection list. The selection list is pushed to the property browser each time it
 * is set. Showing always goes through the virtual InternalShow, which subclasses override.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System.Collections.Generic;

namespace Devart.Shell.Studio {
	internal abstract partial class StudioWindow : IWindow, IDisposable, ISelectedObjectsContainer {
		protected DocumentManager documentManager;
		protected StudioWindowService windows;
		private ArrayList selectedObjects;

		public event EventHandler Activated;
		public abstract string Caption { get; set; }
		public abstract bool Visible { get; set; }
		public abstract bool Close();
		public abstract void Dispose();

		public StudioWindow(StudioWindowService windowService) {
			windows = windowService;
			documentManager = windows.DocumentManager;
		}

		private IHelpContext helpContext;
		public IHelpContext HelpContext {
			get { return helpContext; }
			set { helpContext = value; }
		}

		public object SelectedObject {
			get {
				// Only the first object of the selection is returned; an empty or unset list gives
				// null.
				if (selectedObjects != null && selectedObjects.Count > 0)
					return selectedObjects[0];
				return null;
			}
			set {
				SetSelectedObjects(value, false);
			}
		}

		public ICollection SelectedObjects {
			get { return selectedObjects; }
			set { SetSelectedObjects(value, true); }
		}

		public void Activate() {
			InternalShow(true);
		}

		public void ShowNoActivate() {
			// The natively focused handle is saved before showing and restored after it, so
			// showing does not take focus.
			IntPtr currentFocusHandle = UnsafeNativeMethods.GetFocus();
			InternalShow(false);
			UnsafeNativeMethods.SetFocus(currentFocusHandle);
		}

		protected virtual void InternalShow(bool activate) {
			Visible = true;
		}

		private void SetSelectedObjects(object selection, bool addAsCollection) {
			// The flag tells MiscUtils whether the value is stored as one object or as a
			// collection of objects. The property browser is refreshed only when that service is
			// available.
			MiscUtils.SetSelectedObjects(ref selectedObjects, selection, addAsCollection);
			IPropertyBrowserService browserService = ServiceManager.TryGetService<IPropertyBrowserService>();
			if (browserService != null)
				browserService.UpdateSelectedObject(false);
		}
	}
}
