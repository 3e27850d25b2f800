/*
 * Renders SQL completion entries as rows of a three-column tree table: an icon, the item's name,
 * and a side column with a data type, a reference target or the parent's name.
 * LoadColorsFromOptions reads the editor's text colours and then builds the cell styles from them,
 * so styles stay null until it or SetTreeFont has run. The grid asks for each cell through
 * SelectCellStyle and GetCellValue, and both switch on the same column names that CreateColumns
 * registers. Which style and text a row gets depends on the item's runtime type and, for
 * declarations, on their DeclarationType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace SqlCompletionGrid
{
    /// <summary>
    /// Supplies column layout, per-cell styles and values, row height and sort groups; subclasses
    /// can adjust columns, colours, child tables and expansion.
    /// </summary>
    internal class CompletionTreeRenderer : ItemRendererBase
    {
        /// <summary>
        /// The SelectedLine foreground, used as the text colour of every style when
        /// useSelectedLineColor is false.
        /// </summary>
        protected Color defaultColor;
        protected Color identifierColor;
        protected Color functionColor;
        protected Color keywordColor;
        protected Color operatorColor;
        protected Color dataTypeColor;
        /// <summary>
        /// Set by GetSelectedLineColor; true when the SelectedLine element does not have the Color
        /// control enabled.
        /// </summary>
        protected bool useSelectedLineColor;

        private System.Drawing.Font treeFont;
        private Devart.SytaTor.DeclarationRepository.IDeclarationRenderer declarationRenderer;

        private IImageRepository imageRepository;
        private ImageCellStyle imageStyle;
        private TextCellStyle identifierStyle;
        private HighlightCellStyle functionStyle;
        private HighlightCellStyle keywordStyle;
        private HighlightCellStyle operatorStyle;
        private TextCellStyle coloredItemStyle;

        /// <summary>
        /// Stores the font and declaration renderer and fetches the shared image repository;
        /// colours and styles are not loaded here.
        /// </summary>
        public CompletionTreeRenderer(System.Drawing.Font font, Devart.SytaTor.DeclarationRepository.IDeclarationRenderer renderer)
        {
            treeFont = font;
            declarationRenderer = renderer;
            imageRepository = ServiceManager.Images;
            imageStyle = new ImageCellStyle();
        }

        public void LoadColorsFromOptions()
        {
            // Options come back as a list keyed by element name, such as "Identifier" or
            // "Keyword". Each entry is cast to TextElement to reach its foreground colour.
            var TextElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
            defaultColor = GetSelectedLineColor(TextElements, out useSelectedLineColor);
            identifierColor = ((Devart.Shell.Common.TextElement)TextElements["Identifier"]).ForeColor;
            functionColor = ((Devart.Shell.Common.TextElement)TextElements["Function"]).ForeColor;
            keywordColor = ((Devart.Shell.Common.TextElement)TextElements["Keyword"]).ForeColor;
            operatorColor = ((Devart.Shell.Common.TextElement)TextElements["Operator"]).ForeColor;
            dataTypeColor = ((Devart.Shell.Common.TextElement)TextElements["DataType"]).ForeColor;
            // Must run after the colour fields are set, because CreateStyles reads them.
            CreateStyles(TextElements);
        }

        private System.Drawing.Color GetSelectedLineColor(SortedList<string, ColoredElement> textElements, out bool colorDisabled)
        {
            ColoredElement element = textElements["SelectedLine"];
            TextElement textElement = (TextElement)element;
            // Masks EnabledControls with the Color flag. A zero result means colour is not enabled
            // for the selected line, and the out value becomes true.
            colorDisabled = (bool)((textElement.EnabledControls & ElementControls.Color) == 0);
            return ((ColoredElement)textElement).ForeColor;
        }

        protected virtual void CreateStyles(SortedList<string, ColoredElement> textElements)
        {
            // With the flag set, the text styles get only the font, and each highlight style gets
            // its own colour for both arguments. Otherwise defaultColor is passed as the text or
            // second colour.
            if (useSelectedLineColor)
            {
                identifierStyle = new TextCellStyle(treeFont);
                functionStyle = new HighlightCellStyle(functionColor, functionColor, treeFont);
                keywordStyle = new HighlightCellStyle(keywordColor, keywordColor, treeFont);
                operatorStyle = new HighlightCellStyle(operatorColor, operatorColor, treeFont);
                coloredItemStyle = new TextCellStyle(treeFont);
            }
            else
            {
                identifierStyle = new TextCellStyle(defaultColor, treeFont);
                functionStyle = new HighlightCellStyle(functionColor, defaultColor, treeFont);
                keywordStyle = new HighlightCellStyle(keywordColor, defaultColor, treeFont);
                operatorStyle = new HighlightCellStyle(operatorColor, defaultColor, treeFont);
                coloredItemStyle = new TextCellStyle(defaultColor, treeFont);
            }
        }

        public System.Drawing.Font GetTreeFont()
        {
            return treeFont;
        }

        /// <summary>
        /// Rebuilding the styles after a font change matters because every style captures treeFont
        /// when it is created.
        /// </summary>
        public void SetTreeFont(System.Drawing.Font font)
        {
            treeFont = font;
            LoadColorsFromOptions();
        }

        /// <summary>
        /// Returns the position of the name column within the supplied source.
        /// </summary>
        public int GetColumnIndex(ColumnSource source)
        {
            return source.IndexOf("NameColumn");
        }

        public TreeTable CreateColumns()
        {
            var TreeTable = new TreeTable();
            // Fixed 16-pixel icon column with one pixel of padding on each side; it cannot be
            // selected or resized.
            TreeTable.AddColumn(new TreeTableColumn("ImageColumn", ColumnSizeType.Absolute, 16)
            {
                LeftPadding = 1,
                RightPadding = 1,
                IsSelectable = false,
                IsResizable = false
            });

            // Auto-sized name column that starts at 40 percent of the width and never narrows
            // below 20.
            TreeTable.AddColumn(new TreeTableColumn("NameColumn", ColumnSizeType.Auto)
            {
                MinWidth = new TreeTableColumnWidth(20),
                LeftPadding = 2,
                RightPadding = 2,
                Width = new TreeTableColumnWidth(40, WidthValueType.Percent)
            });

            TreeTable.AddColumn(new TreeTableColumn("ParentNameColumn", ColumnSizeType.Sparse)
            {
                LeftPadding = 5,
                RightPadding = 5,
                IsResizable = false
            });

            // Subclass hook that runs after all three standard columns exist, so overrides can
            // change or extend them.
            ConfigureColumns(TreeTable);
            return TreeTable;
        }

        protected virtual void ConfigureColumns(TreeTable table)
        {
        }

        public virtual TreeTable GetChildTable(object item)
        {
            return null;
        }

        public virtual IList GetChildItems(object item)
        {
            return null;
        }

        public int GetItemHeight()
        {
            // Row height is the largest of 16, the image height and the font height. For example,
            // 16-pixel images with a 13-pixel font give 16, and a 20-pixel font gives 20.
            var sizeOfImages = imageRepository.ImageSize.Height;
            var height = Math.Max(16, sizeOfImages);

            if (treeFont != null)
                height = Math.Max(height, treeFont.Height);

            return height;
        }

        public virtual int GetIndent()
        {
            return 0;
        }

        private bool IsBuiltInFunction(BitSet type)
        {
            // Table-valued built-ins count as built-in functions too, so both types share the
            // function style.
            return type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction;
        }

        private CellStyle GetNameCellStyle(object item)
        {
            CellStyle style = null;

            var declaration = item as Declaration;
            if (declaration != null)
            {
                // Built-in functions are tested first, so they get the function style before the
                // colored-item or identifier checks. Items that are neither declarations nor
                // keywords get a null style.
                if (IsBuiltInFunction(declaration.Type))
                {
                    style = functionStyle;
                }
                else if (declaration is ColoredCompletionItem)
                {
                    style = coloredItemStyle;
                }
                else
                {
                    style = identifierStyle;
                }
            }
            else if (item is KeywordItem)
            {
                style = keywordStyle;
            }

            return style;
        }

        protected string GetDataTypeText(object item)
        {
            string typeText = null;
            // Tries the item itself first. Only when it has no type info does it follow a
            // reference in the Reference state to its target declaration.
            if (!TryGetDataType(item, out typeText))
            {
                var reference = item as IDeclarationReference;
                if (reference != null && reference.State == Devart.SytaTor.DeclarationRepository.ReferenceState.Reference)
                {
                    TryGetDataType(reference.ReferencedDeclaration, out typeText);
                }
            }
            return typeText;
        }

        private bool TryGetDataType(object item, out string typeText)
        {
            typeText = null;
            var typedDeclaration = item as ITypedDeclaration;
            if (typedDeclaration != null && typedDeclaration.DataTypeInfo != null)
            {
                // Formats the type through GetTypeString, passing null as its only argument.
                typeText = typedDeclaration.DataTypeInfo.GetTypeString(null);
                return true;
            }
            return false;
        }

        protected virtual TextColor[] GetTextColors(object item)
        {
            TextColor[] colors = null;

            // Colored items are checked before plain declarations so their own multi-segment
            // colours win. Other declarations and completion items become a single
            // identifier-coloured segment, and anything else yields null.
            var mark = item as ColoredCompletionItem;
            if (mark != null)
                colors = mark.TextColors.ToArray();
            else
            {
                var dec = item as Devart.SytaTor.DeclarationRepository.Declaration;
                if (dec != null)
                    colors = new[] {new TextColor(dec.Name, identifierColor)};
                else
                {
                    var completionItem = item as ICompletionItem;
                    if (completionItem != null)
                        colors = new[] {new TextColor(completionItem.Text, identifierColor)};
                }
            }

            return colors;
        }

        private bool TryGetReferenceText(IDeclaration declaration, out string text)
        {
            text = null;
            var reference = declaration as IDeclarationReference;
            if (reference == null || reference.ReferencedDeclaration == null)
                return false;

            // Aliases show their reference text, and mapped stored routines show the name of the
            // target's parent. Every other reference type returns false, so the caller falls back
            // to the parent name.
            if (reference.Type == DeclarationType.Alias)
            {
                text = reference.ReferenceText;
                return true;
            }

            if (reference.Type == DeclarationType.MappedStoredRoutine)
            {
                text = reference.ReferencedDeclaration.Parent.Name;
                return true;
            }
            return false;
        }

        private string GetParentNameText(object item)
        {
            string text = null;

            var declaration = item as Declaration;
            if (declaration != null)
            {
                // Priority order: the data type for typed kinds listed in HasDataTypeDisplay, then
                // reference text, then the parent's name. A parent that is an unnamed query is
                // skipped and leaves the text null.
                if (HasDataTypeDisplay(declaration))
                {
                    text = ((ITypedDeclaration)(object)declaration).DataTypeInfo.GetTypeString(null);
                }
                else if (!TryGetReferenceText(declaration, out text))
                {
                    if (declaration.Parent != null && declaration.Parent.Type != DeclarationType.UnnamedQuery)
                    {
                        text = declaration.Parent.Name;
                    }
                }
            }

            return text;
        }

        public virtual CellStyle SelectCellStyle(object item, TreeTableColumn column)
        {
            switch (column.Name)
            {
                case "ImageColumn":
                    return imageStyle;
                case "NameColumn":
                    return GetNameCellStyle(item);
                case "ParentNameColumn":
                    // The side column uses keywordStyle when it shows a data type and
                    // operatorStyle for parent or reference names.
                    if (!HasDataTypeDisplay(item))
                        return operatorStyle;
                    return keywordStyle;
            }
            return null;
        }

        private bool IsKeywordLike(object item)
        {
            return item is ClauseCompleteItem || item is KeywordItem;
        }

        public int GetSortGroup(object item, TreeTableColumn column)
        {
            // Keyword and clause items in the name column go to sort group 2; everything else,
            // including every other column, goes to group 1.
            return column.Name == "NameColumn" && IsKeywordLike(item) ? 2 : 1;
        }

        public virtual bool IsGroupHeader(object item)
        {
            return false;
        }

        public virtual bool IsExpandable(object item)
        {
            return false;
        }

        private System.Drawing.Image GetImage(object item)
        {
            var completionItem = item as ICompletionItem;
            if (completionItem == null)
                return null;

            // The image is looked up by the item's image index together with its overlay index.
            return imageRepository.GetImage(completionItem.ImageIndex, completionItem.OverlayIndex);
        }

        public virtual T GetCellValue<T>(object item, TreeTableColumn column)
        {
            var name = column.Name;
            switch (name)
            {
                case "ImageColumn":
                    return (T) (object) GetImage(item);
                case "NameColumn":
                    var colors = GetTextColors(item);
                    // A string request gets only the first segment's text. Any other type
                    // parameter receives the whole TextColor array for coloured drawing.
                    if (typeof(T) == typeof (string))
                        return (T) (object) colors[0].Text;
                    return (T) (object) colors;
                case "ParentNameColumn":
                    return (T) (object) GetParentNameText(item);
                default:
                    return default(T);
            }
        }

        private bool HasDataTypeDisplay(object item)
        {
            var typedDeclaration = item as ITypedDeclaration;
            if (typedDeclaration == null || typedDeclaration.DataTypeInfo == null)
            {
                return false;
            }

            // Only these declaration kinds show a data type in the side column. Every other kind,
            // or one without type info, returns false.
            return typedDeclaration.Type == DeclarationType.BuiltInFunction ||
                   typedDeclaration.Type == DeclarationType.BuiltInTableFunction ||
                   typedDeclaration.Type == DeclarationType.Cursor ||
                   typedDeclaration.Type == DeclarationType.CursorParameter ||
                   typedDeclaration.Type == DeclarationType.CursorVariable ||
                   typedDeclaration.Type == DeclarationType.Exception ||
                   typedDeclaration.Type == DeclarationType.OutputParameter ||
                   typedDeclaration.Type == DeclarationType.Parameter ||
                   typedDeclaration.Type == DeclarationType.SystemVariable ||
                   typedDeclaration.Type == DeclarationType.Variable ||
                   typedDeclaration.Type == DeclarationType.Constant;
        }
    }
}
