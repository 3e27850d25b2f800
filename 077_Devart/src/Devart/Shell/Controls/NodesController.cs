/*
 * Draws and measures tree nodes whose Tag is an INode by delegating to an INodeController for that
 * node, and uses the default skin drawing for every other node. A controller is found through a
 * NodeControllerAttribute on the node's type, then created once and cached per node. During Draw
 * and MeasureSize, a short-lived NodeGraphics wraps the tree, node and graphics. It exposes the
 * private drawing helpers (image, check box, text, focus, background) so a controller can build
 * its own layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell.Common.Utils;
using DevExpress.Utils.Drawing;

namespace Devart.Shell.Controls
{
	internal class NodesController : SkinDefaultNodeVC
	{
		/// <summary>
		/// The cache is keyed by node instance, not by type. A null entry records that the node has
		/// no controller, so reflection is not repeated for it.
		/// </summary>
		private Dictionary<INode, INodeController> controllers = new Dictionary<INode, INodeController>();
		
		public override void AfterLabelEdit(TreeControl tc, Node node)
		{
			INode ns = node.Tag as INode;
			
			// Parent sizes are invalidated only for nodes with a controller, because their
			// measured size can depend on the label. The tree is recalculated and redrawn in every
			// case.
			if (ns != null && GetNodeController(ns) != null)
			{
				foreach (Node i in node.ParentNodes)
					i.Cache.InvalidateSize();
			}
			
			tc.CalculateAllNodes();
			tc.InvalidateNodeDrawing();
		}

		public override void Draw(TreeControl tc, Node node, Graphics g
			, Rectangle clipRectangle, int leftOffset, int rightOffset)
		{
			// The shared format is static, so ellipsis trimming applies to every later draw that
			// uses it.
			DefaultNodeVC._format.Trimming = StringTrimming.EllipsisCharacter;
			
			if (node.Tag != null)
			{
				INode n = node.Tag as INode;
				if (n != null)
				{
					INodeController nc = GetNodeController(n);
					if (nc != null)
					{
						// The controller gets a callback that runs the default drawing, so it can
						// draw the standard node and add to it, or skip it entirely. The
						// NodeGraphics and its GraphicsCache are disposed when the controller
						// returns.
						using (var ng = new NodeGraphics(this, tc, node, g, leftOffset, rightOffset))
							nc.Draw(n, ng, 
								() => base.Draw(tc, node, g, clipRectangle, leftOffset, rightOffset)
							);
						
						// Returning here leaves the default drawing to the controller's callback
						// alone.
						return;
					}
				}
			}
			
			base.Draw(tc, node, g, clipRectangle, leftOffset, rightOffset);
		}

		public override Size MeasureSize(TreeControl tc, Node node, Graphics g)
		{
			Size oldSize = node.Cache.Size;
			Size newSize = base.MeasureSize(tc, node, g);
			
			// The controller is consulted only when the base measurement differs from the
			// previously cached size.
			if (node.Tag != null && oldSize != newSize)
			{
				INode n = node.Tag as INode;
				if (n != null)
				{
					INodeController nc = GetNodeController(n);
					if (nc != null)
					{
						using (var ng = new NodeGraphics(this, tc, node, g, 0, 0))
						{
							node.Cache.Size = nc.MeasureSize(n, ng, newSize);
							// Column widths are measured from the controller's adjusted size, so
							// this must follow the size assignment.
							node.Cache.ColumnsWidths = nc.MeasureColumns(n, ng, node.Cache.Size);
						}
					}
				}
			}
	
			// The method returns the cache value rather than newSize, so the controller's result
			// wins whenever the controller ran.
			return node.Cache.Size;
		}

		private void DrawNodeImage(TreeControl tree, Node node, Graphics graphics, ref Rectangle bounds)
		{
			Size imageSize = GetImageSize(tree, node);
			if (imageSize != Size.Empty)
			{
				var offsetY = 0;
				var height = imageSize.Height;

				// Example: a 16-pixel-tall image in 20-pixel bounds gets offsetY 2 and is centred.
				// In 12-pixel bounds it gets no offset and a height of 12.
				if (imageSize.Height > bounds.Height)
					height = bounds.Height;
				else
					offsetY = (bounds.Height - imageSize.Height) / 2;

				DrawImage(tree, node, graphics, bounds.X + tree.ImageGapLeft, bounds.Y + offsetY, imageSize.Width, height);
				// Bounds are passed by ref and shifted past the image and both gaps, so the next
				// element starts after it. For example, gaps of 2 and 3 with a 16-pixel image move
				// X by 21 and shrink the width by 21.
				var shift = tree.ImageGapLeft + imageSize.Width + tree.ImageGapRight;
				bounds.X += shift;
				bounds.Width -= shift;
			}
		}

		private void DrawNodeCheck(TreeControl tree, Node node, Graphics graphics, ref Rectangle bounds)
		{
			Size checkSize = GetCheckSize(tree, node);
			if (checkSize != Size.Empty)
			{
				Rectangle checkRect = GetCheckRectangle(tree, checkSize, bounds);
				DrawCheck(tree, node, graphics, checkRect);
				// This follows the same ref contract as DrawNodeImage: the check box and its gaps
				// are taken off the left of the bounds.
				var shift = tree.CheckGapLeft + checkSize.Width + tree.CheckGapRight;
				bounds.X += shift;
				bounds.Width -= shift;
			}
		}
		
		private void DrawNodeText(TreeControl tree, Node node, GraphicsCache cache, string text, Color color, Rectangle bounds)
		{
			Node dragOverNode = tree.DragOverNode;
			bool isSelected = node.IsSelected;
			bool hotNode = tree.HotNode == node;
			bool hasFocus = tree.ContainsFocus;
			
			using (SolidBrush sb = new SolidBrush(color))
			{
				bool isNodeFontDrawed = false;
				Rectangle r = bounds;
				// The text starts 4 pixels to the right of the given bounds.
				r.X += 4;
				
				// The hot style takes precedence over the selected style. Each builds a temporary
				// font from the node font and disposes it after drawing; when neither applies, the
				// plain node font is used.
				if (hotNode && tree.UseHotFontStyle)
				{
					WinUtils.FixFPU();
					using (Font font = new Font(node.NodeFont, tree.HotFontStyle))
						cache.DrawString(text, font, sb, r, DefaultNodeVC._format);
					
					isNodeFontDrawed = true;
				}
				else if (isSelected && tree.UseSelectedFontStyle)
				{
					WinUtils.FixFPU();
					using (Font font = new Font(node.NodeFont, tree.SelectedFontStyle))
						cache.DrawString(text, font, sb, r, DefaultNodeVC._format);
					
					isNodeFontDrawed = true;
				}
	
				if (!isNodeFontDrawed)
					cache.DrawString(text, node.NodeFont, sb, r, DefaultNodeVC._format);
			}
		}

		private void DrawNodeFocus(TreeControl tree, Node node, Graphics graphics, Rectangle bounds)
		{
			if (tree.ContainsFocus && tree.FocusNode == node)
				DrawFocusIndication(tree, node, graphics, bounds);
		}
		
		private Color GetNodeForeColor(TreeControl tree, Node node)
		{
			bool isMouseOver = tree.DragOverNode == node;
			bool isSelected = node.IsSelected;
			bool hotNode = tree.HotNode == node;
			bool hasFocus = tree.ContainsFocus;
       			
			// Selected or drag-over nodes get the tree's selected color while the tree has focus
			// or the node is the drag target; an unfocused selection keeps the node color. The hot
			// color applies only when it is set.
			if (isSelected || isMouseOver)
       		{
       			if(hasFocus || isMouseOver)    
       				return tree.SelectedForeColor;
       			else
       				return node.ForeColor;
       		}
			else if (hotNode && tree.HotForeColor != Color.Empty)
				return tree.HotForeColor;
			else
				return node.ForeColor;
		}
		
		private INodeController GetNodeController(INode node)
		{
			INodeController nc;
			
			if (controllers.TryGetValue(node, out nc))
				return nc;
			
			try
			{
				// Inherited attributes count too, and only the first one found is used. Its Type
				// must have a parameterless constructor and implement INodeController.
				var ps = node.GetType().GetCustomAttributes(typeof(NodeControllerAttribute), true);
				if (ps != null && ps.Length > 0)
				{
					nc = (INodeController)Activator.CreateInstance(((NodeControllerAttribute)ps[0]).Type);
				}
			}
			catch
			{
				// Any failure yields null, and the finally block still stores that null, so the
				// node is cached as having no controller and is not retried.
				return null;
			}
			finally
			{
				controllers.Add(node, nc);
			}

			return nc;
		}

		/// <summary>
		/// Adapter handed to controllers for one call. It copies the node's cached bounds and
		/// column widths when it is built, and owns a GraphicsCache that Dispose releases.
		/// </summary>
		private sealed class NodeGraphics
			: INodeGraphics, IDisposable
		{
			private NodesController owner;
			private TreeControl tree;
			private Node node;
			private GraphicsCache cache;

			public NodeGraphics(NodesController owner, TreeControl tree, Node node, Graphics graphics, int leftOffset, int rightOffset)
			{
				this.Owner = owner;
				this.Tree = tree;
				this.Node = node;
				this.Bounds = node.Cache.Bounds;
				this.MaxBounds = node.Cache.MaxBounds;
				this.ColumnsWidths = node.Cache.ColumnsWidths;
				
				// SpaceBounds stays empty when the node has no cached bounds.
				if (this.Bounds != Rectangle.Empty)
					this.SpaceBounds = this.CalcSpaceBounds(this.Tree, this.Bounds, leftOffset, rightOffset);
				
				this.Cache = new GraphicsCache(graphics);
			}

			public void Dispose()
			{
				if (this.Cache != null)
				{
					this.Cache.Dispose();
					// Dispose clears the cache and the tree, so drawing members must not be called
					// afterwards.
					this.Cache = null;
				}
				
				this.Tree = null;
				this.Owner = null;
			}

			public Graphics Graphics
			{
				get { return this.Cache.Graphics; }
			}

			public Rectangle Bounds { get; private set; }

			public Rectangle SpaceBounds { get; private set; }

			public Rectangle MaxBounds { get; private set; }

			public int[] ColumnsWidths { get; private set; }


			public bool IsEditorActive
			{
				// True while this node's label is being edited in place.
				get { return this.Tree.LabelEditNode == this.Node; }
			}

			public bool IsSelected
			{
				get { return Node.IsSelected; }
			}

			public Font Font
			{
				get { return Node.NodeFont; }
			}

			private NodesController Owner
			{
				get { return this.owner; }
				set { this.owner = value; }
			}

			private TreeControl Tree
			{
				get { return this.tree; }
				set { this.tree = value; }
			}

			private Node Node
			{
				get { return this.node; }
				set { this.node = value; }
			}

			private GraphicsCache Cache
			{
				get { return this.cache; }
				set { this.cache = value; }
			}

			public void DrawImage(ref Rectangle bounds)
			{
				this.Owner.DrawNodeImage(this.Tree, this.Node, this.Cache.Graphics, ref bounds);
			}


			public void DrawText(string text, Color color, Rectangle bounds)
			{
				this.Owner.DrawNodeText(this.Tree, this.Node, this.Cache, text, color, bounds);
			}

			public Color GetForeColor()
			{
				return this.Owner.GetNodeForeColor(this.Tree, this.Node);
			}

			public void DrawFocusIndicator()
			{
				this.Owner.DrawNodeFocus(this.Tree, this.Node, this.Cache.Graphics, this.Bounds);
			}

			public void DrawBackground(Rectangle bounds)
			{
				this.Owner.DrawBackground(this.Tree, this.Node, this.Cache.Graphics, bounds, bounds.Left);
			}

			public Size CalcTextSize(string text, Font font, StringFormat format)
			{
				// Measures with the font argument, or the node font when none is given.
				return Cache.CalcTextSize(text, font ?? Font, format, -1).ToSize();
			}
			public void DrawCheckbox(ref Rectangle bounds)
			{
				Owner.DrawNodeCheck(Tree, Node, this.Graphics, ref bounds);
			}

			private Rectangle CalcSpaceBounds(TreeControl tree, Rectangle bounds, int leftOffset, int rightOffset)
			{
				Rectangle result = bounds;
				result.X += leftOffset;
				// Example: bounds from 0 to 100 with offsets 5 and 5 become 5 to 95. With
				// ExtendToRight, a visible right edge of 120 in node space widens this to 5 to
				// 120, and an edge of 80 shrinks it to 5 to 80.
				result.Width -= leftOffset + rightOffset;
				
				if (tree.ExtendToRight)
				{
					Point rightEdge = tree.ClientToNodeSpace(new Point(tree.DrawRectangle.Right, 0));
					if (rightEdge.X > result.Right)
						result.Width += rightEdge.X - result.Right;
					else
						result.Width -= result.Right - rightEdge.X;
				}
				
				return result;
			}
		}
	}
}
