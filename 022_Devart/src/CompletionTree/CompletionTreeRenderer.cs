/*
 * Supplies the completion list's three-column tree table and decides, item by item, which image,
 * text and painter each cell gets. ReloadColors reads the font color options and builds one
 * painter per token kind. GetCellStyle and GetCellText then pick among those painters and strings
 * by column name and by the item's runtime type. Declarations, keyword items, templates and
 * snippets are handled separately. The column names created in CreateTreeTable are the same
 * literals that GetCellStyle, GetCellText, GetSortPriority and GetNameColumnIndex switch on.
 */
using gp;
using Devart.Shell.Common;
namespace CompletionTree {
 using System;
 using System.Collections.Generic;
 using System.Drawing;
 using System.Linq;
 using Devart.SytaTor.ZalbeLia;
 using Devart.SytaTor.DeclarationRepository;
 using Devart.SytaTor;
 using Devart.Shell;
 using QkRkJkvv3pM5Mm7E42;
 using vjBxdD2jfFqKvP0gg7a;
 using dyOcIaccSaRJgcEcFlG;
 using PeOXKZe91EiSbcgOM0;
 using ehhYYPwyrQGYNw6Nmyb;
 using Xub35X4C6aEeMHphkt;
 using H4KCAp2teAhTL1TSi7Q;

 internal class CompletionTreeRenderer : D4exHKcdo8wuAexCUOd.ITreeTableProvider {

  private System.Drawing.Font font;
  private IDeclarationRenderer declarationRenderer;
  private IImageRepository imageRepository;
  private ImageColumnRenderer imageColumnRenderer;
  /// <summary>
  /// These style fields stay null until ReloadColors runs, either directly or through the Font
  /// setter, because the constructor does not build them; until then the name and parent columns
  /// get null painters.
  /// </summary>
  private TokenStyle identifierStyle;

  private TokenStyle functionStyle;

  private TokenStyle keywordStyle;

  private TokenStyle operatorStyle;

  private DeclarationStyle declarationStyle;

  public CompletionTreeRenderer(System.Drawing.Font font, IDeclarationRenderer declarationRenderer) {
   this.font = font;
   this.declarationRenderer = declarationRenderer;
   imageRepository = ServiceManager.Images;
   imageColumnRenderer = new ImageColumnRenderer();
  }

  public void ReloadColors() {
   // The cast assumes the options service stores this entry as a sorted list of colored elements;
   // a missing key in the lookups below throws.
   var textElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
   ApplyColors(textElements);
  }

  /// <summary>
  /// When the selected line has no background enabled, each token's own color is passed in place of
  /// the selected-line color, and the declaration style is built from the font alone.
  /// </summary>
  protected virtual void ApplyColors(SortedList<string, ColoredElement> textElements) {
   bool noSelectionBackground;
   var selectionColor = GetSelectionColor(textElements, out noSelectionBackground);
   var identifierColor = ((TextElement)textElements["Identifier"]).ForeColor;
   var functionColor = ((TextElement)textElements["Function"]).ForeColor;
   var keywordColor = ((TextElement)textElements["Keyword"]).ForeColor;
   var operatorColor = ((TextElement)textElements["Operator"]).ForeColor;

   if (noSelectionBackground) {
    identifierStyle = new TokenStyle(identifierColor, identifierColor, font);
    functionStyle = new TokenStyle(functionColor, functionColor, font);
    keywordStyle = new TokenStyle(keywordColor, keywordColor, font);
    operatorStyle = new TokenStyle(operatorColor, operatorColor, font);
    declarationStyle = new DeclarationStyle(font);
   } else {
    identifierStyle = new TokenStyle(identifierColor, selectionColor, font);
    functionStyle = new TokenStyle(functionColor, selectionColor, font);
    keywordStyle = new TokenStyle(keywordColor, selectionColor, font);
    operatorStyle = new TokenStyle(operatorColor, selectionColor, font);
    declarationStyle = new DeclarationStyle(selectionColor, font);
   }
  }

  protected Color GetSelectionColor(SortedList<string, ColoredElement> textElements, out bool noSelectionBackground) {
   var selectedLine = (TextElement)textElements["SelectedLine"];
   // The flag is true when the Background bit is clear in the selected line's enabled controls,
   // and the returned color is that line's fore color.
   noSelectionBackground = (selectedLine.EnabledControls & EnabledControl.Background) == 0;
   return selectedLine.ForeColor;
  }

  public System.Drawing.Font Font {
   get {
    return font;
   }
   set {
    font = value;
    // Rebuilds every style so it picks up the new font.
    ReloadColors();
   }
  }

  public int GetNameColumnIndex(CellContext context) {
   // Works only while the literal matches the name column added in CreateTreeTable.
   return context.GetColumnIndex("NameColumn");
  }

  protected virtual void ConfigureColumns(TreeTable table) {}

  public TreeTable CreateTreeTable() {
   var table = new TreeTable();
   // The image column is a fixed 16 pixels plus 1 pixel of padding per side. The name column sizes
   // automatically, starting at 40 percent with a 20 minimum. The parent column takes the space
   // that is left.
   table.AddColumn(new TreeTableColumn("ImageColumn", ColumnSizeType.Absolute, 16) {
    LeftPadding = 1,
    RightPadding = 1,
    IsSelectable = false,
    IsResizable = false
   });
   table.AddColumn(new TreeTableColumn("NameColumn", ColumnSizeType.Auto) {
    MinWidth = new TreeTableColumnWidth(20),
    LeftPadding = 2,
    RightPadding = 2,
    Width = new TreeTableColumnWidth(40, WidthValueType.Percent)
   });
   table.AddColumn(new TreeTableColumn("ParentNameColumn", ColumnSizeType.Sparse) {
    LeftPadding = 5,
    RightPadding = 5,
    IsResizable = false
   });
   // Subclasses can add or adjust columns here, after the three base columns exist.
   ConfigureColumns(table);
   return table;
  }

  public virtual TreeTable GetNestedTable(object item) {
   return null;
  }

  public virtual System.Collections.IList GetChildren(object item) {
   return null;
  }

  public int GetRowHeight() {
   var imageHeight = imageRepository.ImageSize.Height;
   // A row is the tallest of 16, the image height and the font height; with 16-pixel images and an
   // 18-pixel font it is 18.
   var height = Math.Max(16, imageHeight);

   if (font != null) {
    height = Math.Max(height, font.Height);
   }
   return height;
  }

  public virtual int GetIndentWidth() {
   return 0;
  }

  private bool IsBuiltInFunction(BitSet type) {
   return type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction;
  }

  /// <summary>
  /// Built-in functions use the function color and parameters use the declaration style. Other
  /// declarations, templates and snippets use the identifier color, and keyword items use the
  /// keyword color. Anything else gets null.
  /// </summary>
  private CellPainter GetNameCellStyle(object item) {
   CellPainter style = null;
   Declaration declaration;

   if ((declaration = item as Declaration) != null) {
    if (IsBuiltInFunction(declaration.Type)) {
     style = functionStyle;
    } else if (declaration is ParameterDeclaration) {
     style = declarationStyle;
    } else {
     style = identifierStyle;
    }
   } else if (item is KeywordItem) {
    style = keywordStyle;
   } else if (item is ItemTemplate || item is CodeSnippet) {
    style = identifierStyle;
   }
   return style;
  }

  /// <summary>
  /// Declarations show their Name; other completion items show Text; any other object yields null.
  /// </summary>
  private string GetNameText(object item) {
   string text = null;
   Declaration declaration;

   if ((declaration = item as Declaration) != null) {
    text = declaration.Name;
   } else {
    ICompletionItem completionItem;

    if ((completionItem = item as ICompletionItem) != null) {
     text = completionItem.Text;
    }
   }
   return text;
  }

  /// <summary>
  /// Succeeds only for references whose target is set. An alias yields its reference text, and a
  /// mapped stored routine yields the name of its target's parent.
  /// </summary>
  private bool TryGetReferenceText(IDeclaration declaration, out string text) {
   text = null;
   var reference = declaration as IDeclarationReference;

   if (reference == null || reference.ReferencedDeclaration == null) {
    return false;
   }

   if (reference.Type == DeclarationType.Alias) {
    text = reference.ReferenceText;
   } else if (reference.Type == DeclarationType.MappedStoredRoutine) {
    text = reference.ReferencedDeclaration.Parent.Name;
   } else {
    return false;
   }
   return true;
  }

  private string GetParentNameText(object item) {
   string text = null;
   var declaration = item as Declaration;

   if (declaration != null) {
    // Typed kinds listed in HasDataType show their data type string. Otherwise alias or routine
    // reference text is tried, and then the parent's name, unless the parent is an unnamed query.
    if (HasDataType(declaration)) {
     text = ((ITypedDeclaration)declaration).DataTypeInfo.GetTypeString(null);
    } else if (!TryGetReferenceText(declaration, out text) && declaration.Parent != null && declaration.Parent.Type != DeclarationType.UnnamedQuery) {
     text = declaration.Parent.Name;
    }
   }
   return text;
  }

  public virtual CellPainter GetCellStyle(object item, TreeTableColumn column) {
   string name;

   if ((name = column.Name) != null) {
    switch (name) {
    case "ImageColumn":
     return imageColumnRenderer;
    case "NameColumn":
     return GetNameCellStyle(item);
    case "ParentNameColumn":

     // Matches GetParentNameText, so data type text is painted in the keyword color and parent or
     // reference names in the operator color.
     if (!HasDataType(item)) {
      return operatorStyle;
     }
     return keywordStyle;
    }
   }
   return null;
  }

  private bool IsSpecialItem(object item) {
   return item is ClauseCompleteItem || item is KeywordItem || item is CodeSnippet;
  }

  public int GetSortPriority(object item, TreeTableColumn column) {
   // Clause-complete items, keywords and snippets get priority 2 in the name column; every other
   // item or column gets 1.
   if (!(column.Name == "NameColumn") || !IsSpecialItem(item)) {
    return 1;
   }
   return 2;
  }

  public virtual bool HasChildren(object item) {
   return false;
  }

  public virtual bool CanSelect(object item) {
   return false;
  }

  public virtual Image GetImage(object item, TreeTableColumn column) {
   // The column is not consulted, so any completion item yields its image for whichever column
   // asks, and non-completion items get none.
   var completionItem = item as ICompletionItem;
   if (completionItem == null) {
    return null;
   }
   return imageRepository.GetImage(completionItem.ImageIndex, completionItem.OverlayIndex);
  }

  public virtual string GetCellText(object item, TreeTableColumn column) {
   string name;

   if ((name = column.Name) != null) {
    switch (name) {
    case "NameColumn":
     return GetNameText(item);
    case "ParentNameColumn":
     return GetParentNameText(item);
    }
   }
   return null;
  }

  private bool HasDataType(object item) {
   var typed = item as ITypedDeclaration;

   // True only for a typed declaration with non-null type info whose kind is one of the eleven
   // listed, such as variables, parameters, cursors and built-in functions.
   if (typed == null || typed.DataTypeInfo == null) {
    return false;
   }
   return typed.Type == DeclarationType.BuiltInFunction || typed.Type == DeclarationType.BuiltInTableFunction || typed.Type == DeclarationType.Cursor || typed.Type == DeclarationType.CursorParameter || typed.Type == DeclarationType.CursorVariable || typed.Type == DeclarationType.Exception || typed.Type == DeclarationType.OutputParameter || typed.Type == DeclarationType.Parameter || typed.Type == DeclarationType.SystemVariable || typed.Type == DeclarationType.Variable || typed.Type == DeclarationType.Constant;
  }
 }
}
