/*
 * Exposes three child controls of a providers view as accessible children. Each child reports its
 * control's text, name and bounds shifted by the bounds of the control's form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace gp;

internal class ProvidersViewAccessibleObject : Kra
{
	private class ChildAccessibleObject : AccessibleObject
	{
		private readonly Control control;

		public override string Value => GetControl().Text;

		public override Rectangle Bounds
		{
			get
			{
				// Example: a control at (10, 20) on a form at (100, 50) reports X = 110 and Y =
				// 70.
				Rectangle bounds = GetControl().Bounds;
				bounds.X += GetControl().FindForm().Bounds.X;
				bounds.Y += GetControl().FindForm().Bounds.Y;
				return bounds;
			}
		}

		public override string Name => GetControl().Name;

		public ChildAccessibleObject(Control view)
		{
			control = view;
		}

		private Control GetControl()
		{
			return control;
		}
	}

	private readonly AccessibleObject[] children;

	public override int GetChildCount()
	{
		return children.Length;
	}

	public override AccessibleObject GetChild(int index)
	{
		// Indexes past the three children go to the base class. A negative index reaches the array
		// lookup and throws IndexOutOfRangeException.
		if (index >= children.Length)
		{
			return base.GetChild(index);
		}
		return children[index];
	}

	public ProvidersViewAccessibleObject(G2Q providersView)
		: base(providersView)
	{
		children = new AccessibleObject[3]
		{
			new ChildAccessibleObject(providersView.wSo),
			new ChildAccessibleObject(providersView.aSt),
			new ChildAccessibleObject(providersView.TS1)
		};
	}
}
