/*
 * Exposes the completion info form as an accessible window with three fixed children: the notes
 * editor, the code info control and the template info control. Each child reports its control's
 * text as its value, the control's name as its name, and bounds offset by the form's position.
 */
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
	internal class ZalbeLiaAccessibleObject : FormAccessibleObject
	{
		private readonly AccessibleObject[] children;

		public ZalbeLiaAccessibleObject(CompletionInfoForm form) : base(form)
		{
			children = new AccessibleObject[]
			{
				new ChildControlAccessibleObject(form.notesEditor),
				new ChildControlAccessibleObject(form.codeInfoControl),
				new ChildControlAccessibleObject(form.templateInfo),
			};
		}

		public override int GetChildCount()
		{
			return children.Length;
		}

		public override AccessibleObject GetChild(int index)
		{
			// Indexes past the three fixed children are passed to the base implementation.
			if (index >= children.Length)
				return base.GetChild(index);

			return children[index];
		}

		private class ChildControlAccessibleObject : AccessibleObject
		{
			public ChildControlAccessibleObject(Control control)
			{
				Control = control;
			}

			private Control Control { get; }

			public override string Value => Control.Text;

			public override string Name => Control.Name;

			public override System.Drawing.Rectangle Bounds
			{
				get
				{
					// The control's bounds are measured within its parent, so the form's position
					// is added. For example, a control at (10, 20) in a form at (100, 200) reports
					// (110, 220).
					System.Drawing.Rectangle bounds = Control.Bounds;
					bounds.X = bounds.X + Control.FindForm().Bounds.X;
					bounds.Y = bounds.Y + Control.FindForm().Bounds.Y;
					return bounds;
				}
			}
		}
	}
}
