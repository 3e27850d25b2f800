/*
 * Hosts one pane of a side-by-side text comparison: it wraps an editor supplied by a subclass, and
 * it keeps a left and a right results container that hold the blocks compared against the
 * neighbouring panes. Editor events drive the pane. Render collects block bounds and draws
 * coloured bands, moved blocks and merge buttons. Scroll and caret changes compare scroll
 * snapshots and ask the compare control to scroll the neighbours. Text edits shift the stored
 * blocks. The nested navigation helper turns both containers into a sorted list of difference
 * scopes for next/previous jumps. The merge-button controller hit-tests the buttons drawn during
 * render and runs merge actions, using a shared keyboard hook and a shared mouse-capture window; a
 * side map panel paints a scaled overview of the differences.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CollapsableRegions2;
using DevExpress.XtraEditors;
using Devart.Common;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Common;
using Editor.Scrolling;
using Search.Lists;
using SelectionUtilities;

namespace Devart.Shell.TextCompare
{
	using ScrollBars = Devart.Shell.Common.ScrollBars;
	using FixedPanel = Devart.Shell.Compare.FixedPanel;
	/// <summary>
	/// Abstract pane; subclasses provide InitialLine and the comparable host. Until CreateEditor
	/// runs, the editor field is null, so editor-dependent members expect CreateEditor to have been
	/// called first.
	/// </summary>
	public abstract class CompareUnit : IDisposable
	{
		/// <summary>
		/// Builds and caches the list of navigable difference scopes for the owner unit. It answers
		/// whether a previous or next change exists relative to the caret or viewport, and it moves
		/// the caret and scroll position to a chosen scope. It also manages the two corner-panel
		/// navigate buttons.
		/// </summary>
		public sealed class CompareNavigateHelper
		{
			/// <summary>
			/// One contiguous navigable range. IsModified and IsConflict are taken from the running
			/// block levels when the range closes. IsSingleLine is set when only blocks with equal
			/// start and end lines were open.
			/// </summary>
			public struct NavigateScope
			{
				private readonly IBlockScope scope;
				private readonly bool isModified;
				private readonly bool isConflict;
				private readonly bool isSingleLine;

				public NavigateScope(IBlockScope scope, bool isModified, bool isConflict, bool isSingleLine)
				{
					this.scope = scope;
					this.isModified = isModified;
					this.isConflict = isConflict;
					this.isSingleLine = isSingleLine;
				}

				public IBlockScope Scope
				{
					get { return this.scope; }
				}

				public bool IsModified
				{
					get { return this.isModified; }
				}

				public bool IsConflict
				{
					get { return this.isConflict; }
				}

				public bool IsSingleLine
				{
					get { return this.isSingleLine; }
				}
			}

			/// <summary>
			/// One sweep event for building scopes. It holds the line where a block starts or ends,
			/// the signed change in open-line level (the block's line count, 0 for Match, or ±1 for
			/// a block whose start and end lines are equal) and the signed change in open-conflict
			/// count.
			/// </summary>
			private struct NavigateBound
			{
				private int line;
				private int delta;
				private int conflictDelta;

				public NavigateBound(int line, int delta, int conflictDelta)
				{
					this.line = line;
					this.delta = delta;
					this.conflictDelta = conflictDelta;
				}

				public int Line()
				{
					return this.line;
				}

				public int Delta()
				{
					return this.delta;
				}

				public int ConflictDelta()
				{
					return this.conflictDelta;
				}
			}

			/// <summary>
			/// Cache key for GetTargetNavigateScope: which end of the list is wanted (IsForward
			/// holds the "first" flag) and whether only conflicts count.
			/// </summary>
			private struct SearchKey : IEquatable<SearchKey>
			{
				public readonly bool IsForward;
				public readonly bool IsConflictOnly;

				public SearchKey(bool isForward, bool isConflictOnly)
				{
					this.IsForward = isForward;
					this.IsConflictOnly = isConflictOnly;
				}

				public static bool operator ==(SearchKey key1, SearchKey key2)
				{
					return key1.Equals(key2);
				}

				public static bool operator !=(SearchKey key1, SearchKey key2)
				{
					return !key1.Equals(key2);
				}

				public override int GetHashCode()
				{
					// Bool hash codes are 0 or 1, so the four key combinations hash to the
					// distinct values 0, 1, 2 and 3.
					return this.IsForward.GetHashCode() + this.IsConflictOnly.GetHashCode() * 2;
				}

				public override bool Equals(object obj)
				{
					return obj is SearchKey && this.Equals((SearchKey)obj);
				}

				public bool Equals(SearchKey other)
				{
					return this.IsForward == other.IsForward && this.IsConflictOnly == other.IsConflictOnly;
				}
			}

			/// <summary>
			/// Shared by every helper instance and loaded once; buttons unhook it instead of
			/// disposing it.
			/// </summary>
			private static ImageList navigateToolButtonsImageList;

			private readonly CompareUnit owner;
			private SimpleButton leftNavigateButton;
			private SimpleButton rightNavigateButton;

			/// <summary>
			/// Null means stale; the NavigateScopes getter rebuilds it and ResetNavigationCache
			/// clears it.
			/// </summary>
			private List<NavigateScope> navigateScopes;

			/// <summary>
			/// Maps a SearchKey to the scope index found for it, not a line number. Only
			/// non-negative indexes are stored, and the map is cleared together with the scope list
			/// because the stored indexes point into that list.
			/// </summary>
			private Dictionary<SearchKey, int> navIndexToLineNumber = new Dictionary<SearchKey, int>();

			public CompareNavigateHelper(CompareUnit compareUnit)
			{
				this.owner = compareUnit;
			}

			public bool IsPreviousDifferenceAvailable
			{
				get { return this.IsPreviousChangeAvailable(false); }
			}

			public bool IsNextDifferenceAvailable
			{
				get { return this.IsNextChangeAvailable(false); }
			}

			public bool IsPreviousConflictAvailable
			{
				get { return this.IsPreviousChangeAvailable(true); }
			}

			public bool IsNextConflictAvailable
			{
				get { return this.IsNextChangeAvailable(true); }
			}

			public List<NavigateScope> NavigateScopes
			{
				get
				{
					if (this.navigateScopes == null)
					{
						List<NavigateBound> bounds = new List<NavigateBound>();
						this.AddBounds(bounds, this.owner.LeftResultsContainer.Results);
						this.AddBounds(bounds, this.owner.leftResultsContainer.MoveResults);
						this.AddBounds(bounds, this.owner.RightResultsContainer.Results);
						this.AddBounds(bounds, this.owner.RightResultsContainer.MoveResults);
						// Sorted by line; on equal lines, larger absolute deltas come first (see
						// ComparePositions).
						bounds.Sort(new Comparison<NavigateBound>(this.ComparePositions));

						this.navigateScopes = new List<NavigateScope>();
						// tmpLevel sums every delta (open modified lines), level counts open
						// multi-line blocks, and tmpConflictLevel counts open conflicted blocks.
						// groupStartLine is -1 while no group is open.
						int tmpLevel = 0;
						int level = 0;
						int groupStartLine = -1;
						int tmpConflictLevel = 0;
						for (int i = 0; i < bounds.Count; i++)
						{
							NavigateBound bound = bounds[i];
							// A ±1 closer that arrives while a multi-line block is still open is
							// ignored for closing. This keeps an equal-line block inside a larger
							// block from splitting it.
							if (bound.Delta() != -1 || level == 0)
							{
								if (groupStartLine >= 0)
								{
									// Bounds on the same line as the previous bound merge into the
									// current group, so a scope ends only at the first bound on a
									// new line.
									if (bound.Line() != bounds[i - 1].Line())
									{
										// Flags are read before the current bound's delta is
										// added, so they describe the range that is just ending.
										this.navigateScopes.Add(new NavigateScope(new BlockScope(groupStartLine, bound.Line()), tmpLevel > 0, tmpConflictLevel > 0,
											tmpLevel > 0 && level == 0));
										groupStartLine = -1;
									}
								}

								// Only deltas larger than 1 in magnitude move level, so it tracks
								// multi-line blocks and ignores equal-line blocks and zero-delta
								// Match blocks.
								if (Math.Abs(bound.Delta()) > 1)
									level += Math.Sign(bound.Delta());
							}
							tmpLevel += bound.Delta();
							tmpConflictLevel += bound.ConflictDelta();

							// Zero-delta Match bounds can close a group above but never open one;
							// only a positive delta starts a new group.
							if (bound.Delta() > 0)
							{
								if (groupStartLine < 0)
									groupStartLine = bound.Line();
							}
						}
					}
					return this.navigateScopes;
				}
			}

			private static ImageList NavigateToolButtonsImageList
			{
				// Loads an embedded bitmap strip once. AddStrip splits it into 16×16 images, and
				// the navigate buttons use indexes 3 and 4. Fuchsia pixels are treated as
				// transparent.
				get
				{
					if (navigateToolButtonsImageList == null)
					{
						navigateToolButtonsImageList = new ImageList();
						navigateToolButtonsImageList.ColorDepth = ColorDepth.Depth32Bit;
						navigateToolButtonsImageList.TransparentColor = Color.Fuchsia;
						navigateToolButtonsImageList.ImageSize = new Size(16, 16);
						Image imageStrip = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Images.TextCompare.bmp"));
						navigateToolButtonsImageList.Images.AddStrip(imageStrip);
					}
					return navigateToolButtonsImageList;
				}
			}

			private ITextEditorEx Editor
			{
				get
				{
					return this.owner.Editor;
				}
			}

			/// <summary>
			/// FindAboveResultIndex looks strictly before the index it is given. The index is
			/// therefore stepped forward when it is -1 or when its scope starts above the caret, so
			/// that scope is also a candidate. If nothing is found, a first target lying above the
			/// visible page still counts as available.
			/// </summary>
			public bool IsPreviousChangeAvailable(bool isConflict)
			{
				int navigateScopeIndex = this.FindCurrentScopeIndex(true);
				if (navigateScopeIndex < 0 || navigateScopeIndex < this.NavigateScopes.Count && this.NavigateScopes[navigateScopeIndex].Scope.StartLine < this.Editor.CaretPosition.Y)
					navigateScopeIndex++;
				int resultIndex = this.FindAboveResultIndex(navigateScopeIndex, isConflict);
				return this.IsValidScopeIndex(resultIndex) || this.HasInvisibleNavigation(true, isConflict);
			}

			/// <summary>
			/// Looks strictly after the caret's scope index. If nothing is found, a last target
			/// lying below the visible page still counts as available.
			/// </summary>
			public bool IsNextChangeAvailable(bool isConflict)
			{
				int navigateScopeIndex = this.FindCurrentScopeIndex(true);
				int resultIndex = this.FindBelowResultIndex(navigateScopeIndex, isConflict);
				return this.IsValidScopeIndex(resultIndex) || this.HasInvisibleNavigation(false, isConflict);
			}

			private void AddBounds(List<NavigateBound> bounds, IComparedBlocks results)
			{
				// Every block adds a start and an end bound, so the bound list always holds an
				// even number of entries. conflictDelta is 1 only for conflicted results, so
				// tmpConflictLevel returns to zero after each block.
				foreach (IComparedBlock block in results)
				{
					int conflictDelta = block.Result.IsConflicted ? 1 : 0;
					// Equal start and end lines give a unit delta, with the closing bound placed
					// one line later so the scope has a non-zero extent.
					if (block.Scope.StartLine == block.Scope.EndLine)
					{
						bounds.Add(new NavigateBound(block.Scope.StartLine, +1, +conflictDelta));
						bounds.Add(new NavigateBound(block.Scope.EndLine + 1, -1, -conflictDelta));
					}
					else
					{
						// Example: StartLine 10 and EndLine 12 give a delta of 3, producing
						// (10,+3) and (12,-3). A Match block gives 0, which leaves tmpLevel
						// unchanged.
						int delta = (block.Result.State == ComparisonState.Match ? 0 : block.Scope.EndLine - block.Scope.StartLine + 1);
						bounds.Add(new NavigateBound(block.Scope.StartLine, +delta, +conflictDelta));
						bounds.Add(new NavigateBound(block.Scope.EndLine, -delta, -conflictDelta));
					}
				}
			}

			/// <summary>
			/// Call whenever results change, because the cached target indexes refer to the old
			/// scope list.
			/// </summary>
			internal void ResetNavigationCache()
			{
				this.navigateScopes = null;
				this.navIndexToLineNumber.Clear();
			}

			/// <summary>
			/// Both buttons stay disabled while the vertical scroll bar counts characters. Both are
			/// skipped until CreateNavigateButtons has run.
			/// </summary>
			internal void UpdateNavigateButtons()
			{
				if (this.rightNavigateButton == null || this.leftNavigateButton == null)
					return;

				bool isVerticalScrollBarInChars = this.owner.IsVerticalScrollBarInChars;
				// The right button ("Previous Change") uses the first target, and the left button
				// ("Next Change") uses the last target.
				this.rightNavigateButton.Enabled = !isVerticalScrollBarInChars && this.IsNavigateButtonEnabled(true, false);
				this.leftNavigateButton.Enabled = !isVerticalScrollBarInChars && this.IsNavigateButtonEnabled(false, false);
			}

			/// <summary>
			/// Both buttons are added to the editor's corner panel, each inside its own panel
			/// docked to the top.
			/// </summary>
			internal void CreateNavigateButtons()
			{
				this.leftNavigateButton = this.AddNavigateButton(3, this.OnLeftNavigateButtonClick, "Next Change");
				this.rightNavigateButton = this.AddNavigateButton(4, this.OnRightNavigateButtonClick, "Previous Change");
			}

			internal void DisposeNavigateButtons()
			{
				if (this.leftNavigateButton != null)
				{
					// The image list is static and shared by every helper, so it is detached
					// before the button is disposed.
					this.leftNavigateButton.ImageList = null;
					this.leftNavigateButton.Dispose();
					this.leftNavigateButton = null;
				}
				if (this.rightNavigateButton != null)
				{
					this.rightNavigateButton.ImageList = null;
					this.rightNavigateButton.Dispose();
					this.rightNavigateButton = null;
				}
			}

			/// <summary>
			/// GetTargetCaretPosition returns the first or last target as a vertical scroll
			/// position. For the first target, the view must not be at scrollMin and the target
			/// must lie above the page bottom. For the last target, the view must not be at
			/// scrollMax and the target must lie below the page bottom.
			/// </summary>
			private bool IsNavigateButtonEnabled(bool first, bool conflict)
			{
				int lineNum = this.GetTargetCaretPosition(first, conflict);
				if (lineNum == -1)
					return false;

				int scrollMin, scrollMax, scrollPos, pageSize;
				this.Editor.GetScrollInfo(true, out scrollMin, out scrollMax, out scrollPos, out pageSize);
				if (first)
					return scrollMin != scrollPos && lineNum < scrollPos + pageSize;

				return scrollMax != scrollPos && lineNum > scrollPos + pageSize;
			}

			/// <summary>
			/// Reads the editor's "CornerPanel" property, so the editor must support it. Each
			/// button fills a square panel whose side is the scroll-button height. TabStop is false
			/// so the button is not in the tab order, and the click handler is attached to
			/// MouseClick.
			/// </summary>
			private SimpleButton AddNavigateButton(int imageIndex, EventHandler clickHandler, string toolTip)
			{
				Control cornerPanel = (Control)this.Editor.GetProperty("CornerPanel");

				Panel panel = new FixedPanel();
				panel.Size = new Size(SystemMetricsHelper.ScrollButtonHeight, SystemMetricsHelper.ScrollButtonHeight);
				panel.Dock = DockStyle.Top;

				FocuslessButton navigateButton = new FocuslessButton();
				navigateButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopLeft;
				navigateButton.Text = string.Empty;
				navigateButton.ImageList = NavigateToolButtonsImageList;
				navigateButton.ImageIndex = imageIndex;
				navigateButton.TabStop = false;
				navigateButton.Dock = DockStyle.Fill;
				navigateButton.MouseClick += clickHandler;
				navigateButton.ToolTip = toolTip;

				panel.Controls.Add(navigateButton);
				cornerPanel.Controls.Add(panel);

				return navigateButton;
			}

			private void OnLeftNavigateButtonClick(object sender, EventArgs e)
			{
				this.NavigateChange(true, false);
			}

			private void OnRightNavigateButtonClick(object sender, EventArgs e)
			{
				this.NavigateChange(false, false);
			}

			/// <summary>
			/// Example: (6,-4) and (6,+1) share a line, so -4 sorts first because its magnitude is
			/// larger. Multi-line bounds are therefore processed before unit bounds on the same
			/// line.
			/// </summary>
			private int ComparePositions(NavigateBound bound1, NavigateBound bound2)
			{
				int delta = bound1.Line().CompareTo(bound2.Line());
				if (delta == 0)
					delta = Math.Abs(bound2.Delta()).CompareTo(Math.Abs(bound1.Delta()));
				return delta;
			}

			/// <summary>
			/// These overloads all lead to the private GoTo with column 0 and no line selection
			/// unless stated.
			/// </summary>
			public void GoTo(int lineNum)
			{
				this.GoTo(lineNum, 0);
			}

			public void GoTo(int lineNum, bool selectWholeLine)
			{
				this.GoTo(lineNum, 0, selectWholeLine);
			}

			public void GoTo(int lineNum, int colNum)
			{
				this.GoTo(lineNum, colNum, false);
			}

			/// <summary>
			/// topPosition is a vertical scroll position, not always a line index. Outside
			/// character mode it is centred by subtracting half a page and clamped to 0..scrollMax.
			/// Example: position 100 with pageSize 40 scrolls to 80; position 10 clamps to 0.
			/// Horizontal scroll is reset to 0 first.
			/// </summary>
			internal void ScrollToLine(int topPosition)
			{
				if (!this.owner.IsVerticalScrollBarInChars)
				{
					int scrollMin, scrollMax, scrollPos, pageSize;
					this.Editor.GetScrollInfo(true, out scrollMin, out scrollMax, out scrollPos, out pageSize);
					topPosition -= (pageSize / 2);
					topPosition = topPosition < 0 ? 0 : topPosition;
					topPosition = topPosition > scrollMax ? scrollMax : topPosition;
				}
				this.Editor.SetScrollPosition(false, 0);
				this.Editor.SetScrollPosition(true, topPosition);
			}

			/// <summary>
			/// Moves to the first scope flagged IsModified and does nothing when there is none.
			/// </summary>
			internal void NavigateToFirstModified()
			{
				if (this.NavigateScopes != null)
				{
					for (int i = 0; i < this.NavigateScopes.Count; i++)
					{
						if (this.NavigateScopes[i].IsModified)
						{
							this.NavigateToResult(i);
							break;
						}
					}
				}
			}

			#region navigation

			internal void NavigateChange(bool next, bool moveCaret)
			{
				this.NavigateChangeCore(next, moveCaret, false);
			}

			/// <summary>
			/// Activate runs first so the activation handler sees the change as programmatic. The
			/// position comes from the caret when moveCaret is set, otherwise from the bottom of
			/// the viewport.
			/// </summary>
			internal void NavigateChangeCore(bool next, bool moveCaret, bool conflictOnly)
			{
				owner.Activate();
				int oldScope = this.FindCurrentScopeIndex(moveCaret);
				// When moving backwards from the caret and the caret lies below the scope's start
				// line (equal-line scopes) or end line (other scopes), the index steps forward so
				// the current scope can be selected.
				if (moveCaret && !next && oldScope < this.NavigateScopes.Count && oldScope >= 0)
				{
					if ((this.NavigateScopes[oldScope].IsSingleLine ? this.NavigateScopes[oldScope].Scope.StartLine : this.NavigateScopes[oldScope].Scope.EndLine) < this.Editor.CaretPosition.Y)
						oldScope++;
				}
				int newScope = oldScope;
				bool reachedBoundary = false;
				// The loop repeats while the current scope index is unchanged after the jump, so
				// targets that do not move the reference position are skipped.
				do
				{
					if (next)
						newScope = this.FindBelowResultIndex(newScope, conflictOnly);
					else
						newScope = this.FindAboveResultIndex(newScope, conflictOnly);

					// When no scope exists in the travel direction, the code takes the last
					// modified scope (next) or the first one (previous). It moves there once and
					// stops; it does not wrap around.
					if (!this.IsValidScopeIndex(newScope))
					{
						newScope = this.GetTargetNavigateScope(!next, conflictOnly);
						reachedBoundary = true;
						if (!this.IsValidScopeIndex(newScope))
							break;
					}

					if (moveCaret)
						this.NavigateToResult(newScope);
					else
						this.GoToNavigateItem(this.NavigateScopes[newScope]);

					if (reachedBoundary)
						break;

				} while (oldScope == this.FindCurrentScopeIndex(moveCaret));
			}

			internal bool IsValidScopeIndex(int resultIndex)
			{
				return (this.NavigateScopes != null && resultIndex < this.NavigateScopes.Count && resultIndex >= 0);
			}

			/// <summary>
			/// The draw manager and the compare control are both held in update mode around the
			/// move. In the inner finally, neighbours are scrolled with this unit set as the
			/// pending scroll source, and the pending unit is cleared again. Both EndUpdate calls
			/// sit in finally blocks so the update counts stay balanced when navigation throws.
			/// </summary>
			internal void NavigateToResult(int navigateScopeOrdinalIndex)
			{
				this.owner.compareControl.DrawManager.BeginUpdate();
				try
				{
					this.owner.compareControl.BeginUpdate();
					try
					{
						this.NavigateToResultInternal(navigateScopeOrdinalIndex);
					}
					finally
					{
						this.owner.compareControl.EndUpdate();
						this.owner.compareControl.SetPendingScrollUnit(this.owner);
						this.owner.compareControl.ScrollNeighbours(true);
						this.owner.compareControl.SetPendingScrollUnit(null);
					}
				}
				finally
				{
					this.owner.compareControl.DrawManager.EndUpdate();
				}
			}

			/// <summary>
			/// Returns -1 when there are no scopes. By caret, the key is the caret line compared
			/// with each scope's StartLine. By viewport, the key is scrollPos + pageSize clamped to
			/// 0..scrollMax, compared with each scope's scroll position from GetScopePosition. The
			/// lookup goes through ListSearch.LowerBound.
			/// </summary>
			internal int FindCurrentScopeIndex(bool isPosByCaret)
			{
				if (this.NavigateScopes != null && this.NavigateScopes.Count > 0)
				{
					int iLine;
					int scrollPos = 0;
					if (isPosByCaret)
					{
						iLine = this.Editor.CaretPosition.Y;
					}
					else
					{
						int scrollMin, scrollMax, pageSize;
						this.Editor.GetScrollInfo(true, out scrollMin, out scrollMax, out scrollPos, out pageSize);
						iLine = scrollPos + pageSize;
						iLine = iLine < 0 ? 0 : iLine;
						iLine = iLine > scrollMax ? scrollMax : iLine;
					}
					return ListSearch.LowerBound<NavigateScope, int>(this.NavigateScopes, iLine,
						navigateScope => this.GetScopePosition(navigateScope.Scope, iLine, scrollPos, isPosByCaret));
				}
				return -1;
			}

			/// <summary>
			/// For a full-line selection, IsVsEditors editors get a rectangle anchored at the line
			/// end with negative width; other editors get one from column 0 forward. Both span the
			/// line length. The target line is then centred, and the editor is activated.
			/// </summary>
			private void GoTo(int lineNum, int colNum, bool selectFullLine)
			{
				if (!selectFullLine)
					this.SetEditorPosition(lineNum, colNum);
				else
				{
					ITextEditorEx editor = this.owner.Editor;
					int lineLen = editor.GetLineLength(lineNum);
					if (this.owner.compareControl.IsVsEditors)
						editor.Selection = new Rectangle(lineLen, lineNum, -lineLen, 0);
					else
						editor.Selection = new Rectangle(0, lineNum, lineLen, 0);
				}
				this.ScrollToLine(this.GetNavigateBlockPosition(lineNum));
				this.Editor.Activate();
			}

			private void SetEditorPosition(int lineNum, int colNum)
			{
				// Point X is the column and Y is the line.
				if (this.Editor != null)
					this.Editor.CaretPosition = new Point(colNum, lineNum);
			}

			/// <summary>
			/// Finds the block containing targetLine in this unit's container and looks up the
			/// block with the same result object in the neighbour's container. It returns that
			/// block's start line, or -1 when there is no block, no result or no counterpart.
			/// </summary>
			private int FindCorrespondedTargetLine(ResultsContainer containerPriority, ResultsContainer containerSecond, int targetLine)
			{
				int blockIndex = containerPriority.Results.GetBlockIndexByLine(targetLine);
				if (blockIndex >= 0 && blockIndex < containerPriority.Results.Count)
				{
					IComparedBlock block = containerPriority.Results[blockIndex];
					if (block != null && block.Result != null)
					{
						IComparedBlock blockSecond = containerSecond.Results.GetBlockByResult(block.Result);
						if (blockSecond != null)
							return blockSecond.Scope.StartLine;
					}
				}
				return -1;
			}

			/// <summary>
			/// Scrolls to the scope, then places the caret at the smallest column of the first
			/// NotMatch symbol found in this unit's two containers and in the neighbours' matching
			/// lines. Example: this unit first differs at column 12 and the right neighbour at
			/// column 4, so the caret goes to column 4. int.MaxValue marks "nothing found" and
			/// becomes 0. Larger columns clamp to lineLen.
			/// </summary>
			private void NavigateToResultInternal(int navigateScopeOrdinalIndex)
			{
				if (!this.IsValidScopeIndex(navigateScopeOrdinalIndex))
					return;

				NavigateScope navigateNode = NavigateScopes[navigateScopeOrdinalIndex];
				this.GoToNavigateItem(navigateNode);

				int lineNum = navigateNode.Scope.StartLine;
				int caretPosCol = int.MaxValue;
				int lineLen = this.Editor.GetLineLength(lineNum);
				this.TryGetFirstNonEqualSymbolIndexLine(owner.LeftResultsContainer, lineLen, lineNum, ref caretPosCol);
				this.TryGetFirstNonEqualSymbolIndexLine(owner.RightResultsContainer, lineLen, lineNum, ref caretPosCol);

				CompareUnit leftUnit = owner.compareControl.UnitsMapping.GetLeftUnit(owner);
				if (leftUnit != null)
				{
					int leftLineNum = this.FindCorrespondedTargetLine(owner.LeftResultsContainer, leftUnit.RightResultsContainer, lineNum);
					if (leftLineNum >= 0)
						this.TryGetFirstNonEqualSymbolIndexLine(leftUnit.RightResultsContainer,
							leftUnit.Editor.GetLineLength(leftLineNum), leftLineNum, ref caretPosCol);
				}

				CompareUnit rightUnit = owner.compareControl.UnitsMapping.GetRightUnit(owner);
				if (rightUnit != null)
				{
					int rightLineNum = this.FindCorrespondedTargetLine(owner.RightResultsContainer, rightUnit.LeftResultsContainer, lineNum);
					if (rightLineNum >= 0)
						this.TryGetFirstNonEqualSymbolIndexLine(rightUnit.LeftResultsContainer,
							rightUnit.Editor.GetLineLength(rightLineNum), rightLineNum, ref caretPosCol);
				}

				if (caretPosCol == int.MaxValue)
					caretPosCol = 0;
				else if (caretPosCol > lineLen)
					caretPosCol = lineLen;

				// With word wrap on, the caret is set directly and the horizontal-margin handling
				// in NavigateToPosition is skipped.
				if ((bool)this.Editor.GetProperty("WordWrap"))
				{
					SetEditorPosition(lineNum, caretPosCol);
					return;
				}

				this.NavigateToPosition(new Point(caretPosCol, lineNum), 6);
			}

			/// <summary>
			/// Only blocks implementing IModifiedComparedBlock expose per-symbol states. The scan
			/// stops at the first NotMatch column and lowers caretPosCol only when that column is
			/// smaller, so repeated calls keep the minimum across containers.
			/// </summary>
			private void TryGetFirstNonEqualSymbolIndexLine(ResultsContainer container, int lineLen, int lineNum, ref int caretPosCol)
			{
				int blockIndex = container.Results.GetBlockIndexByLine(lineNum);
				if (blockIndex >= 0)
				{
					IModifiedComparedBlock block = container.Results[blockIndex] as IModifiedComparedBlock;
					if (block != null)
					{
						for (int colIndex = 0; colIndex < lineLen; colIndex++)
						{
							if (block.GetSymbolState(lineNum, colIndex) == ComparisonState.NotMatch)
							{
								if (colIndex >= caretPosCol)
									break;
								else
								{
									caretPosCol = colIndex;
									break;
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// True when the first target lies above the top of the page, or the last target lies
			/// below its bottom; -1 from GetTargetCaretPosition gives false.
			/// </summary>
			private bool HasInvisibleNavigation(bool first, bool conflict)
			{
				int lineNum = this.GetTargetCaretPosition(first, conflict);
				if (lineNum == -1)
					return false;
				int scrollMin, scrollMax, scrollPos, pageSize;
				this.Editor.GetScrollInfo(true, out scrollMin, out scrollMax, out scrollPos, out pageSize);
				if (first)
					return lineNum < scrollPos;
				return lineNum > scrollPos + pageSize;
			}

			/// <summary>
			/// first selects the first modified scope (search from -1); otherwise the last one
			/// (search from Count). Hits are cached per SearchKey. A -1 result is not cached, so it
			/// is searched again on each call.
			/// </summary>
			private int GetTargetNavigateScope(bool first, bool conflict)
			{
				int resultIndex = -1;
				if (this.NavigateScopes != null)
				{
					SearchKey navIndex = new SearchKey(first, conflict);
					int index;
					if (this.navIndexToLineNumber.TryGetValue(navIndex, out index))
						return index;

					if (first)
						resultIndex = this.FindBelowResultIndex(-1, conflict);
					else
						resultIndex = this.FindAboveResultIndex(this.NavigateScopes.Count, conflict);

					if (resultIndex != -1)
						this.navIndexToLineNumber[navIndex] = resultIndex;
				}
				return resultIndex;
			}

			/// <summary>
			/// Returns -1 without an editor or target. Otherwise it returns the target's start line
			/// as a scroll position, which the callers compare with the scroll info.
			/// </summary>
			private int GetTargetCaretPosition(bool first, bool conflictFlag)
			{
				if (this.Editor == null)
					return -1;
				int navigateScopeIndex = this.GetTargetNavigateScope(first, conflictFlag);
				if (navigateScopeIndex == -1)
					return -1;

				return this.GetNavigateBlockPosition(this.NavigateScopes[navigateScopeIndex].Scope.StartLine);
			}

			/// <summary>
			/// Searches strictly before the given index for a modified scope, which must also be
			/// conflicted when isConflict is set.
			/// </summary>
			private int FindAboveResultIndex(int currentNavigateScopeIndex, bool isConflict)
			{
				if (this.NavigateScopes == null)
					return -1;

				for (int scopeIndex = currentNavigateScopeIndex - 1; scopeIndex >= 0; scopeIndex--)
				{
					if (this.NavigateScopes[scopeIndex].IsModified && (!isConflict || this.NavigateScopes[scopeIndex].IsConflict))
						return scopeIndex;
				}

				return -1;
			}

			/// <summary>
			/// Searches strictly after the given index with the same filter; -1 as input starts the
			/// search at scope 0.
			/// </summary>
			private int FindBelowResultIndex(int currentNavigateScopeIndex, bool isConflict)
			{
				if (this.NavigateScopes == null)
					return -1;

				for (int scopeIndex = currentNavigateScopeIndex + 1; scopeIndex < this.NavigateScopes.Count; scopeIndex++)
				{
					if (this.NavigateScopes[scopeIndex].IsModified && (!isConflict || this.NavigateScopes[scopeIndex].IsConflict))
						return scopeIndex;
				}

				return -1;
			}

			private int GetNavigateBlockPosition(int lineIndex)
			{
				if (this.owner.IsVerticalScrollBarInChars)
					return lineIndex;

				Point lineStartCoord = this.Editor.PosToClient(lineIndex, 0);
				Point editorTopLeftCoord = this.Editor.PosToClient(0, 0);

				return (int)((lineStartCoord.Y - editorTopLeftCoord.Y) / this.Editor.GetLineHeight());
			}

			private void GoToNavigateItem(NavigateScope node)
			{
				this.ScrollToLine(this.GetNavigateBlockPosition(node.Scope.StartLine));
			}

			/// <summary>
			/// By caret, the position is simply the start line. By viewport, the start line's
			/// client Y is converted to rows and added to scrollPos. Example: scrollPos 50,
			/// startCoord 160 and height 16 give 60.
			/// </summary>
			private int GetScopePosition(IBlockScope scope, int line, int scrollPos, bool isPosByCaret)
			{
				if (isPosByCaret)
					return scope.StartLine;

				int startCoord = this.owner.GetLineCoordinate(scope.StartLine, true, false);
				double lineHeight = this.Editor.GetLineHeight();
				return (int)(scrollPos + startCoord / lineHeight);
			}

			#endregion

			/// <summary>
			/// Column 0 is set directly. Otherwise the caret is set twice: first offsetByHorizontal
			/// columns before or after the target, then at the target, so the editor's horizontal
			/// scrolling leaves that margin visible. Example: X 40 below screenCols moves to 34,
			/// then 40. Otherwise it moves to 46, then 40.
			/// </summary>
			public void NavigateToPosition(Point position, int offsetByHorizontal = 6)
			{
				if (position.X == 0)
				{
					this.Editor.CaretPosition = position;
					return;
				}

				int outPos, maxPos, screenCols, fillerCols;
				this.Editor.GetScrollInfo(false, out outPos, out maxPos, out screenCols, out fillerCols);
				if (position.X < screenCols)
				{
					int horizontalOffset = Math.Max(position.X - offsetByHorizontal, 0);
					this.Editor.CaretPosition = new Point(horizontalOffset, position.Y);
					this.Editor.CaretPosition = new Point(position.X, position.Y);
				}
				else
				{
					this.Editor.CaretPosition = new Point(position.X + offsetByHorizontal, position.Y);
					this.Editor.CaretPosition = new Point(position.X, position.Y);
				}
			}
		}

		/// <summary>
		/// Thread-level Windows hook that notifies subscribers of input; for the keyboard hook the
		/// event parameter is wParam, the virtual-key code. Two lazily created singletons exist,
		/// one for the mouse and one for the keyboard. The native hook is installed only while at
		/// least one handler is subscribed.
		/// </summary>
		public sealed class TextMessageFilter
		{
			/// <summary>
			/// Windows hook identifiers and the HC_ACTION hook code.
			/// </summary>
			private const int WH_KEYBOARD = 2;
			private const int WH_MOUSE = 7;
			private const int HC_ACTION = 0;

			private static TextMessageFilter mouseFilter;
			private static TextMessageFilter keyboardFilter;

			private IntPtr hookHandle;
			/// <summary>
			/// The callback delegate is held in a field so it is not collected while native code
			/// still calls it.
			/// </summary>
			private UnsafeNativeMethods.Hook hookCallback;
			/// <summary>
			/// Guards against re-entry while a handler is running.
			/// </summary>
			private bool processing;
			private int hookId;
			private ParamEventHandler<IntPtr> inputChanged;

			private TextMessageFilter(int hookId)
			{
				this.hookId = hookId;
			}

			public static TextMessageFilter Mouse
			{
				get
				{
					if (mouseFilter == null)
						mouseFilter = new TextMessageFilter(WH_MOUSE);
					return mouseFilter;
				}
			}

			public static TextMessageFilter Keyboard
			{
				get
				{
					if (keyboardFilter == null)
						keyboardFilter = new TextMessageFilter(WH_KEYBOARD);
					return keyboardFilter;
				}
			}

			/// <summary>
			/// Each add or remove re-evaluates whether the native hook is needed.
			/// </summary>
			public event ParamEventHandler<IntPtr> InputChanged
			{
				add
				{
					this.inputChanged = (ParamEventHandler<IntPtr>)Delegate.Combine(this.inputChanged, value);
					this.UpdateHook();
				}
				remove
				{
					this.inputChanged = (ParamEventHandler<IntPtr>)Delegate.Remove(this.inputChanged, value);
					this.UpdateHook();
				}
			}

			/// <summary>
			/// Installs the hook when the first handler arrives and removes it when the last one
			/// leaves. It hooks only the calling thread (GetCurrentThreadId, no module handle).
			/// </summary>
			private void UpdateHook()
			{
				bool actual = this.hookCallback != null;
				bool required = this.inputChanged != null;
				if (actual != required)
				{
					if (required)
					{
						this.hookCallback = new UnsafeNativeMethods.Hook(this.HookMessage);
						this.hookHandle = UnsafeNativeMethods.SetWindowsHookEx(this.hookId, this.hookCallback, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
					}
					else
					{
						UnsafeNativeMethods.UnhookWindowsHookEx(this.hookHandle);
						this.hookCallback = null;
						this.hookHandle = IntPtr.Zero;
					}
				}
			}

			private int HookMessage(int nCode, IntPtr wParam, IntPtr lParam)
			{
				// The next hook is always called first, and its result is returned unchanged, so
				// input is observed but never swallowed.
				int res = UnsafeNativeMethods.CallNextHookEx(this.hookHandle, nCode, wParam, lParam);
				// Handlers run only for HC_ACTION with a non-zero lParam, and never re-entrantly.
				if (nCode == HC_ACTION && !this.processing)
				{
					if (lParam != IntPtr.Zero)
					{
						try
						{
							this.processing = true;
							if (this.inputChanged != null)
								this.inputChanged(this, ParamEventArgs.From(wParam));
						}
						finally
						{
							this.processing = false;
						}
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Single message-only window (parent HWND_MESSAGE) that takes mouse capture after a merge
		/// button is pressed. It receives the release and moves even when they happen outside the
		/// editor. owner records which unit took the capture.
		/// </summary>
		private sealed class MouseCaptureWindow : NativeWindow, IDisposable
		{
			private const int WM_MOUSEMOVE = 0x0200;
			private const int WM_LBUTTONUP = 0x0202;
			private const int WM_RBUTTONUP = 0x0205;

			/// <summary>
			/// The handle is created in the constructor when the type initialises, so all units
			/// share one capture window.
			/// </summary>
			private static readonly MouseCaptureWindow instance = new MouseCaptureWindow();

			private CompareUnit owner;

			private MouseCaptureWindow()
			{
				CreateParams createParams = new CreateParams();
				createParams.Caption = "DevartMouseWnd";
				createParams.Parent = NativeMethods.HWND_MESSAGE;
				this.CreateHandle(createParams);
			}

			/// <summary>
			/// The finalizer does nothing to the handle; it is destroyed only through an explicit
			/// Dispose.
			/// </summary>
			~MouseCaptureWindow()
			{
				this.Dispose(false);
			}

			public event EventHandler<TextMouseEventArgs> MouseUp;

			public event EventHandler<TextMouseEventArgs> MouseMove;

			public static MouseCaptureWindow GetInstance()
			{
				return instance;
			}

			public CompareUnit GetOwner()
			{
				return this.owner;
			}

			private void SetOwner(CompareUnit unit)
			{
				this.owner = unit;
			}

			/// <summary>
			/// The owner is set before capture so IsOwnSender can route the following messages to
			/// that unit's controllers.
			/// </summary>
			public void CaptureMouse(CompareUnit unit)
			{
				this.SetOwner(unit);
				UnsafeNativeMethods.SetCapture(this.Handle);
			}

			/// <summary>
			/// The base handling runs first; left and right releases raise MouseUp, and moves raise
			/// MouseMove.
			/// </summary>
			protected override void WndProc(ref Message msg)
			{
				base.WndProc(ref msg);
				switch (msg.Msg)
				{
					case WM_LBUTTONUP:
						this.RaiseMouseUp(msg, MouseButtons.Left);
						break;
					case WM_RBUTTONUP:
						this.RaiseMouseUp(msg, MouseButtons.Right);
						break;
					case WM_MOUSEMOVE:
						this.RaiseMouseMove(msg);
						break;
				}
			}

			/// <summary>
			/// The cursor position is read in screen coordinates with GetCursorPos instead of from
			/// the message. Moves are always reported with the left button. Exceptions are routed
			/// to the owner's OnOperationFailed and are dropped when no owner is set.
			/// </summary>
			private void RaiseMouseMove(Message messageEventArgs)
			{
				try
				{
					if (this.MouseMove != null)
					{
						Point pos = new Point();
						UnsafeNativeMethods.GetCursorPos(ref pos);
						this.MouseMove(this, new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.Left, true, pos.X, pos.Y));
					}
				}
				catch (Exception e)
				{
					if (this.GetOwner() != null)
						this.GetOwner().compareControl.OnOperationFailed(e);
				}
			}

			/// <summary>
			/// Capture is released before handlers run. The owner is cleared in finally, so later
			/// messages from this window match no unit.
			/// </summary>
			private void RaiseMouseUp(Message messageEventArgs, MouseButtons button)
			{
				UnsafeNativeMethods.ReleaseCapture();
				try
				{
					if (this.MouseUp != null)
					{
						Point pos = new Point();
						UnsafeNativeMethods.GetCursorPos(ref pos);
						this.MouseUp(this, new TextMouseEventArgs(TextMouseAction.MouseUp, button, false, pos.X, pos.Y));
					}
				}
				catch (Exception e)
				{
					if (this.GetOwner() != null)
						this.GetOwner().compareControl.OnOperationFailed(e);
				}
				finally
				{
					this.SetOwner(null);
				}
			}

			private void Dispose(bool disposing)
			{
				if (disposing && this.Handle != IntPtr.Zero)
					this.DestroyHandle();
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Handles the merge buttons on one side of a unit. DrawButton records each drawn button's
		/// Y position, keyed by result and by top/bottom. Mouse events hit-test those positions. A
		/// left press and release on the same button runs the merge action chosen by syncMode, and
		/// a right click opens a context menu. Modifier keys, reported through the shared keyboard
		/// hook, change syncMode.
		/// </summary>
		internal sealed class MergeButtonController : IDisposable
		{
			/// <summary>
			/// Button size in pixels, used both for drawing positions and for hit testing.
			/// </summary>
			internal const int ButtonWidth = 14;
			internal const int ButtonHeight = 11;

			private const int VK_SHIFT = 0x10;
			private const int VK_CONTROL = 0x11;
			private const int VK_MENU = 0x12;

			private readonly CompareUnit owner;
			private readonly bool isRight;
			private IocServiceProvider serviceProvider;
			private IActionService actionService;
			/// <summary>
			/// The button under the cursor, which also serves as the pressed button while isPressed
			/// is true.
			/// </summary>
			private ButtonKey hoveredButton;
			private SyncMode syncMode;
			private bool isPressed;
			private System.Windows.Forms.ToolTip toolTip;
			private System.Windows.Forms.Timer toolTipTimer;
			/// <summary>
			/// Refilled during every render; OnEditorRender clears it before drawing. Add throws if
			/// the same ButtonKey is drawn twice in one pass.
			/// </summary>
			private Dictionary<ButtonKey, int> buttonsResultToCoord = new Dictionary<ButtonKey, int>();

			/// <summary>
			/// Subscribes to the shared keyboard filter and the shared capture window. These are
			/// static singletons, so Dispose must unsubscribe or the controller stays referenced
			/// and keeps receiving events.
			/// </summary>
			public MergeButtonController(IocServiceProvider serviceProvider, CompareUnit unit, bool isRight)
			{
				this.serviceProvider = serviceProvider;
				this.owner = unit;
				this.isRight = isRight;

				CompareUnit.TextMessageFilter.Keyboard.InputChanged += new ParamEventHandler<IntPtr>(this.OnKeyboardInputChanged);
				MouseCaptureWindow.GetInstance().MouseUp += new EventHandler<TextMouseEventArgs>(this.OnMouseUp);
				MouseCaptureWindow.GetInstance().MouseMove += new EventHandler<TextMouseEventArgs>(this.OnMouseMove);
				this.InitToolTip();
			}

			/// <summary>
			/// Resolved lazily and cached; returns null while the provider cannot resolve
			/// IActionService.
			/// </summary>
			public IActionService GetActionService()
			{
				if (this.actionService == null && this.serviceProvider.CanResolve(typeof(IActionService)))
				{
					this.actionService = this.serviceProvider.Resolve<IActionService>();
				}
				return this.actionService;
			}

			/// <summary>
			/// The left buttons sit at x=1. The right buttons sit one pixel in from the client's
			/// right edge; example: client width 600 gives 600 - 14 - 1 = 585.
			/// </summary>
			internal int GetButtonX()
			{
				int editorX = 1;
				if (this.isRight)
					editorX = this.owner.GetEditorClientWidth() - ButtonWidth - editorX;
				return editorX;
			}

			/// <summary>
			/// Replays a mouse move at the current cursor position, so hover state follows content
			/// scrolling under a still cursor. Callers pass the editor as sender so IsOwnSender
			/// accepts the move.
			/// </summary>
			public void RefreshHoverState(object sender)
			{
				this.OnMouseMove(sender, new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.None,
					false, Cursor.Position.X, Cursor.Position.Y));
			}

			public bool CanShowButton(IComparedBlockResult result)
			{
				return this.IsSyncAllowed(result, this.syncMode);
			}

			/// <summary>
			/// Shift alone gives InsertBefore, Ctrl alone InsertAfter, and Shift+Ctrl gives Remove.
			/// Any other mix, including none or anything with Alt, gives Replace; example: Ctrl+Alt
			/// gives Replace. An active selection adds the Selection flag. The unit is redrawn only
			/// when the mode actually changes.
			/// </summary>
			public void UpdateSyncMode()
			{
				SyncMode newSyncMode;
				Keys modifierKeys = Control.ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt);
				switch (modifierKeys)
				{
					case Keys.Shift:
						newSyncMode = SyncMode.InsertBefore;
						break;
					case Keys.Control:
						newSyncMode = SyncMode.InsertAfter;
						break;
					default:
						if (modifierKeys == (Keys.Shift | Keys.Control))
							newSyncMode = SyncMode.Remove;
						else
							newSyncMode = SyncMode.Replace;
						break;
				}

				if (SelectionHelper.HasActiveSelection(this.owner))
					newSyncMode |= SyncMode.Selection;

				if (this.syncMode != newSyncMode)
				{
					this.syncMode = newSyncMode;
					this.RefreshUnit();
				}
			}

			public void ClearButtonPositions()
			{
				this.buttonsResultToCoord.Clear();
			}

			/// <summary>
			/// The 11-pixel button is centred in the line and capped at a 3-pixel offset. Example:
			/// line height 16 gives (int)2.5 + 1 = 3; height 20 gives 5, capped to 3. Top buttons
			/// use the block's first line; bottom buttons use its last line (Y2 minus one line
			/// height). Zero-height blocks place the button 5 pixels above the insertion line. Only
			/// the hovered button is drawn pressed, and only while isPressed is true.
			/// </summary>
			public void DrawButton(IDiffEditorRenderer renderer, IComparedBlockResult result, BlockCoords coords, bool isTopButton)
			{
				ButtonKey button = new ButtonKey(result, isTopButton);
				MergeButtonState state = MergeButtonState.Normal;
				if (this.hoveredButton == button && this.isPressed)
					state = MergeButtonState.Pressed;

				int yOffset = (int)((this.owner.Editor.GetLineHeight() - ButtonHeight) / 2) + 1;
				yOffset = Math.Min(3, yOffset);
				int editorY = (isTopButton ? coords.Y1 : (int)(coords.Y2 - this.owner.Editor.GetLineHeight())) + yOffset;

				if (coords.Y1 == coords.Y2)
				{
					editorY = coords.Y1 - 5;
				}

				renderer.DrawButton(this.syncMode, state, this.isRight, this.GetButtonX(), editorY);
				this.buttonsResultToCoord.Add(button, editorY);
			}

			/// <summary>
			/// Events from other units are ignored, and nothing happens when this side has no
			/// results. A hit on a button marks it pressed and sets Handled so the editor does not
			/// process the click. The mouse is then captured so the release reaches this controller
			/// even outside the editor.
			/// </summary>
			public void OnMouseDown(object sender, TextMouseEventArgs e)
			{
				if (!this.IsOwnSender(sender))
					return;

				this.HideTooltip();
				if (this.isRight ?
					this.owner.RightResultsContainer.Results.Count == 0 :
					this.owner.LeftResultsContainer.Results.Count == 0)
					return;
				if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
					return;

				this.hoveredButton = this.GetAffectedButtonResult(e);
				if (this.hoveredButton != null)
				{
					this.isPressed = true;
					if (e.Button == MouseButtons.Left)
					{
						Cursor.Current = Cursors.Arrow;
						this.RefreshUnit();
					}
					e.Handled = true;
					MouseCaptureWindow.GetInstance().CaptureMouse(this.owner);
				}
			}

			/// <summary>
			/// Only a release following this controller's own press counts. The left button runs
			/// the action only if the release is over the same button that was pressed. The action
			/// receives the owner unit and the button's result, which is null for selection
			/// buttons. The redraw in finally runs on every exit from the left-button branch.
			/// </summary>
			public void OnMouseUp(object sender, TextMouseEventArgs e)
			{
				if (!this.IsOwnSender(sender))
					return;

				if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right || !this.isPressed)
					return;

				this.isPressed = false;
				e.Handled = true;

				if (this.isRight ?
					this.owner.RightResultsContainer.Results.Count == 0 :
					this.owner.LeftResultsContainer.Results.Count == 0)
					return;

				if (this.hoveredButton == null)
					return;

				if (e.Button == MouseButtons.Left)
				{
					try
					{
						if (this.GetAffectedButtonResult(e) != this.hoveredButton)
							return;

						Type actionType = this.GetActionType(this.syncMode);
						if (!this.GetActionService().HasAction(actionType))
							return;

						this.GetActionService().ExecuteAction(actionType, new object[] { this.owner, this.hoveredButton.Result });
						this.hoveredButton = null;
						Cursor.Current = Cursors.Arrow;
					}
					finally
					{
						this.RefreshUnit();
					}
				}
				else if (e.Button == MouseButtons.Right)
				{
					this.ShowContextMenu(this.hoveredButton.Result);
				}
			}

			/// <summary>
			/// Moves are ignored while a button is pressed, so hover stays fixed on that button.
			/// Entering a different button restarts the tooltip delay; leaving all buttons hides
			/// the tooltip.
			/// </summary>
			public void OnMouseMove(object sender, TextMouseEventArgs e)
			{
				if (!this.IsOwnSender(sender))
					return;

				if (this.isPressed)
					return;

				if (this.isRight ?
					this.owner.RightResultsContainer.Results.Count == 0 :
					this.owner.LeftResultsContainer.Results.Count == 0)
					return;

				ButtonKey button = this.GetAffectedButtonResult(e);
				if (button != null)
				{
					Cursor.Current = Cursors.Arrow;
					if (this.hoveredButton != button)
						this.StartToolTipTimer();
				}
				else
				{
					this.HideTooltip();
				}
				this.hoveredButton = button;
			}

			public void OnMouseLeave(object sender, TextMouseEventArgs e)
			{
				this.HideTooltip();
			}

			public void OnEditorStateChanged(object sender, EventArgs e)
			{
				this.HideTooltip();
			}

			/// <summary>
			/// The tooltip is placed 20 pixels below the cursor, in host-panel coordinates.
			/// </summary>
			private Point GetToolTipLocation()
			{
				if (this.owner.HostPanel == null)
					throw new InvalidOperationException("Host panel should exists.");
				Point position = this.owner.HostPanel.PointToClient(Cursor.Position);
				return new Point(position.X, position.Y + 20);
			}

			/// <summary>
			/// Also clears hoveredButton. It throws when there is no host panel, which is why the
			/// HostPanel setter calls it before swapping panels.
			/// </summary>
			internal void HideTooltip()
			{
				if (this.owner.HostPanel == null)
					throw new InvalidOperationException("Host panel should exists.");
				this.toolTipTimer.Stop();
				this.toolTip.Hide(this.owner.HostPanel);
				this.hoveredButton = null;
			}

			private void InitToolTip()
			{
				this.toolTip = new System.Windows.Forms.ToolTip();
				this.toolTipTimer = new System.Windows.Forms.Timer();
				// Hover must last one second before the tooltip appears.
				this.toolTipTimer.Interval = 1000;
				this.toolTipTimer.Tick += new EventHandler(this.OnToolTipTimerTick);
			}

			/// <summary>
			/// The timer is stopped on its first tick, so each hover shows the tooltip once, for 4
			/// seconds.
			/// </summary>
			private void OnToolTipTimerTick(object sender, EventArgs e)
			{
				if (this.owner.HostPanel == null)
					throw new InvalidOperationException("Host panel should exists.");
				this.toolTipTimer.Stop();
				string text = "Click to replace the difference.";
				if (SelectionHelper.HasActiveSelection(this.owner))
					text = "Click to replace all differences in the selection.";
				text += "\r\nHold Ctrl, Shift for custom actions.\r\nRight-click to show context menu.";
				this.toolTip.Show(text, this.owner.HostPanel, this.GetToolTipLocation(), 4000);
			}

			/// <summary>
			/// A Win32Exception from starting the timer is ignored; the tooltip is then simply not
			/// shown.
			/// </summary>
			private void StartToolTipTimer()
			{
				try
				{
					this.toolTipTimer.Start();
				}
				catch (System.ComponentModel.Win32Exception)
				{
				}
			}

			/// <summary>
			/// A default ContextMenuService is used when none is registered, and the shortcut
			/// provider is optional. The menu is shown only when an action service can be resolved.
			/// Its items are Replace, Insert Before, Insert After, a separator and Remove, each
			/// disabled when IsSyncAllowed rejects the result.
			/// </summary>
			private void ShowContextMenu(IComparedBlockResult result)
			{
				this.HideTooltip();
				IContextMenuService menuService = null;
				if (this.serviceProvider.CanResolve(typeof(IContextMenuService)))
				{
					menuService = this.serviceProvider.Resolve<IContextMenuService>();
				}
				else
				{
					menuService = new ContextMenuService(this.serviceProvider);
				}

				IShortcutProvider shortcutProvider = null;
				if (this.serviceProvider.CanResolve(typeof(IShortcutProvider)))
				{
					shortcutProvider = this.serviceProvider.Resolve<IShortcutProvider>();
				}
				if (this.serviceProvider.CanResolve(typeof(IActionService)))
				{
					if (this.owner.HostPanel == null)
						throw new InvalidOperationException("Host panel should exists.");

					this.serviceProvider.Resolve<IActionService>();

					Point position = this.owner.HostPanel.PointToClient(Cursor.Position);
					List<ContextMenuItemInfo> menuItems = new List<ContextMenuItemInfo>();
					menuItems.Add(this.CreateMenuItem(SyncMode.Replace, result));
					menuItems.Add(this.CreateMenuItem(SyncMode.InsertBefore, result));
					menuItems.Add(this.CreateMenuItem(SyncMode.InsertAfter, result));
					menuItems.Add(new SeparatorContextMenuItemInfo());
					menuItems.Add(this.CreateMenuItem(SyncMode.Remove, result));

					ContextMenuInfo menuInfo = new ContextMenuInfo(MergeMenuImageHelper.MergeMenuImages, menuItems);
					menuService.ShowContextMenu(this.owner.HostPanel, menuInfo,
						position.X, position.Y, shortcutProvider);
				}
			}

			/// <summary>
			/// Throws for a mode with no action type and returns null when the action service has
			/// no such action. The caption comes from ICaptionProvider and is empty otherwise.
			/// </summary>
			private ContextMenuItemInfo CreateMenuItem(SyncMode mode, IComparedBlockResult result)
			{
				Type actionType = this.GetActionType(mode);
				if (actionType == null)
				{
					throw new ArgumentNullException("syncMode");
				}

				IAction action = this.GetActionService().GetAction(actionType);
				if (action == null)
					return null;

				string text = string.Empty;
				if (action is ICaptionProvider)
					text = (action as ICaptionProvider).Caption;

				int image = MergeMenuImageHelper.GetMergeMenuImageIndex(action);
				bool enabled = this.IsSyncAllowed(result, mode);

				return new MergeMenuItem(text, image, action, enabled, this.owner, result);
			}

			/// <summary>
			/// A null result (selection buttons) or SyncMode.None is always allowed. With three
			/// visible units, oneMiddle is set differently per side. For the right controller it
			/// means the unit has both a next and a previous unit; for the left controller it means
			/// the unit has no next unit. The rejected state then flips between Conflict and
			/// Insert; example: with two panes, right buttons reject Insert and left buttons reject
			/// Conflict.
			/// </summary>
			private bool IsSyncAllowed(IComparedBlockResult result, SyncMode mode)
			{
				if (result == null || mode == SyncMode.None)
					return true;

				bool oneMiddle = false;
				if (this.owner.compareControl.UnitsContainer.VisibleCount == 3)
				{
					UnitsMapping unitsMapping = this.owner.compareControl.UnitsMapping;
					if (this.isRight)
						oneMiddle = unitsMapping.GetNextUnit(this.owner) != null && unitsMapping.GetPreviousUnit(this.owner) != null;
					else
						oneMiddle = unitsMapping.GetNextUnit(this.owner) == null;
				}

				if (this.isRight)
					return result.State != (oneMiddle ? ComparisonState.Conflict : ComparisonState.Insert);
				return result.State != (oneMiddle ? ComparisonState.Insert : ComparisonState.Conflict);
			}

			/// <summary>
			/// The Selection flag is masked off so a selection uses the same action as the plain
			/// mode. Modes outside the four listed return null.
			/// </summary>
			private Type GetActionType(SyncMode mode)
			{
				switch (mode & ~SyncMode.Selection)
				{
					case SyncMode.Replace:
						return this.isRight ? typeof(MergeReplaceToRightAction) : typeof(MergeReplaceToLeftAction);
					case SyncMode.InsertAfter:
						return this.isRight ? typeof(MergeInsertAfterToRightAction) : typeof(MergeInsertAfterToLeftAction);
					case SyncMode.InsertBefore:
						return this.isRight ? typeof(MergeInsertBeforeToRightAction) : typeof(MergeInsertBeforeToLeftAction);
					case SyncMode.Remove:
						return this.isRight ? typeof(MergeRemoveCurrentBlockToRightAction) : typeof(MergeRemoveCurrentBlockToLeftAction);
				}
				return null;
			}

			/// <summary>
			/// The capture window and keyboard filter are shared by every controller. Messages from
			/// the capture window are accepted only by the unit that took the capture; all other
			/// events must come from this unit's own editor.
			/// </summary>
			private bool IsOwnSender(object sender)
			{
				if (sender == MouseCaptureWindow.GetInstance())
					return MouseCaptureWindow.GetInstance().GetOwner() == this.owner;
				return sender == this.owner.Editor;
			}

			private void RefreshUnit()
			{
				this.owner.compareControl.DrawManager.Refresh(this.owner, true);
			}

			/// <summary>
			/// Converts the screen point to editor client coordinates. It hits when X lies within
			/// one pixel left of the button through its right edge and Y within one pixel above
			/// through its bottom. When buttons overlap, the entry the dictionary enumerates first
			/// wins.
			/// </summary>
			private ButtonKey GetAffectedButtonResult(TextMouseEventArgs e)
			{
				Point position = this.owner.Editor.ScreenToClient(new Point(e.X, e.Y));

				int editorX = this.GetButtonX();
				if (position.X >= editorX - 1 && position.X <= editorX + ButtonWidth)
					foreach (KeyValuePair<ButtonKey, int> kvp in this.buttonsResultToCoord)
						if (position.Y >= kvp.Value - 1 && position.Y <= kvp.Value + ButtonHeight)
							return kvp.Key;
				return null;
			}

			private void OnKeyboardInputChanged(object sender, ParamEventArgs<IntPtr> e)
			{
				try
				{
					// Shift, Ctrl or Alt events recompute the mode; both presses and releases pass
					// through here.
					if (e.Param == (IntPtr)VK_SHIFT ||
						e.Param == (IntPtr)VK_CONTROL ||
						e.Param == (IntPtr)VK_MENU)
					{
						this.UpdateSyncMode();
					}
				}
				catch (Exception ex)
				{
					this.owner.compareControl.OnOperationFailed(ex);
				}
			}

			/// <summary>
			/// The new delegates compare equal to the subscribed ones (same target and method), so
			/// they remove them. Removing the last keyboard handler uninstalls the hook.
			/// </summary>
			public void Dispose()
			{
				CompareUnit.TextMessageFilter.Keyboard.InputChanged -= new ParamEventHandler<IntPtr>(this.OnKeyboardInputChanged);
				MouseCaptureWindow.GetInstance().MouseUp -= new EventHandler<TextMouseEventArgs>(this.OnMouseUp);
				MouseCaptureWindow.GetInstance().MouseMove -= new EventHandler<TextMouseEventArgs>(this.OnMouseMove);

				this.toolTip.Dispose();
				this.toolTipTimer.Dispose();
			}

			/// <summary>
			/// Identifies a drawn button by result reference and top/bottom position, so one result
			/// can own a top and a bottom button.
			/// </summary>
			private class ButtonKey
			{
				private readonly IComparedBlockResult result;
				private readonly bool isTopButton;

				public ButtonKey(IComparedBlockResult result, bool isTopButton)
				{
					this.result = result;
					this.isTopButton = isTopButton;
				}

				public IComparedBlockResult Result
				{
					get { return this.result; }
				}

				public bool IsResultNull()
				{
					return this.result == null;
				}

				private bool IsTopButton()
				{
					return this.isTopButton;
				}

				/// <summary>
				/// Handles a null left operand, so comparing hoveredButton with null does not
				/// throw.
				/// </summary>
				public static bool operator ==(ButtonKey key1, ButtonKey key2)
				{
					if (((object)key1) == null)
						return ((object)key2) == null;
					else
						return key1.Equals(key2);
				}

				public static bool operator !=(ButtonKey key1, ButtonKey key2)
				{
					return !(key1 == key2);
				}

				/// <summary>
				/// Combines the same fields Equals compares, so equal keys hash alike.
				/// </summary>
				public override int GetHashCode()
				{
					int hashCode = this.IsResultNull().GetHashCode();
					hashCode = hashCode ^ this.IsTopButton().GetHashCode();
					if (this.Result != null)
						hashCode = hashCode ^ this.Result.GetHashCode();
					return hashCode;
				}

				public override bool Equals(object obj)
				{
					if (obj is ButtonKey)
						return ((ButtonKey)obj).Result == this.Result && ((ButtonKey)obj).IsTopButton() == this.IsTopButton();
					return base.Equals(obj);
				}
			}

			/// <summary>
			/// Menu item whose enabled state is fixed when the menu is built.
			/// </summary>
			private class MergeMenuItem : ActionContextMenuItemInfo
			{
				private readonly bool enabled;

				public MergeMenuItem(string text, int imageIndex, IAction action, bool enabled, params object[] args)
					: base(text, imageIndex, action, args)
				{
					this.enabled = enabled;
				}

				public override bool Enabled
				{
					get { return this.enabled; }
				}
			}
		}

		/// <summary>
		/// Scale for the side map: TopPoint is the map's top in panel pixels, MapHeight its height
		/// and PixelFactor the map pixels per editor pixel. Non-positive height or factor collapse
		/// all fields to zero, so IsValid is false and invalid values compare equal to Invalid.
		/// </summary>
		protected struct DiffMapParams
		{
			public readonly int TopPoint;
			public readonly int MapHeight;
			public readonly double PixelFactor;

			public DiffMapParams(int topPoint, int mapHeight, double pixelFactor)
			{
				if (mapHeight > 0 && pixelFactor > 0)
				{
					TopPoint = topPoint;
					MapHeight = mapHeight;
					PixelFactor = pixelFactor;
				}
				else
				{
					TopPoint = 0;
					MapHeight = 0;
					PixelFactor = 0;
				}
			}

			public bool IsValid
			{
				get { return MapHeight > 0 && PixelFactor > 0; }
			}

			public static DiffMapParams Invalid = new DiffMapParams(0, 0, 0.0);
		}

		/// <summary>
		/// A merge button collected during the bounds pass and drawn after the coloured bands.
		/// </summary>
		protected struct ButtonParam
		{
			public readonly IComparedBlockResult Result;
			public readonly BlockCoords Coords;
			public readonly bool IsTopButton;

			public ButtonParam(IComparedBlockResult result, BlockCoords coords, bool isTopButton)
			{
				Result = result;
				Coords = coords;
				IsTopButton = isTopButton;
			}
		}

		/// <summary>
		/// A pixel Y where a visible block starts, ends or sits as a zero-height line.
		/// DrawChangedBlocks sweeps these in coordinate order.
		/// </summary>
		protected struct BlockBound
		{
			public readonly int Coord;
			public readonly ComparisonState ComparisonState;
			public readonly bool IsConflicted;
			public readonly bool IsActive;
			public readonly BlockBoundType Type;

			public BlockBound(int coord, ComparisonState comparisonState,
				bool isConflicted, bool isActive, BlockBoundType type)
			{
				this.Coord = coord;
				this.ComparisonState = comparisonState;
				this.IsConflicted = isConflicted;
				this.IsActive = isActive;
				this.Type = type;
			}
		}

		protected enum BlockBoundType
		{
			Start, End, Single
		}

		public delegate void BlockVisitMethod(IComparedBlock block, BlockCoords coords);

		/// <summary>
		/// GetDeviceCaps indexes for horizontal and vertical logical pixels per inch. The 8-pixel
		/// minimum thumb is defined at 96 DPI and scaled for the real screen.
		/// </summary>
		private const int LOGPIXELSX = 88;
		private const int LOGPIXELSY = 90;
		private const double MinScrollThumbAt96Dpi = 8d;
		private const double DefaultDpi = 96d;

		private readonly IocServiceProvider serviceProvider;
		private readonly TextCompareControl compareControl;
		private readonly MapPanel mapPanel;
		private readonly CompareNavigateHelper navigateHelper;
		private readonly CollapsableRegionManager regionManager;
		private HostPanel hostPanel;
		/// <summary>
		/// Empty until first read; GetScreenDpi fills it once.
		/// </summary>
		private Point screenDpi;

		private IComparableHost comparableHost;
		private ITextEditorEx editor;

		/// <summary>
		/// Set only by DrawMap. CheckMapParams compares it with freshly computed values after each
		/// render.
		/// </summary>
		private DiffMapParams mapParams;

		/// <summary>
		/// The last seen vertical and horizontal scroll states, used to detect changes.
		/// loadingSnapshot is non-empty only between the editor's Loading event and the next text
		/// change.
		/// </summary>
		private ScrollSnapshot lastVerticalSnapshot;
		private ScrollSnapshot lastHorizontalSnapshot;
		private ScrollSnapshot loadingSnapshot;

		/// <summary>
		/// Null until the first vertical update. A word-wrap change blocks neighbour syncing for
		/// that update.
		/// </summary>
		private bool? lastWordWrap;
		/// <summary>
		/// Set by Activate and reset after each activation, so OnUnitActivated can tell
		/// programmatic activation from user activation.
		/// </summary>
		private bool activatedProgrammatically;
		private MergeButtonController leftMergeButtons;
		private MergeButtonController rightMergeButtons;

		private ResultsContainer leftResultsContainer;
		private ResultsContainer rightResultsContainer;
		private bool isVerticalScrollBarInLeft;
		private bool isNavigateMapInLeft;
		private bool isNavigateMapVisible;
		/// <summary>
		/// While true, text changes do not shift the stored result blocks.
		/// </summary>
		private bool modificationSuppressed;
		private bool editorCreated;
		private SymbolColorizerDelegate symbolColorizer;

		private bool lineChanged;
		private bool lineNumbersSupported;
		private bool wordWrapSupported;
		private bool fontSupported;

		public abstract int InitialLine
		{
			get;
		}

		protected abstract IComparableHost CreateComparableHost();

		/// <summary>
		/// The map panel is 10 pixels wide and sits in the host's side panel. The palette
		/// subscription is on a static instance, so Dispose must remove it.
		/// </summary>
		public CompareUnit(IocServiceProvider serviceProvider, TextCompareControl compareControl, HostPanel hostPanel)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			if (compareControl == null)
				throw new ArgumentNullException("compareControl");
			if (hostPanel == null)
				throw new ArgumentNullException("hostPanel");

			this.serviceProvider = serviceProvider;
			this.compareControl = compareControl;
			this.hostPanel = hostPanel;

			this.leftResultsContainer = new ResultsContainer();
			this.rightResultsContainer = new ResultsContainer();

			this.mapPanel = new MapPanel();
			this.mapPanel.Dock = DockStyle.Left;
			this.mapPanel.Width = 10;
			this.mapPanel.Paint += new PaintEventHandler(this.MapPanelPaint);
			this.mapPanel.Resize += new EventHandler(this.MapPanelResize);
			this.mapPanel.MouseDown += new MouseEventHandler(this.MapPanelMouseDown);
			this.mapPanel.Parent = HostPanel.SidePanel;

			this.regionManager = new CollapsableRegionManager(this);
			this.navigateHelper = new CompareNavigateHelper(this);
			MapDiffPalette.Instance.Changed += new EventHandler(this.OnPaletteChanged);
		}

		public event EventHandler ScrollChanged;

		public event EventHandler TextChanged;

		public event EventHandler RegionScanCompleted;

		public event EventHandler AfterCollapseChanged;

		public event EventHandler Activated;

		public event EventHandler EditorPainting;

		public event EventHandler EditorChanged;

		public event EventHandler EditorRemoving;

		/// <summary>
		/// Tooltips are hidden on the old panel first, because HideTooltip throws without a host
		/// panel. The editor host body and the map panel are then moved to the new panel, or
		/// detached when the new panel is null.
		/// </summary>
		public virtual HostPanel HostPanel
		{
			get { return this.hostPanel; }
			set
			{
				if (this.hostPanel != value)
				{
					if (this.hostPanel != null)
					{
						foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
							mergeButtons.HideTooltip();
					}
					this.hostPanel = value;

					if (this.comparableHost != null)
						this.comparableHost.SetParent(this.compareControl, this.hostPanel != null ? this.hostPanel.BodyPanel : null);

					this.mapPanel.Parent = this.hostPanel != null ? this.hostPanel.SidePanel : null;
				}
			}
		}

		protected MapPanel MapPanel
		{
			get { return this.mapPanel; }
		}

		protected DiffMapParams MapParams
		{
			get { return this.mapParams; }
		}

		protected TextCompareControl CompareControl
		{
			get { return this.compareControl; }
		}

		public ITextEditorEx Editor
		{
			get { return this.editor; }
		}

		public ResultsContainer LeftResultsContainer
		{
			get { return this.leftResultsContainer; }
		}

		public ResultsContainer RightResultsContainer
		{
			get { return this.rightResultsContainer; }
		}

		/// <summary>
		/// The change is applied to the editor's scroll bars only when the value differs.
		/// </summary>
		public virtual bool IsVerticalScrollBarInLeft
		{
			get { return this.isVerticalScrollBarInLeft; }
			set
			{
				if (value != this.isVerticalScrollBarInLeft)
				{
					this.isVerticalScrollBarInLeft = value;
					this.UpdateScrollBarsPosition();
				}
			}
		}

		public bool IsNavigateMapInLeft
		{
			get { return this.isNavigateMapInLeft; }
			set
			{
				if (this.isNavigateMapInLeft != value)
				{
					this.isNavigateMapInLeft = value;
					this.UpdateSidePanel();
				}
			}
		}

		public bool IsNavigateMapVisible
		{
			get { return this.isNavigateMapVisible; }
			set
			{
				if (this.isNavigateMapVisible != value)
				{
					this.isNavigateMapVisible = value;
					this.UpdateSidePanel();
				}
			}
		}

		/// <summary>
		/// False without an editor or when the property is unsupported. When true, vertical scroll
		/// positions are line indexes.
		/// </summary>
		public virtual bool IsVerticalScrollBarInChars
		{
			get
			{
				return this.editor != null && ((IPropertyProvider)this.editor).IsPropertySupported("IsVerticalScrollBarInChars") && (bool)((IPropertyProvider)this.editor).GetProperty("IsVerticalScrollBarInChars");
			}
		}

		internal bool IsCaretChangedAfterModifications
		{
			get
			{
				return this.editor != null && ((IPropertyProvider)this.editor).IsPropertySupported("IsCaretChangedAfterModifications") && (bool)((IPropertyProvider)this.editor).GetProperty("IsCaretChangedAfterModifications");
			}
		}

		public CompareNavigateHelper NavigateHelper
		{
			get { return this.navigateHelper; }
		}

		internal bool IsEditorRegionScanDone()
		{
			ICollapsableEditor regionEditor = Editor as ICollapsableEditor;
			return regionEditor == null || regionEditor.IsRegionScanCompleted;
		}

		internal bool IsModificationSuppressed()
		{
			return this.modificationSuppressed;
		}

		internal void SetModificationSuppressed(bool value)
		{
			this.modificationSuppressed = value;
		}

		internal bool IsLineChanged()
		{
			return this.lineChanged;
		}

		internal void SetLineChanged(bool value)
		{
			this.lineChanged = value;
		}

		internal bool IsLineNumbersSupported()
		{
			return this.lineNumbersSupported;
		}

		private void SetLineNumbersSupported(bool value)
		{
			this.lineNumbersSupported = value;
		}

		internal bool IsWordWrapSupported()
		{
			return this.wordWrapSupported;
		}

		private void SetWordWrapSupported(bool value)
		{
			this.wordWrapSupported = value;
		}

		internal bool IsFontSupported()
		{
			return this.fontSupported;
		}

		private void SetFontSupported(bool value)
		{
			this.fontSupported = value;
		}

		/// <summary>
		/// Each getter creates its controller on demand, so this yields both controllers, creating
		/// them on the first call.
		/// </summary>
		internal IEnumerable<MergeButtonController> EnumerateMergeButtons()
		{
			if (this.GetLeftMergeButtons() != null)
				yield return this.GetLeftMergeButtons();
			if (this.GetRightMergeButtons() != null)
				yield return this.GetRightMergeButtons();
		}

		protected IocServiceProvider ServiceProvider
		{
			get { return this.serviceProvider; }
		}

		private MergeButtonController GetLeftMergeButtons()
		{
			if (this.leftMergeButtons == null)
				this.leftMergeButtons = new MergeButtonController(this.ServiceProvider, this, false);
			return this.leftMergeButtons;
		}

		private MergeButtonController GetRightMergeButtons()
		{
			if (this.rightMergeButtons == null)
				this.rightMergeButtons = new MergeButtonController(this.ServiceProvider, this, true);
			return this.rightMergeButtons;
		}

		private bool WordWrap
		{
			get { return this.IsWordWrapSupported() && (bool)((IPropertyProvider)this.editor).GetProperty("WordWrap"); }
		}

		/// <summary>
		/// Reads logical DPI from the desktop window's device context, releases the context and
		/// caches the result.
		/// </summary>
		private Point GetScreenDpi()
		{
			if (this.screenDpi.IsEmpty)
			{
				IntPtr desktopWindowHwnd = UnsafeNativeMethods.GetDesktopWindow();
				IntPtr desktopWindowDC = UnsafeNativeMethods.GetDC(desktopWindowHwnd);
				this.screenDpi = new Point(UnsafeNativeMethods.GetDeviceCaps(desktopWindowDC, LOGPIXELSX),
					UnsafeNativeMethods.GetDeviceCaps(desktopWindowDC, LOGPIXELSY));
				UnsafeNativeMethods.ReleaseDC(desktopWindowHwnd, desktopWindowDC);
			}

			return this.screenDpi;
		}

		public void GoTo(int lineNum)
		{
			this.navigateHelper.GoTo(lineNum);
		}

		internal void InvalidateNavigation()
		{
			this.navigateHelper.ResetNavigationCache();
		}

		/// <summary>
		/// When ClientToPos gives a negative line, the index is found by a lower-bound search over
		/// line top coordinates instead. The result never goes below 0.
		/// </summary>
		public int GetLineIndexByYCoordinate(int y)
		{
			int indexActual = this.Editor.ClientToPos(0, y).Y;
			if (indexActual < 0)
				indexActual = ListSearch.LowerBoundByCount<int>(this.Editor.LinesCount, y, new Converter<int, int>(this.GetLineTopCoordinate));
			return indexActual >= 0 ? indexActual : 0;
		}

		internal int GetLineCoordinate(int lineIndex, bool isTop, bool screenCoord)
		{
			TextSpan collapsedSpan = this.GetCollapsedSpan(isTop ? lineIndex : lineIndex - 1);
			if (collapsedSpan != null && !collapsedSpan.IsEmpty)
			{
				if (isTop)
					lineIndex = collapsedSpan.Top;
				else
					lineIndex = collapsedSpan.Bottom + 1;
			}
			Point coords = this.Editor.PosToClient(lineIndex, 0);
			if (screenCoord)
				coords = this.Editor.ClientToScreen(coords);
			return coords.Y;
		}

		internal BlockCoords GetScreenBlockCoords(IBlockScope scope)
		{
			return this.GetCoords(scope, true);
		}

		public BlockCoords GetClientCoords(IBlockScope scope)
		{
			return this.GetCoords(scope, false);
		}

		/// <summary>
		/// The end line is exclusive. When y2 is not below y1, an empty scope gets zero height and
		/// any other scope gets one line height, so non-empty blocks stay visible.
		/// </summary>
		public BlockCoords GetCoords(IBlockScope blockScope, bool inScreenCoords)
		{
			int startLine = blockScope.StartLine;
			int endLine = blockScope.EndLine;
			int y1 = this.GetLineCoordinate(startLine, true, inScreenCoords);
			int y2 = this.GetLineCoordinate(endLine, false, inScreenCoords);
			if (y2 <= y1)
			{
				if (startLine == endLine)
					y2 = y1;
				else
					y2 = y1 + (int)this.Editor.GetLineHeight();
			}
			return new BlockCoords(y1, y2);
		}

		private TextSpan GetCollapsedSpan(int lineIndex)
		{
			return this.regionManager.FindCollapsedRegionSpan(lineIndex, 0);
		}

		/// <summary>
		/// True when the scope's first line lies inside a collapsed region below that region's
		/// first line. It is also true when its last line (EndLine-1) lies inside one above that
		/// region's last line. For a scope with equal start and end lines, only the second case
		/// counts, and only when both lookups return the same span object. Such scopes get no merge
		/// buttons.
		/// </summary>
		private bool IsScopePartiallyCollapsed(IBlockScope scope)
		{
			int startLine = scope.StartLine;
			int endLine = scope.EndLine;
			TextSpan startCollapsedSpan = this.GetCollapsedSpan(startLine);
			if (startCollapsedSpan != null && !startCollapsedSpan.IsEmpty && startCollapsedSpan.Top != startLine)
			{
				if (startLine != endLine)
					return true;
			}
			else if (startLine == endLine)
			{
				return false;
			}
			TextSpan endCollapsedSpan = this.GetCollapsedSpan(endLine - 1);
			if (endCollapsedSpan != null && !endCollapsedSpan.IsEmpty && endCollapsedSpan.Bottom != endLine - 1)
			{
				if (startLine != endLine)
					return true;
				return object.ReferenceEquals(startCollapsedSpan, endCollapsedSpan);
			}
			return false;
		}

		private int GetEditorClientWidth()
		{
			if (this.Editor != null)
				return ((Size)((IPropertyProvider)Editor).GetProperty("ClientSize")).Width;
			return 0;
		}

		private int GetEditorClientHeight()
		{
			if (this.Editor != null)
				return ((Size)((IPropertyProvider)Editor).GetProperty("ClientSize")).Height;
			return 0;
		}

		/// <summary>
		/// UI updates are suspended for the whole swap. Any existing editor is removed first. Setup
		/// runs before events are subscribed, and EditorChanged is raised last. When the subclass
		/// returns no host, a stub editor is installed only if no editor exists.
		/// </summary>
		public void CreateEditor()
		{
			this.compareControl.SuspendUpdateUI();
			try
			{
				if (this.editor != null)
					this.RemoveEditor();

				this.comparableHost = this.CreateComparableHost();
				if (this.comparableHost != null)
				{
					this.comparableHost.SetParent(this.compareControl, this.hostPanel == null ? null : this.hostPanel.BodyPanel);
					this.comparableHost.Render += new RenderEventHandler(this.OnEditorRender);

					this.editor = this.comparableHost.GetEditor();
					this.editorCreated = true;
					this.SetupEditor();
					this.SubscribeEditorEvents();
					this.OnEditorChanged();
					return;
				}
				if (this.editor == null)
					this.editor = new StubTextEditorBase();
			}
			finally
			{
				this.compareControl.ResumeUpdateUI();
			}
		}

		/// <summary>
		/// Does nothing unless a real editor was created. EditorRemoving is raised while the old
		/// editor is still current. A stub replaces the editor before the old one is disposed, so
		/// Editor never returns a disposed instance.
		/// </summary>
		public void RemoveEditor()
		{
			if (!this.editorCreated)
				return;

			this.OnEditorRemoving();
			this.navigateHelper.DisposeNavigateButtons();
			if (this.editor != null)
			{
				this.UnsubscribeEditorEvents();
				ITextEditorEx oldEditor = this.editor;
				this.editor = new StubTextEditorBase();
				this.editorCreated = false;
				oldEditor.Dispose();
			}
			if (this.comparableHost != null)
			{
				this.comparableHost.Render -= new RenderEventHandler(this.OnEditorRender);
				this.comparableHost.SetParent(this.compareControl, null);
				this.comparableHost.Dispose();
				this.comparableHost = null;
			}
		}

		/// <summary>
		/// The flag is set before activating so OnUnitActivated, if raised by this call, treats the
		/// activation as programmatic.
		/// </summary>
		public void Activate()
		{
			this.activatedProgrammatically = true;
			this.Editor.Activate();
		}

		protected virtual void OnEditorChanged()
		{
			if (this.EditorChanged != null)
				this.EditorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnEditorRemoving()
		{
			if (this.EditorRemoving != null)
				this.EditorRemoving(this, EventArgs.Empty);
		}

		/// <summary>
		/// Disables the editor's own line-modifier and contour drawing. The colorizer delegate is
		/// kept in a field while the editor uses it. Capability flags are read once per editor, and
		/// the navigate buttons are created last.
		/// </summary>
		protected virtual void SetupEditor()
		{
			this.editor.SetProperty("DrawLineModifiers", false);
			this.editor.SetProperty("DrawStatementContours", false);
			if (this.editor.IsPropertySupported("DoubleBuffer"))
				this.editor.SetProperty("DoubleBuffer", true);
			this.UpdateScrollBarsPosition();
			this.UpdateSidePanel();

			ICustomizableTextEditor customizableEditor = this.editor as ICustomizableTextEditor;
			if (customizableEditor != null)
			{
				this.symbolColorizer = new SymbolColorizerDelegate(this.ColorizeSymbol);
				customizableEditor.Colorizer = this.symbolColorizer;
			}

			this.SetLineNumbersSupported(this.editor.IsPropertySupported("ShowLineNumbers"));
			this.SetWordWrapSupported(this.editor.IsPropertySupported("WordWrap"));
			this.SetFontSupported(this.editor.IsPropertySupported("Font"));

			this.navigateHelper.CreateNavigateButtons();
		}

		/// <summary>
		/// Toggles only the MakeLeft flag and keeps the other scroll-bar flags.
		/// </summary>
		private void UpdateScrollBarsPosition()
		{
			if (this.editor == null)
				return;

			ScrollBars vBars = (ScrollBars)this.editor.GetProperty("ScrollBars");
			if (this.isVerticalScrollBarInLeft)
				vBars |= ScrollBars.MakeLeft;
			else
				vBars &= ~ScrollBars.MakeLeft;

			this.editor.SetProperty("ScrollBars", vBars);
		}

		/// <summary>
		/// Loading and region events are attached only when the editor implements those interfaces;
		/// UnsubscribeEditorEvents mirrors this list exactly.
		/// </summary>
		private void SubscribeEditorEvents()
		{
			this.editor.TextChanged += new EventHandler<TextChangedEventArgs>(this.OnEditorTextChanged);
			this.editor.ScrollChanged += new ScrollChangesEventHandler(this.OnEditorScrollChanged);
			this.editor.MouseAction += new EventHandler<TextMouseEventArgs>(this.OnEditorMouseAction);
			this.editor.Activated += new EventHandler(this.EditorActivated);
			this.editor.CaretPositionChanged += new EventHandler<CaretPositionChangedEventArgs>(this.OnCaretPositionChanged);

			ILoadingNotifier loadingSupport = this.editor as ILoadingNotifier;
			if (loadingSupport != null)
				loadingSupport.Loading += new EventHandler(this.OnEditorLoading);

			ICollapsableEditor regionEditor = this.editor as ICollapsableEditor;
			if (regionEditor != null)
			{
				regionEditor.AfterCollapseChanged += new EventHandler(this.OnAfterCollapseChanged);
				regionEditor.RegionScanCompleted += new EventHandler(this.OnRegionScanCompleted);
			}
		}

		private void UnsubscribeEditorEvents()
		{
			this.editor.TextChanged -= new EventHandler<TextChangedEventArgs>(this.OnEditorTextChanged);
			this.editor.ScrollChanged -= new ScrollChangesEventHandler(this.OnEditorScrollChanged);
			this.editor.MouseAction -= new EventHandler<TextMouseEventArgs>(this.OnEditorMouseAction);
			this.editor.Activated -= new EventHandler(this.EditorActivated);
			this.editor.CaretPositionChanged -= new EventHandler<CaretPositionChangedEventArgs>(this.OnCaretPositionChanged);

			ILoadingNotifier loadingSupport = this.editor as ILoadingNotifier;
			if (loadingSupport != null)
				loadingSupport.Loading -= new EventHandler(this.OnEditorLoading);

			ICollapsableEditor regionEditor = this.editor as ICollapsableEditor;
			if (regionEditor != null)
			{
				regionEditor.AfterCollapseChanged -= new EventHandler(this.OnAfterCollapseChanged);
				regionEditor.RegionScanCompleted -= new EventHandler(this.OnRegionScanCompleted);
			}
		}

		/// <summary>
		/// Only editors implementing IDiffTagsSupport receive spans; they are gathered from both
		/// containers into one list.
		/// </summary>
		public void DisplaySymbolResults()
		{
			IDiffTagsSupport diffSupport = this.editor as IDiffTagsSupport;
			if (diffSupport != null)
			{
				List<TextSpan> diffSpans = new List<TextSpan>();
				this.CollectDiffSpans(this.LeftResultsContainer, diffSpans);
				this.CollectDiffSpans(this.RightResultsContainer, diffSpans);
				diffSupport.SetDiffTags(diffSpans);
			}
		}

		/// <summary>
		/// Called per character. The marker is changed only when a modified block in either
		/// container reports a state other than Match or Skip, and the first such hit returns.
		/// </summary>
		private void ColorizeSymbol(int line, int column, ref TextMarkerType marker)
		{
			if (!this.compareControl.ColorizeSymbols || !this.compareControl.ShowDifferences)
				return;
			foreach (IComparedBlocks blocks in new IComparedBlocks[] { LeftResultsContainer.Results, RightResultsContainer.Results })
			{
				if (blocks != null)
				{
					int blockIndex = blocks.GetBlockIndexByLine(line);
					if (blockIndex >= 0)
					{
						IModifiedComparedBlock block = blocks[blockIndex] as IModifiedComparedBlock;
						if (block != null)
						{
							ComparisonState state = block.GetSymbolState(line, column);
							if (state != ComparisonState.Match && state != ComparisonState.Skip)
							{
								marker = TextMarkerType.DifferenceHighlighter;
								return;
							}
						}
					}
				}
			}
		}

		private void CollectDiffSpans(ResultsContainer container, List<TextSpan> diffSpans)
		{
			if (this.compareControl.ShowDifferences && this.compareControl.IsCompareAllowed(this))
			{
				IComparedBlocks results = container.Results;
				if (results != null && results.Count > 0 && this.compareControl.ColorizeSymbols)
				{
					foreach (IComparedBlock result in results)
					{
						IModifiedComparedBlock modifiedBlock = result as IModifiedComparedBlock;
						if (modifiedBlock != null)
							this.CollectBlockDiffSpans(modifiedBlock, diffSpans);
					}
				}
			}
		}

		/// <summary>
		/// Run-length scan over symbol states for lines StartLine up to EndLine-1. Skip is both the
		/// starting state and the marker for past the line end, so it flushes the last run.
		/// Example: states M M N N M on a 5-character line flush one span, columns 2 to 4. A Skip
		/// state inside the line also ends that line's scan.
		/// </summary>
		private void CollectBlockDiffSpans(IModifiedComparedBlock block, List<TextSpan> diffSpans)
		{
			int startLine = block.Scope.StartLine;
			int endLine = block.Scope.EndLine;

			for (int lineIndex = startLine; lineIndex < endLine; lineIndex++)
			{
				ComparisonState currentState = ComparisonState.Skip;

				int spanLen = 0;
				int currentPos = 0;

				int lineLength = Editor.GetLineLength(lineIndex);
				ComparisonState sourceState;
				do
				{
					if (currentPos < lineLength)
						sourceState = block.GetSymbolState(lineIndex, currentPos);
					else
						sourceState = ComparisonState.Skip;

					if (sourceState != currentState)
					{
						if (spanLen > 0 && currentState != ComparisonState.Skip &&
							currentState != ComparisonState.Match && this.Editor.GetLineLength(lineIndex) != 0)
						{
							diffSpans.Add(new TextSpan(currentPos - spanLen, lineIndex, currentPos, lineIndex));
						}

						spanLen = 0;
						currentState = sourceState;
					}

					spanLen++;
					currentPos++;
				} while (sourceState != ComparisonState.Skip);
			}
		}

		/// <summary>
		/// Only non-Match blocks are visited, starting from the block at the top visible line. The
		/// search backs up one block when the previous block ends where this one starts. It stops
		/// once a block starts below the client height plus one line. Example: A (100,180) is
		/// drawn; B (140,160) lies inside it and is skipped by jumping to the block at Y 180; C
		/// (170,220) is clipped to (180,220).
		/// </summary>
		internal void VisitVisibleBlocks(IComparedBlocks blocks, BlockVisitMethod visitor)
		{
			if (!this.compareControl.ShowDifferences || !this.compareControl.IsCompareAllowed(this))
				return;
			if (blocks.Count == 0)
				return;

			this.GetEditorClientWidth();
			double lineHeight = Editor.GetLineHeight();

			double clientHeight = this.GetEditorClientHeight();

			clientHeight += lineHeight;

			int index = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(0));
			if (index < 0)
				index = 0;

			if (index > 0 && blocks[index - 1].Scope.EndLine == blocks[index].Scope.StartLine)
				index--;

			// At -2, only blocks ending at or above -2 take the skip path. Clipping starts once
			// maxY is non-negative.
			int maxY = -2;

			for (int i = index; i < blocks.Count; i++)
			{
				IComparedBlock block = blocks[i];
				BlockCoords coords = this.GetClientCoords(block.Scope);

				if (coords.Y1 >= clientHeight)
					break;

				if (block.Result.State != ComparisonState.Match)
				{
					if (coords.Y1 < maxY)
					{
						if (coords.Y2 <= maxY)
						{
							int nextIndex = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(maxY));
							if (nextIndex <= i)
								break;
							i = nextIndex - 1;
							continue;
						}
						if (maxY >= 0)
							coords = new BlockCoords(maxY, coords.Y2);
					}
					maxY = coords.Y2;
					visitor(block, coords);
				}
			}
		}

		private void DrawMovedBlocks(IDiffEditorRenderer renderer, IComparedBlocks diffBlocks)
		{
			this.VisitVisibleBlocks(diffBlocks, delegate(IComparedBlock block, BlockCoords coords)
			{
				renderer.DrawMovedBlock(coords.Y1, coords.Y2);
			});
		}

		/// <summary>
		/// Out values are named here as the editor's scroll info fills them; editorLinesCount
		/// receives the fourth value. Bounds from one call are already in ascending order because
		/// VisitVisibleBlocks clips overlaps, so sorting is needed only when a second container's
		/// bounds are appended.
		/// </summary>
		private void CollectBlockBounds(IDiffEditorRenderer renderer, IComparedBlocks diffResult,
			List<ButtonParam> buttons, List<BlockBound> blockBounds, bool isSelectionAvaliable)
		{
			int initialBlockBoundsCount = blockBounds.Count;

			int editorLinesCount;
			int scrollPos;
			int pageSize;
			int lineMax;
			this.Editor.GetScrollInfo(true, out scrollPos, out lineMax, out pageSize, out editorLinesCount);

			VisitVisibleBlocks(diffResult, delegate(IComparedBlock block, BlockCoords coords)
			{
				bool active = this.compareControl.ActiveResults.Contains(block.Result);
				ComparisonState state = block.Result.State;
				bool conflicted = block.Result.IsConflicted;

				if (coords.Y1 == coords.Y2)
				{
					blockBounds.Add(new BlockBound(coords.Y1, state, conflicted, active, BlockBoundType.Single));
				}
				else
				{
					blockBounds.Add(new BlockBound(coords.Y1, state, conflicted, active, BlockBoundType.Start));
					blockBounds.Add(new BlockBound(coords.Y2, state, conflicted, active, BlockBoundType.End));
				}

				// Merge buttons are not collected for Match blocks, partially collapsed scopes or
				// while a selection is active.
				if (buttons != null && state != ComparisonState.Match &&
					!this.IsScopePartiallyCollapsed(block.Scope) && !isSelectionAvaliable)
				{
					buttons.Add(new ButtonParam(block.Result, coords, true));

					int visibleLinesCount = block.Scope.EndLine - block.Scope.StartLine;
					// A second, bottom button is added for tall blocks. Example: editorLinesCount
					// 40 sets the limit at 30, so a block spanning 31 lines gets both buttons.
					if (visibleLinesCount > (int)(editorLinesCount * 0.75) && visibleLinesCount > 20)
					{
						buttons.Add(new ButtonParam(block.Result, coords, false));
					}
				}
			});

			if (initialBlockBoundsCount > 0 && blockBounds.Count > initialBlockBoundsCount)
				blockBounds.Sort(delegate(BlockBound block1, BlockBound block2) { return block1.Coord.CompareTo(block2.Coord); });
		}

		/// <summary>
		/// Sweeps the sorted bounds, keeping the states of open blocks, and draws one band between
		/// each pair of distinct coordinates. Example: Start(100,Insert), Start(120,Delete),
		/// End(150,Insert), End(170,Delete) give 100-120 Insert, 120-150 NotMatch (mixed) and
		/// 150-170 Delete. Zero-height Single bounds are drawn as lines at their coordinate.
		/// </summary>
		protected void DrawChangedBlocks(IDiffEditorRenderer renderer, List<BlockBound> blockBounds)
		{
			bool showComments = true;
			// Comment display is turned off whenever symbol-level comparison is enabled.
			if (this.compareControl.Options != null && this.compareControl.Options.SymbolComparison != SymbolComparisonType.None)
				showComments = false;

			List<ComparisonState> currentStates = new List<ComparisonState>();

			int activeCount = 0;
			int renderCoord = 0;
			int conflictCount = 0;
			foreach (CompareUnit.BlockBound bound0 in blockBounds)
			{
				if (bound0.IsConflicted && bound0.Type != BlockBoundType.End)
					conflictCount++;

				if (currentStates.Count > 0 && bound0.Coord != renderCoord)
				{
					ComparisonState state = currentStates[0];
					bool isMixed = false;
					for (int i = 1; i < currentStates.Count; i++)
					{
						isMixed = true;
						if (currentStates[i] != state)
							state = ComparisonState.NotMatch;
					}

					// The draw flag passed to the renderer is true while any conflicted range is
					// counted.
					bool draw = conflictCount > 0;
					renderer.DrawBlock(renderCoord, bound0.Coord, state, draw, activeCount > 0, isMixed, showComments);
				}
				renderCoord = bound0.Coord;

				switch (bound0.Type)
				{
					case BlockBoundType.Start:
						currentStates.Add(bound0.ComparisonState);
						if (bound0.IsActive)
							activeCount++;
						break;
					case BlockBoundType.End:
						currentStates.Remove(bound0.ComparisonState);
						if (bound0.IsActive)
							activeCount--;
						if (bound0.IsConflicted)
							conflictCount--;
						break;
					case BlockBoundType.Single:
						renderer.DrawBlock(renderCoord, renderCoord, bound0.ComparisonState, conflictCount > 0, bound0.IsActive, false, showComments);
						if (bound0.IsConflicted)
							conflictCount--;
						break;
				}
			}
		}

		/// <summary>
		/// Draws a connector from below the top button to just under the selection end. The top
		/// button sits at the first selected line. The bottom button gets Y2 one line below the
		/// end, so DrawButton's "last line" offset lands on the end line. Both buttons carry a null
		/// result, which IsSyncAllowed always accepts.
		/// </summary>
		private void DrawSelectionButtons(IDiffEditorRenderer renderer, bool isRight)
		{
			MergeButtonController mergeButtons = isRight ? this.GetRightMergeButtons() : this.GetLeftMergeButtons();

			int targetStartLine;
			int targetEndLine;
			SelectionHelper.GetSelectedLineRange(this, out targetStartLine, out targetEndLine);

			if (targetStartLine == -1 || targetEndLine == -1)
				return;

			int viewTargetStart = GetLineCoordinate(targetStartLine, true, false);
			int viewTargetEnd = GetLineCoordinate(targetEndLine, false, false);

			int executeButtonOffset = mergeButtons.GetButtonX() + MergeButtonController.ButtonWidth / 2;
			int lineOffset = viewTargetStart + MergeButtonController.ButtonHeight + 3;
			int endLineOffset = viewTargetEnd + 3;

			renderer.DrawSelectionLine(executeButtonOffset, lineOffset, endLineOffset);

			mergeButtons.DrawButton(renderer, null, new BlockCoords(viewTargetStart, -1), true);
			mergeButtons.DrawButton(renderer, null, new BlockCoords(-1, viewTargetEnd + (int)this.Editor.GetLineHeight()), false);
		}

		/// <summary>
		/// Zero-height blocks are skipped when they touch the previous button's end or the next
		/// block's start, so their buttons do not overlap. A zero-height block near the top, with
		/// room below, gets half a line of height so its button is not drawn above the client area.
		/// Example: height 16 and a block at Y 4 with the next at 60 give (4,12), drawn at 7
		/// instead of -1.
		/// </summary>
		private void DrawMergeButtons(IDiffEditorRenderer renderer, bool isRight, List<ButtonParam> buttons)
		{
			if (buttons.Count == 0)
				return;

			MergeButtonController mergeButtons = isRight ? this.GetRightMergeButtons() : this.GetLeftMergeButtons();

			int bottomMargin = (int)this.Editor.GetLineHeight() / 2;

			int lastButtonEndCoord = int.MinValue;
			for (int i = 0; i < buttons.Count; i++)
			{
				int bottomBorderCoord = (i + 1 < buttons.Count) ? buttons[i + 1].Coords.Y1 : int.MaxValue;
				BlockCoords buttonCoords = buttons[i].Coords;
				if (buttonCoords.Y1 != buttonCoords.Y2 ||
					buttonCoords.Y1 != lastButtonEndCoord && buttonCoords.Y2 != bottomBorderCoord)
				{
					if (buttonCoords.Y1 == buttonCoords.Y2 && buttonCoords.Y1 < bottomMargin &&
						buttonCoords.Y1 < bottomBorderCoord - 3 * bottomMargin)
					{
						buttonCoords = new BlockCoords(buttonCoords.Y1, buttonCoords.Y1 + bottomMargin);
					}

					if (mergeButtons.CanShowButton(buttons[i].Result))
						mergeButtons.DrawButton(renderer, buttons[i].Result, buttonCoords, buttons[i].IsTopButton);
					lastButtonEndCoord = buttonCoords.Y2;
				}
			}
		}

		private void OnEditorScrollChanged(ITextEditor textEditor, bool isVertical)
		{
			// Scroll changes in units that are not visible are ignored.
			if (!this.compareControl.UnitsContainer.IsVisibleUnit(this))
				return;

			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				this.UpdateScrollState(isVertical);
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		private void OnCaretPositionChanged(object sender, EventArgs e)
		{
			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				this.UpdateScrollState(true);
				this.compareControl.UpdateActiveResultsForLine(((ITextEditor)this.editor).CaretPosition.Y, true);
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// The scroll state is captured before loading so the first text change afterwards can
		/// restore it.
		/// </summary>
		private void OnEditorLoading(object sender, EventArgs e)
		{
			this.loadingSnapshot = new ScrollSnapshot((ITextEditor)this.editor, true);
		}

		/// <summary>
		/// Order matters. Scroll state is synced first, sync modes are updated for the current
		/// modifiers, and button positions are cleared before drawing refills them. Moved blocks
		/// are drawn under the changed bands, and buttons are drawn last. CheckMapParams then
		/// repaints the map if its scale changed.
		/// </summary>
		private void OnEditorRender(object sender, RenderEventArgs e)
		{
			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				this.UpdateScrollState(true);
				if (this.EditorPainting != null)
					this.EditorPainting(this, EventArgs.Empty);

				foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
					mergeButtons.UpdateSyncMode();
				foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
					mergeButtons.ClearButtonPositions();

				List<BlockBound> blocks = new List<BlockBound>();
				this.DrawMovedBlocks(e.EditorRender, RightResultsContainer.MoveResults);
				this.DrawMovedBlocks(e.EditorRender, LeftResultsContainer.MoveResults);

				bool isSelectionAvaliable = SelectionHelper.HasActiveSelection(this);

				// Buttons appear when any visible unit has a writable editor, unless this unit has
				// units on both sides.
				bool showButtons = false;
				foreach (CompareUnit unit in this.compareControl.UnitsContainer.VisibleUnits)
				{
					if (unit.Editor != null && !unit.Editor.ReadOnly)
					{
						if (this.compareControl.UnitsMapping.GetLeftUnit(this) != null && this.compareControl.UnitsMapping.GetRightUnit(this) != null)
							break;
						showButtons = true;
						break;
					}
				}

				List<ButtonParam> leftButton = showButtons ? new List<ButtonParam>() : null;
				List<ButtonParam> rightButton = showButtons ? new List<ButtonParam>() : null;
				this.CollectBlockBounds(e.EditorRender, RightResultsContainer.Results, rightButton, blocks, isSelectionAvaliable);
				this.CollectBlockBounds(e.EditorRender, LeftResultsContainer.Results, leftButton, blocks, isSelectionAvaliable);

				DrawChangedBlocks(e.EditorRender, blocks);

				if (showButtons)
				{
					if (isSelectionAvaliable)
					{
						if (this.RightResultsContainer.Results.Count > 0)
							this.DrawSelectionButtons(e.EditorRender, true);
						if (this.LeftResultsContainer.Results.Count > 0)
							this.DrawSelectionButtons(e.EditorRender, false);
					}
					else
					{
						this.DrawMergeButtons(e.EditorRender, true, rightButton);
						this.DrawMergeButtons(e.EditorRender, false, leftButton);
					}
				}

				this.CheckMapParams();
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
		{
			ITextEditor textEditor = (ITextEditor)sender;
			this.compareControl.DrawManager.BeginUpdate();

			// The snapshot is cleared before use, so it is restored only once. Vertical scroll is
			// set from its PageSize value and the caret to column 0 of its CaretCoordinate line.
			if (!this.loadingSnapshot.IsEmpty())
			{
				ScrollSnapshot oldSnapshot = this.loadingSnapshot;
				this.loadingSnapshot = ScrollSnapshot.Empty;
				textEditor.SetScrollPosition(true, oldSnapshot.PageSize);
				textEditor.CaretPosition = new Point(0, oldSnapshot.CaretCoordinate);
			}
			try
			{
				if (!this.IsModificationSuppressed())
				{
					int invalidateRegion = 0;
					bool invalidate = false;
					// The last block's EndLine gives the compared line count. Example: blocks end
					// at 200 and the editor has 203 lines, so 3 lines were added at the caret line
					// (or caret + 3 when the editor moves the caret after edits) and the blocks
					// are shifted from there. Each container is adjusted independently.
					if (this.LeftResultsContainer.Results.Count != 0 &&
						this.Editor.LinesCount != this.LeftResultsContainer.Results[this.LeftResultsContainer.Results.Count - 1].Scope.EndLine)
					{
						invalidateRegion = this.Editor.LinesCount - this.LeftResultsContainer.Results[this.LeftResultsContainer.Results.Count - 1].Scope.EndLine;
						int approxChangePosition = this.Editor.CaretPosition.Y;
						if (this.IsCaretChangedAfterModifications)
							approxChangePosition += invalidateRegion;
						this.LeftResultsContainer.Results.ModifyBlocks(approxChangePosition, invalidateRegion);
						this.LeftResultsContainer.MoveResults.ModifyBlocks(approxChangePosition, invalidateRegion);
						invalidate = true;
					}
					if (this.RightResultsContainer.Results.Count != 0 &&
						this.Editor.LinesCount != this.RightResultsContainer.Results[this.RightResultsContainer.Results.Count - 1].Scope.EndLine)
					{
						invalidateRegion = this.Editor.LinesCount - this.RightResultsContainer.Results[this.RightResultsContainer.Results.Count - 1].Scope.EndLine;
						int approxChangePosition = this.Editor.CaretPosition.Y;
						if (this.IsCaretChangedAfterModifications)
							approxChangePosition += invalidateRegion;
						this.RightResultsContainer.Results.ModifyBlocks(approxChangePosition, invalidateRegion);
						this.RightResultsContainer.MoveResults.ModifyBlocks(approxChangePosition, invalidateRegion);
						invalidate = true;
					}
					if (invalidate)
						this.compareControl.UpdateActiveResultsAtCaret(true);
				}
				// TextChanged is raised even while modification handling is suppressed.
				if (this.TextChanged != null)
					this.TextChanged(this, EventArgs.Empty);
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		private void OnAfterCollapseChanged(object sender, EventArgs e)
		{
			if (this.AfterCollapseChanged != null)
				this.AfterCollapseChanged(this, EventArgs.Empty);
			// Redraws right away only when the compare control is not inside an update batch.
			if (this.compareControl.UpdateCount == 0)
				this.compareControl.DrawManager.Refresh(this, true);
		}

		private void OnRegionScanCompleted(object sender, EventArgs e)
		{
			if (this.RegionScanCompleted != null)
				this.RegionScanCompleted(this, EventArgs.Empty);
		}

		/// <summary>
		/// Syncing starts only when no other unit is the pending scroll source and the control
		/// allows syncing. Vertically, neighbours follow only when the position value or caret line
		/// changed and word wrap did not. If the scroll maximum changed, the active unit becomes
		/// the source instead of this one. The pending unit is cleared in finally so later scrolls
		/// are not blocked.
		/// </summary>
		private void UpdateScrollState(bool isVertical)
		{
			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				bool activateUnit = (this.compareControl.GetPendingScrollUnit() == null || this.compareControl.GetPendingScrollUnit() == this) && this.compareControl.CanSyncScrollNow();
				bool updateRes = false;
				try
				{
					ScrollSnapshot newSnapshot = new ScrollSnapshot((ITextEditor)this.editor, isVertical);
					if (isVertical)
					{
						ScrollSnapshot oldSnapshot = this.lastVerticalSnapshot;
						if (oldSnapshot.CaretCoordinate != newSnapshot.CaretCoordinate)
							this.SetLineChanged(true);

						// The snapshot's PageSize value is what changes as the view scrolls.
						updateRes = oldSnapshot.PageSize != newSnapshot.PageSize;

						bool myWordWrap = WordWrap;
						activateUnit = activateUnit && (updateRes || oldSnapshot.CaretCoordinate != newSnapshot.CaretCoordinate) &&
							(this.lastWordWrap == null || myWordWrap == this.lastWordWrap.Value);
						this.lastWordWrap = myWordWrap;
						if (activateUnit)
						{
							if (oldSnapshot.Maximum != newSnapshot.Maximum)
								this.compareControl.SetPendingScrollUnit(this.compareControl.ActiveUnit);
							else
								this.compareControl.SetPendingScrollUnit(this);

							this.compareControl.ScrollNeighbours(true);
						}
						if (updateRes || this.lastVerticalSnapshot.Maximum != newSnapshot.Maximum)
							this.compareControl.RefreshSplitters(true);
						if (updateRes)
							this.compareControl.DrawManager.Refresh(this, false);

						this.lastVerticalSnapshot = newSnapshot;
					}
					else
					{
						// Horizontal syncing happens only when the position value changed.
						updateRes = this.lastHorizontalSnapshot.PageSize != newSnapshot.PageSize;
						activateUnit = activateUnit && updateRes;
						if (activateUnit)
						{
							this.compareControl.SetPendingScrollUnit(this);
							this.compareControl.ScrollNeighbours(false);
						}
						this.lastHorizontalSnapshot = newSnapshot;
					}

					if (!this.compareControl.IsUpdateUISuspended && this.compareControl.UpdateCount == 0 && (updateRes | activateUnit))
						this.compareControl.DrawManager.Refresh(this, true);
				}
				finally
				{
					if (activateUnit)
						this.compareControl.SetPendingScrollUnit(null);
					NavigateHelper.UpdateNavigateButtons();
				}

				if (this.ScrollChanged != null)
					this.ScrollChanged(this, EventArgs.Empty);

				// Hover is re-checked because content may have moved under a still cursor.
				foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
					mergeButtons.RefreshHoverState(this.editor);
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// Forwards to both controllers; each one drops events that are not its own.
		/// </summary>
		private void OnEditorMouseAction(object sender, TextMouseEventArgs e)
		{
			switch (e.MouseAction)
			{
				case TextMouseAction.MouseDown:
					foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
						mergeButtons.OnMouseDown(sender, e);
					break;
				case TextMouseAction.MouseUp:
					foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
						mergeButtons.OnMouseUp(sender, e);
					break;
				case TextMouseAction.MouseMove:
					foreach (MergeButtonController mergeButtons in this.EnumerateMergeButtons())
						mergeButtons.OnMouseMove(sender, e);
					break;
			}
		}

		/// <summary>
		/// Only an actual change of active unit updates the active results. For IsVsEditors editors
		/// activated by the user, the vertical snapshot is reset to a default before a scroll
		/// change is replayed. UpdateScrollState then compares against that default, and the
		/// neighbours line up with this unit.
		/// </summary>
		private void OnUnitActivated()
		{
			if (this.compareControl.ActiveUnit != this)
			{
				this.compareControl.ActiveUnit = this;
				this.compareControl.UpdateActiveResultsAtCaret(true);

				if (!this.activatedProgrammatically && this.compareControl.IsVsEditors)
				{
					this.lastVerticalSnapshot = new ScrollSnapshot();
					this.OnEditorScrollChanged(this.editor, true);
				}
				this.NavigateHelper.UpdateNavigateButtons();
			}
			this.activatedProgrammatically = false;
			if (this.Activated != null)
				this.Activated(this, EventArgs.Empty);
		}

		protected virtual void EditorActivated(object sender, EventArgs e)
		{
			this.OnUnitActivated();
		}

		internal void RefreshMapPanel()
		{
			this.compareControl.DrawManager.Refresh(this.mapPanel, false);
		}

		private void UpdateSidePanel()
		{
			if (this.HostPanel == null)
				return;
			this.HostPanel.SidePanel.Visible = this.IsNavigateMapVisible;
			if (this.IsNavigateMapVisible)
				this.HostPanel.SidePanel.Dock = this.IsNavigateMapInLeft ? DockStyle.Left : DockStyle.Right;
		}

		private void MapPanelMouseDown(object sender, MouseEventArgs e)
		{
			this.NavigateByMapClick(e.Y);
		}

		private void MapPanelResize(object sender, EventArgs e)
		{
			this.compareControl.DrawManager.Refresh((Panel)sender, false);
		}

		/// <summary>
		/// Exceptions are traced and not rethrown from the paint handler.
		/// </summary>
		private void MapPanelPaint(object sender, PaintEventArgs e)
		{
			try
			{
				this.DrawMap(e.Graphics);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
		}

		/// <summary>
		/// mapParams is refreshed only by DrawMap. When the values computed now differ, the map and
		/// splitters are repainted, and that repaint stores the new values.
		/// </summary>
		private void CheckMapParams()
		{
			if (!this.mapParams.Equals(this.CalculateMapParams()))
			{
				this.RefreshMapPanel();
				this.compareControl.RefreshSplitters(false);
			}
		}

		/// <summary>
		/// Valid only when at most one side has results.
		/// </summary>
		private DiffMapParams CalculateMapParams()
		{
			if (this.LeftResultsContainer.Results.Count > 0 && this.RightResultsContainer.Results.Count > 0)
				return DiffMapParams.Invalid;

			ResultsContainer container = this.LeftResultsContainer.Results.Count > 0 ?
				this.LeftResultsContainer : this.RightResultsContainer;

			double lineHeight = this.editor.GetLineHeight();

			System.Windows.Forms.ScrollBars visBars = System.Windows.Forms.ScrollBars.None;
			if (this.editor.IsPropertySupported("VisibleScrollBars"))
				visBars = (System.Windows.Forms.ScrollBars)this.editor.GetProperty("VisibleScrollBars");
			bool vBarVisible = (visBars & System.Windows.Forms.ScrollBars.Vertical) != System.Windows.Forms.ScrollBars.None;

			Point editorTopLeftScreenPoint = this.mapPanel.PointToClient(this.editor.ClientToScreen(new Point(0, 0)));
			int topPoint = editorTopLeftScreenPoint.Y;

			int mapHeight = this.GetEditorClientHeight();
			if (mapHeight == 0 || mapHeight > this.mapPanel.Height - topPoint)
				mapHeight = this.mapPanel.Height - topPoint;

			// In character mode the whole document fits the map. Example: height 400, 200 lines
			// and line height 16 give 400/3200 = 0.125.
			if (this.IsVerticalScrollBarInChars)
			{
				if (mapHeight > 0 && container.Results.Count > 0)
				{
					IComparedBlock block = container.Results[container.Results.Count - 1];
					int linesCount = Math.Max(1, block.Scope.EndLine);
					return new DiffMapParams(topPoint, mapHeight, mapHeight / (linesCount * lineHeight));
				}
				return DiffMapParams.Invalid;
			}

			int scrollMin;
			int scrollMax;
			int scrollPos;
			int pageSize;
			this.editor.GetScrollInfo(true, out scrollMin, out scrollMax, out scrollPos, out pageSize);
			// The scroll-bar arrow buttons, and the corner-panel buttons when that panel is
			// visible, are trimmed so the map lines up with the scroll-bar track.
			if (vBarVisible)
			{
				topPoint += SystemMetricsHelper.ScrollButtonHeight;
				mapHeight -= 2 * SystemMetricsHelper.ScrollButtonHeight;
				if (this.editor.IsPropertySupported("CornerPanel"))
				{
					Panel cornerPanel = this.editor.GetProperty("CornerPanel") as Panel;
					if (cornerPanel != null && cornerPanel.Visible)
						mapHeight -= SystemMetricsHelper.ScrollButtonHeight * 2;
				}
			}

			int editorPageCount = scrollMax + 2;
			int minScrollThumb = this.compareControl.IsVsEditors ?
				(int)Math.Round(MinScrollThumbAt96Dpi * this.GetScreenDpi().Y / DefaultDpi) :
				SystemMetricsHelper.MinScrollThumb;

			// Example: height 500, scrollMax 998 and line height 16 give 500/16000 = 0.03125; a
			// 40-line page then maps to a 20-pixel thumb. When that is below the minimum thumb,
			// the bar draws a minimum-size thumb. The track left, height minus minimum thumb, is
			// then spread over scrollMax lines.
			if (mapHeight > minScrollThumb && editorPageCount > 0 && lineHeight > 0)
			{
				double pixelFactor = mapHeight / (editorPageCount * lineHeight);
				if (pageSize * lineHeight * pixelFactor >= minScrollThumb)
					return new DiffMapParams(topPoint, mapHeight, pixelFactor);
				if (scrollMax > 0)
				{
					pixelFactor = ((double)mapHeight - (double)minScrollThumb) / (scrollMax * lineHeight);
					return new DiffMapParams(topPoint, mapHeight, pixelFactor);
				}
			}

			return DiffMapParams.Invalid;
		}

		/// <summary>
		/// Inverse of the map scale. Example: top 20, click 270, factor 0.03125 and line height 16
		/// give 250/0.03125/16 = 500. ScrollToLine then centres that position.
		/// </summary>
		private void NavigateByMapClick(int clickPosition)
		{
			DiffMapParams clickMapParams = this.CalculateMapParams();

			if (clickMapParams.IsValid && clickPosition >= clickMapParams.TopPoint && clickPosition <= clickMapParams.TopPoint + clickMapParams.MapHeight)
			{
				int line = (int)((clickPosition - clickMapParams.TopPoint) / clickMapParams.PixelFactor / this.editor.GetLineHeight());
				this.NavigateHelper.ScrollToLine(line);

				this.editor.Activate();
			}
		}

		/// <summary>
		/// Paints only inside the map area and prefers the right container; moved blocks are
		/// painted first so result blocks cover them.
		/// </summary>
		private void DrawMap(Graphics graphics)
		{
			if (this.editor == null || graphics == null)
				return;
			if (!this.compareControl.ShowDifferences || !this.compareControl.IsCompareAllowed(this))
				return;

			this.mapParams = this.CalculateMapParams();
			if (!this.mapParams.IsValid)
				return;

			graphics.SetClip(new RectangleF(0, this.mapParams.TopPoint, this.mapPanel.Width, this.mapParams.MapHeight));
			graphics.Clear(this.mapPanel.BackColor);

			ResultsContainer container = this.RightResultsContainer.Results.Count > 0 ?
				this.RightResultsContainer : this.LeftResultsContainer;

			this.DrawMapBlocks(graphics, container.MoveResults);
			this.DrawMapBlocks(graphics, container.Results);
		}

		private void DrawMapBlocks(Graphics graphics, IComparedBlocks results)
		{
			int verticalScroll = this.editor.PosToClient(0, 0).Y;
			double lineHeight = this.editor.GetLineHeight();

			int canDrawLineDelta;
			if (WordWrap)
				canDrawLineDelta = (int)(3.0 / (this.mapParams.PixelFactor * lineHeight * 2));
			else
				canDrawLineDelta = (int)(3.0 / (this.mapParams.PixelFactor * lineHeight));

			int lastLine = -canDrawLineDelta;
			int lastDrawPosition = -1;
			foreach (IComparedBlock comparedBlock in results)
			{
				if (comparedBlock.Result.State != ComparisonState.Match)
				{
					bool isActive = this.compareControl.ActiveResults.Contains(comparedBlock.Result);
					bool canDraw = isActive;
					int lastEditedLine = lastLine;
					if (comparedBlock.Scope.EndLine >= lastLine + canDrawLineDelta)
					{
						canDraw = true;
						lastEditedLine = comparedBlock.Scope.EndLine;
					}

					if (canDraw)
					{
						int relativeStartCoord, relativeEndCoord;

						if (this.IsVerticalScrollBarInChars)
						{
							relativeStartCoord = (int)(comparedBlock.Scope.StartLine * lineHeight);
							relativeEndCoord = (int)(comparedBlock.Scope.EndLine * lineHeight);
						}
						else
						{
							BlockCoords coords = this.GetClientCoords(comparedBlock.Scope);
							relativeStartCoord = coords.Y1 - verticalScroll;
							relativeEndCoord = coords.Y2 - verticalScroll;
						}

						int offsetStartCoord = (int)(relativeStartCoord * this.mapParams.PixelFactor);
						int offsetEndCoord = (int)(relativeEndCoord * this.mapParams.PixelFactor);
						ComparisonState blockState = comparedBlock.Result.State;
						// Inactive blocks start no higher than the last drawn block's end, and
						// every block is at least 3 pixels tall. Active blocks are inset by 1
						// pixel instead of 2.
						if (!isActive)
							offsetStartCoord = Math.Max(lastDrawPosition, offsetStartCoord);

						offsetEndCoord = Math.Max(offsetStartCoord + 3, offsetEndCoord);

						int startBorder = isActive ? 1 : 2;
						Rectangle blockRectangle = Rectangle.FromLTRB(startBorder, this.mapParams.TopPoint + offsetStartCoord, this.mapPanel.Width - startBorder, this.mapParams.TopPoint + offsetEndCoord);
						Devart.Shell.Compare.DrawHelper.SafeFillRectangle(graphics,
							MapDiffPalette.Instance.GetMapBrush(blockState, isActive),
							(RectangleF)blockRectangle);
						lastDrawPosition = offsetEndCoord;
					}
					lastLine = lastEditedLine;
				}
			}
		}

		private void OnPaletteChanged(object sender, EventArgs e)
		{
			this.RefreshMapPanel();
		}

		/// <summary>
		/// The palette is a static instance, so its handler is removed to release this unit. Merge
		/// controllers release their shared hooks, and the editor is removed last.
		/// </summary>
		public virtual void Dispose()
		{
			this.mapPanel.Paint -= new PaintEventHandler(this.MapPanelPaint);
			this.mapPanel.Resize -= new EventHandler(this.MapPanelResize);
			this.mapPanel.MouseDown -= new MouseEventHandler(this.MapPanelMouseDown);

			MapDiffPalette.Instance.Changed -= new EventHandler(this.OnPaletteChanged);

			if (this.leftMergeButtons != null)
			{
				this.leftMergeButtons.Dispose();
				this.leftMergeButtons = null;
			}
			if (this.rightMergeButtons != null)
			{
				this.rightMergeButtons.Dispose();
				this.rightMergeButtons = null;
			}
			this.RemoveEditor();
		}

		/// <summary>
		/// Top-edge converter used by the lower-bound search in GetLineIndexByYCoordinate.
		/// </summary>
		private int GetLineTopCoordinate(int lineIndex)
		{
			return this.GetLineCoordinate(lineIndex, true, false);
		}
	}
}
