/*
 * Supplies a flat three-column layout (image, name, parent name) and, per item and column, the
 * cell control and value for a tree-table list of declarations, keywords, snippets and completion
 * items. The list's color settings are read in UpdateColorSchema, which builds the label controls
 * through SpecifyColorSchema, so it has to run before GetControl can return anything but the image
 * control or null. GetControl and GetValue switch on the same column names: the name cell gets
 * colored text segments, and the parent-name cell gets either a data type string or an owner name.
 * IsTypeNeeded decides between the two in both methods, so the cell's control and its text stay
 * consistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  internal class FlatView : ITreeTableView
  {
    /// <summary>
    /// Index value meaning no item; kept for derived views.
    /// </summary>
    protected const int NoIndex = -1;

    /// <summary>
    /// Lower bound in pixels for the row height and the fixed width of the image column.
    /// </summary>
    protected const int DefaultRowHeight = 16;

    /// <summary>
    /// Column keys shared by GetMainTable, GetControl, GetValue and GetColSpan; renaming one
    /// requires changing all four switch sites.
    /// </summary>
    protected const string ImageColumn = "ImageColumn";
    protected const string NameColumn = "NameColumn";
    protected const string ParentNameColumn = "ParentNameColumn";

    protected Color selectionForeColor;
    protected Color identifierColor;
    protected Color builtinFunctionColor;
    protected Color keywordColor;
    protected Color operatorColor;
    protected Color builtinTypeColor;

    /// <summary>
    /// True when the selected-line color setting does not enable text color; the label controls
    /// then keep their own colors on selected rows.
    /// </summary>
    protected bool selectionDisabled;

    /// <summary>
    /// Captured by every label control at construction, so a new font only takes effect after the
    /// controls are rebuilt.
    /// </summary>
    private Font textFont;
    private IDeclarationRenderer renderer;

    private IImageRepository images;

    private TreeImageControl imageControl;

    private ColorizedLabelControl nameControl;
    private TreeLabelControl builtinFunctionNameControl;
    private TreeLabelControl keywordTextControl;
    private TreeLabelControl parentNameControl;
    private ColorizedLabelControl joinTextControl;

    public FlatView(Font textFont, IDeclarationRenderer renderer)
    { 
      this.textFont = textFont;
      this.renderer = renderer;
      this.images = ServiceManager.Images;
      this.imageControl = new TreeImageControl();
    }

    public void UpdateColorSchema()
    {      
      // Throws if the options value is not that list type or if any of the keys used below is
      // missing.
      SortedList<string, ColoredElement> textElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");

      // Must come before SpecifyColorSchema, which reads both selectionForeColor and
      // selectionDisabled.
      this.selectionForeColor = GetSelectionForeColor(textElements, out this.selectionDisabled);
      this.identifierColor = ((TextElement)textElements["Identifier"]).ForeColor;
      this.builtinFunctionColor = ((TextElement)textElements["Function"]).ForeColor;
      this.keywordColor = ((TextElement)textElements["Keyword"]).ForeColor;
      this.operatorColor = ((TextElement)textElements["Operator"]).ForeColor;
      this.builtinTypeColor = ((TextElement)textElements["DataType"]).ForeColor;
      this.SpecifyColorSchema(textElements);
    }

    private Color GetSelectionForeColor(SortedList<string, ColoredElement> textElements, out bool isDisabled)
    {
      TextElement textElement = (TextElement)textElements["SelectedLine"];
      // Disabled when the Text flag is not among the enabled controls of the selected-line
      // element.
      isDisabled = (textElement.EnabledControls & ColorizedControl.Text) == ColorizedControl.None;
      return textElement.ForeColor;
    }

    protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> textElements)
    {
      // In the disabled branch each TreeLabelControl gets its own color as the second argument
      // instead of the selection fore color, and the ColorizedLabelControls get no color at all.
      if (this.selectionDisabled)
      {
        this.nameControl = new ColorizedLabelControl(this.textFont);
        this.builtinFunctionNameControl = new TreeLabelControl(this.builtinFunctionColor, this.builtinFunctionColor, this.textFont);
        this.keywordTextControl = new TreeLabelControl(this.keywordColor, this.keywordColor, this.textFont);
        this.parentNameControl = new TreeLabelControl(this.operatorColor, this.operatorColor, this.textFont);
        this.joinTextControl = new ColorizedLabelControl(this.textFont);
      }
      else
      {
        this.nameControl = new ColorizedLabelControl(this.selectionForeColor, this.textFont);
        this.builtinFunctionNameControl = new TreeLabelControl(this.builtinFunctionColor, this.selectionForeColor, this.textFont);
        this.keywordTextControl = new TreeLabelControl(this.keywordColor, this.selectionForeColor, this.textFont);
        this.parentNameControl = new TreeLabelControl(this.operatorColor, this.selectionForeColor, this.textFont);
        this.joinTextControl = new ColorizedLabelControl(this.selectionForeColor, this.textFont);
      }
    }

    public Font TextFont
    {
      get
      {
        return this.textFont;
      }
      set
      {
        // Rebuilding the controls is required because each one holds the font it was created with.
        this.textFont = value;
        this.UpdateColorSchema();
      }
    }

    public int GetNamesPosition(TreeTableControl treeControl)
    {
      return treeControl.GetColumnPosition(NameColumn);
    }

    protected virtual void CreateAdditionalColumns(TreeTable table)
    {
    }

    public TreeTable GetMainTable()
    {
      TreeTable treeTable = new TreeTable();
      // Fixed-width image column, as wide as the default row height; it cannot be selected or
      // resized.
      treeTable.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Absolute, DefaultRowHeight)
      {
        LeftPadding = 1,
        RightPadding = 1,
        IsSelectable = false,
        IsResizable = false
      });

      // Auto-sized name column, starting at 40 percent of the width and never narrower than 20.
      treeTable.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto)
      {
        MinWidth = new TreeTableColumnWidth(20),
        LeftPadding = 2,
        RightPadding = 2,
        Width = new TreeTableColumnWidth(40, WidthValueType.Percent)
      });

      // Parent-name column with sparse sizing; a name cell with col span 2 covers it.
      treeTable.AddColumn(new TreeTableColumn(ParentNameColumn, ColumnSizeType.Sparse)
      {
        LeftPadding = 5,
        RightPadding = 5,
        IsResizable = false
      });

      // Derived views append their columns after the three base ones.
      this.CreateAdditionalColumns(treeTable);

      return treeTable;
    }

    public virtual TreeTable GetTableForItem(object item)
    {
      return null;
    }

    public virtual IList GetChildren(object item)
    {
      return null;
    }

    /// <summary>
    /// Example: a 16-pixel image with a 13-pixel font gives 16; a 20-pixel image gives 20; with an
    /// 18-pixel font and a 16-pixel image the result is 18.
    /// </summary>
    public int GetRowHeight()
    {
      int imageHeight = this.images.ImageSize.Height;
      int result = Math.Max(DefaultRowHeight, imageHeight);

      if (this.textFont != null)
        result = Math.Max(result, this.textFont.Height);

      return result;
    }

    public virtual int GetTablesIndent()
    {
      return 0;
    }

    private bool IsBuiltIn(BitSet type)
    {
      // Covers both built-in function kinds; IsTypeNeeded lists the same two among the typed
      // kinds.
      return (type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction);
    }

    /// <summary>
    /// Returns null for items that are none of the handled kinds, which leaves the name cell
    /// without a control.
    /// </summary>
    private TreeCellControl GetNameControl(object item)
    {
      TreeCellControl result = null;

      Declaration declaration;
      if ((declaration = item as Declaration) != null)
      {
        // The built-in check comes first, so a built-in function that also implements
        // IColorizedItem still gets the function-colored control.
        if (this.IsBuiltIn(declaration.Type))
          result = this.builtinFunctionNameControl;
        else if (declaration is IColorizedItem)
          result = this.joinTextControl;
        else
          result = this.nameControl;
      }
      else if (item is KeywordItem)
        result = this.keywordTextControl;
      else if (item is CodeSnippetWrapper || item is CodeSnippet)
        result = nameControl;
      
      return result;
    }

    /// <summary>
    /// Looks at the item's own data type first; for a resolved reference without one, it uses the
    /// type of the referenced declaration. Returns null if neither has type info.
    /// </summary>
    protected string GetSqlType(object item)
    {
      string result = null;
      
      if (!this.TryGetSqlType(item, out result))
      {
        IDeclarationReference declarationReference = item as IDeclarationReference;
        if (declarationReference != null && declarationReference.State == ReferenceState.Resolved)
          this.TryGetSqlType(declarationReference.ReferencedDeclaration, out result);
      }

      return result;
    }

    private bool TryGetSqlType(object declaration, out string result)
    {
      result = null;

      ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
      if (typedDeclaration != null && typedDeclaration.DataTypeInfo != null)
      {
        // Passing null to GetTypeString requests the default formatting of the type string.
        result = typedDeclaration.DataTypeInfo.GetTypeString(null);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns segments of text, each with a color: an IColorizedItem gives its own segments, while
    /// a declaration or completion item gives one identifier-colored segment holding its name or
    /// text. Any other item gives null.
    /// </summary>
    protected virtual TextColor[] GetItemTextColor(object item)
    {
      TextColor[] result = null;

      IColorizedItem colorizedItem;
      if ((colorizedItem = item as IColorizedItem) != null)
        result = colorizedItem.TextColors.ToArray();
      else
      {
        Declaration declaration;
        if ((declaration = item as Declaration) != null)
          result = new TextColor[] { new TextColor(declaration.Name, this.identifierColor) };
        else
        {
          ICompletionItem completionItem;
          if ((completionItem = item as ICompletionItem) != null)
            result = new TextColor[] { new TextColor(completionItem.Text, this.identifierColor) };
        }
      }

      return result;
    }

    /// <summary>
    /// Alias and column-alias references show their reference text. A mapped stored routine shows
    /// the name of its referenced declaration's parent, provided the target is not null. Any other
    /// item returns false and GetParentName falls back to the declaration's own parent.
    /// </summary>
    private bool TryGetReferenceParentName(IDeclaration declaration, out string name)
    {
      name = null;

      IDeclarationReference reference = declaration as IDeclarationReference;
      if (reference == null)
        return false;

      if (reference.Type == DeclarationType.Alias || reference.Type == DeclarationType.ColumnAlias)
        name = reference.ReferenceText;
      else if (reference.ReferencedDeclaration != null && reference.Type == DeclarationType.MappedStoredRoutine)
        name = reference.ReferencedDeclaration.Parent.Name;
      else
        return false;

      return true;
    }

    /// <summary>
    /// Typed declarations of the kinds in IsTypeNeeded show their type string. Otherwise a
    /// reference name is tried, and then the parent's name, unless the parent is an unnamed query.
    /// Non-declarations give null.
    /// </summary>
    private string GetParentName(object item)
    {
      string result = null;
      Declaration declaration = item as Declaration;
      if (declaration != null)
      {
        if (this.IsTypeNeeded(declaration))
          result = ((ITypedDeclaration)declaration).DataTypeInfo.GetTypeString(null);
        else if (!this.TryGetReferenceParentName(declaration, out result))
          if (declaration.Parent != null && declaration.Parent.Type != DeclarationType.UnnamedQuery)
            result = declaration.Parent.Name;
      }
      return result;
    }

    public virtual TreeCellControl GetControl(object item, TreeTableColumn column)
    {
      switch (column.Name)
      {
        case ImageColumn:
          return this.imageControl;
        case NameColumn:
          return this.GetNameControl(item);
        case ParentNameColumn:
          // Typed items get the keyword-colored control because GetParentName returns their type
          // string for this cell.
          if (!this.IsTypeNeeded(item))
            return this.parentNameControl;
          return this.keywordTextControl;
        default:
          return null;
      }
    }

    private bool IsExtendedSpanItem(object item)
    {
      // Clause completions, keywords and code snippets have no parent name, so their name cell
      // spans the parent-name column.
      return item is ClauseCompleteItem || item is KeywordItem || item is CodeSnippet;
    }

    public int GetColSpan(object item, TreeTableColumn column)
    {
      if (column.Name != NameColumn)
        return 1;
      // Only the name column can span two columns; every other column, and any other item, spans
      // one.
      return this.IsExtendedSpanItem(item) ? 2 : 1;
    }

    public virtual bool IsExpandedByDefault(object item)
    {
      return false;
    }

    public virtual bool NeedFilterChildren(object item)
    {
      return false;
    }

    private Image GetImage(object item)
    {
      ICompletionItem completionItem = item as ICompletionItem;
      if (completionItem == null)
        return null;
      // Items that are not completion items get no image.
      return this.images.GetImage(completionItem.ImageIndex, completionItem.OverlayIndex);
    }

    /// <summary>
    /// The result is cast through object, so an unsupported T throws InvalidCastException. Unknown
    /// columns give default(T).
    /// </summary>
    public virtual T GetValue<T>(object item, TreeTableColumn column)
    {
      string name;
      switch (name = column.Name)
      {
        case ImageColumn:
          return (T)(object)this.GetImage(item);
        case NameColumn:
          {
            TextColor[] textColor = this.GetItemTextColor(item);
            // Callers that ask for a string get only the text of the first colored segment.
            if (typeof(T) == typeof(string))
              return (T)(object)textColor[0].Text;
            return (T)(object)textColor;
          }
        case ParentNameColumn:
          return (T)(object)this.GetParentName(item);
        default:
          return default(T);
      }
    }

    private bool IsTypeNeeded(object item)
    {
      ITypedDeclaration typedDeclaration = item as ITypedDeclaration;
      // Items without type info never show a type, whatever their declaration kind.
      if (typedDeclaration == null || typedDeclaration.DataTypeInfo == null)
        return false;
      return
        typedDeclaration.Type == DeclarationType.BuiltInFunction ||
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
