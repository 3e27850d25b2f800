/*
 * Exposes a form to accessibility clients as a window that takes its name and bounds from the
 * form. It also publishes shell events whenever the form is shown or hidden.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	internal class ZalbeLiaBaseWindowAccessibilityObject
		: AccessibleObject
	{
		private readonly Form _form;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ZalbeLiaBaseWindowAccessibilityObject(Form form)
			: base()
		{
			_form = form;

			// The handler stays attached for the form's lifetime, so the form keeps this object
			// referenced.
			Form.VisibleChanged += Form_VisibleChanged;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Form_VisibleChanged(Object sender, EventArgs e)
		{
			// Becoming visible publishes NonAccessibleFormShown and being hidden publishes
			// NonAccessibleFormClosed. Both events carry the form and this object.
			if (Form.Visible)
				Shell.ServiceManager.Events.GetEvent<NonAccessibleFormShown>().Publish(this, new NonAccessibleFormVisibilityChangedEventArgs(Form, this));
			else
				Shell.ServiceManager.Events.GetEvent<NonAccessibleFormClosed>().Publish(this, new NonAccessibleFormVisibilityChangedEventArgs(Form, this));
		}

		public Form Form
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _form;
			}
		}

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Form.Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.Name = value;
			}
		}

		public override Rectangle Bounds
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Bounds are read fresh from the form on each call, so they follow moves and
				// resizes.
				return Form.Bounds;
			}
		}

		public override AccessibleRole Role
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return AccessibleRole.Window;
			}
		}
	}
}
