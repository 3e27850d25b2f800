/*
 * Supplies a tree table with its column layout, a renderer for each cell and a value for each
 * cell, for a flat list of completion items. GetMainTable builds the image, name and parent-name
 * columns. GetControl and GetValue then switch on a column's name to pick a control and a value
 * for each item. UpdateColorSchema reads the editor's color options and builds the label controls
 * that GetNameControl hands out, so it must run before name cells are drawn; until then those
 * controls are null. BeginWait and EndWait keep a nested counter that owns a loading animator, and
 * each animation frame raises Invalidated so rows showing incomplete items are repainted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.SytaTor.UI;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Ind8;

namespace Devart.SytaTor.ZalbeLia.MemberList.Views
{
    internal class FlatView : ITreeTableView, IWaitable
    {
        /// <summary>
        /// These names are the keys that GetControl and GetValue switch on. A column whose name
        /// matches none of them gets a null control and a default value.
        /// </summary>
        public const string ImageColumn = "ImageColumn";
        public const string NameColumn = "NameColumn";
        public const string ParentNameColumn = "ParentNameColumn";

        protected const int NoIndex = -1;
        /// <summary>
        /// This is an unscaled pixel size. GetRowHeight uses it as a lower bound, and GetMainTable
        /// scales it to set the image column's width.
        /// </summary>
        protected const int DefaultRowHeight = 16;

        /// <summary>
        /// The protected colors below are filled by UpdateColorSchema and read by
        /// SpecifyColorSchema, including the override in HierarchicalView.
        /// </summary>
        protected Color selectionForeColor;

        protected Color identifierColor;
        protected Color lowPriorityIdentifierColor;
        protected Color builtinFunctionColor;
        protected Color keywordColor;
        protected Color operatorColor;
        protected Color builtinTypeColor;
        protected Color stringColor;

        private Font _textFont;
        private readonly IImageRepository _imageRepository;
        private Animator _loadingAnimatior;
        /// <summary>
        /// This counts the BeginWait calls that have no matching EndWait yet. The animator exists
        /// only while the count is above zero.
        /// </summary>
        private int _waitingCount;

        /// <summary>
        /// This control is created once and shared by every row's image cell. The label controls
        /// below are replaced each time the color schema is rebuilt.
        /// </summary>
        private readonly TreeImageControl _imageControl;
        private ColorizedLabelControl _nameControl;
        private ColorizedLabelControl _nameSelectedControl;
        private TreeLabelControl _keywordNameControl;
        private TreeLabelControl _builtInFunctionNameControl;
        private TreeLabelControl _joinControl;
        private ColorizedLabelControl _snippetControl;
        private bool _isSelectionDisabled;

        protected IIocContainer container;

        public FlatView(IIocContainer container, Font textFont)
        {
            _imageRepository = ServiceManager.Images;

            _imageControl = new TreeImageControl();

            this.container = container;
            _textFont = textFont;
        }

        public Font TextFont
        {
            get { return _textFont; }
            // Each label control is constructed with the font it will use, so changing the font
            // has to rebuild all of them through UpdateColorSchema.
            set
            {
                _textFont = value;

                UpdateColorSchema();
            }
        }

        public event EventHandler Invalidated;

        public void UpdateColorSchema()
        {
            // Each element lookup below throws KeyNotFoundException if the options lack that name,
            // and a non-text element fails the TextElement cast.
            SortedList<string, ColoredElement> textElements = (SortedList<string, ColoredElement>) ServiceManager.Options.GetValue("Text", "FontColorsOptions");

            // The selection element is read first because it also sets IsSelectionDisabled, which
            // SpecifyColorSchema checks.
            selectionForeColor = SetSelectedItemColorSchema(textElements);
            
            identifierColor = ((TextElement) textElements["Identifier"]).ForeColor;
            lowPriorityIdentifierColor = ((TextElement) textElements["Hint"]).ForeColor;
            builtinFunctionColor = ((TextElement) textElements["Function"]).ForeColor;
            keywordColor = ((TextElement) textElements["Keyword"]).ForeColor;
            operatorColor = ((TextElement) textElements["Operator"]).ForeColor;
            builtinTypeColor = ((TextElement) textElements["DataType"]).ForeColor;
            stringColor = ((TextElement)textElements["String"]).ForeColor;
            
            // This runs last because the controls it builds take the colors assigned just above.
            SpecifyColorSchema(textElements);
        }

        private Color SetSelectedItemColorSchema(SortedList<string, ColoredElement> textElements)
        {
            TextElement selection = (TextElement)textElements["SelectedLine"];
            // Only bit 0 of EnabledControls counts here. For example, a value of 6 (binary 110)
            // leaves bit 0 clear, so selection is treated as disabled, while a value of 7 keeps it
            // enabled.
            IsSelectionDisabled = ((int)selection.EnabledControls & 1) == 0;

            return selection.ForeColor;
        }

        protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> textElements)
        {
            // The formatter is resolved again on every rebuild and passed to each control, along
            // with a text-case key or an empty string.
            ICodeFormatter formatter = container.Resolve<ICodeFormatter>();

            // With selection disabled, each TreeLabelControl gets its normal color twice, and the
            // colorized controls get no color at all. The method returns early so the second set
            // of controls is never built.
            if (IsSelectionDisabled)
            {
                _nameControl = new ColorizedLabelControl(TextFont, formatter, string.Empty);
                _nameSelectedControl = new ColorizedLabelControl(TextFont, formatter, "TextCase_DataType");
                _builtInFunctionNameControl = new TreeLabelControl(builtinFunctionColor, builtinFunctionColor, TextFont, formatter, "TextCase_Builtin");
                _keywordNameControl = new TreeLabelControl(keywordColor, keywordColor, TextFont, formatter, "TextCase_Keyword");
                _joinControl = new TreeLabelControl(operatorColor, operatorColor, TextFont, formatter, string.Empty);
                _snippetControl = new ColorizedLabelControl(TextFont, formatter, string.Empty);
                return;
            }

            // With selection enabled, the second color for each TreeLabelControl becomes
            // selectionForeColor, and the colorized controls also receive it.
            _nameControl = new ColorizedLabelControl(selectionForeColor, TextFont, formatter, string.Empty);
            _nameSelectedControl = new ColorizedLabelControl(selectionForeColor, TextFont, formatter, "TextCase_DataType");
            _builtInFunctionNameControl = new TreeLabelControl(builtinFunctionColor, selectionForeColor, TextFont, formatter, "TextCase_Builtin");
            _keywordNameControl = new TreeLabelControl(keywordColor, selectionForeColor, TextFont, formatter, "TextCase_Keyword");
            _joinControl = new TreeLabelControl(operatorColor, selectionForeColor, TextFont, formatter, string.Empty);
            _snippetControl = new ColorizedLabelControl(selectionForeColor, TextFont, formatter, string.Empty);
        }

        protected bool IsSelectionDisabled
        {
            get { return _isSelectionDisabled; }
            private set { _isSelectionDisabled = value; }
        }

        public bool IsWaiting
        {
            get { return _waitingCount > 0; }
        }

        /// <summary>
        /// Only the first call in a nesting creates and starts the animator. For example, two
        /// BeginWait calls followed by one EndWait leave the count at 1 with the animation still
        /// running, and the second EndWait disposes the animator.
        /// </summary>
        public void BeginWait()
        {
            ++_waitingCount;

            if (_loadingAnimatior != null)
                return;

            _loadingAnimatior = new Animator();
            _loadingAnimatior.FrameChanged += OnLoadingAnimationFrameChanged;
            _loadingAnimatior.Start();
        }

        public void EndWait()
        {
            // The animator is disposed and cleared only when the count drops back to zero, so a
            // later BeginWait starts a new one.
            if (--_waitingCount  == 0)
            {
                _loadingAnimatior?.Dispose();
                _loadingAnimatior = null;
            }
        }

        /// <summary>
        /// This hook does nothing here. GetMainTable calls it after its three columns are added, so
        /// an override can append columns or insert them ahead of the others.
        /// </summary>
        protected virtual void CreateAdditionalColumns(TreeTable table)
        {
        }

        /// <summary>
        /// Builds a new table on every call. The image column has a fixed, DPI-scaled width and 1
        /// px padding, and it cannot be selected or resized. The name column sizes automatically at
        /// 40 percent, with a minimum of 20 scaled pixels. The parent-name column is sparse and not
        /// resizable.
        /// </summary>
        public TreeTable GetMainTable()
        {
            TreeTable mainTable = new TreeTable();
            int padding = WinUtils.Scale(1);
            mainTable.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Absolute, WinUtils.Scale(DefaultRowHeight))
            {
                LeftPadding = padding,
                RightPadding = padding,
                IsSelectable = false,
                IsResizable = false,
            });

            padding = WinUtils.Scale(2);
            mainTable.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto)
            {
                MinWidth = new TreeTableColumnWidth(WinUtils.Scale(20)),
                LeftPadding = padding,
                RightPadding = padding,
                Width = new TreeTableColumnWidth(40, WidthValueType.Percent)
            });

            padding = WinUtils.Scale(5);
            mainTable.AddColumn(new TreeTableColumn(ParentNameColumn, ColumnSizeType.Sparse)
            {
                LeftPadding = padding,
                RightPadding = padding,
                IsResizable = false,
            });

            CreateAdditionalColumns(mainTable);

            return mainTable;
        }

        /// <summary>
        /// Returning null means the item has no nested table. HierarchicalView overrides this for
        /// table sources.
        /// </summary>
        public virtual TreeTable GetTableForItem(ICompletionItem item)
        {
            return null;
        }

        public virtual DeclarationModelListResult GetChildren(ICompletionItem item)
        {
            return null;
        }

        /// <summary>
        /// Returns the largest of 16, the repository's image height and the font height. For
        /// example, 16 px images with a 19 px font give 19. The 16 used here is unscaled, while the
        /// image column's width is scaled.
        /// </summary>
        public int GetRowHeight()
        {
            int height = Math.Max(DefaultRowHeight, _imageRepository.ImageSize.Height);

            if (_textFont != null)
                height = Math.Max(height, _textFont.Height);

            return height;
        }

        public virtual int GetTablesIndent()
        {
            return 0;
        }

        private bool IsBuiltInFunctionSelected(BitSet type)
        {
            return type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction;
        }

        private bool IsDataTypeSelected(BitSet type)
        {
            return type == DeclarationType.SystemDataType || type == DeclarationType.Sql92DataType;
        }

        /// <summary>
        /// The type tests run in order, and an item's first matching test decides its control.
        /// Items of no listed type get null. So do CompletionItems whose ItemType is anything other
        /// than Keyword, Hint or BuiltInFunction.
        /// </summary>
        private TreeCellControl GetNameControl(ICompletionItem item)
        {
            TreeCellControl control = null;

            if (item is JoinCompletionItem)
            {
                control = _snippetControl;
            }
            else if (item is DeclarationCompletionItem declarationItem)
            {
                // Built-in scalar and table functions share the function-colored control.
                if (IsBuiltInFunctionSelected(declarationItem.Type))
                {
                    control = _builtInFunctionNameControl;
                }
                else if (IsDataTypeSelected(declarationItem.Type))
                {
                    // System and SQL-92 data types use the colorized control that carries the
                    // data-type text case.
                    control = _nameSelectedControl;
                }
                else
                {
                    control = _nameControl;
                }
            }
            else if (item is CompletionItem completionItem)
            {
                switch (completionItem.ItemType)
                {
                    // Keywords and hints both use the keyword control. Other item types fall out
                    // of the switch and return the null control.
                    case CompletionItemType.Keyword:
                    case CompletionItemType.Hint:
                        {
                            return _keywordNameControl;
                        }
                    case CompletionItemType.BuiltInFunction:
                        {
                            return _builtInFunctionNameControl;
                        }
                }
            }
            else if ((item is CodeSnippetWrapper) || (item is CodeSnippet) || (item is IncompleteItem))
            {
                control = _nameControl;
            }

            return control;
        }

        protected string GetSqlType(object item)
        {
            return (item as DeclarationCompletionItem)?.TypeString;
        }

        /// <summary>
        /// Colorized items contribute their own color segments, copied into an array. Any other
        /// non-null item becomes one segment holding its whole text in the identifier color, and a
        /// null item gives null.
        /// </summary>
        protected virtual TextColor[] GetItemTextColor(ICompletionItem item)
        {
            TextColor[] colors = null;
            if (item is IColorizedItem colorizedItem)
            {
                colors = colorizedItem.TextColors.ToArray();
            }
            else if (item != null)
            {
                colors = new[] { new TextColor(item.Text, identifierColor) };
            }

            return colors;
        }

        private string GetParentName(ICompletionItem item)
        {
            return (item as DeclarationCompletionItem)?.ParentName;
        }

        /// <summary>
        /// The image cell always gets the shared image control and the parent-name cell the join
        /// control, whatever the item. Only the name cell depends on the item.
        /// </summary>
        public virtual TreeCellControl GetControl(ICompletionItem item, TreeTableColumn column)
        {
            switch (column.Name)
            {
                case ImageColumn:
                    return _imageControl;
                case NameColumn:
                    return GetNameControl(item);
                case ParentNameColumn:
                    return _joinControl;
            }

            return null;
        }

        /// <summary>
        /// Only the name cell can span the whole row, and only for snippets, incomplete items, and
        /// completion items of type Join, Hint or Phrase.
        /// </summary>
        public bool IsWholeRowOccupying(ICompletionItem item, TreeTableColumn column)
        {
            return (column.Name == NameColumn && IsSpecificItem(item));
        }

        private bool IsSpecificItem(ICompletionItem item)
        {
            return (item is CodeSnippet) || (item is IncompleteItem)
                || ((item is CompletionItem completionItem) && IsHintOrPhrase(completionItem));
        }

        private bool IsHintOrPhrase(CompletionItem item)
        {
            return item.ItemType == CompletionItemType.Join
                || item.ItemType == CompletionItemType.Hint
                || item.ItemType == CompletionItemType.Phrase;
        }

        public virtual bool IsExpandedByDefault(ICompletionItem item)
        {
            return false;
        }

        public virtual bool NeedFilterChildren(ICompletionItem item)
        {
            return false;
        }

        private Image GetImage(ICompletionItem item)
        {
            // An incomplete item shows the animator's current frame while waiting, and the static
            // loading circle when no animator exists.
            if (item is IncompleteItem)
                return _loadingAnimatior?.CurrentFrame ?? UiUtils.LoadingCircle;

            return item == null ? null : _imageRepository.GetImage(item.ImageIndex, item.OverlayIndex);
        }

        /// <summary>
        /// The (T)(object) casts throw InvalidCastException if T does not match the cell's value
        /// type. A column with an unknown name returns default(T).
        /// </summary>
        public virtual T GetValue<T>(ICompletionItem item, TreeTableColumn column)
        {
            switch (column.Name)
            {
                case ImageColumn:
                    return (T)(object)GetImage(item);

                case NameColumn:
                    {
                        TextColor[] colors = GetItemTextColor(item);
                        // When a string is asked for, only the first segment's text is returned. A
                        // null item makes colors null, so a string request for it throws.
                        if (typeof(T) == typeof(string))
                            return (T)(object)colors[0].Text;

                        return (T)(object)colors;
                    }

                case ParentNameColumn:
                    {
                        return (T)(object)GetParentName(item);
                    }
            }

            return default(T);
        }

        /// <summary>
        /// The frame passed in is not used here. Raising Invalidated makes the owner repaint, and
        /// GetImage then reads the animator's CurrentFrame.
        /// </summary>
        private void OnLoadingAnimationFrameChanged(object sender, Image image)
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }
    }
}
