/*
 * Draws a tree node's expand/collapse box with the default look-and-feel's grid plus/minus skin
 * element when the tree shows no lines; otherwise it uses the default drawing.
 */
namespace Devart.SytaTor.UI
{
		internal class SkinnedCollectionVC : Crownwood.DotNetMagic.Controls.DefaultCollectionVC
		{
				public override void DrawExpandCollapseBox(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, int centerX, int centerY)
				{
						// Trees with lines, or nodes without visible children, keep the base
						// drawing.
						if (tree.LineVisibility != Crownwood.DotNetMagic.Controls.TreeControl.LineVisibilityTypes.None || node.Nodes.VisibleCount == 0)
						{
								base.DrawExpandCollapseBox(tree, node, graphics, centerX, centerY);
								return;
						}
						DevExpress.Skins.SkinElementInfo info = new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.GridSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[DevExpress.Skins.GridSkins.SkinPlusMinus]);
						System.Drawing.Rectangle minBounds = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(graphics, DevExpress.Skins.SkinElementPainter.Default, info);
						// The skin element's minimum size is centred on the given point using
						// integer halves: a 9 x 9 box at (20, 30) starts at (16, 26). Image 1 is
						// drawn for expanded nodes and image 0 for collapsed ones.
						System.Drawing.Rectangle boxBounds = new System.Drawing.Rectangle() {
								X = centerX - minBounds.Width / 2,
								Y = centerY - minBounds.Height / 2,
								Width = minBounds.Width,
								Height = minBounds.Height
						};
						info.BackAppearance = DevExpress.Utils.AppearanceObject.ControlAppearance;
						info.Bounds = boxBounds;
						info.Cache = new DevExpress.Utils.Drawing.GraphicsCache(graphics);
						info.ImageIndex = node.IsExpanded ? 1 : 0;
						DevExpress.Utils.Drawing.ObjectPainter.DrawObject(info.Cache, DevExpress.Skins.SkinElementPainter.Default, info);
						info.Cache.Dispose();
				}
		}
}
