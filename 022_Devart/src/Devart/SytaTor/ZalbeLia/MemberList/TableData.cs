/*
 * Extends the default table data so declarations with properties become expandable parents with a
 * nested table of their own. Extra expander and check-box columns are added only when the
 * ColumnPicker feature is available. Constructor flags decide whether child check boxes are shown,
 * whether parents start expanded and filter their children, and whether the main table gets a
 * parent check-box column.
 */
using Devart.Shell;
using DevExpress.Utils.DPI;
using System;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	internal class TableData : DefaultTableData
	{
		private readonly bool showChecksColumn;
		private readonly bool showExpandedStateColumn;
		private readonly bool lockedChildrenExpanded;
		private readonly ExpanderColumn expanderColumn;
		private readonly CheckColumn checkColumn;

		public TableData(IIocContainer container, Font font, bool showChecksColumn, bool showExpandedStateColumn, bool lockedChildrenExpanded, Func<ScaleHelper> scaler)
			: base(container, font, scaler)
		{
			// Child check boxes need both the caller's request and the ColumnPicker feature.
			this.showChecksColumn = showChecksColumn && ServiceManager.Features.IsAvailable("ColumnPicker");
			this.lockedChildrenExpanded = lockedChildrenExpanded;
			this.showExpandedStateColumn = showExpandedStateColumn;
			expanderColumn = new TreeExpanderColumn();
			checkColumn = new CheckColumn();
		}

		public IZalbeLiaEnvironmentDescriptor Environment { get; set; }

		/// <summary>
		/// The indent is one scaled 16-pixel width, or two when ColumnPicker is available. Example:
		/// if 16 scales to 24, the indent is 24 or 48.
		/// </summary>
		public override int GetTablesIndent()
		{
			if (!ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				return ScaleHelper.ScaleHorizontal(16);
			}
			return ScaleHelper.ScaleHorizontal(16) * 2;
		}
		/// <summary>
		/// Only parents get a nested table: an optional check-box column, then image, name capped
		/// at 20 percent, and SQL type. It has no parent-schema column.
		/// </summary>
		public override TableDefinition GetTableForItem(ICompletionItem item)
		{
			if (!IsParent(item))
			{
				return null;
			}
			var table = new TableDefinition();
			if (showChecksColumn)
			{
				var checkBoxColumn = new WidthDefinition("CheckBoxColumn", ColumnType.Fixed, ScaleHelper.ScaleHorizontal(16))
				{
					Selectable = false,
					PaintScaledHorizontalMargin = false,
					IsDominant = true,
				};
				table.AddColumn(checkBoxColumn);
			}

			int scaledMargin = ScaleHelper.ScaleHorizontal(1);
			var imageColumn = new WidthDefinition("ImageColumn", ColumnType.Fixed, ScaleHelper.ScaleHorizontal(16))
			{
				ScaledHorizontalMargin = scaledMargin,
				RightHorizontalMargin = scaledMargin,
				Selectable = false,
				PaintScaledHorizontalMargin = false,
			};
			table.AddColumn(imageColumn);

			scaledMargin = ScaleHelper.ScaleHorizontal(2);
			var mainColumn = new WidthDefinition("NameColumn", ColumnType.Default)
			{
				MinWidthDef = new AutoWidthDef(ScaleHelper.ScaleHorizontal(20)),
				ScaledHorizontalMargin = scaledMargin,
				RightHorizontalMargin = scaledMargin,
				MaxWidthDef = new AutoWidthDef(20, WidthUnit.Percent),
			};
			table.AddColumn(mainColumn);

			scaledMargin = ScaleHelper.ScaleHorizontal(5);
			var mainColumn2 = new WidthDefinition("SqlTypeColumn", ColumnType.Extended)
			{
				ScaledHorizontalMargin = scaledMargin,
				RightHorizontalMargin = scaledMargin,
				PaintScaledHorizontalMargin = false,
			};
			table.AddColumn(mainColumn2);
			return table;
		}

		public override bool CanExpand(ICompletionItem item)
		{
			return IsParent(item);
		}

		/// <summary>
		/// The expander and the parent check box appear only on parent rows, and the child check
		/// box only on rows that show an SQL type; all other columns use the base renderers.
		/// </summary>
		public override TableControlElement GetControl(ICompletionItem item, WidthDefinition cell)
		{
			switch (cell.Name)
			{
				case "ExpanderColumn":
					return IsParent(item) ? expanderColumn : null;
				case "CheckBoxColumn":
					return ShowSqlType(item) ? checkColumn : null;
				case "CheckBoxTable":
					return IsParent(item) ? checkColumn : null;
				default:
					return base.GetControl(item, cell);
			}
		}

		/// <summary>
		/// When the expanded-state flag is off, rows keep the base default of collapsed and
		/// unfiltered; otherwise every parent starts expanded and filters its children.
		/// </summary>
		public override bool IsExpandedByDefault(ICompletionItem item)
		{
			if (!showExpandedStateColumn)
			{
				return base.IsExpandedByDefault(item);
			}
			return IsParent(item);
		}

		public override bool NeedFilterChildren(ICompletionItem item)
		{
			if (!showExpandedStateColumn)
			{
				return base.NeedFilterChildren(item);
			}
			return IsParent(item);
		}

		/// <summary>
		/// Both columns are inserted at index 0, the expander last, so the main table reads
		/// expander, parent check box (only with lockedChildrenExpanded), image, name, SQL type,
		/// parent name.
		/// </summary>
		protected override void CreateAdditionalColumns(TableDefinition part)
		{
			if (ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				base.CreateAdditionalColumns(part);
				if (lockedChildrenExpanded)
				{
					var checkBoxTable = new WidthDefinition("CheckBoxTable", ColumnType.Fixed, ScaleHelper.ScaleHorizontal(16))
					{
						Selectable = false,
						PaintScaledHorizontalMargin = false,
						IsDominant = false,
					};
					part.InsertColumn(0, checkBoxTable);
				}
				var expanderTable = new WidthDefinition("ExpanderColumn", ColumnType.Fixed, ScaleHelper.ScaleHorizontal(16))
				{
					Selectable = false,
					PaintScaledHorizontalMargin = false,
				};
				part.InsertColumn(0, expanderTable);
			}
		}

		/// <summary>
		/// The SQL type renderer is offered for every item, though the SQL type value itself is
		/// still null for anything that is not a declaration.
		/// </summary>
		protected override bool CanShowSqlTypeColumn(ICompletionItem item)
		{
			return true;
		}
		/// <summary>
		/// A parent is a declaration that has properties; every expand, nested-table and parent
		/// check-box decision in this class uses this test.
		/// </summary>
		private bool IsParent(ICompletionItem item)
		{
			return item is ProxyDeclaration declaration && declaration.HasProperties;
		}
	}
}
