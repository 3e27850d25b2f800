/*
 * Supplies the member list with its column layout and with a renderer and a value for each row
 * cell. Colours come from the Text font-colour options. SubscribeVisualStyle, which also runs
 * whenever Font is set, reads those colours and rebuilds the renderer fields, so those fields stay
 * null until one of the two has run. GetMainTable defines image, name, SQL type and parent
 * columns, and GetControl and GetValue use the column name to pick a renderer and a value for an
 * item. A wait counter keeps an animation running for loading placeholders and raises Invalidated
 * on each frame.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;
using DevExpress.Utils.DPI;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	internal class DefaultTableData : TableDataBase, IWaitable
	{
		protected Color NonFocusedSelectionColor;
		protected Color IdentifierColor;
		protected Color HintColor;
		protected Color FunctionColor;
		protected Color KeywordColor;
		protected Color OperatorColor;
		protected Color DataTypeColor;
		protected Color StringColor;
		protected readonly IIocContainer container;
		/// <summary>
		/// Called on every ScaleHelper access, so scaling uses whatever helper the owner supplies
		/// at that moment, not one captured at construction.
		/// </summary>
		private readonly Func<ScaleHelper> getScaleHelper;
		private Font _font;
		private Animator _animator;
		/// <summary>
		/// Counts nested BeginWait calls; the animator exists while this is above zero.
		/// </summary>
		private int _waitCounter;
		private readonly IconColumn iconColumn;
		private TableCell nonBuiltinTextCell;
		private TableCell typeTextCell;
		private TextColumn builtinNameColumn;
		private TextColumn keywordsNameColumn;
		private TextColumn operatorNameColumn;
		private TableCell snippetColumn;
		private TextColumn stringName;
		private TextColumn dataTypeNameColumn;
		private bool _useDefaultTheme;

		/// <summary>
		/// Only stores its inputs; colours and cell renderers are created later by
		/// SubscribeVisualStyle.
		/// </summary>
		public DefaultTableData(IIocContainer container, Font font, Func<ScaleHelper> getScaleHelper)
		{
			this.getScaleHelper = getScaleHelper;

			iconColumn = new IconColumn();

			this.container = container;
			_font = font;
		}
		public Font Font
		{
			get => _font;
			// Setting the font rebuilds every renderer with it. The visual style service is used
			// if one is registered, and the default theme otherwise.
			set
			{
				_font = value;
				SubscribeVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
			}
		}

		protected ScaleHelper ScaleHelper => getScaleHelper();

		public event EventHandler Invalidated;

		/// <summary>
		/// Reads the text element colours by key; each key must exist in the options list and hold
		/// a TextElement, or the indexer or cast throws. The selection colour is read first because
		/// it also sets UseDefaultTheme, which SpecifyColorSchema depends on.
		/// </summary>
		public void SubscribeVisualStyle(IVisualStyleService styleService)
		{
			var elements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");

			NonFocusedSelectionColor = GetSelectionColor(styleService);
			IdentifierColor = ((TextElement)elements["Identifier"]).ForeColor;
			HintColor = ((TextElement)elements["Hint"]).ForeColor;
			FunctionColor = ((TextElement)elements["Function"]).ForeColor;
			KeywordColor = ((TextElement)elements["Keyword"]).ForeColor;
			OperatorColor = ((TextElement)elements["Operator"]).ForeColor;
			DataTypeColor = ((TextElement)elements["DataType"]).ForeColor;
			StringColor = ((TextElement)elements["String"]).ForeColor;
			SpecifyColorSchema(elements);
		}

		private Color GetSelectionColor(IVisualStyleService styleService)
		{
			// With no style service the default theme is used and the selection colour is
			// Color.Empty.
			UseDefaultTheme = styleService == null;

			if (!UseDefaultTheme)
				return styleService.GetColor(SkinColors.NonFocusedSelectionBackColor);
			return Color.Empty;
		}
		/// <summary>
		/// Creates one renderer per item category from the current colours and font. In the default
		/// theme a text column gets its own colour in both colour slots, while a styled theme
		/// passes the non-focused selection colour as the second argument to every renderer.
		/// </summary>
		protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> elements)
		{
			var formatter = container.Resolve<ICodeFormatter>();
			if (UseDefaultTheme)
			{
				nonBuiltinTextCell = new TableCell(_font, formatter, string.Empty);
				typeTextCell = new TableCell(_font, formatter, "TextCase_DataType");
				builtinNameColumn = new TextColumn(FunctionColor, FunctionColor, _font, formatter, "TextCase_Builtin");
				keywordsNameColumn = new TextColumn(KeywordColor, KeywordColor, _font, formatter, "TextCase_Keyword");
				stringName = new TextColumn(StringColor, StringColor, _font, formatter, string.Empty);
				operatorNameColumn = new TextColumn(OperatorColor, OperatorColor, _font, formatter, string.Empty);
				snippetColumn = new TableCell(_font, formatter, string.Empty);
				dataTypeNameColumn = new TextColumn(DataTypeColor, DataTypeColor, Font, formatter, "TextCase_DataType");
			}
			else
			{
				nonBuiltinTextCell = new TableCell(NonFocusedSelectionColor, _font, formatter, string.Empty);
				typeTextCell = new TableCell(NonFocusedSelectionColor, _font, formatter, "TextCase_DataType");
				builtinNameColumn = new TextColumn(FunctionColor, NonFocusedSelectionColor, _font, formatter, "TextCase_Builtin");
				keywordsNameColumn = new TextColumn(KeywordColor, NonFocusedSelectionColor, _font, formatter, "TextCase_Keyword");
				stringName = new TextColumn(StringColor, NonFocusedSelectionColor, _font, formatter, string.Empty);
				operatorNameColumn = new TextColumn(OperatorColor, NonFocusedSelectionColor, _font, formatter, string.Empty);
				snippetColumn = new TableCell(NonFocusedSelectionColor, _font, formatter, string.Empty);
				dataTypeNameColumn = new TextColumn(DataTypeColor, NonFocusedSelectionColor, Font, formatter, "TextCase_DataType");
			}
		}

		protected bool UseDefaultTheme
		{
			get => _useDefaultTheme;
			private set => _useDefaultTheme = value;
		}

		public bool IsWaiting => _waitCounter > 0;
		/// <summary>
		/// Calls nest: the first one starts the animator and later ones only raise the counter.
		/// Example: two BeginWait calls followed by one EndWait leave IsWaiting true and the
		/// animation running.
		/// </summary>
		public void BeginWait()
		{
			_waitCounter++;
			if (_animator != null)
				return;

			_animator = new Animator(null);
			_animator.FrameChanged += OnAnimatorFrameChanged;
			_animator.Start();
		}

		public void EndWait()
		{
			// The animator is stopped and released only when the matching last EndWait brings the
			// counter back to zero.
			if (--_waitCounter == 0 && _animator != null)
			{
				_animator.FrameChanged -= OnAnimatorFrameChanged;
				_animator.Dispose();
				_animator = null;
			}
		}

		/// <summary>
		/// Hook for subclasses to add columns to the main table after the four standard ones are
		/// defined.
		/// </summary>
		protected virtual void CreateAdditionalColumns(TableDefinition part)
		{
		}

		public virtual bool CanExpand(ICompletionItem item)
		{
			return false;
		}
		public TableDefinition GetMainTable()
		{
			var main = new TableDefinition();

			// Margins and widths go through ScaleHelper so the layout keeps its proportions at the
			// current DPI; the name column's maximum is a 40 percent share instead of a pixel
			// width.
			int scaledMargin = ScaleHelper.ScaleHorizontal(1);
			var imageColumn = new WidthDefinition("ImageColumn", ColumnType.Fixed, ScaleHelper.ScaleHorizontal(16))
			{
				ScaledHorizontalMargin = scaledMargin,
				RightHorizontalMargin = scaledMargin,
				Selectable = false,
				PaintScaledHorizontalMargin = false,
			};
			main.AddColumn(imageColumn);

			scaledMargin = ScaleHelper.ScaleHorizontal(2);
			var nameColumn = new WidthDefinition("NameColumn", ColumnType.Default)
			{
				MinWidthDef = new AutoWidthDef(ScaleHelper.ScaleHorizontal(20)),
				ScaledHorizontalMargin = scaledMargin,
				RightHorizontalMargin = scaledMargin,
				MaxWidthDef = new AutoWidthDef(40, WidthUnit.Percent),
			};
			main.AddColumn(nameColumn);

			var sqlTypeColumn = new WidthDefinition("SqlTypeColumn", ColumnType.Extended)
			{
				ScaledHorizontalMargin = ScaleHelper.ScaleHorizontal(5),
				RightHorizontalMargin = ScaleHelper.ScaleHorizontal(2),
				PaintScaledHorizontalMargin = false,
				IsDominant = true,
			};
			main.AddColumn(sqlTypeColumn);

			scaledMargin = ScaleHelper.ScaleHorizontal(5);
			var parentSchemaColumn = new WidthDefinition("ParentNameColumn", ColumnType.Extended)
			{
				ScaledHorizontalMargin = scaledMargin,
				RightHorizontalMargin = scaledMargin,
				PaintScaledHorizontalMargin = false,
			};
			main.AddColumn(parentSchemaColumn);

			CreateAdditionalColumns(main);
			return main;
		}

		public virtual TableDefinition GetTableForItem(ICompletionItem item)
		{
			return null;
		}

		/// <summary>
		/// Row height is the largest of 16, the scaled 16x16 icon height and the font height.
		/// Example: if scaling makes the icon 24 pixels and the font is 17 high, rows are 24.
		/// </summary>
		public int GetRowHeight()
		{
			int height = 16;

			int imageSize = ScaleHelper.ScaleVertical(ImageResource.Size_16x16.Height);
			height = Math.Max(height, imageSize);
			if (Font != null)
			{
				height = Math.Max(height, Font.Height);
			}

			return height;
		}

		public virtual int GetTablesIndent()
		{
			return 0;
		}

		private bool IsFunction(BitSet type)
		{
			return type == DeclarationType.BuiltInFunction || type == DeclarationType.BuiltInTableFunction;
		}
		private bool IsDataType(BitSet type)
		{
			return type == DeclarationType.SystemDataType || type == DeclarationType.Sql92DataType;
		}

		/// <summary>
		/// Picks the name renderer by item kind, with separate renderers for snippets, built-in
		/// functions, data types, literals and other declarations. Keywords are matched by their
		/// kind; a keyword of any other kind, or an item of an unlisted type, gets null.
		/// </summary>
		private TableControlElement GetTextcolumn(ICompletionItem item)
		{
			TableControlElement column = null;
			if (item is CodeSnippetItem)
			{
				column = snippetColumn;
			}
			else if (item is ProxyDeclaration declaration)
			{
				if (IsFunction(declaration.Type))
				{
					column = builtinNameColumn;
				}
				else if (IsDataType(declaration.Type))
				{
					column = typeTextCell;
				}
				else if (declaration.Kind == KeywordType.Literal)
				{
					return stringName;
				}
				else
				{
					column = nonBuiltinTextCell;
				}
			}
			else if (item is KeywordItem keyword)
			{
				switch (keyword.Kind)
				{
					case KeywordType.ReservedKeyword:
					case KeywordType.NonReservedKeyword:
						return keywordsNameColumn;
					case KeywordType.BuiltInFunction:
						return builtinNameColumn;
					case KeywordType.Literal:
						return stringName;
				}
			}
			else if (item is CodeSnippetWrapper || item is CodeSnippet || item is LoadingPlaceholderItem)
			{
				column = nonBuiltinTextCell;
			}
			return column;
		}
		protected string GetSqlType(object item)
		{
			if (item is ProxyDeclaration declaration)
			{
				return declaration.GetReturnTypeString();
			}
			return null;
		}
		/// <summary>
		/// Returns coloured text runs for the name cell. Identifier matches keep their prefix
		/// highlighting, deprecated declarations use the hint colour, other items use the
		/// identifier colour, and a null item gives null.
		/// </summary>
		protected virtual TextColor[] GetItemTextColor(ICompletionItem item)
		{
			TextColor[] textColors = null;
			if (item is ObjectIdentifierMatch match)
			{
				textColors = match.PrefixHighlightColors.ToArray();
			}
			else if (item is ProxyDeclaration declaration)
			{
				textColors = new TextColor[] { new TextColor(declaration.Text, declaration.IsDeprecated ? HintColor : IdentifierColor) };
			}
			else if (item != null)
			{
				textColors = new TextColor[] { new TextColor(item.Text, IdentifierColor) };
			}
			return textColors;
		}
		protected virtual bool CanShowSqlTypeColumn(ICompletionItem item)
		{
			return ShowSqlType(item);
		}

		/// <summary>
		/// SQL type text applies only to declarations that describe data or are variables.
		/// </summary>
		protected bool ShowSqlType(ICompletionItem item)
		{
			return item is ProxyDeclaration declaration && (declaration.IsDataDescription() || declaration.Type == DeclarationType.Variable);
		}

		private string GetParentSchema(ICompletionItem item)
		{
			if (item is ProxyDeclaration declaration)
			{
				return declaration.GetParentSchemaName();
			}
			return null;
		}
		/// <summary>
		/// Chooses a renderer by column name. The parent column reuses the operator-coloured
		/// renderer, and the SQL type column has no renderer when CanShowSqlTypeColumn refuses the
		/// item.
		/// </summary>
		public virtual TableControlElement GetControl(ICompletionItem item, WidthDefinition cell)
		{
			switch (cell.Name)
			{
				case "ImageColumn":
					return iconColumn;
				case "NameColumn":
					return GetTextcolumn(item);
				case "ParentNameColumn":
					return operatorNameColumn;
				case "SqlTypeColumn":
					return CanShowSqlTypeColumn(item) ? dataTypeNameColumn : null;
			}
			return null;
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
		/// Values are cast through object to TValue, so the caller's TValue must match the column.
		/// That means an Image for the icon and strings for the parent and SQL type. For the name
		/// it is either a string, taken from the first text run, or the TextColor array.
		/// </summary>
		public virtual TValue GetValue<TValue>(ICompletionItem item, WidthDefinition cell)
		{
			switch (cell.Name)
			{
				case "ImageColumn":
					return (TValue)(object)GetItemImage(item);
				case "NameColumn":
					TextColor[] itemTextColor = GetItemTextColor(item);
					return typeof(TValue) == typeof(string) ? (TValue)(object)itemTextColor[0].Text : (TValue)(object)itemTextColor;
				case "ParentNameColumn":
					return (TValue)(object)GetParentSchema(item);
				case "SqlTypeColumn":
					return (TValue)(object)GetSqlType(item);
			}
			return default(TValue);
		}
		/// <summary>
		/// Loading placeholders show the current animation frame, or the static loading circle when
		/// no wait is active; other items get their image combined with their overlay.
		/// </summary>
		private Image GetItemImage(ICompletionItem item)
		{
			if (!(item is LoadingPlaceholderItem))
			{
				if (item == null)
					return null;
				return TableControl.CombineDeclarationImage(item.Image, item.Overlay, ScaleHelper);
			}
			return _animator?.CurrentFrame ?? UiUtils.LoadingCircle;
		}
		/// <summary>
		/// Each animation frame raises Invalidated, telling listeners that placeholder images have
		/// changed.
		/// </summary>
		private void OnAnimatorFrameChanged(object sender, Image e)
		{
			Invalidated?.Invoke(this, EventArgs.Empty);
		}
	}
}
