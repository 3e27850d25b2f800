/*
 * Describes a flat completion list to a tree-table control. It defines the columns, picks a cell
 * control for each item and column, and supplies each cell's value. GetMainTable builds the image,
 * name and parent-name columns and then calls the CreateAdditionalColumns hook; GetControl and
 * GetValue then dispatch on the column name for each cell. UpdateColorSchema builds the cell
 * controls from the editor's font-color options, and it also runs whenever TextFont is set. The
 * virtual members return flat defaults (no children, no sub-tables, nothing expanded) for a
 * subclass to override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.CodeDom;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia {
    internal class FlatView: ITreeTableView {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected const int NoIndex = -1;

        /// <summary>
        /// Minimum row height in unscaled pixels. GetMainTable scales it for the image column's
        /// width, while GetRowHeight uses it unscaled as a lower bound.
        /// </summary>
        protected const int DefaultRowHeight = 16;

        /// <summary>
        /// These column names are also the dispatch keys in GetControl, GetValue and GetColSpan,
        /// and HierarchicalView reuses ImageColumn and NameColumn for its sub-tables.
        /// </summary>
        protected const string ImageColumn = "ImageColumn";
        protected const string NameColumn = "NameColumn";
        protected const string ParentNameColumn = "ParentNameColumn";

        /// <summary>
        /// UpdateColorSchema copies these colors from the font-color options, and
        /// SpecifyColorSchema reads them when it builds the controls. Controls keep the colors they
        /// were built with until UpdateColorSchema runs again.
        /// </summary>
        protected Color selectionForeColor;

        protected Color identifierColor;
        protected Color builtinFunctionColor;
        protected Color keywordColor;
        protected Color operatorColor;
        protected Color builtinTypeColor;
        protected Color stringColor;

        /// <summary>
        /// True when the SelectedLine element has no fore-color control enabled; the controls are
        /// then built without a separate selection color.
        /// </summary>
        protected bool selectionDisabled;

        /// <summary>
        /// Returns the item's data type text. If the item has no type info and is a resolved
        /// reference, it returns the type of the declaration the reference points to; otherwise it
        /// returns null. For example, an unresolved reference with no DataTypeInfo yields null.
        /// </summary>
        protected string GetSqlType(object item) {
            string sqlType = null;
            if (!SpecifySqlTypeString(item, out sqlType)) {
                IDeclarationReference declarationReference = item as IDeclarationReference;
                if ((declarationReference != null) && (declarationReference.State == ReferenceState.Resolved)) {
                    SpecifySqlTypeString(declarationReference.ReferencedDeclaration, out sqlType);
                }
            }
            return sqlType;
        }

        /// <summary>
        /// Succeeds only for an ITypedDeclaration whose DataTypeInfo is set. On failure sqlType
        /// stays null, so GetSqlType can return it unchanged.
        /// </summary>
        private bool SpecifySqlTypeString(object item, out string sqlType) {
            sqlType = null;
            ITypedDeclaration tdecl = item as ITypedDeclaration;
            if ((tdecl != null) && (tdecl.DataTypeInfo != null)) {
                sqlType = tdecl.DataTypeInfo.GetTypeString(null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the name cell into colored segments. IColorizedItem is checked first, so an item
        /// that is both colorized and a Declaration keeps its own segments. Other declarations and
        /// completion items become one segment in the identifier color, and any other item gives
        /// null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual TextColor[] GetItemTextColor(object item) {
            TextColor[] textColors = null;
            IColorizedItem colorizedItem = item as IColorizedItem;
            if (colorizedItem != null) {
                textColors = colorizedItem.TextColors.ToArray();
            } else {
                Declaration declaration = item as Declaration;
                if (declaration != null) {
                    textColors = new TextColor[] { new TextColor(declaration.Name, identifierColor) };
                } else {
                    ICompletionItem completionItem = item as ICompletionItem;
                    if (completionItem != null) {
                        textColors = new TextColor[] { new TextColor(completionItem.Text, identifierColor) };
                    }
                }
            }
            return textColors;
        }

        /// <summary>
        /// Only resolves services and stores the font. The label controls are not built here, so
        /// until UpdateColorSchema runs (directly or by setting TextFont), GetControl returns null
        /// for the name and parent-name columns.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FlatView(IIocContainer container, Font textFont) {
            this.textFont = textFont;
            declarationRenderer = container.Resolve<IDeclarationRenderer>();
            imageRepository = ServiceManager.Images;
            imageControl = new TreeImageControl();
            syntaxSchema = container.Resolve<ISyntaxSchema>();
            this.container = container;
        }

        /// <summary>
        /// Reads the Text font-colors options as a sorted list keyed by element name. Every key
        /// read below must exist, because SortedList's indexer throws KeyNotFoundException for a
        /// missing one.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateColorSchema() {
            SortedList<string, ColoredElement> textElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");

            // The selection color and flag are set first and SpecifyColorSchema runs last, because
            // building the controls reads every color field set here.
            selectionForeColor = GetSelectionColor(textElements, out selectionDisabled);
            identifierColor = textElements["Identifier"].ForeColor;
            builtinFunctionColor = textElements["Function"].ForeColor;
            keywordColor = textElements["Keyword"].ForeColor;
            operatorColor = textElements["Operator"].ForeColor;
            builtinTypeColor = textElements["DataType"].ForeColor;
            stringColor = textElements["String"].ForeColor;
            SpecifyColorSchema(textElements);
        }

        /// <summary>
        /// The out flag is set when the SelectedLine element's EnabledControls lacks the
        /// ForeColorArray bit. The fore color is returned either way, but the controls then ignore
        /// it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Color GetSelectionColor(SortedList<string, ColoredElement> textElements, out bool selectionDisabled) {
            TextElement selectedStyle = (TextElement)textElements["SelectedLine"];
            selectionDisabled = (selectedStyle.EnabledControls & TextElementControls.ForeColorArray) == 0;
            return selectedStyle.ForeColor;
        }

        /// <summary>
        /// Rebuilds every label control with the current font and a freshly resolved formatter.
        /// When selection coloring is disabled, each TreeLabelControl gets the same color in both
        /// color slots and each ColorizedLabelControl gets no extra color. Otherwise
        /// selectionForeColor fills the second slot. Overrides call this first, as HierarchicalView
        /// does, so these fields are set.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> textElements) {
            ICodeFormatter formatter = container.Resolve<ICodeFormatter>();
            if (selectionDisabled) {
                identifierControl = new ColorizedLabelControl(textFont, formatter, string.Empty);
                dataTypeControl = new ColorizedLabelControl(textFont, formatter, "TextCase_DataType");
                keywordControl = new TreeLabelControl(builtinFunctionColor, builtinFunctionColor, textFont, formatter, "TextCase_Builtin");
                dataTypeFlatControl = new TreeLabelControl(keywordColor, keywordColor, textFont, formatter, "TextCase_Keyword");
                parentControl = new TreeLabelControl(stringColor, stringColor, textFont, formatter, string.Empty);
                identifierFlatControl = new TreeLabelControl(operatorColor, operatorColor, textFont, formatter, string.Empty);
                parentFlatControl = new ColorizedLabelControl(textFont, formatter, string.Empty);
            }
            else {
                identifierControl = new ColorizedLabelControl(selectionForeColor, textFont, formatter, string.Empty);
                dataTypeControl = new ColorizedLabelControl(selectionForeColor, textFont, formatter, "TextCase_DataType");
                keywordControl = new TreeLabelControl(builtinFunctionColor, selectionForeColor, textFont, formatter, "TextCase_Builtin");
                dataTypeFlatControl = new TreeLabelControl(keywordColor, selectionForeColor, textFont, formatter, "TextCase_Keyword");
                parentControl = new TreeLabelControl(stringColor, selectionForeColor, textFont, formatter, string.Empty);
                identifierFlatControl = new TreeLabelControl(operatorColor, selectionForeColor, textFont, formatter, string.Empty);
                parentFlatControl = new ColorizedLabelControl(selectionForeColor, textFont, formatter, string.Empty);
            }
        }

        private readonly IIocContainer container;

        /// <summary>
        /// SpecifyColorSchema passes this font to each control when it creates it.
        /// </summary>
        private Font textFont;
        public Font TextFont {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return textFont; }
            // Setting the font rebuilds all cell controls, because each one captured the old font
            // when it was made.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                textFont = value;
                UpdateColorSchema();
            }
        }

        /// <summary>
        /// Returns the name column's position as the given tree control reports it.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetNamesPosition(TreeTableControl treeControl) {
            return treeControl.GetColumnPosition(NameColumn);
        }

        /// <summary>
        /// Hook that GetMainTable runs after the three base columns exist. Overrides may add or
        /// insert columns; HierarchicalView, for example, inserts its expander columns at index 0.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void CreateAdditionalColumns(TreeTable table) {
        }

        #region DeclarationRenderer
        private readonly IDeclarationRenderer declarationRenderer;
        #endregion

        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TreeTable GetMainTable() {
            TreeTable table = new TreeTable();

            // Widths and paddings pass through WinUtils.Scale. The image column has a fixed width
            // equal to the scaled DefaultRowHeight and is neither selectable nor resizable.
            int indent = WinUtils.Scale(1);
            table.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Absolute, WinUtils.Scale(DefaultRowHeight)) {
                LeftPadding = indent,
                RightPadding = indent,
                IsSelectable = false,
                IsResizable = false
            });

            indent = WinUtils.Scale(2);
            // The name column sizes to its content within a 40 percent width and a scaled minimum
            // of 20.
            table.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto) {
                MinWidth = new TreeTableColumnWidth(WinUtils.Scale(20)),
                LeftPadding = indent,
                RightPadding = indent,
                Width = new TreeTableColumnWidth(40, WidthValueType.Percent)
            });

            indent = WinUtils.Scale(5);
            // The parent-name column is sparse and cannot be resized.
            table.AddColumn(new TreeTableColumn(ParentNameColumn, ColumnSizeType.Sparse){
                LeftPadding = indent,
                RightPadding = indent,
                IsResizable = false
            });

            // Runs last, so overrides see the three base columns already in place.
            CreateAdditionalColumns(table);

            return table;
        }

        /// <summary>
        /// A flat view has no sub-tables; HierarchicalView returns one for table sources.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual TreeTable GetTableForItem(object item) {
            return null;
        }

        /// <summary>
        /// No item has children in a flat view.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual IList GetChildren(object item) {
            return null;
        }

        /// <summary>
        /// Returns the largest of the unscaled default height, the image list's image height and
        /// the font height. For example, 16, 16 and a 19-pixel font give 19; with no font, only the
        /// first two count.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetRowHeight() {
            int imageHeight = imageRepository.ImageSize.Height;

            int height = Math.Max(DefaultRowHeight, imageHeight);
            if (textFont != null) {
                height = Math.Max(height, textFont.Height);
            }
            return height;
        }

        /// <summary>
        /// Sub-tables are not indented in a flat view.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int GetTablesIndent() {
            return 0;
        }

        /// <summary>
        /// Both checks compare the whole type for equality rather than testing mask bits.
        /// </summary>
        private bool IsBuiltinFunction(BitSet declarationType) {
            return declarationType == DeclarationType.BuiltInFunction || declarationType == DeclarationType.BuiltInTableFunction;
        }

        private bool IsBuiltinDataType(BitSet declarationType) {
            return declarationType == DeclarationType.SystemDataType || declarationType == DeclarationType.Sql92DataType;
        }

        /// <summary>
        /// Chooses the name cell's control by item kind. For declarations the order matters: a
        /// built-in function that is also IColorizedItem still gets keywordControl. Items of no
        /// listed kind get null.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TreeCellControl GetNameControl(object item) {
            TreeCellControl cellControl = null;
            Declaration declaration = item as Declaration;
            if (declaration != null) {
                if (IsBuiltinFunction(declaration.Type)) {
                    cellControl = keywordControl;
                } else if (declaration is IColorizedItem) {
                    cellControl = parentFlatControl;
                } else if (IsBuiltinDataType(declaration.Type)) {
                    cellControl = dataTypeControl;
                } else {
                    cellControl = identifierControl;
                }
            } else if (item is StringCompletionItem) {
                cellControl = parentControl;
            } else {
                KeywordItem keyword = item as KeywordItem;
                if (keyword != null) {
                    // Keywords whose token categories include KeywordBuiltin share keywordControl;
                    // all other keywords get dataTypeFlatControl.
                    if (syntaxSchema.GetTokenCategories(keyword.Token).HasFlag(TokenCategory.KeywordBuiltin)) {
                        cellControl = keywordControl;
                    } else {
                        cellControl = dataTypeFlatControl;
                    }
                }
                else if (item is CodeSnippetWrapper || item is CodeSnippet) {
                    cellControl = identifierControl;
                }
                else if (item is Internal.SqlCompletionItem sqlItem) { // the items the built list is made of (Internal.CompletionItemsBuilder)
                    cellControl = sqlItem.GetItemType() == Internal.CompletionItemKind.Keyword ? dataTypeFlatControl : identifierControl;
                }
            }
            return cellControl;
        }

        /// <summary>
        /// Dispatches on the column name; any column not named here gets null.
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual TreeCellControl GetControl(object item, TreeTableColumn column) {
            switch (column.Name) {
                case ImageColumn:
                    return imageControl;
                case NameColumn:
                    return GetNameControl(item);
                case ParentNameColumn:
                    // Items that pass IsReturnType break out to dataTypeFlatControl. This matches
                    // SpecifyParentName, which shows their data type in this column instead of a
                    // parent name.
                    if (!IsReturnType(item)) {
                        return identifierFlatControl;
                    }
                    break;
                default:
                    return null;
            }
            return dataTypeFlatControl;
        }

        private readonly IImageRepository imageRepository;

        private readonly TreeImageControl imageControl;
        private readonly ISyntaxSchema syntaxSchema;
        private ColorizedLabelControl identifierControl;
        private ColorizedLabelControl dataTypeControl;
        private TreeLabelControl keywordControl;

        private TreeLabelControl dataTypeFlatControl;
        private TreeLabelControl parentControl;
        private TreeLabelControl identifierFlatControl;
        private ColorizedLabelControl parentFlatControl;

        /// <summary>
        /// Clause-complete items, keywords and code snippets get a name cell spanning two columns,
        /// covering the parent-name column; every other cell spans one. Code snippet wrappers are
        /// not in this list.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetColSpan(object item, TreeTableColumn column) {
            if (column.Name == NameColumn && (item is ClauseCompleteItem || item is KeywordItem || item is CodeSnippet)) {
                return 2;
            } else {
                return 1;
            }
        }

        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool IsExpandedByDefault(object item) {
            return false;
        }

        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool NeedFilterChildren(object item) {
            return false;
        }

        /// <summary>
        /// Items that are not completion items get no image.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Image SpecifyImage(object item) {
            ICompletionItem completionItem = item as ICompletionItem;
            if (completionItem == null) {
                return null;
            } else {
                // The item's image and overlay are indexes in the image list (as the quick info's rows draw them).
                Bitmap image = completionItem.Image.GetBitmap(WinUtils.Scale, WinUtils.Scale);
                Bitmap overlay = completionItem.Overlay.GetBitmap(WinUtils.Scale, WinUtils.Scale);
                // The overlay is drawn at the bottom right only when both bitmaps exist; otherwise
                // the plain image, which may be null, is returned.
                return image != null && overlay != null ? image.AddOverlay(overlay, Devart.Windows.Forms.Drawing.OverlayPosition.BottomRight) : image;
            }
        }

        /// <summary>
        /// Values are boxed and cast to T, so T must match the column: Image for the image column,
        /// string or TextColor[] for the name column, and string for the parent name. A mismatched
        /// non-null value throws InvalidCastException, and unknown columns give default(T).
        /// </summary>
        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual T GetValue<T>(object item, TreeTableColumn column) {
            switch (column.Name) {
                case ImageColumn:
                    return (T)(object)SpecifyImage(item);
                case NameColumn:
                    TextColor[] itemColors = GetItemTextColor(item);
                    // A string request gets only the first segment's text, such as a declaration's
                    // name.
                    if (typeof(T) == typeof(string)) {
                        return (T)(object)itemColors[0].Text;
                    } else {
                        return (T)(object)itemColors;
                    }
                case ParentNameColumn:
                    return (T)(object)SpecifyParentName(item);
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Starts from a DeclarationCompletionItem's own parent name, which is null for other
        /// items. For a Declaration that value is always replaced. Return-type items show their
        /// data type; the others call SpecifyAliasName, which resets parentName even when it finds
        /// no alias.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string SpecifyParentName(object item) {
            string parentName = (item as Internal.DeclarationCompletionItem)?.GetParentName();
            Declaration declaration = item as Declaration;
            if (declaration != null) {
                // The cast holds because IsReturnType is true only for an ITypedDeclaration with
                // DataTypeInfo set.
                if (IsReturnType(declaration)) {
                    parentName = ((ITypedDeclaration)declaration).DataTypeInfo.GetTypeString(null);
                } else if (!SpecifyAliasName(declaration, out parentName) && declaration.Parent != null && declaration.Parent.Type != DeclarationType.UnnamedQuery) {
                    parentName = declaration.Parent.Name;
                } else if (declaration.Type == DeclarationType.SpatialReferenceSystem) {
                    parentName = declaration.Properties.GetProperty<string>("Name");
                }
            }
            return parentName;
        }

        /// <summary>
        /// Only references yield a name. Alias and column-alias references use their reference
        /// text, and mapped stored routines with a resolved target use that target's parent name.
        /// Every other case returns false with aliasName null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SpecifyAliasName(IDeclaration item, out string aliasName) {
            aliasName = null;
            IDeclarationReference reference = item as IDeclarationReference;
            if (reference == null) {
                return false;
            }
            else if (reference.Type == DeclarationType.Alias || reference.Type == DeclarationType.ColumnAlias) {
                aliasName = reference.ReferenceText;
            }
            else if (reference.ReferencedDeclaration != null && reference.Type == DeclarationType.MappedStoredRoutine) {
                aliasName = reference.ReferencedDeclaration.Parent.Name;
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists the declaration kinds whose data type is shown in the parent-name column instead
        /// of a parent. To qualify, an item must also be an ITypedDeclaration with DataTypeInfo
        /// set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsReturnType(object item) {
            ITypedDeclaration typedDeclaration = item as ITypedDeclaration;
            if (typedDeclaration == null || typedDeclaration.DataTypeInfo == null) {
                return false;
            }
            BitSet type = typedDeclaration.Type;
            return type == DeclarationType.BuiltInFunction ||
                   type == DeclarationType.BuiltInTableFunction ||
                   type == DeclarationType.Cursor ||
                   type == DeclarationType.CursorParameter ||
                   type == DeclarationType.CursorVariable ||
                   type == DeclarationType.Exception ||
                   type == DeclarationType.OutputParameter ||
                   type == DeclarationType.Parameter ||
                   type == DeclarationType.SystemVariable ||
                   type == DeclarationType.Variable ||
                   type == DeclarationType.Constant;
        }
    }
}
