/*
 * A tree node visual that draws no focus indication and draws check boxes with the current skin's
 * check box element.
 */
namespace Devart.SytaTor.UI
{
		internal class SkinnedNodeVC : Crownwood.DotNetMagic.Controls.DefaultNodeVC
		{
				/// <summary>
				/// Left empty, so nodes drawn by this visual get no focus rectangle.
				/// </summary>
				public override void DrawFocusIndication(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, System.Drawing.Rectangle rect)
				{
				}

				public override void DrawCheck(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, System.Drawing.Rectangle rect)
				{
						// The box is drawn hot when rect contains tree.kyY().
						bool isHot = rect.Contains(tree.kyY());
						DevExpress.Skins.SkinElementInfo info = new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.EditorsSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[DevExpress.Skins.EditorsSkins.SkinCheckBox]);
						System.Drawing.Rectangle minBounds = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(graphics, DevExpress.Skins.SkinElementPainter.Default, info);
						// The box is square, with both sides taken from the skin's minimum width,
						// and it is anchored at rect's top-left corner.
						System.Drawing.Rectangle checkBounds = new System.Drawing.Rectangle() {
								X = rect.X,
								Y = rect.Y,
								Width = minBounds.Width,
								Height = minBounds.Width
						};
						info.BackAppearance = DevExpress.Utils.AppearanceObject.ControlAppearance;
						info.Bounds = checkBounds;
						info.Cache = new DevExpress.Utils.Drawing.GraphicsCache(graphics);
						if (isHot)
						{
								info.State = DevExpress.Utils.Drawing.ObjectState.Hot;
						}
						// The state-based index is offset by 4 for Checked and by 8 for Mixed, so
						// a base index of 1 becomes 5 or 9.
						info.ImageIndex = DevExpress.Skins.SkinElementPainter.Default.CalcDefaultImageIndex(info.Element.Image, info.State);
						if (node.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Checked)
						{
								info.ImageIndex += 4;
						}
						else if (node.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Mixed)
						{
								info.ImageIndex += 8;
						}
						DevExpress.Utils.Drawing.ObjectPainter.DrawObject(info.Cache, DevExpress.Skins.SkinElementPainter.Default, info);
						info.Cache.Dispose();
				}
		}
}
