/*
 * Extends the flat view so that table-source declarations expand into nested tables of their
 * members, with expander, check-box and SQL type columns. The "ColumnPicker" feature gates the
 * extra leading columns, the indent and item picking. Constructor flags decide whether members can
 * be checked, whether tables start expanded with filtered children, and whether the main table
 * gets a group check box. The SQL type label is rebuilt together with the inherited labels on each
 * color update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository; //DeclarationType, IDeclaration, IComp...
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.SytaTor.ZalbeLia
{
	internal class HierarchicalView: FlatView
	{
		//supported features
		private readonly bool allowGroupCheckBox;
		/// <summary>
		/// True only when requested and the ColumnPicker feature is available.
		/// </summary>
		private readonly bool allowPickItems;
		/// <summary>
		/// When set, table rows start expanded and have their children filtered.
		/// </summary>
		private readonly bool activeTableMembers;

		private readonly TreeExpanderControl expanderControl;
		/// <summary>
		/// One instance serves both the CheckBoxColumn and the CheckBoxTable cells.
		/// </summary>
		private readonly TreeCheckBoxControl checkControl;
		private TreeLabelControl typeNameControl;

		public HierarchicalView(Font textFont, IDeclarationRenderer renderer, bool allowPickItems, bool activeTableMembers, bool allowGroupCheckBox)
			: base(textFont, renderer)
		{
			this.allowPickItems = allowPickItems && ServiceManager.Features.IsAvailable("ColumnPicker");
			this.activeTableMembers = activeTableMembers;
			this.allowGroupCheckBox = allowGroupCheckBox;

			expanderControl = new OrdinaryExpanderControl();
			checkControl = new TreeCheckBoxControl("TreeCheckBoxProperty", Keys.Space, Keys.Insert);
		}

		public void SetCheckboxBehaviour(bool checkOnSpace)
		{
			// Passing false sets the check key to Keys.None instead of Space.
			checkControl.CheckKey = checkOnSpace ? Keys.Space : Keys.None;
		}

		protected override void SpecifyColorSchema(SortedList<string, ColoredElement> textElements)
		{
			base.SpecifyColorSchema(textElements);

			// Type names use builtinTypeColor, and keep it when selected if selection coloring is
			// off.
			typeNameControl = new TreeLabelControl(builtinTypeColor, selectionDisabled ? builtinTypeColor : selectionForeColor, TextFont);
		}

		private bool IsTable(object item)
		{
			IDeclaration decl = item as IDeclaration;
			return decl != null && decl.IsTableSource();
		}

		private bool CanExpandControlMembers(object item)
		{
			IDeclaration decl = item as IDeclaration;
			// Bit test: an item qualifies if its type shares any bit with TableSourceMembers.
			return decl != null && ((decl.Type & DeclarationType.TableSourceMembers) != DeclarationType.None);
		}

		/// <summary>
		/// Each InsertColumn(0) pushes the earlier ones right, so the order becomes ExpanderColumn,
		/// then CheckBoxTable if allowed, then the base columns. Without ColumnPicker nothing is
		/// added.
		/// </summary>
		protected override void CreateAdditionalColumns(TreeTable table)
		{
			if (ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				base.CreateAdditionalColumns(table);

				if(allowGroupCheckBox)
				{
					table.InsertColumn(0, new TreeTableColumn("CheckBoxTable", ColumnSizeType.Absolute, 15) { IsSelectable = false, IsResizable = false });
				}

				table.InsertColumn(0, new TreeTableColumn("ExpanderColumn", ColumnSizeType.Absolute, 15) { IsSelectable = false, IsResizable = false });
			}
		}

		public override int GetTablesIndent()
		{
			// The indent does not depend on allowGroupCheckBox.
			if (!ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				return 15;
			}
			else
			{
				return 30;
			}
		}

		/// <summary>
		/// Only table sources get a nested table: an optional check-box column, then image, name
		/// (20 percent) and SQL type columns. Other items get null.
		/// </summary>
		public override TreeTable GetTableForItem(object item)
		{
			TreeTable table = null;
			if (IsTable(item) && table == null)
			{
				table = new TreeTable();
				if (allowPickItems)
				{
					table.AddColumn(new TreeTableColumn("CheckBoxColumn", ColumnSizeType.Absolute, 15) { IsSelectable = false, IsResizable = false });
				}

				table.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Auto) { LeftPadding = 1, RightPadding = 1, IsSelectable = false, IsResizable = false });
				table.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto) { MinWidth = new TreeTableColumnWidth(20), LeftPadding = 2, RightPadding = 2, Width = new TreeTableColumnWidth(20, WidthValueType.Percent) });
				table.AddColumn(new TreeTableColumn("SqlTypeColumn", ColumnSizeType.Sparse) { LeftPadding = 5, RightPadding = 5, IsResizable = false });
			}

			return table;
		}

		public override IList GetChildren(object item)
		{
			ICompositeDeclaration decl = item as ICompositeDeclaration;

			if (decl == null || !IsTable(decl))
			{
				return null;
			}

			// Returns only members matching the TableSourceMembers mask; the cast requires
			// GetMembers' result to implement IList.
			return (IList)decl.GetMembers(DeclarationType.TableSourceMembers);
		}

		/// <summary>
		/// Expander and group check box appear only on tables, and member check boxes only on items
		/// sharing a TableSourceMembers bit. Other columns go to the base view.
		/// </summary>
		public override TreeCellControl GetControl(object item, TreeTableColumn column)
		{
			switch (column.Name)
			{
				case ("ExpanderColumn"):
					if (IsTable(item))
					{
						return expanderControl;
					}
					else
					{
						return null;
					}
				case ("CheckBoxColumn"):
					if (CanExpandControlMembers(item))
					{
						return checkControl;
					}
					else
					{
						return null;
					}
				case ("CheckBoxTable"):
					if (IsTable(item))
					{
						return checkControl;
					}
					else
					{
						return null;
					}
				case ("SqlTypeColumn"):
					return typeNameControl;
				default:
					return base.GetControl(item, column);
			}
		}

		public override bool IsExpandedByDefault(object item)
		{
			if (activeTableMembers)
			{
				// With activeTableMembers set, tables start expanded; otherwise nothing does.
				return IsTable(item);
			}
			else
			{
				return base.IsExpandedByDefault(item);
			}
		}

		public override bool NeedFilterChildren(object item)
		{
			if (activeTableMembers)
			{
				return IsTable(item);
			}
			else
			{
				return base.NeedFilterChildren(item);
			}
		}

		public override T GetValue<T>(object item, TreeTableColumn column)
		{
			string s = column.Name;

			switch (s)
			{
				case "SqlTypeColumn":
					// Must be read as string; yields null when no type can be found.
					return (T)(object)GetSqlType(item);
				default:
					return base.GetValue<T>(item, column);
			}
		}
	}
}
