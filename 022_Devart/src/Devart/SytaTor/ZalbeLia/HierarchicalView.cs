/*
 * Extends the flat completion view so that table sources, as IServerTypesTree judges them, become
 * expandable rows. Each one gets a sub-table listing its table-source members with their SQL
 * types. With the ColumnPicker feature, the main table gets an expander column and optionally a
 * group check-box column in front. The sub-table gets a member check-box column when items may be
 * picked. Whether table sources start expanded and filter their children depends on the
 * activeTableMembers flag and on SetShowAllChildren.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia {
    internal class HierarchicalView: FlatView {
        private const string expandColumn = "ExpanderColumn";
        private const string checkBoxTableColumn = "CheckBoxTable";
        private const string filterColumn = "CheckBoxColumn";
        private const string sqlTypeColumn = "SqlTypeColumn";

        /// <summary>
        /// Scaled width shared by the expander, group check-box and member check-box columns.
        /// </summary>
        int expanderColumnWidth;
        private bool allowGroupCheckBox;
        private bool allowFilterColumn;
        private bool showActiveTableMembers;
        private TreeExpanderControl expanderControl;
        private TreeCheckBoxControl checkBoxControl;
        private TreeLabelControl dataTypeFlatJoinControl;
        private IServerTypesTree serverTypesTree;
        /// <summary>
        /// The base class keeps its container private, so this class stores its own copy for
        /// SpecifyColorSchema.
        /// </summary>
        private IIocContainer container;

        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HierarchicalView(IIocContainer container, Font textFont, bool allowPickItems, bool activeTableMembers, bool allowGroupCheckBox)
            : base(container, textFont) {
            expanderColumnWidth = WinUtils.Scale(15);
            // The member check-box column needs both the caller's permission and the ColumnPicker
            // feature.
            allowFilterColumn = allowPickItems && ServiceManager.Features.IsAvailable("ColumnPicker");
            showActiveTableMembers = activeTableMembers;
            this.allowGroupCheckBox = allowGroupCheckBox;
            expanderControl = new OrdinaryExpanderControl();
            // One check-box control serves both the group column and the member column. Space and
            // Insert are passed to it here, and SetCheckboxBehaviour can later clear the check
            // key.
            checkBoxControl = new TreeCheckBoxControl("TreeCheckBoxProperty", Keys.Space, Keys.Insert);
            serverTypesTree = container.Resolve<IServerTypesTree>();
            this.container = container;
        }

        // Set while nothing is typed (or whitespace commits): a table source's children are then all shown, not filtered.
        private bool showAllChildren;

        public void SetShowAllChildren(bool value) {
            showAllChildren = value;
        }

        /// <summary>
        /// With checkOnSpace false the CheckKey becomes Keys.None, so Space no longer checks; the
        /// other key given in the constructor is left as it is.
        /// </summary>
        public void SetCheckboxBehaviour(bool checkOnSpace) {
            checkBoxControl.CheckKey = checkOnSpace ? Keys.Space : Keys.None;
        }

        /// <summary>
        /// Calls the base first so the shared colors and selection flag are current, then builds
        /// the sqlType column's control in the built-in type color. It reads this.container, which
        /// is set only at the end of the constructor, so UpdateColorSchema must not run before
        /// then.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void SpecifyColorSchema(SortedList<string, ColoredElement> textElements) {
            base.SpecifyColorSchema(textElements);
            ICodeFormatter formatter = container.Resolve<ICodeFormatter>();
            dataTypeFlatJoinControl = new TreeLabelControl(builtinTypeColor, selectionDisabled ? builtinTypeColor : selectionForeColor, TextFont, formatter, "TextCase_DataType");
        }

        private bool IsTableSource(object item) {
          IDeclaration decl = item as IDeclaration;
          return decl != null && serverTypesTree.IsTableSource(decl);
        }

        /// <summary>
        /// Unlike the base class's type checks, this tests mask bits, so any type sharing a bit
        /// with TableSourceMembers counts.
        /// </summary>
        private bool IsTableMember(object item) {
            IDeclaration compDecl = item as IDeclaration;
            return compDecl != null && (compDecl.Type & DeclarationType.TableSourceMembers) != DeclarationType.None;
        }

        /// <summary>
        /// Both columns are inserted at index 0, the check-box one first, so the final order is
        /// expander, group check box, image, name, parent name. Without ColumnPicker the table
        /// keeps only the base three columns.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CreateAdditionalColumns(TreeTable table) {
            if (ServiceManager.Features.IsAvailable("ColumnPicker")) {
                base.CreateAdditionalColumns(table);
                if (allowGroupCheckBox) {
                    table.InsertColumn(0, new TreeTableColumn(checkBoxTableColumn, ColumnSizeType.Absolute, expanderColumnWidth){
                        IsSelectable = false,
                        IsResizable = false
                    });
                }
                table.InsertColumn(0, new TreeTableColumn(expandColumn, ColumnSizeType.Absolute, expanderColumnWidth){
                    IsSelectable = false,
                    IsResizable = false
                });
            }
        }

        /// <summary>
        /// Sub-tables are indented by a scaled 30 with ColumnPicker and by a scaled 15 without it.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetTablesIndent() {
            return ServiceManager.Features.IsAvailable("ColumnPicker") ? WinUtils.Scale(30) : WinUtils.Scale(15);
        }

        /// <summary>
        /// Only table sources get a sub-table: an optional member check-box column, then image,
        /// name (auto width, 20 percent) and SQL type columns. The image and name columns reuse the
        /// base names, so the base GetControl and GetValue serve them.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override TreeTable GetTableForItem(object item) {
            TreeTable subtable = null;
            if (IsTableSource(item) && subtable == null) {
                subtable = new TreeTable();
                if (allowFilterColumn) {
                    subtable.AddColumn(new TreeTableColumn(filterColumn, ColumnSizeType.Absolute, expanderColumnWidth){
                        IsSelectable = false,
                        IsResizable = false
                    });
                }
                int indent = WinUtils.Scale(1);
                subtable.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Auto){
                    LeftPadding = indent,
                    RightPadding = indent,
                    IsSelectable = false,
                    IsResizable = false
                });

                indent = WinUtils.Scale(2);
                subtable.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto){
                    MinWidth = new TreeTableColumnWidth(WinUtils.Scale(20)),
                    LeftPadding = indent,
                    RightPadding = indent,
                    Width = new TreeTableColumnWidth(20, WidthValueType.Percent)
                });

                indent = WinUtils.Scale(5);
                subtable.AddColumn(new TreeTableColumn(sqlTypeColumn, ColumnSizeType.Sparse){
                    LeftPadding = indent,
                    RightPadding = indent,
                    IsResizable = false
                });
            }
            return subtable;
        }

        /// <summary>
        /// Children are the composite's members whose type matches the TableSourceMembers mask.
        /// Items that are not composite table sources have none.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IList GetChildren(object item) {
            ICompositeDeclaration declaration = item as ICompositeDeclaration;
            if (declaration == null || !IsTableSource(declaration)) {
                return null;
            } else {
                return (IList)declaration.Members.GetMembersByMask(DeclarationType.TableSourceMembers);
            }
        }

        /// <summary>
        /// Check-box and expander controls appear only on the matching kind of row: table members
        /// for the filter column, and table sources for the expander and group columns. Other rows
        /// get null.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override TreeCellControl GetControl(object item, TreeTableColumn column) {
            switch (column.Name) {
                case filterColumn:
                    if (!IsTableMember(item)) {
                        return null;
                    }
                    return checkBoxControl;
                case expandColumn:
                    if (!IsTableSource(item)) {
                        return null;
                    }
                    return expanderControl;
                case checkBoxTableColumn:
                    if (!IsTableSource(item)) {
                        return null;
                    }
                    return checkBoxControl;
                case sqlTypeColumn:
                    return dataTypeFlatJoinControl;
                default:
                    return base.GetControl(item, column);
            }
        }

        /// <summary>
        /// Table sources start expanded only when the view was created to show active table
        /// members.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsExpandedByDefault(object item) {
            if (!showActiveTableMembers) {
                return base.IsExpandedByDefault(item);
            }
            return IsTableSource(item);
        }

        /// <summary>
        /// A table source's children are filtered only while active table members are shown and
        /// showAllChildren is off; otherwise the base answer, false, applies.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedFilterChildren(object item) {
            if (!showActiveTableMembers || showAllChildren) {
                return base.NeedFilterChildren(item);
            }
            return IsTableSource(item);
        }

        /// <summary>
        /// The sqlType column shows GetSqlType's text, which falls back to a resolved reference's
        /// target; all other columns use the base values.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override T GetValue<T>(object item, TreeTableColumn column) {
            switch (column.Name) {
                case sqlTypeColumn:
                    return (T)(object)GetSqlType(item);
                default:
                    return base.GetValue<T>(item, column);
            }
        }
    }
}
