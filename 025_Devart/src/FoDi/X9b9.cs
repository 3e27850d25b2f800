/*
 * Extends the G9v2 table so that a table source, as judged by IServerTypesTree, can expand into a
 * nested table of its members with optional check boxes. When the "ColumnPicker" feature is
 * available, m9Ff puts an expander column, and optionally a table check-box column, in front of
 * the base columns. n9Fp builds the child table for a table source, and f9FE returns the rows for
 * it. x9FI and u9FY serve the extra columns and pass every other column to the base class. i9F6
 * adds a SQL type renderer after the base renderers are rebuilt.
 */
namespace FoDi
{
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.ZalbeLia;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;

	internal class X9b9 : G9v2
	{
		/// <summary>
		/// Scaled width shared by the expander and check-box columns.
		/// </summary>
		private int smallColumnWidth;

		private bool showTableCheckBox;

		private bool showColumnCheckBoxes;

		private bool expandTableSources;

		private coMD expanderRenderer;

		private koMg checkBoxRenderer;

		private HoMa sqlTypeRenderer;

		private IServerTypesTree serverTypesTree;

		private IIocContainer container;

		public X9b9(IIocContainer container, Font font, bool columnCheckBoxes, bool expandTableSources, bool tableCheckBox) : base(container, font)
		{
			this.smallColumnWidth = WinUtils.Scale(15);
			// Member check boxes need both the constructor flag and the "ColumnPicker" feature.
			this.showColumnCheckBoxes = (columnCheckBoxes && ServiceManager.Features.IsAvailable("ColumnPicker"));
			this.expandTableSources = expandTableSources;
			this.showTableCheckBox = tableCheckBox;
			this.expanderRenderer = new YoMS();
			this.checkBoxRenderer = new koMg("TreeCheckBoxProperty", System.Windows.Forms.Keys.Space, System.Windows.Forms.Keys.Insert);
			this.serverTypesTree = Devart.Shell.IocContainerExtentions.Resolve<IServerTypesTree>(container, new object[0]);
			this.container = container;
		}

		public void O9bp(bool useSpace)
		{
			// Passes Space, or Keys.None, to the check-box renderer's voMA.
			this.checkBoxRenderer.voMA(useSpace ? System.Windows.Forms.Keys.Space : System.Windows.Forms.Keys.None);
		}

		protected override void i9F6(SortedList<string, ColoredElement> colors)
		{
			base.i9F6(colors);
			ICodeFormatter formatter = Devart.Shell.IocContainerExtentions.Resolve<ICodeFormatter>(this.container, new object[0]);
			// Follows the base rule for the second color: the DataType color itself when M9vd is
			// set, otherwise the selected-line color. The font is read through x9vM.
			this.sqlTypeRenderer = new HoMa(this.e9vf, this.M9vd ? this.e9vf : this.M9vB, this.x9vM(), formatter, "TextCase_DataType");
		}

		private bool IsTableSource(object item)
		{
			IDeclaration declaration;
			return (declaration = (item as IDeclaration)) != null && this.serverTypesTree.IsTableSource(declaration);
		}

		private bool IsTableSourceMember(object item)
		{
			IDeclaration declaration;
			// True when the declaration type shares any bit with TableSourceMembers.
			return (declaration = (item as IDeclaration)) != null && (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None;
		}

		protected override void m9Ff(TreeTable table)
		{
			// Without the "ColumnPicker" feature, no extra columns are added.
			if (ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				base.m9Ff(table);
				if (this.showTableCheckBox)
				{
					table.InsertColumn(0, new TreeTableColumn("CheckBoxTable", ColumnSizeType.Absolute, this.smallColumnWidth)
					{
						IsSelectable = false,
						IsResizable = false
					});
				}
				// Both columns are inserted at index 0, so the expander ends up first and the
				// table check box second, ahead of the image column.
				table.InsertColumn(0, new TreeTableColumn("ExpanderColumn", ColumnSizeType.Absolute, this.smallColumnWidth)
				{
					IsSelectable = false,
					IsResizable = false
				});
			}
		}

		public override int V9Fk()
		{
			// The width grows from 15 to 30 scaled units when the feature adds the extra columns.
			if (!ServiceManager.Features.IsAvailable("ColumnPicker"))
			{
				return WinUtils.Scale(15);
			}
			return WinUtils.Scale(30);
		}

		public override TreeTable n9Fp(object item)
		{
			TreeTable treeTable = null;
			// Items that are not table sources get null, meaning no child table. The child table
			// has a SqlTypeColumn in place of the parent-name column, and its name column is 20
			// percent wide instead of 40.
			if (this.IsTableSource(item) && treeTable == null)
			{
				treeTable = new TreeTable();
				if (this.showColumnCheckBoxes)
				{
					treeTable.AddColumn(new TreeTableColumn("CheckBoxColumn", ColumnSizeType.Absolute, this.smallColumnWidth)
					{
						IsSelectable = false,
						IsResizable = false
					});
				}
				int value = WinUtils.Scale(1);
				treeTable.AddColumn(new TreeTableColumn("ImageColumn", ColumnSizeType.Auto)
				{
					LeftPadding = value,
					RightPadding = value,
					IsSelectable = false,
					IsResizable = false
				});
				value = WinUtils.Scale(2);
				treeTable.AddColumn(new TreeTableColumn("NameColumn", ColumnSizeType.Auto)
				{
					MinWidth = new TreeTableColumnWidth(WinUtils.Scale(20)),
					LeftPadding = value,
					RightPadding = value,
					Width = new TreeTableColumnWidth(20, WidthValueType.Percent)
				});
				value = WinUtils.Scale(5);
				treeTable.AddColumn(new TreeTableColumn("SqlTypeColumn", ColumnSizeType.Sparse)
				{
					LeftPadding = value,
					RightPadding = value,
					IsResizable = false
				});
			}
			return treeTable;
		}

		public override IList f9FE(object item)
		{
			ICompositeDeclaration compositeDeclaration;
			if ((compositeDeclaration = (item as ICompositeDeclaration)) == null || !this.IsTableSource(compositeDeclaration))
			{
				return null;
			}
			// Returns only the members whose type matches TableSourceMembers. Non-composite items
			// and items that are not table sources get null.
			return DeclarationExtensions.GetMembers(compositeDeclaration, DeclarationType.TableSourceMembers, null, null, null);
		}

		public override foMn x9FI(object item, TreeTableColumn column)
		{
			switch (column.Name)
			{
			case "ExpanderColumn":
				if (!this.IsTableSource(item))
				{
					return null;
				}
				return this.expanderRenderer;
			// Member rows get a check box in the child table's column, and table sources get one
			// in the top-level "CheckBoxTable" column. Other items get no renderer there.
			case "CheckBoxColumn":
				if (this.IsTableSourceMember(item))
				{
					return this.checkBoxRenderer;
				}
				return null;
			case "CheckBoxTable":
				if (this.IsTableSource(item))
				{
					return this.checkBoxRenderer;
				}
				return null;
			case "SqlTypeColumn":
				return this.sqlTypeRenderer;
			default:
				return base.x9FI(item, column);
			}
		}

		public override bool C9Fn(object item)
		{
			// When expandTableSources is off, both this and n9Fi fall back to the base result,
			// which is false. When it is on, they are true exactly for table sources.
			if (!this.expandTableSources)
			{
				return base.C9Fn(item);
			}
			return this.IsTableSource(item);
		}

		public override bool n9Fi(object item)
		{
			if (!this.expandTableSources)
			{
				return base.n9Fi(item);
			}
			return this.IsTableSource(item);
		}

		public override T u9FY<T>(object item, TreeTableColumn column)
		{
			// SqlTypeColumn shows the type string from h9ve, which may be null.
			if (column.Name != "SqlTypeColumn")
			{
				return base.u9FY<T>(item, column);
			}
			return (T)((object)this.h9ve(item));
		}
	}
}
