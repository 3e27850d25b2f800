/*
 * Renders tree nodes whose Tag is a Devart.Shell.INode with a NodeControllerAttribute by handing
 * their drawing and measuring to the controller that the attribute names. Other nodes get the
 * skinned default rendering. Controllers are created once per INode instance and kept in
 * controllerCache. For each Draw or MeasureSize call, a NodeGraphics wrapper is built over the
 * Graphics; it exposes the node's cached bounds and column widths and routes image, check, text
 * and focus drawing back to this class's private helpers, and it is disposed when the call
 * returns. MeasureSize stores the controller's result in node.Cache, and AfterLabelEdit
 * invalidates the cached sizes of a controller node's ancestors.
 */
namespace Devart.SytaTor.UI
{
		internal class ControllerNodeVC : SkinnedNodeVC
		{
				/// <summary>
				/// Maps each INode instance to its controller, or to null when its type has no
				/// attribute or creation failed, so reflection and Activator run at most once per
				/// node instance.
				/// </summary>
				private readonly System.Collections.Generic.Dictionary<Devart.Shell.INode, Devart.Shell.INodeController> controllerCache = new System.Collections.Generic.Dictionary<Devart.Shell.INode, Devart.Shell.INodeController>();

				public override void AfterLabelEdit(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node)
				{
						Devart.Shell.INode shellNode = node.Tag as Devart.Shell.INode;
						// For controller-driven nodes, the cached size of every ancestor is
						// invalidated before the full recalculation below; other nodes go straight
						// to the recalculation and redraw.
						if (shellNode != null && GetController(shellNode) != null)
						{
								foreach (object parent in node.ParentNodes)
								{
										((Crownwood.DotNetMagic.Controls.Node) parent).Cache.InvalidateSize();
								}
						}
						tree.CalculateAllNodes();
						tree.InvalidateNodeDrawing();
				}

				public override void Draw(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, System.Drawing.Rectangle rect, int leftOffset, int rightOffset)
				{
						// VOO is a shared static StringFormat, so this trimming also applies to
						// the DrawText overload without a format, which passes VOO; text cut off
						// by its rectangle ends in an ellipsis.
						Crownwood.DotNetMagic.Controls.DefaultNodeVC.VOO.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
						if (node.Tag != null)
						{
								Devart.Shell.INode shellNode = node.Tag as Devart.Shell.INode;
								if (shellNode != null)
								{
										Devart.Shell.INodeController controller = GetController(shellNode);
										if (controller != null)
										{
												using (ControllerNodeVC.NodeGraphics nodeGraphics = new ControllerNodeVC.NodeGraphics(this, tree, node, graphics, leftOffset, rightOffset))
												{
														// The controller gets the wrapper and a callback
														// that runs the default base.Draw, so it can draw
														// the standard node, draw around it or skip it.
														controller.Draw(shellNode, nodeGraphics, () => base.Draw(tree, node, graphics, rect, leftOffset, rightOffset));
												}
												// Returning here keeps the default drawing below
												// from running a second time over the controller's
												// output.
												return;
										}
								}
						}
						base.Draw(tree, node, graphics, rect, leftOffset, rightOffset);
				}

				public override System.Drawing.Size MeasureSize(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics)
				{
						// Read before base.MeasureSize runs; a controller is consulted only when
						// this earlier cached size differs from the default measurement, otherwise
						// node.Cache.Size is returned as is.
						System.Drawing.Size cachedSize = node.Cache.Size;
						System.Drawing.Size baseSize = base.MeasureSize(tree, node, graphics);
						if (node.Tag != null && cachedSize != baseSize)
						{
								Devart.Shell.INode shellNode = node.Tag as Devart.Shell.INode;
								if (shellNode != null)
								{
										Devart.Shell.INodeController controller = GetController(shellNode);
										if (controller != null)
										{
												// Offsets are 0 here, so SpaceBounds, when computed,
												// equals the cached bounds apart from any
												// ExtendToRight adjustment.
												using (ControllerNodeVC.NodeGraphics nodeGraphics = new ControllerNodeVC.NodeGraphics(this, tree, node, graphics, 0, 0))
												{
														node.Cache.ColumnsWidths = controller.MeasureColumns(shellNode, nodeGraphics);
														int[] widths = node.Cache.ColumnsWidths;
														bool hasColumns;
														if (widths == null)
														{
																hasColumns = false;
														}
														else
														{
																hasColumns = widths.Length != 0;
														}
														// A null or empty width array means the controller
														// lays out no columns, so it is asked for a whole
														// size instead and given the default size to start
														// from.
														if (hasColumns)
														{
																// Width is the sum of the columns and height stays
																// the default: widths {40, 60} with a base height of
																// 18 give 100 x 18.
																node.Cache.Size = new System.Drawing.Size(System.Linq.Enumerable.Sum(node.Cache.ColumnsWidths), baseSize.Height);
														}
														else
														{
																node.Cache.Size = controller.MeasureSize(shellNode, nodeGraphics, baseSize);
														}
												}
										}
								}
						}
						return node.Cache.Size;
				}

				/// <summary>
				/// Draws the node image centred vertically in rect, then moves rect's left edge
				/// past the image and both image gaps so the caller's next element starts after it;
				/// with no image, rect is unchanged.
				/// </summary>
				private void DrawNodeImage(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, ref System.Drawing.Rectangle rect)
				{
						System.Drawing.Size imageSize = GetImageSize(tree, node);
						if (imageSize != System.Drawing.Size.Empty)
						{
								int topOffset = 0;
								int height = imageSize.Height;
								// Taller images are clipped to the row height at the top; shorter
								// ones are centred, e.g. a 16 px image in a 20 px row gets
								// topOffset 2.
								if (imageSize.Height > rect.Height)
								{
										height = rect.Height;
								}
								else
								{
										topOffset = (rect.Height - imageSize.Height) / 2;
								}
								DrawImage(tree, node, graphics, rect.X + tree.ImageGapLeft, rect.Y + topOffset, imageSize.Width, height);
								// Matches NodeGraphics.GetImageSize: with gaps 2 and 3 and a 16 px
								// image, rect.X grows by 21 and rect.Width shrinks by 21.
								int used = tree.ImageGapLeft + imageSize.Width + tree.ImageGapRight;
								rect.X += used;
								rect.Width -= used;
						}
				}

				/// <summary>
				/// Like DrawNodeImage, draws the check box only when the node has one and advances
				/// rect past the box and both check gaps.
				/// </summary>
				private void DrawNodeCheck(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, ref System.Drawing.Rectangle rect)
				{
						System.Drawing.Size checkSize = GetCheckSize(tree, node);
						if (checkSize != System.Drawing.Size.Empty)
						{
								System.Drawing.Rectangle checkRect = GetCheckRectangle(tree, checkSize, rect);
								DrawCheck(tree, node, graphics, checkRect);
								int used = tree.CheckGapLeft + checkSize.Width + tree.CheckGapRight;
								rect.X += used;
								rect.Width -= used;
						}
				}

				/// <summary>
				/// Draws text at rect shifted right by WinUtils.Scale(4), using the tree's hot font
				/// style first, then its selected font style, and otherwise the node's plain font.
				/// </summary>
				private void DrawNodeText(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, DevExpress.Utils.Drawing.GraphicsCache cache, string text, System.Drawing.Color color, System.Drawing.Rectangle rect, System.Drawing.StringFormat format)
				{
						tree.LyE();
						bool isSelected = node.IsSelected;
						bool isHot = tree.Vyr() == node;
						_ = tree.ContainsFocus;
						using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(color))
						{
								bool drawn = false;
								System.Drawing.Rectangle textRect = rect;
								textRect.X += Devart.Shell.Common.Utils.WinUtils.Scale(4);
								// Hot styling wins over selected styling; each styled font is
								// built from node.NodeFont for this call only and disposed after
								// drawing.
								if (isHot && tree.UseHotFontStyle)
								{
										Devart.Shell.Common.Utils.WinUtils.FixFPU();
										using (System.Drawing.Font hotFont = new System.Drawing.Font(node.NodeFont, tree.HotFontStyle))
										{
												cache.DrawString(text, hotFont, brush, textRect, format);
										}
										drawn = true;
								}
								else if (isSelected && tree.UseSelectedFontStyle)
								{
										Devart.Shell.Common.Utils.WinUtils.FixFPU();
										using (System.Drawing.Font selectedFont = new System.Drawing.Font(node.NodeFont, tree.SelectedFontStyle))
										{
												cache.DrawString(text, selectedFont, brush, textRect, format);
										}
										drawn = true;
								}
								// Reached when neither styled branch ran, including when the
								// matching style flag is off.
								if (!drawn)
								{
										cache.DrawString(text, node.NodeFont, brush, textRect, format);
								}
						}
				}

				/// <summary>
				/// Calls DrawFocusIndication only for the tree's focus node while the tree holds
				/// focus; on this class that resolves to SkinnedNodeVC's empty override.
				/// </summary>
				private void DrawNodeFocus(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, System.Drawing.Rectangle rect)
				{
						if (tree.ContainsFocus && tree.FocusNode == node)
						{
								DrawFocusIndication(tree, node, graphics, rect);
						}
				}

				private System.Drawing.Color GetNodeForeColor(Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node)
				{
						bool isActive = tree.LyE() == node;
						bool isSelected = node.IsSelected;
						bool isHot = tree.Vyr() == node;
						bool hasFocus = tree.ContainsFocus;
						// A selected or active node (one equal to tree.LyE()) gets
						// SelectedForeColor when the tree has focus or the node is active, so a
						// selected node in an unfocused tree keeps its own ForeColor; otherwise a
						// hot node uses HotForeColor if one is set.
						if (isSelected | isActive)
						{
								if (hasFocus | isActive)
								{
										return tree.SelectedForeColor;
								}
								return node.ForeColor;
						}
						if (isHot && tree.HotForeColor != System.Drawing.Color.Empty)
						{
								return tree.HotForeColor;
						}
						return node.ForeColor;
				}

				/// <summary>
				/// Returns the cached controller if there is one; otherwise creates the type named
				/// by the first NodeControllerAttribute on the node's runtime type or its base
				/// types, using its parameterless constructor.
				/// </summary>
				private Devart.Shell.INodeController GetController(Devart.Shell.INode shellNode)
				{
						Devart.Shell.INodeController controller;
						if (controllerCache.TryGetValue(shellNode, out controller))
						{
								return controller;
						}
						try
						{
								object[] attributes = shellNode.GetType().GetCustomAttributes(typeof(Devart.Shell.NodeControllerAttribute), true);
								if (attributes != null && attributes.Length != 0)
								{
										// The cast throws into the catch below if the attribute's
										// type does not implement INodeController.
										controller = (Devart.Shell.INodeController) System.Activator.CreateInstance(((Devart.Shell.NodeControllerAttribute) attributes[0]).Type);
								}
						}
						catch
						{
								return null;
						}
						finally
						{
								// The finally block also runs on the catch's return, so a created
								// controller and a null result (no attribute, or a failure) are
								// both cached; the TryGetValue check above means Add never sees a
								// duplicate key.
								controllerCache.Add(shellNode, controller);
						}
						return controller;
				}

				/// <summary>
				/// Adapter passed to INodeController calls. It holds the node, its cached bounds
				/// and column widths, and a GraphicsCache that it creates and owns, and it forwards
				/// drawing requests to the owning ControllerNodeVC's helpers. It is used only
				/// inside using blocks; after Dispose, tree and owner are null, so methods that
				/// reach them throw.
				/// </summary>
				private class NodeGraphics : Devart.Shell.INodeGraphics, System.IDisposable
				{
						private System.Drawing.Rectangle bounds;
						private System.Drawing.Rectangle spaceBounds;
						private System.Drawing.Rectangle maxBounds;
						private int[] columnsWidths;
						private ControllerNodeVC owner;
						private Crownwood.DotNetMagic.Controls.TreeControl tree;
						private Crownwood.DotNetMagic.Controls.Node node;
						private DevExpress.Utils.Drawing.GraphicsCache cache;

						public NodeGraphics(ControllerNodeVC owner, Crownwood.DotNetMagic.Controls.TreeControl tree, Crownwood.DotNetMagic.Controls.Node node, System.Drawing.Graphics graphics, int leftOffset, int rightOffset)
						{
								SetOwner(owner);
								SetTree(tree);
								Node = node;
								Bounds = node.Cache.Bounds;
								ColumnsWidths = node.Cache.ColumnsWidths;
								// SpaceBounds is filled only for a node with non-empty cached
								// bounds; otherwise it stays Rectangle.Empty.
								if (Bounds != System.Drawing.Rectangle.Empty)
								{
										SpaceBounds = CalcSpaceBounds(GetTree(), Bounds, leftOffset, rightOffset);
								}
								SetCache(new DevExpress.Utils.Drawing.GraphicsCache(graphics));
						}

						public void Dispose()
						{
								// The cache created in the constructor is disposed once; a
								// repeated Dispose skips it.
								if (GetCache() != null)
								{
										GetCache().Dispose();
										SetCache(null);
								}
								SetTree(null);
								SetOwner(null);
						}

						public System.Drawing.Graphics Graphics
						{
								get
								{
										return GetCache().Graphics;
								}
						}

						public System.Drawing.Rectangle Bounds
						{
								get
								{
										return bounds;
								}
								private set
								{
										bounds = value;
								}
						}

						public System.Drawing.Rectangle SpaceBounds
						{
								get
								{
										return spaceBounds;
								}
								private set
								{
										spaceBounds = value;
								}
						}

						public System.Drawing.Rectangle MaxBounds
						{
								get
								{
										return maxBounds;
								}
								private set
								{
										maxBounds = value;
								}
						}

						public int[] ColumnsWidths
						{
								get
								{
										return columnsWidths;
								}
								private set
								{
										columnsWidths = value;
								}
						}

						public bool IsEditorActive
						{
								get
								{
										return GetTree().vyC() == Node;
								}
						}

						public bool IsSelected
						{
								get
								{
										return Node.IsSelected;
								}
						}

						public System.Drawing.Font Font
						{
								get
								{
										return Node.NodeFont;
								}
						}

						[System.Runtime.CompilerServices.SpecialName]
						private ControllerNodeVC GetOwner()
						{
								return owner;
						}

						[System.Runtime.CompilerServices.SpecialName]
						private void SetOwner(ControllerNodeVC value)
						{
								owner = value;
						}

						[System.Runtime.CompilerServices.SpecialName]
						private Crownwood.DotNetMagic.Controls.TreeControl GetTree()
						{
								return tree;
						}

						[System.Runtime.CompilerServices.SpecialName]
						private void SetTree(Crownwood.DotNetMagic.Controls.TreeControl value)
						{
								tree = value;
						}

						private Crownwood.DotNetMagic.Controls.Node Node
						{
								get
								{
										return node;
								}
								set
								{
										node = value;
								}
						}

						[System.Runtime.CompilerServices.SpecialName]
						private DevExpress.Utils.Drawing.GraphicsCache GetCache()
						{
								return cache;
						}

						[System.Runtime.CompilerServices.SpecialName]
						private void SetCache(DevExpress.Utils.Drawing.GraphicsCache value)
						{
								cache = value;
						}

						/// <summary>
						/// Widens the image size by both image gaps, e.g. 16 x 16 with gaps 2 and 3
						/// becomes 21 x 16, the same width DrawImage removes from rect; an empty
						/// size stays empty.
						/// </summary>
						public System.Drawing.Size GetImageSize()
						{
								System.Drawing.Size size = GetOwner().GetImageSize(GetTree(), Node);
								if (size != System.Drawing.Size.Empty)
								{
										size.Width = GetTree().ImageGapLeft + size.Width + GetTree().ImageGapRight;
								}
								return size;
						}

						public void DrawImage(ref System.Drawing.Rectangle rect)
						{
								GetOwner().DrawNodeImage(GetTree(), Node, GetCache().Graphics, ref rect);
						}

						public void DrawText(string text, System.Drawing.Color color, System.Drawing.Rectangle rect)
						{
								// Uses the shared VOO format, whose trimming Draw sets to an
								// ellipsis.
								GetOwner().DrawNodeText(GetTree(), Node, GetCache(), text, color, rect, Crownwood.DotNetMagic.Controls.DefaultNodeVC.VOO);
						}

						public void DrawText(string text, System.Drawing.Color color, System.Drawing.Rectangle rect, System.Drawing.StringFormat format)
						{
								GetOwner().DrawNodeText(GetTree(), Node, GetCache(), text, color, rect, format);
						}

						public System.Drawing.Color GetForeColor()
						{
								return GetOwner().GetNodeForeColor(GetTree(), Node);
						}

						public void DrawFocusIndicator()
						{
								GetOwner().DrawNodeFocus(GetTree(), Node, GetCache().Graphics, Bounds);
						}

						public void DrawBackground(System.Drawing.Rectangle rect)
						{
								GetOwner().DrawBackground(GetTree(), Node, GetCache().Graphics, rect, rect.Left);
						}

						public System.Drawing.Size CalcTextSize(string text, System.Drawing.Font font, System.Drawing.StringFormat format)
						{
								// The font argument is used for measuring; without one the node's
								// own font is used.
								return GetCache().CalcTextSize(text, font ?? Font, format, -1).ToSize();
						}

						public void DrawCheckbox(ref System.Drawing.Rectangle rect)
						{
								GetOwner().DrawNodeCheck(GetTree(), Node, Graphics, ref rect);
						}

						/// <summary>
						/// Narrows the node bounds by the offsets: X 10 and width 100 with offsets
						/// 5 and 3 give X 15 and width 92.
						/// </summary>
						private System.Drawing.Rectangle CalcSpaceBounds(Crownwood.DotNetMagic.Controls.TreeControl treeControl, System.Drawing.Rectangle nodeBounds, int leftOffset, int rightOffset)
						{
								System.Drawing.Rectangle result = nodeBounds;
								result.X += leftOffset;
								result.Width -= leftOffset + rightOffset;
								if (treeControl.ExtendToRight)
								{
										System.Drawing.Point right = treeControl.LZB(new System.Drawing.Point(treeControl.cyU().Right, 0));
										// Both branches make the right edge equal right.X,
										// widening or narrowing the width to match.
										if (right.X > result.Right)
										{
												result.Width += right.X - result.Right;
										}
										else
										{
												result.Width -= result.Right - right.X;
										}
								}
								return result;
						}
				}
		}
}
