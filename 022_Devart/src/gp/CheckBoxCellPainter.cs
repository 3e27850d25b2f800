/*
 * Draws a skinned checkbox centred in a cell and turns keys and left clicks into checkbox actions
 * for rows whose SvP() returns true. Measuring and painting both read the checkbox element from
 * the default look-and-feel skin, so the reported width matches the drawn size.
 */
#region Using directives

using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.LookAndFeel;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

#endregion
namespace gp
{
	/// <summary>
	/// Used for drawing columns with a checkbox in a cell.
	/// </summary>
	internal class CheckBoxCellPainter : CellPainter
	{
		public CheckBoxCellPainter()
		{
		}

		/// <summary>
		/// Defines the width of the part that reserved for checkbox. 
		/// </summary>
		public override int GetWidth(Graphics graphics, CellArgs args)
		{
			SkinElementInfo skinElementInfo = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
			return ObjectPainter.CalcObjectMinBounds(graphics, SkinElementPainter.Default, skinElementInfo).Width;
		}

		public override void Paint(CellPaintArgs args)
		{
			SkinElementInfo skinElementInfo = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
			Rectangle rectangle = ObjectPainter.CalcObjectMinBounds(args.GetGraphics(), SkinElementPainter.Default, skinElementInfo);
			Point point = GetCenteredLocation(args.GetBounds(), rectangle.Width, rectangle.Height);
			skinElementInfo.BackAppearance = AppearanceObject.ControlAppearance;
			skinElementInfo.Bounds = new Rectangle(point, rectangle.Size);
			skinElementInfo.Cache = new GraphicsCache(args.GetGraphics());
			// Disabled takes precedence over hover, and hover over selection; if no branch
			// matches, State keeps its initial value.
			if (!args.IsEnabled())
			{
				skinElementInfo.State = ObjectState.Disabled;
			}
			else if (args.IsMouseOver())
			{
				// Control.MouseButtons is the live button state, so hovering with the left button
				// held draws the checkbox as pressed.
				skinElementInfo.State = ((Control.MouseButtons == MouseButtons.Left) ? ObjectState.Pressed : ObjectState.Hot);
			}
			else if (args.IsSelected() && args.GetTree().kJU())
			{
				skinElementInfo.State = ObjectState.Hot;
			}
			skinElementInfo.ImageIndex = SkinElementPainter.Default.CalcDefaultImageIndex(skinElementInfo.Element.Image, skinElementInfo.State);
			// The check state shifts the skin image index: a base index of 1 becomes 5 when
			// checked and 9 when indeterminate.
			if (args.GetCheckState() == CheckState.Checked)
			{
				skinElementInfo.ImageIndex += 4;
			}
			else if (args.GetCheckState() == CheckState.Indeterminate)
			{
				skinElementInfo.ImageIndex += 8;
			}
			ObjectPainter.DrawObject(skinElementInfo.Cache, SkinElementPainter.Default, skinElementInfo);
			// The cache wraps the caller's Graphics only for this draw and is released straight
			// after it.
			skinElementInfo.Cache.Dispose();
		}

		public override TreeCellAction GetKeyAction(Keys keyData, CellArgs args)
		{
			TreeCellAction treeCellAction = base.GetKeyAction(keyData, args);
			// Checkbox keys apply only when the item's own action lookup fell back to GoDown, so
			// an action supplied by the item takes priority.
			if (args.GetRow().SvP() && treeCellAction == TreeCellAction.GoDown)
			{
				return this.GetCheckKeyAction(keyData);
			}
			return treeCellAction;
		}

		public override TreeCellAction GetMouseAction(ja2 args)
		{
			// Any button other than left, or a row whose SvP() is false, gets the base GoDown.
			if (args.Tap() != MouseButtons.Left || !args.GetRow().SvP())
			{
				return base.GetMouseAction(args);
			}
			return TreeCellAction.Select;
		}

		public override bool HandlesMouse(ja2 args)
		{
			return true;
		}

		private TreeCellAction GetCheckKeyAction(Keys key)
		{
			switch (key)
			{
			case Keys.Space:
				return TreeCellAction.Select;
			case Keys.Insert:
				return TreeCellAction.Check;
			}
			return TreeCellAction.GoDown;
		}
	}
}
