/*
 * Extends the member list columns for a dockable list in which table items expand into their
 * columns. Main rows can get an expander and a table check box at the front, and each table's
 * child rows get their own table with an optional check box, image, name and SQL type. The check
 * box and expander columns appear only when the ColumnPicker feature is available, and whether
 * tables start expanded follows the expandTables flag.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.Shell;
using DevExpress.Utils.DPI;

namespace gp
{
	internal class MemberListColumnModelDockable : MemberListColumnModel
	{
		// Fields

		private readonly bool showTableCheckBoxes;

		private readonly bool showColumnCheckBoxes;

		private readonly bool expandTables;

		private readonly pao expanderControl;

		private readonly QaG checkBoxControl;

		// Methods

		public MemberListColumnModelDockable(IIocContainer a, Font c, bool e, bool f, bool g, Func<ScaleHelper> i)
			: base(a, c, i)
		{
			// Column check boxes need both the caller's flag and the ColumnPicker feature.
			showColumnCheckBoxes = e && ServiceManager.Features.IsAvailable("ColumnPicker");
			expandTables = f;
			showTableCheckBoxes = g;
			expanderControl = new EaR();
			checkBoxControl = new QaG();
		}

		public IZalbeLiaEnvironmentDescriptor EnvironmentDescriptor { get; set; }

		public override int GetTablesIndent()
		{
			// The indent is one 16-pixel scaled slot, or two when ColumnPicker adds the expander
			// and check box columns; if ScaleHorizontal(16) is 16, that gives 16 or 32.
			if (!ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				return Scale.ScaleHorizontal(16);
			}
			return Scale.ScaleHorizontal(16) * 2;
		}

		public override Oau GetTableForItem(ICompletionItem a)
		{
			// Only table declarations get a child table; other items return null.
			if (!IsTable(a))
			{
				return null;
			}
			Oau table = new Oau();
			if (showColumnCheckBoxes)
			{
				anN checkBoxColumn = new anN("CheckBoxColumn", Tnr.hsr, Scale.ScaleHorizontal(16));
				checkBoxColumn.Snn(false);
				checkBoxColumn.unv(false);
				checkBoxColumn.wnB(true);
				table.qaq(checkBoxColumn);
			}
			int num = Scale.ScaleHorizontal(1);
			anN imageColumn = new anN("ImageColumn", Tnr.hsr, Scale.ScaleHorizontal(16));
			imageColumn.VnK(num);
			imageColumn.gnq(num);
			imageColumn.Snn(false);
			imageColumn.unv(false);
			table.qaq(imageColumn);
			num = Scale.ScaleHorizontal(2);
			anN nameColumn = new anN("NameColumn", Tnr.EsC);
			nameColumn.snd(new tnZ(Scale.ScaleHorizontal(20)));
			nameColumn.VnK(num);
			nameColumn.gnq(num);
			nameColumn.vno(new tnZ(20, JnC.rnG));
			table.qaq(nameColumn);
			num = Scale.ScaleHorizontal(5);
			anN sqlTypeColumn = new anN("SqlTypeColumn", Tnr.AutoSize);
			sqlTypeColumn.VnK(num);
			sqlTypeColumn.gnq(num);
			sqlTypeColumn.unv(false);
			table.qaq(sqlTypeColumn);
			return table;
		}

		public override bool CanExpand(ICompletionItem a)
		{
			return IsTable(a);
		}

		public override Gab GetControl(ICompletionItem a, anN c)
		{
			switch (c.Name)
			{
				case "ExpanderColumn":
					return IsTable(a) ? expanderControl : null;
				case "CheckBoxColumn":
					// Column check boxes go only to items that have an SQL type, such as
					// variables, while tables get the table check box.
					return HasSqlType(a) ? checkBoxControl : null;
				case "CheckBoxTable":
					return IsTable(a) ? checkBoxControl : null;
				default:
					return base.GetControl(a, c);
			}
		}

		public override bool IsExpandedByDefault(ICompletionItem a)
		{
			// Without expandTables the base answer, false, is used; with it every table starts
			// expanded.
			if (!expandTables)
			{
				return base.IsExpandedByDefault(a);
			}
			return IsTable(a);
		}

		public override bool NeedFilterChildren(ICompletionItem a)
		{
			if (!expandTables)
			{
				return base.NeedFilterChildren(a);
			}
			return IsTable(a);
		}

		protected override void CreateAdditionalColumns(Oau table)
		{
			if (ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				base.CreateAdditionalColumns(table);
				if (showTableCheckBoxes)
				{
					anN checkBoxTable = new anN("CheckBoxTable", Tnr.hsr, Scale.ScaleHorizontal(16));
					checkBoxTable.Snn(false);
					checkBoxTable.unv(false);
					checkBoxTable.wnB(false);
					// Both columns are inserted at index 0, so the expander added next ends up
					// first and the table check box second, ahead of the image column.
					table.Jax(0, checkBoxTable);
				}
				anN expanderColumn = new anN("ExpanderColumn", Tnr.hsr, Scale.ScaleHorizontal(16));
				expanderColumn.Snn(false);
				expanderColumn.unv(false);
				table.Jax(0, expanderColumn);
			}
		}

		protected override bool CanShowSqlTypeColumn(ICompletionItem a)
		{
			// Every item gets the SQL type control here, though GetValue still returns null type
			// text for items that are not Fsb declarations.
			return true;
		}

		private bool IsTable(ICompletionItem a)
		{
			Fsb declaration = a as Fsb;
			return declaration != null && declaration.IsT();
		}
	}
}
