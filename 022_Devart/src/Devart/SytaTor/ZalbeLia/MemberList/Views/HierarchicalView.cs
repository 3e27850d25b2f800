/*
 * Extends the flat view so that table-source declarations can expand into a nested table of their
 * members. When the ColumnPicker feature is available, the main table gains an expander column in
 * front, and optionally a group check box column. GetTableForItem lays out the child table, and
 * GetChildren fetches its rows through IDeclarationMembersProvider. GetControl and GetValue handle
 * the extra column names and pass every other column to FlatView. The SQL type label control is
 * rebuilt together with the base controls whenever the color schema changes.
 */
using System.Drawing;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia.MemberList.Views
{
    internal class HierarchicalView : FlatView
    {
        /// <summary>
        /// This scaled size serves as the width of the check box columns and of the expander
        /// column.
        /// </summary>
        private readonly int _checkBoxHeight;
        private readonly bool _allowGroupCheckBox;
        private readonly bool _allowPickItems;
        private readonly bool _activeTableMembers;
        private TreeLabelControl _sqlTypeControl;
        private readonly TreeExpanderControl _treeExpanderControl;
        private readonly TreeCheckBoxControl _treeCheckBoxControl;
        private readonly IDeclarationMembersProvider _declarationMembersProvider;

        public HierarchicalView(IIocContainer container, Font textFont, bool allowPickItems, bool activeTableMembers, bool allowGroupCheckBox)
            : base(container, textFont)
        {
            _checkBoxHeight = WinUtils.Scale(15);
            this.container = container;
            // Picking items needs both the caller's flag and the ColumnPicker feature. This means
            // check boxes never appear in child tables while the feature is off.
            _allowPickItems = allowPickItems && ServiceManager.Features.IsAvailable("ColumnPicker");
            _activeTableMembers = activeTableMembers;
            _allowGroupCheckBox = allowGroupCheckBox;
            _treeExpanderControl = new OrdinaryExpanderControl();
            _treeCheckBoxControl = new TreeCheckBoxControl();
            _declarationMembersProvider = container.Resolve<IDeclarationMembersProvider>();
        }

        /// <summary>
        /// The child table indent is 15 scaled pixels without the ColumnPicker feature and 30 with
        /// it.
        /// </summary>
        public override int GetTablesIndent()
        {
            if (!ServiceManager.Features.IsAvailable("ColumnPicker"))
                return WinUtils.Scale(15);

            return WinUtils.Scale(30);
        }

        /// <summary>
        /// Items that are not table sources get null, so they have no nested table. For a table
        /// source, the child table holds an optional check box column first, then image, name (20
        /// percent) and SQL type columns.
        /// </summary>
        public override TreeTable GetTableForItem(ICompletionItem item)
        {
            if (!IsTableSource(item))
                return null;

            TreeTable table = new TreeTable();

            if (_allowPickItems)
            {
                table.AddColumn(new TreeTableColumn("CheckBoxColumn", ColumnSizeType.Absolute, _checkBoxHeight)
                {
                    IsSelectable = false,
                    IsResizable = false,
                    SkipWhenEmpty = true,
                });
            }

            int padding = WinUtils.Scale(1);
            table.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Absolute, WinUtils.Scale(16))
            {
                LeftPadding = padding,
                RightPadding = padding,
                IsSelectable = false,
                IsResizable = false,
            });

            padding = WinUtils.Scale(2);
            table.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto)
            {
                MinWidth = new TreeTableColumnWidth(WinUtils.Scale(20)),
                LeftPadding = padding,
                RightPadding = padding,
                Width = new TreeTableColumnWidth(20, WidthValueType.Percent)
            });

            padding = WinUtils.Scale(5);
            table.AddColumn(new TreeTableColumn("SqlTypeColumn", ColumnSizeType.Sparse)
            {
                LeftPadding = padding,
                RightPadding = padding,
                IsResizable = false,
            });

            return table;
        }

        /// <summary>
        /// The pattern variable is bound before IsTableSource runs, and members are fetched by the
        /// declaration's path, restricted to DeclarationType.TableSourceMembers.
        /// </summary>
        public override DeclarationModelListResult GetChildren(ICompletionItem item)
        {
            if (!(item is DeclarationCompletionItem declaration) || !IsTableSource(item))
                return null;

            return _declarationMembersProvider.GetMembers(declaration.Path, DeclarationType.TableSourceMembers);
        }

        /// <summary>
        /// Each extra column shows a control only for the matching kind of item. Member rows get a
        /// check box in the child table's "CheckBoxColumn", and table sources get the same shared
        /// check box control in the main table's "CheckBoxTable".
        /// </summary>
        public override TreeCellControl GetControl(ICompletionItem item, TreeTableColumn column)
        {
            switch (column.Name)
            {
                case "ExpanderColumn":
                    if (!IsTableSource(item)) return null;
                    return _treeExpanderControl;
                case "CheckBoxColumn":
                    if (!IsTableSourceMember(item)) return null;
                    return _treeCheckBoxControl;
                case "CheckBoxTable":
                    if (!IsTableSource(item)) return null;
                    return _treeCheckBoxControl;
                case "SqlTypeColumn":
                    // This stays null until SpecifyColorSchema has run at least once.
                    return _sqlTypeControl;
            }

            return base.GetControl(item, column);
        }

        /// <summary>
        /// With activeTableMembers set, table sources start expanded, and NeedFilterChildren also
        /// returns true for them. Otherwise both fall back to FlatView's false.
        /// </summary>
        public override bool IsExpandedByDefault(ICompletionItem item)
        {
            return !_activeTableMembers ? base.IsExpandedByDefault(item) : IsTableSource(item);
        }

        public override bool NeedFilterChildren(ICompletionItem item)
        {
            return !_activeTableMembers ? base.NeedFilterChildren(item) : IsTableSource(item);
        }

        public override T GetValue<T>(ICompletionItem item, TreeTableColumn column)
        {
            switch (column.Name)
            {
                case "SqlTypeColumn":
                    return (T)(object)GetSqlType(item);
            }

            return base.GetValue<T>(item, column);
        }

        /// <summary>
        /// Both inserts go to index 0, so the final order is ExpanderColumn, then CheckBoxTable if
        /// allowed, then image, name and parent name. Without the feature the main table keeps
        /// FlatView's three columns.
        /// </summary>
        protected override void CreateAdditionalColumns(TreeTable table)
        {
            if (ServiceManager.Features.IsAvailable("ColumnPicker"))
            {
                base.CreateAdditionalColumns(table);

                if (_allowGroupCheckBox)
                {
                    table.InsertColumn(0, new TreeTableColumn("CheckBoxTable", ColumnSizeType.Absolute, _checkBoxHeight)
                    {
                        IsSelectable = false,
                        IsResizable = false,
                        SkipWhenEmpty = true
                    });
                }

                table.InsertColumn(0, new TreeTableColumn("ExpanderColumn", ColumnSizeType.Absolute, _checkBoxHeight)
                {
                    IsSelectable = false,
                    IsResizable = false,
                });
            }
        }

        protected override void SpecifyColorSchema(SortedList<string, ColoredElement> textElements)
        {
            base.SpecifyColorSchema(textElements);

            // When selection is disabled, selected rows keep the built-in type color for their SQL
            // type text instead of switching to selectionForeColor.
            Color textColor = IsSelectionDisabled ? builtinTypeColor : selectionForeColor;
            _sqlTypeControl = new TreeLabelControl(builtinTypeColor, textColor, TextFont, container.Resolve<ICodeFormatter>(), "TextCase_DataType");
        }

        /// <summary>
        /// True only for DeclarationCompletionItem instances flagged as table sources. Every other
        /// item type gives false.
        /// </summary>
        private bool IsTableSource(ICompletionItem item)
        {
            return (item is DeclarationCompletionItem)
                && ((DeclarationCompletionItem)item).IsTableSource;
        }

        private bool IsTableSourceMember(ICompletionItem item)
        {
            return (item is DeclarationCompletionItem)
                && ((DeclarationCompletionItem)item).IsTableSourceMember;
        }
    }
}
