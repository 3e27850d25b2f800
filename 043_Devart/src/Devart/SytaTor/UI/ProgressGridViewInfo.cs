/*
 * A grid view info that stops progress-row animations, measures the height actually filled by
 * rows, and refreshes cell values that have changed. StopProgressAnimations first collects the
 * matching animation ids into RemoveItems and only then stops and unregisters them.
 */
namespace Devart.SytaTor.UI
{
		internal class ProgressGridViewInfo : DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo
		{
				public ProgressGridViewInfo(DevExpress.XtraGrid.Views.Grid.GridView view) : base(view)
				{
				}

				public void StopProgressAnimations()
				{
						// Ids are collected first so that XtraAnimator's Animations collection is
						// not changed while this foreach walks it.
						foreach (DevExpress.Utils.Drawing.Animation.BaseAnimationInfo animation in (System.Collections.CollectionBase)DevExpress.Utils.Drawing.Animation.XtraAnimator.Current.Animations)
						{
								DevExpress.Utils.Drawing.Animation.EditorAnimationInfo editorAnimation = animation as DevExpress.Utils.Drawing.Animation.EditorAnimationInfo;
								if (editorAnimation != null && editorAnimation.ViewInfo is DevExpress.XtraEditors.ViewInfo.PictureEditViewInfo)
								{
										DevExpress.XtraGrid.Views.Grid.ViewInfo.GridCellId cellId = editorAnimation.AnimationId as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridCellId;
										if (cellId != null && cellId.Row is Devart.SytaTor.Controls.ProgressItemViewModel)
										{
												RemoveItems.Add(animation.AnimationId);
										}
								}
						}
						// Drains the list from the front: each id that is an IAnimatedItem is
						// stopped, then every id is unregistered from the animator, until the list
						// is empty.
						while (RemoveItems.Count > 0)
						{
								DevExpress.Utils.Drawing.Animation.IAnimatedItem animatedItem = RemoveItems[0] as DevExpress.Utils.Drawing.Animation.IAnimatedItem;
								if (animatedItem != null)
								{
										animatedItem.OnStop();
								}
								DevExpress.Utils.Drawing.Animation.XtraAnimator.RemoveObject(this, RemoveItems[0]);
								RemoveItems.RemoveAt(0);
						}
				}

				public override int CalcRealViewHeight(System.Drawing.Rectangle viewRect, bool min)
				{
						int height = viewRect.Height;
						bool allowUpdateDetails = AllowUpdateDetails;
						AllowUpdateDetails = false;
						StartRealHeightCalculate();
						try
						{
								Calc(null, viewRect);
								// The result is the view height minus the unused empty-rows area:
								// a 400 px view with 150 px of empty rows returns 250. The finally
								// block restores the flag and ends the calculation even if Calc
								// throws.
								if (!ViewRects.EmptyRows.IsEmpty)
								{
										height -= ViewRects.EmptyRows.Height;
								}
						}
						finally
						{
								AllowUpdateDetails = allowUpdateDetails;
								EndRealHeightCalculate();
						}
						return height;
				}

				protected override void UpdateRowCells(DevExpress.XtraGrid.Views.Grid.ViewInfo.GridDataRowInfo row, DevExpress.XtraGrid.Views.Grid.ViewInfo.RowDataDirtyKind kind, bool updateCells = true)
				{
						for (int index = 0; index < row.Cells.Count; index++)
						{
								DevExpress.XtraGrid.Views.Grid.ViewInfo.GridCellInfo cell = row.Cells[index];
								if (cell.ColumnInfo.Type == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridColumnInfoType.Column)
								{
										object value = View.GetRowCellValue(row.RowHandle, cell.Column);
										// This object inequality compares references, not Equals.
										// A changed cell resets its state and, unless the row is
										// being removed, loses its view info and any animation
										// registered for it.
										if (cell.CellValue != value)
										{
												cell.CellValue = value;
												cell.State = DevExpress.XtraGrid.Views.Base.GridRowCellState.Default;
												if (kind != DevExpress.XtraGrid.Views.Grid.ViewInfo.RowDataDirtyKind.RemoveObject)
												{
														if (cell.ViewInfo is DevExpress.Utils.Drawing.Animation.IAnimatedItem)
														{
																DevExpress.Utils.Drawing.Animation.XtraAnimator.RemoveObject(this, new DevExpress.XtraGrid.Views.Grid.ViewInfo.GridCellId(View, cell));
														}
														cell.ViewInfo = null;
												}
										}
								}
						}
				}
		}
}
