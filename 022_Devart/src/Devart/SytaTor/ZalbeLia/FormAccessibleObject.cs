/*
 * Exposes a WinForms form to accessibility clients as a window whose name and bounds come from the
 * form, and publishes a shown or closed event through the shared event service each time the
 * form's visibility changes.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	internal class FormAccessibleObject : AccessibleObject
	{
		public Form Form { get; }

		public FormAccessibleObject(Form form)
		{
			Form = form;
			// The handler reads Form, so the property has to be assigned before this subscription;
			// a form hidden and shown again is reported closed and shown again.
			Form.VisibleChanged += FormOnVisibleChanged;
		}

		private void FormOnVisibleChanged(object sender, EventArgs e)
		{
			if (Form.Visible)
			{
				ServiceManager.Events.GetEvent<NonAccessibleFormShown>().Publish(this, new NonAccessibleFormVisibilityChangedEventArgs(Form, this));
			}
			else
			{
				ServiceManager.Events.GetEvent<NonAccessibleFormClosed>().Publish(this, new NonAccessibleFormVisibilityChangedEventArgs(Form, this));
			}
		}

		public override string Name => Form.Name;

		public override System.Drawing.Rectangle Bounds => Form.Bounds;

		public override AccessibleRole Role => AccessibleRole.Window;
	}
}
