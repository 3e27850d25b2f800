/*
 * Extends the completion list provider so that declaration items can expand into a child table of
 * their members, with optional check boxes and an SQL type column. Whether an item can expand or
 * be checked comes from the Enn2 item itself. GetChildren fetches members through the resolved
 * IDeclarationMembersProvider, using the environment set by SetEnvironment. The extra main-table
 * columns appear only when the ColumnPicker feature is available. The child-table check box column
 * needs both that feature and the constructor flag. GetControl and GetValue handle the column
 * names added here and fall back to the base for all others.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Ind8
{
    internal class ExpandableCompletionListTableProvider : CompletionListTableProvider
    {
        /// <summary>
        /// 15 scaled pixels, used as the width of the check box, table check box and expander
        /// columns.
        /// </summary>
        private readonly int checkBoxWidth;

        private readonly bool hasTableCheckBox;

        private readonly bool showCheckBoxColumn;

        private readonly bool expandChildren;

        private readonly XnEx expanderControl;

        /// <summary>
        /// Rebuilt in SpecifyColorSchema along with the base text controls, so it stays null until
        /// colours are first updated.
        /// </summary>
        private fnEi sqlTypeControl;

        /// <summary>
        /// A single instance serves every row in both CheckBoxColumn and CheckBoxTable.
        /// </summary>
        private readonly Gnsz checkBoxControl;

        private readonly IDeclarationMembersProvider membersProvider;

        private IZalbeLiaEnvironmentDescriptor environment;

        public IZalbeLiaEnvironmentDescriptor GetEnvironment()
        {
            return environment;
        }

        public void SetEnvironment(IZalbeLiaEnvironmentDescriptor value)
        {
            environment = value;
        }

        public ExpandableCompletionListTableProvider(IIocContainer container, Font font, bool showCheckBoxColumn, bool shouldExpandChildren, bool hasCheckBoxInTable) : base(container, font)
        {
            checkBoxWidth = WinUtils.Scale(15); this.container = container;
            // Needs both the caller's flag and the ColumnPicker feature; if either is off, child
            // tables get no check box column.
            this.showCheckBoxColumn = showCheckBoxColumn && ServiceManager.Features.IsAvailable("ColumnPicker");
            expandChildren = shouldExpandChildren;
            hasTableCheckBox = hasCheckBoxInTable;
            expanderControl = new YnE2();
            checkBoxControl = new Gnsz();
            membersProvider = container.Resolve<IDeclarationMembersProvider>();
        }

        /// <summary>
        /// The indent is 15 scaled pixels without ColumnPicker and 30 with it.
        /// </summary>
        public override int GetTablesIndent()
        {
            if (!ServiceManager.Features.IsAvailable("ColumnPicker"))
                return WinUtils.Scale(15);
            return WinUtils.Scale(30);
        }
        /// <summary>
        /// Child table columns are an optional check box, the image, the name at 20 percent instead
        /// of the main table's 40, and an auto-sized SqlTypeColumn in place of the parent name.
        /// </summary>
        public override OnEj GetTableForItem(ICompletionItem item)
        {
            if (!IsExpandable(item))
            {
                return null;
            }
            OnEj table = new OnEj();
            if (showCheckBoxColumn)
            {
                vnE4 checkBoxColumn = new vnE4("CheckBoxColumn", hnEs.Fixed, checkBoxWidth);
                checkBoxColumn.mnfT(false);
                checkBoxColumn.YnfG(false);
                checkBoxColumn.Snf5(true);
                table.WnES(checkBoxColumn);
            }
            int indent = WinUtils.Scale(1);
            vnE4 imageColumn = new vnE4("ImageColumn", hnEs.Fixed, WinUtils.Scale(16));
            imageColumn.Mnf0(indent);
            imageColumn.enfh(indent);
            imageColumn.mnfT(false);
            imageColumn.YnfG(false);
            table.WnES(imageColumn);
            indent = WinUtils.Scale(2);
            NnEf width = new NnEf(WinUtils.Scale(20));
            NnEf width2 = new NnEf(20, UnEE.Percent);
            vnE4 nameColumn = new vnE4("NameColumn", hnEs.Fill);
            nameColumn.cnfy(width);
            nameColumn.Mnf0(indent);
            nameColumn.enfh(indent);
            nameColumn.Tnf2(width2);
            table.WnES(nameColumn);
            indent = WinUtils.Scale(5);
            vnE4 sqlTypeColumn = new vnE4("SqlTypeColumn", hnEs.Auto);
            sqlTypeColumn.Mnf0(indent);
            sqlTypeColumn.enfh(indent);
            sqlTypeColumn.YnfG(false);
            table.WnES(sqlTypeColumn);
            return table;
        }

        /// <summary>
        /// Members are requested for the item's pnnS() value, limited to TableSourceMembers. Items
        /// that are not declarations or cannot expand get null.
        /// </summary>
        public override DeclarationModelListResult GetChildren(ICompletionItem item)
        {
            Enn2 declarationItem = item as Enn2;
            if (declarationItem == null || !IsExpandable(item))
            {
                return null;
            }
            return membersProvider.GetMembers(declarationItem.pnnS(), DeclarationType.TableSourceMembers, GetEnvironment());
        }

        /// <summary>
        /// Check box and expander cells get null when the item does not qualify, and names not
        /// listed here go to the base mapping.
        /// </summary>
        public override dnsc GetControl(ICompletionItem item, vnE4 column)
        {
            switch (column.Name)
            {
                case "ExpanderColumn":
                    if (!IsExpandable(item))
                    {
                        return null;
                    }
                    return expanderControl;
                case "CheckBoxColumn":
                    if (!IsCheckable(item))
                    {
                        return null;
                    }
                    return checkBoxControl;
                case "CheckBoxTable":
                    if (!IsExpandable(item))
                    {
                        return null;
                    }
                    return checkBoxControl;
                case "SqlTypeColumn":
                    return sqlTypeControl;
                default:
                    return base.GetControl(item, column);
            }
        }

        /// <summary>
        /// With expandChildren off, this gives the base answer, false. With it on, every expandable
        /// item starts expanded.
        /// </summary>
        public override bool IsExpandedByDefault(ICompletionItem item)
        {
            if (!expandChildren)
            {
                return base.IsExpandedByDefault(item);
            }
            return IsExpandable(item);
        }

        /// <summary>
        /// Same rule as IsExpandedByDefault: children are filtered only when expandChildren is on
        /// and the item can expand.
        /// </summary>
        public override bool NeedFilterChildren(ICompletionItem item)
        {
            if (!expandChildren)
            {
                return base.NeedFilterChildren(item);
            }
            return IsExpandable(item);
        }

        /// <summary>
        /// SqlTypeColumn gets the declaration's data type text, or null for non-declaration items,
        /// so T must be string for that column.
        /// </summary>
        public override T GetValue<T>(ICompletionItem item, vnE4 column)
        {
            if (column.Name == "SqlTypeColumn")
            {
                return (T)(object)GetItemDataType(item);
            }
            return base.GetValue<T>(item, column);
        }

        /// <summary>
        /// Both inserts go to index 0, so the later expander lands first. With hasTableCheckBox the
        /// main table reads expander, table check box, image, name, parent name; without
        /// ColumnPicker nothing is added.
        /// </summary>
        protected override void CreateAdditionalColumns(OnEj table)
        {
            if (ServiceManager.Features.IsAvailable("ColumnPicker"))
            {
                base.CreateAdditionalColumns(table);
                if (hasTableCheckBox)
                {
                    vnE4 checkBoxTableColumn = new vnE4("CheckBoxTable", hnEs.Fixed, checkBoxWidth);
                    checkBoxTableColumn.mnfT(false);
                    checkBoxTableColumn.YnfG(false);
                    checkBoxTableColumn.Snf5(true);
                    table.cnE0(0, checkBoxTableColumn);
                }
                vnE4 expanderColumn = new vnE4("ExpanderColumn", hnEs.Fixed, checkBoxWidth);
                expanderColumn.mnfT(false);
                expanderColumn.YnfG(false);
                table.cnE0(0, expanderColumn);
            }
        }

        /// <summary>
        /// The base runs first so the colours and selection flag are current. The SQL type control
        /// then follows the base pattern and reuses its foreground colour as the second colour when
        /// the selection background is disabled.
        /// </summary>
        protected override void SpecifyColorSchema(SortedList<string, ColoredElement> options)
        {
            base.SpecifyColorSchema(options);
            Color backColor = IsSelectionBackgroundDisabled() ? dataTypeColor : selectedLineColor;
            sqlTypeControl = new fnEi(dataTypeColor, backColor, GetFont(), container.Resolve<ICodeFormatter>(), "TextCase_DataType");
        }

        /// <summary>
        /// An item can expand when it is an Enn2 whose OnnO() is true; IsCheckable applies tnnG()
        /// the same way.
        /// </summary>
        private bool IsExpandable(ICompletionItem item)
        {
            Enn2 declarationItem = item as Enn2;
            return declarationItem != null && declarationItem.OnnO();
        }

        private bool IsCheckable(ICompletionItem item)
        {
            Enn2 declarationItem = item as Enn2;
            return declarationItem != null && declarationItem.tnnG();
        }
    }
}
