/*
 * Supplies the layout and cell contents for a tree table that lists declarations, keywords and
 * code snippets as flat rows with image, name and parent-name columns. UpdateColorSchema reads the
 * editor's text colors from the options and then calls SpecifyColorSchema to build the shared
 * label controls. Those controls stay null until that call, so it (or setting TextFont) must run
 * before GetControl is asked for name or parent-name cells. GetControl picks a cell control per
 * item and column, and GetValue feeds the matching content: image, colored text runs, or type,
 * alias or parent text. Subclasses add columns and nesting through the virtual hooks, which here
 * return null, 0 or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.SytaTor.ZalbeLia
{
	internal class FlatView: ITreeTableView
	{
		protected const int NoIndex = -1;
		/// <summary>
		/// Serves both as the fixed width of the image column and as the minimum row height.
		/// </summary>
		protected const int DefaultRowHeight = 16;

		/// <summary>
		/// These names are the keys that GetControl and GetValue switch on and that
		/// GetNamesPosition looks up.
		/// </summary>
		protected const string ImageColumn = "ImageColumn";
		protected const string NameColumn = "NameColumn";
		protected const string ParentNameColumn = "ParentNameColumn";

		/// <summary>
		/// Set by UpdateColorSchema and used as the selected-state color of the labels.
		/// </summary>
		protected Color selectionForeColor;

		protected Color identifierColor;
		protected Color builtinFunctionColor;
		protected Color keywordColor;
		protected Color operatorColor;
		protected Color builtinTypeColor;

		/// <summary>
		/// True when the SelectedLine element has its ForeColorEnabled flag cleared; labels then
		/// keep their own colors when selected.
		/// </summary>
		protected bool selectionDisabled;

		private Font textFont;

		private readonly IDeclarationRenderer declarationRenderer;
		private readonly IImageRepository images;

		/// <summary>
		/// Created once and shared by every image cell.
		/// </summary>
		private readonly TreeImageControl imageControl;
		/// <summary>
		/// The label controls are rebuilt on each color update, because each one captures the font
		/// and colors when it is constructed.
		/// </summary>
		private ColorizedLabelControl nameControl;
		private TreeLabelControl builtinNameControl;
		private TreeLabelControl keywordNameControl;
		private TreeLabelControl operatorNameControl;
		private ColorizedLabelControl parentNameControl;

		public FlatView(Font textFont, IDeclarationRenderer renderer)
		{
			this.textFont = textFont;
			this.declarationRenderer = renderer;
			images = ServiceManager.Images;

			imageControl = new TreeImageControl();
		}

		public void UpdateColorSchema()
		{
			// The SortedList indexer throws KeyNotFoundException if any of the keys read below is
			// absent from the options.
			var textElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");

			TextElement selectedLineElement = (TextElement)textElements["SelectedLine"];
			// Bitmask test: any set ForeColorEnabled bit keeps selection coloring on.
			selectionDisabled = (selectedLineElement.EnabledControls & ColorExtended.ForeColorEnabled) == 0;
			selectionForeColor = ((ColoredElement)selectedLineElement).ForeColor;

			identifierColor = ((ColoredElement)(TextElement)textElements["Identifier"]).ForeColor;
			builtinFunctionColor = ((ColoredElement)(TextElement)textElements["Function"]).ForeColor;
			keywordColor = ((ColoredElement)(TextElement)textElements["Keyword"]).ForeColor;
			operatorColor = ((ColoredElement)(TextElement)textElements["Operator"]).ForeColor;
			builtinTypeColor = ((ColoredElement)(TextElement)textElements["DataType"]).ForeColor;

			// Runs last so that every color field read above is already set when the labels are
			// built.
			SpecifyColorSchema(textElements);
		}

		/// <summary>
		/// The second TreeLabelControl color equals the first when selection coloring is off and is
		/// selectionForeColor otherwise; ColorizedLabelControl is given selectionForeColor only in
		/// the second case.
		/// </summary>
		protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> textElements)
		{
			if (selectionDisabled)
			{
				nameControl = new ColorizedLabelControl(textFont);
				builtinNameControl = new TreeLabelControl(builtinFunctionColor, builtinFunctionColor, textFont);
				keywordNameControl = new TreeLabelControl(keywordColor, keywordColor, textFont);
				operatorNameControl = new TreeLabelControl(operatorColor, operatorColor, textFont);
				parentNameControl = new ColorizedLabelControl(textFont);
			}
			else
			{
				nameControl = new ColorizedLabelControl(selectionForeColor, textFont);
				builtinNameControl = new TreeLabelControl(builtinFunctionColor, selectionForeColor, textFont);
				keywordNameControl = new TreeLabelControl(keywordColor, selectionForeColor, textFont);
				operatorNameControl = new TreeLabelControl(operatorColor, selectionForeColor, textFont);
				parentNameControl = new ColorizedLabelControl(selectionForeColor, textFont);
			}
		}

		public Font TextFont
		{
			get { return textFont; }
			// Changing the font rereads the colors and rebuilds every label, since the old ones
			// still hold the previous font.
			set
			{
				textFont = value;
				UpdateColorSchema();
			}
		}

		#region Implementation of ITreeTableView
		
		public int GetNamesPosition(TreeTableControl treeControl)
		{
			return treeControl.GetColumnPosition(NameColumn);
		}
		/// <summary>
		/// Called after the three base columns exist, so an override can insert columns before them
		/// or append after them.
		/// </summary>
		protected virtual void CreateAdditionalColumns(TreeTable table) { }
		
		public TreeTable GetMainTable()
		{
			var generalTable = new TreeTable();
			// A fixed 16-pixel width keeps the image column square with a default-height row.
			generalTable.AddColumn(new TreeTableColumn(ImageColumn, ColumnSizeType.Absolute, DefaultRowHeight) { LeftPadding = 1, RightPadding = 1, IsSelectable = false, IsResizable = false });
			// The name column auto-sizes from a starting 40 percent width but never below 20.
			generalTable.AddColumn(new TreeTableColumn(NameColumn, ColumnSizeType.Auto) { MinWidth = new TreeTableColumnWidth(20), LeftPadding = 2, RightPadding = 2, Width = new TreeTableColumnWidth(40, WidthValueType.Percent) });
			// The parent column is sparse and not resizable, taking what space the other columns
			// leave.
			generalTable.AddColumn(new TreeTableColumn(ParentNameColumn, ColumnSizeType.Sparse) { LeftPadding = 5, RightPadding = 5, IsResizable = false });

			CreateAdditionalColumns(generalTable);

			return generalTable;
		}

		/// <summary>
		/// A flat view has no nested table for any item; HierarchicalView overrides this.
		/// </summary>
		public virtual TreeTable GetTableForItem(object item)
		{
			return null;
		}
		
		/// <summary>
		/// Returns null for every item, so no row has children here.
		/// </summary>
		public virtual IList GetChildren(object item)
		{
			return null;
		}

		/// <summary>
		/// Takes the largest of 16, the image height and the font height. For example, 16-pixel
		/// images and a font of height 18 give 18; a null font leaves only the first two.
		/// </summary>
		public int GetRowHeight()
		{
			int imageHeight = images.ImageSize.Height;

			int result = Math.Max(DefaultRowHeight, imageHeight);
			if (textFont != null)
			{
				result = Math.Max(result, textFont.Height);
			}

			return result;
		}

		public virtual int GetTablesIndent()
		{
			return 0;
		}

		/// <summary>
		/// Uses equality, not a bit test, so only these two exact types count.
		/// </summary>
		private bool IsBuiltInFunction(BitSet type)
		{
			return type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction;
		}

		/// <summary>
		/// Built-in functions are tested first, so they get the built-in label even if they are
		/// also IColorizedItem. Other colorized declarations use parentNameControl, keywords use
		/// the keyword label, snippets use the plain name label, and any other item gets null.
		/// </summary>
		private TreeCellControl FindTreeCellControl(object obj)
		{
			TreeCellControl result = null;

			Declaration decl;
			if ((decl = obj as Declaration) != null)
			{
				if (IsBuiltInFunction(decl.Type))
				{
					result = builtinNameControl;
				}
				else if (decl is IColorizedItem)
				{
					result = parentNameControl; // parentName has no underline and has colorized text
				}
				else
				{
					result = nameControl;
				}
			}
			else if (obj is KeywordItem)
			{
				result = keywordNameControl;
			}
			else if (obj is CodeSnippetWrapper || obj is CodeSnippet)
			{
				result = nameControl;
			}

			return result;
		}

		/// <summary>
		/// Uses the item's own data type. Failing that, it uses the data type of the declaration
		/// that a resolved reference points to. Unresolved references and untyped items yield null.
		/// </summary>
		protected string GetSqlType(object item)
		{
			string result = null;

			if (!TryGetTypedDeclarationSqlType(item, out result))
			{
				var reference = item as IDeclarationReference;
				if (reference != null && reference.State == ReferenceState.Resolved)
				{
					TryGetTypedDeclarationSqlType(reference.ReferencedDeclaration, out result);
				}
			}

			return result;
		}

		private bool TryGetTypedDeclarationSqlType(object item, out string result)
		{
			result = null;
			var typed = item as ITypedDeclaration;
			if (typed != null && typed.DataTypeInfo != null)
			{
				// GetTypeString is called with null here and at every other call in these files.
				result = typed.DataTypeInfo.GetTypeString(null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// An IColorizedItem's own runs take precedence. A Declaration or ICompletionItem becomes
		/// one run of its name or text in identifierColor. Any other item yields null.
		/// </summary>
		protected virtual TextColor[] GetItemTextColor(object item)
		{
			TextColor[] colors = null;

			IColorizedItem colorizedItem;

			if ((colorizedItem = item as IColorizedItem) != null)
			{
				colors = colorizedItem.TextColors.ToArray();
			}
			else
			{
				Declaration decl;
				if ((decl = item as Declaration) != null)
				{
					colors = new TextColor[] { new TextColor(decl.Name, identifierColor) };
				}
				else
				{
					ICompletionItem completionItem;
					if ((completionItem = item as ICompletionItem) != null)
					{
						colors = new TextColor[] { new TextColor(completionItem.Text, identifierColor) };
					}
				}
			}

			return colors;
		}

		/// <summary>
		/// Gives the parent-column text for references. Alias and column-alias references show
		/// their reference text, and a mapped stored routine with a target shows the target's
		/// parent name. For non-references and other types it returns false with result null.
		/// </summary>
		private bool ParentAliasOrOwnQuery(IDeclaration decl, out string result)
		{
			result = null;
			IDeclarationReference reference = decl as IDeclarationReference;
			if (reference == null)
			{
				return false;
			}

			if (reference.Type == DeclarationType.Alias || reference.Type == DeclarationType.ColumnAlias)
			{
				result = reference.ReferenceText;
			}
			else if (reference.ReferencedDeclaration != null && reference.Type == DeclarationType.MappedStoredRoutine)
			{
				result = reference.ReferencedDeclaration.Parent.Name;
			}
			else
			{
				return false;
			}
			return true;
		}

		#region Implementation of detail properties

		/// <summary>
		/// Parent-column text: function-like typed declarations show their type string, then alias
		/// or routine text is tried. Otherwise the parent's name is used, unless the parent is an
		/// unnamed query; non-declarations get null.
		/// </summary>
		private string GetReferenceProperty(object item)
		{
			string result = null;

			Declaration decl = item as Declaration;
			if (decl != null)
			{
				if (DeclarationSeemsLikeFunction(decl))
				{
					// The cast and the DataTypeInfo call rely on DeclarationSeemsLikeFunction
					// having confirmed an ITypedDeclaration with non-null DataTypeInfo.
					ITypedDeclaration el = (ITypedDeclaration)decl;
					result = el.DataTypeInfo.GetTypeString(null);
				}
				else if (ParentAliasOrOwnQuery(decl, out result))
				{
				}
				else if (decl.Parent != null && decl.Parent.Type != DeclarationType.UnnamedQuery)
				{
					result = decl.Parent.Name;
				}
			}
			return result;
		}

		public virtual TreeCellControl GetControl(object item, TreeTableColumn column)
		{
			switch (column.Name)
			{
				case ImageColumn:
					return imageControl;
				case NameColumn:
					return FindTreeCellControl(item);
				case ParentNameColumn:
					// The parent cell is drawn in keyword colors for function-like items, such as
					// their type string, and in operator colors otherwise.
					if (DeclarationSeemsLikeFunction(item))
						return keywordNameControl;
					return operatorNameControl;
				default:
					return null;
			}
		}

		private bool ContainsUnderlinedControl(object item)
		{
			return item is ClauseCompleteItem || item is KeywordItem || item is CodeSnippet;
		}

		/// <summary>
		/// Clause items, keywords and snippets let their name cell span into the parent column. For
		/// example, a KeywordItem gets 2 in NameColumn and 1 in any other column.
		/// </summary>
		public int GetColSpan(object item, TreeTableColumn column)
		{
			if (!(column.Name == NameColumn && ContainsUnderlinedControl(item)))
			{
				return 1;
			}

			return 2;
		}

		public virtual bool IsExpandedByDefault(object item)
		{
			return false;
		}

		public virtual bool NeedFilterChildren(object item)
		{
			return false;
		}

		private Image GetCompletionItemImage(object item)
		{
			ICompletionItem completionItem = item as ICompletionItem;

			// Builds the image from the item's ImageIndex and OverlayIndex; items that are not
			// completion items get no image.
			return completionItem == null ?
				null : images.GetImage(completionItem.ImageIndex, completionItem.OverlayIndex);
		}

		/// <summary>
		/// T must fit the column: Image for the image column, string or TextColor[] for the name
		/// column, string for the parent column.
		/// </summary>
		public virtual T GetValue<T>(object item, TreeTableColumn column)
		{
			string s = column.Name;

			switch (s)
			{
				case ImageColumn:
					return (T)(object)GetCompletionItemImage(item);
				case NameColumn:
					TextColor[] colors = GetItemTextColor(item);
					// When a string is requested, only the first run's text is returned.
					if (typeof(T) == typeof(String))
					{
						return (T)(object)colors[0].Text;
					}
					return (T)(object)colors;
				case ParentNameColumn:
					return (T)(object)GetReferenceProperty(item);
				default:
					return default(T);
			}
		}

		///<summary>
		/// Used for Parent column only.
		/// Show details for functions only
		///</summary>
		private bool DeclarationSeemsLikeFunction(object item)
		{
			// Besides built-in functions, this also matches cursors, cursor parameters and
			// variables, exceptions, parameters, variables, system variables and constants, each
			// needing non-null DataTypeInfo.
			ITypedDeclaration td = item as ITypedDeclaration;
			return td != null && td.DataTypeInfo != null
					&& (td.Type == DeclarationType.BuiltInFunction
					|| td.Type == DeclarationType.BuiltInTableFunction
					|| td.Type == DeclarationType.Cursor
					|| td.Type == DeclarationType.CursorParameter
					|| td.Type == DeclarationType.CursorVariable
					|| td.Type == DeclarationType.Exception
					|| td.Type == DeclarationType.OutputParameter
					|| td.Type == DeclarationType.Parameter
					|| td.Type == DeclarationType.SystemVariable
					|| td.Type == DeclarationType.Variable
					|| td.Type == DeclarationType.Constant);
		}

		#endregion Implementation of detail properties

		#endregion Implementation of ITreeTableView
	}
}
