/*
 * Supplies the columns, cell controls and cell values for a completion list table. GetMainTable
 * defines image, name and parent-name columns, and GetControl and GetValue answer for each item
 * and column by matching the column's name. Colours come from the "Text"/"FontColorsOptions"
 * option set: UpdateColors reads them, then SpecifyColorSchema builds the text controls, so those
 * controls stay null until UpdateColors or SetFont has run. BeginWait and EndWait keep a nesting
 * count that owns a loading animation, and each animation frame raises Invalidated. The virtual
 * hooks return empty or default answers here, and subclasses extend them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Ind8
{
    internal class CompletionListTableProvider : Tns2, IWaitable
    {
        /// <summary>
        /// Filled by UpdateColors. selectedLineColor is passed to every text control only when the
        /// selection background is enabled.
        /// </summary>
        protected Color selectedLineColor;
        protected Color identifierColor;
        protected Color hintColor;
        protected Color functionColor;
        protected Color keywordColor;
        protected Color operatorColor;
        protected Color dataTypeColor;
        protected Color stringColor;
        private Font itemFont;
        private readonly IImageRepository imageRepository;
        private Devart.SytaTor.UI.Animation.Animator animator;
        /// <summary>
        /// Number of BeginWait calls not yet matched by EndWait. The animator lives from the first
        /// BeginWait until EndWait brings this back to zero.
        /// </summary>
        private int waitCount;
        /// <summary>
        /// Created once in the constructor and returned for every image cell. The text controls
        /// below are instead rebuilt on each colour update.
        /// </summary>
        private readonly knEv imageControl;
        private gn9Z defaultTextControl;
        private gn9Z dataTypeTextControl;
        private fnEi builtinTextControl;
        private fnEi keywordTextControl;
        private fnEi parentNameControl;
        private gn9Z specialItemControl;
        private fnEi stringTextControl;
        protected IIocContainer container;
        private bool selectionBackgroundDisabled;

        public Font GetFont()
        {
            return itemFont;
        }

        /// <summary>
        /// Each text control is built with the font it had at build time, so a new font rebuilds
        /// them all through UpdateColors.
        /// </summary>
        public void SetFont(Font value)
        {
            itemFont = value;
            UpdateColors();
        }

        public event EventHandler Invalidated;

        /// <summary>
        /// Reads no colours, so GetControl returns null text controls until UpdateColors or SetFont
        /// is called.
        /// </summary>
        public CompletionListTableProvider(IIocContainer container, Font font)
        {
            imageRepository = ServiceManager.Images;
            imageControl = new knEv();
            this.container = container;
            itemFont = font;
        }

        public void UpdateColors()
        {
            // Each key looked up below must exist and hold a TextElement, otherwise the SortedList
            // indexer or the cast throws.
            var options = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
            // Must run before SpecifyColorSchema, because it also sets the selection-background
            // flag that SpecifyColorSchema reads.
            selectedLineColor = GetSelectedLineColor(options);
            identifierColor = ((TextElement)options["Identifier"]).ForeColor;
            hintColor = ((TextElement)options["Hint"]).ForeColor;
            functionColor = ((TextElement)options["Function"]).ForeColor;
            keywordColor = ((TextElement)options["Keyword"]).ForeColor;
            operatorColor = ((TextElement)options["Operator"]).ForeColor;
            dataTypeColor = ((TextElement)options["DataType"]).ForeColor;
            stringColor = ((TextElement)options["String"]).ForeColor;
            SpecifyColorSchema(options);
        }

        private Color GetSelectedLineColor(SortedList<string, ColoredElement> options)
        {
            var correspondingElement = (TextElement)options["SelectedLine"];
            // Bit 1 of the SelectedLine element's EnabledControls decides the flag. For example, 6
            // & 1 = 0 disables the selection background, while 7 & 1 = 1 keeps it enabled.
            SetSelectionBackgroundDisabled(((int)correspondingElement.EnabledControls & 1) == 0);
            return correspondingElement.ForeColor;
        }

        /// <summary>
        /// Replaces every name and parent-name control with new ones built from the current colours
        /// and font, resolving one ICodeFormatter for the whole call.
        /// </summary>
        protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> options)
        {
            var codeFormatter = container.Resolve<ICodeFormatter>();
            // Without a selection background, the controls take no selected-line colour, and
            // builtin, keyword, string and parent-name controls reuse their foreground colour as the
            // second colour.
            if (IsSelectionBackgroundDisabled())
            {
                defaultTextControl = new gn9Z(itemFont, codeFormatter, string.Empty);
                dataTypeTextControl = new gn9Z(itemFont, codeFormatter, "TextCase_DataType");
                builtinTextControl = new fnEi(functionColor, functionColor, itemFont, codeFormatter, "TextCase_Builtin");
                keywordTextControl = new fnEi(keywordColor, keywordColor, itemFont, codeFormatter, "TextCase_Keyword");
                stringTextControl = new fnEi(stringColor, stringColor, itemFont, codeFormatter, string.Empty);
                parentNameControl = new fnEi(operatorColor, operatorColor, itemFont, codeFormatter, string.Empty);
                specialItemControl = new gn9Z(itemFont, codeFormatter, string.Empty);
            }
            else
            {
                defaultTextControl = new gn9Z(selectedLineColor, itemFont, codeFormatter, string.Empty);
                dataTypeTextControl = new gn9Z(selectedLineColor, itemFont, codeFormatter, "TextCase_DataType");
                builtinTextControl = new fnEi(functionColor, selectedLineColor, itemFont, codeFormatter, "TextCase_Builtin");
                keywordTextControl = new fnEi(keywordColor, selectedLineColor, itemFont, codeFormatter, "TextCase_Keyword");
                stringTextControl = new fnEi(stringColor, selectedLineColor, itemFont, codeFormatter, string.Empty);
                parentNameControl = new fnEi(operatorColor, selectedLineColor, itemFont, codeFormatter, string.Empty);
                specialItemControl = new gn9Z(selectedLineColor, itemFont, codeFormatter, string.Empty);
            }
        }

        public bool IsWaiting => waitCount > 0;

        protected bool IsSelectionBackgroundDisabled()
        {
            return selectionBackgroundDisabled;
        }

        private void SetSelectionBackgroundDisabled(bool value)
        {
            selectionBackgroundDisabled = value;
        }

        /// <summary>
        /// Only the first of nested calls creates and starts the animator; later calls just raise
        /// the count.
        /// </summary>
        public void BeginWait()
        {
            waitCount++;
            if (animator != null)
            {
                return;
            }
            animator = new Devart.SytaTor.UI.Animation.Animator(null);
            animator.FrameChanged += OnAnimatorFrameChanged;
            animator.Start();
        }

        /// <summary>
        /// Example: after two BeginWait calls, the first EndWait leaves the count at 1 and the
        /// animation running. The second brings it to 0, unsubscribes and disposes the animator,
        /// and loading rows then show UiUtils.LoadingCircle.
        /// </summary>
        public void EndWait()
        {
            waitCount--;
            if (waitCount == 0 && animator != null)
            {
                animator.FrameChanged -= OnAnimatorFrameChanged;
                animator.Dispose();
                animator = null;
            }
        }

        /// <summary>
        /// Called by GetMainTable after its three columns exist, so an override can insert columns
        /// ahead of them.
        /// </summary>
        protected virtual void CreateAdditionalColumns(OnEj table)
        {
        }

        /// <summary>
        /// Builds a new table on each call, with columns in the order image, name, parent name.
        /// GetControl and GetValue switch on these column names, so a rename here must be matched
        /// there.
        /// </summary>
        public OnEj GetMainTable()
        {
            var resultTable = new OnEj();
            int indent = WinUtils.Scale(1);
            // Fixed image column 16 scaled pixels wide, with the same 1-pixel scaled value passed
            // to Mnf0 and enfh.
            vnE4 imageColumn = new vnE4("ImageColumn", hnEs.Fixed, WinUtils.Scale(16));
            imageColumn.Mnf0(indent);
            imageColumn.enfh(indent);
            imageColumn.mnfT(false);
            imageColumn.YnfG(false);
            resultTable.WnES(imageColumn);
            indent = WinUtils.Scale(2);
            // The name column fills the remaining space. It gets a 20-pixel scaled NnEf through
            // cnfy and a 40 percent NnEf through Tnf2.
            NnEf width = new NnEf(WinUtils.Scale(20));
            NnEf width2 = new NnEf(40, UnEE.Percent);
            vnE4 nameColumn = new vnE4("NameColumn", hnEs.Fill);
            nameColumn.cnfy(width);
            nameColumn.Mnf0(indent);
            nameColumn.enfh(indent);
            nameColumn.Tnf2(width2);
            resultTable.WnES(nameColumn);
            indent = WinUtils.Scale(5);
            vnE4 parentNameColumn = new vnE4("ParentNameColumn", hnEs.Auto);
            parentNameColumn.Mnf0(indent);
            parentNameColumn.enfh(indent);
            parentNameColumn.YnfG(false);
            resultTable.WnES(parentNameColumn);
            CreateAdditionalColumns(resultTable);
            return resultTable;
        }

        /// <summary>
        /// The base provider builds no child tables. It returns null, just as the expandable
        /// provider does for items that cannot expand.
        /// </summary>
        public virtual OnEj GetTableForItem(ICompletionItem item)
        {
            return null;
        }

        public virtual DeclarationModelListResult GetChildren(ICompletionItem item)
        {
            return null;
        }

        /// <summary>
        /// Takes the largest of 16, the repository image height and, when a font is set, the font
        /// height. For example, 16-pixel images with a 20-pixel font give 20.
        /// </summary>
        public int GetRowHeight()
        {
            int length = Math.Max(16, imageRepository.ImageSize.Height);
            if (itemFont != null)
            {
                length = Math.Max(length, itemFont.Height);
            }
            return length;
        }

        public virtual int GetTablesIndent()
        {
            return 0;
        }

        private bool IsBuiltInFunction(BitSet type)
        {
            return type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction;
        }

        private bool IsSystemDataType(BitSet type)
        {
            return type == DeclarationType.SystemDataType || type == DeclarationType.Sql92DataType;
        }

        /// <summary>
        /// Picks the name-cell control from the item's concrete type; an item that matches no case
        /// gets null.
        /// </summary>
        private dnsc GetNameControl(ICompletionItem item)
        {
            dnsc result = null;
            // Mnn8 is tested first, so such an item takes the special control even if it also
            // matches a later type.
            if (item is Mnn8)
            {
                result = specialItemControl;
            }
            else
            {
                Enn2 declarationItem = item as Enn2;
                if (declarationItem != null)
                {
                    // For declaration items, the two built-in function types are tested before the
                    // two data types, and every other declaration type takes the default control.
                    if (IsBuiltInFunction(declarationItem.xnnb()))
                    {
                        result = builtinTextControl;
                    }
                    else if (IsSystemDataType(declarationItem.xnnb()))
                    {
                        result = dataTypeTextControl;
                    }
                    else
                    {
                        result = defaultTextControl;
                    }
                }
                else
                {
                    UnhQ subjectItem = item as UnhQ;
                    if (subjectItem != null)
                    {
                        // Subjects return directly: tables and views take keyword colouring,
                        // built-in functions take function colouring and strings take string
                        // colouring. Any other kind, such as Subquery, leaves the result null.
                        switch (subjectItem.tnhm())
                        {
                            case HnnN.Table:
                            case HnnN.View:
                                return keywordTextControl;
                            case HnnN.BuiltinFunction:
                                return builtinTextControl;
                            case HnnN.String:
                                return stringTextControl;
                        }
                    }
                    else if (item is CodeSnippetWrapper || item is CodeSnippet || item is CnIA)
                    {
                        result = defaultTextControl;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for anything that is not an Enn2. Otherwise knnp() supplies the text, which
        /// the expandable provider shows in its SqlTypeColumn.
        /// </summary>
        protected string GetItemDataType(object item)
        {
            Enn2 declarationItem = item as Enn2;
            if (declarationItem == null)
            {
                return null;
            }
            return declarationItem.knnp();
        }

        /// <summary>
        /// rnhY items carry their own coloured runs. Any other non-null item becomes one run of its
        /// full text in the identifier colour, and a null item yields null.
        /// </summary>
        protected virtual TextColor[] GetItemTextColor(ICompletionItem item)
        {
            TextColor[] array = null;
            rnhY coloredItem = item as rnhY;
            if (coloredItem != null)
            {
                array = coloredItem.Dncj().ToArray();
            }
            else if (item != null)
            {
                array = new TextColor[]
                {
                    new TextColor(item.Text, identifierColor)
                };
            }
            return array;
        }

        private string GetParentName(ICompletionItem item)
        {
            Enn2 declarationItem = item as Enn2;
            if (declarationItem == null)
            {
                return null;
            }
            return declarationItem.lnni();
        }

        /// <summary>
        /// Image and parent-name cells share one control across all rows, while the name cell's
        /// control depends on the item. Unknown column names get null.
        /// </summary>
        public virtual dnsc GetControl(ICompletionItem item, vnE4 column)
        {
            string name = column.Name;
            switch (name)
            {
                case "ImageColumn":
                    return imageControl;
                case "NameColumn":
                    return GetNameControl(item);
                case "ParentNameColumn":
                    return parentNameControl;
                default:
                    return null;
            }
        }

        /// <summary>
        /// True only in the name column, for code snippets, CnIA placeholders and subjects of kind
        /// Subquery, Table, String or View. CodeSnippetWrapper items do not qualify.
        /// </summary>
        public bool IsWholeRowOccupying(ICompletionItem item, vnE4 column)
        {
            return column.Name == "NameColumn" && IsWholeRowItem(item);
        }

        private bool IsWholeRowItem(ICompletionItem item)
        {
            if (!(item is CodeSnippet) && !(item is CnIA))
            {
                UnhQ subjectItem = item as UnhQ;
                return subjectItem != null && IsWholeRowSubject(subjectItem);
            }
            return true;
        }

        private bool IsWholeRowSubject(UnhQ item)
        {
            return item.tnhm() == HnnN.Subquery || item.tnhm() == HnnN.Table || item.tnhm() == HnnN.String || item.tnhm() == HnnN.View;
        }

        public virtual bool IsExpandedByDefault(ICompletionItem item)
        {
            return false;
        }

        public virtual bool NeedFilterChildren(ICompletionItem item)
        {
            return false;
        }

        /// <summary>
        /// CnIA is checked before null, so a loading placeholder shows the current animation frame,
        /// or UiUtils.LoadingCircle when no BeginWait is active.
        /// </summary>
        private Image GetItemImage(ICompletionItem item)
        {
            if (item is CnIA)
            {
                return animator?.CurrentFrame ?? UiUtils.LoadingCircle;
            }
            if (item == null)
            {
                return null;
            }
            return imageRepository.GetImage(item.ImageIndex, item.OverlayIndex);
        }

        /// <summary>
        /// Values are cast through object, so T must suit the column: Image for ImageColumn, string
        /// for ParentNameColumn, and string or TextColor[] for NameColumn.
        /// </summary>
        public virtual T GetValue<T>(ICompletionItem item, vnE4 column)
        {
            string name = column.Name;
            switch (name)
            {
                case "ImageColumn":
                    return (T)(object)GetItemImage(item);
                case "NameColumn":
                    {
                        TextColor[] itemTextColor = GetItemTextColor(item);
                        // When a string is requested, only the first run's text is returned.
                        if (!(typeof(T) == typeof(string)))
                        {
                            return (T)(object)itemTextColor;
                        }
                        return (T)(object)itemTextColor[0].Text;
                    }
                case "ParentNameColumn":
                    return (T)(object)GetParentName(item);
                default:
                    return default;
            }
        }

        /// <summary>
        /// Each animation frame raises Invalidated, so listeners learn that placeholder images have
        /// changed.
        /// </summary>
        private void OnAnimatorFrameChanged(object sender, Image args)
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }
    }
}
