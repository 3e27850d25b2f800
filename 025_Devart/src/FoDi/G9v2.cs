/*
 * Supplies the columns, cell values and cell renderers for a tree table that lists completion
 * items and declarations. The table has an image column, a name column and a parent-name column.
 * A9vC reads the editor's font color options and then calls i9F6 to build the renderers from them.
 * Until A9vC or J9vX has run, the renderer fields are null. For each cell, x9FI picks the renderer
 * from the column name and the kind of item, and u9FY returns the value for the same column.
 * Subclasses add to the layout through m9Ff and the virtual hooks n9Fp, f9FE, V9Fk, C9Fn and n9Fi,
 * which here return empty defaults.
 */
namespace FoDi
{
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.ZalbeLia;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	internal class G9v2 : toKj
	{
		/// <summary>
		/// Foreground color of the "SelectedLine" element. When M9vd is false, i9F6 passes it as
		/// the second color to the renderers.
		/// </summary>
		protected Color M9vB;

		/// <summary>
		/// Color of the "Identifier" element. S9Ay uses it for the text of plain declarations and
		/// completion items.
		/// </summary>
		protected Color f9vW;

		/// <summary>
		/// Color of the "Function" element, used for the renderer of built-in functions.
		/// </summary>
		protected Color P9vj;

		protected Color G9vG;

		/// <summary>
		/// Color of the "Operator" element, used by parentNameRenderer.
		/// </summary>
		protected Color g9v6;

		/// <summary>
		/// Color of the "DataType" element. This class does not read it; X9b9 uses it for its SQL
		/// type renderer.
		/// </summary>
		protected Color e9vf;

		protected Color W9vy;

		/// <summary>
		/// True when the lowest bit of SelectedLine's EnabledControls is clear. It decides which
		/// set of renderers i9F6 builds.
		/// </summary>
		protected bool M9vd;

		private Font font;

		private IDeclarationRenderer declarationRenderer;

		private IImageRepository images;

		private ISyntaxSchema syntaxSchema;

		private PoM5 imageRenderer;

		private toKF nameRenderer;

		private toKF dataTypeRenderer;

		private HoMa builtInRenderer;

		private HoMa keywordRenderer;

		private HoMa stringRenderer;

		private HoMa parentNameRenderer;

		private toKF coloredTextRenderer;

		private IIocContainer container;

		/// <summary>
		/// Resolves the services it needs from the container. The container itself is kept so i9F6
		/// can resolve an ICodeFormatter later. No renderer is created here.
		/// </summary>
		public G9v2(IIocContainer container, Font font)
		{
			this.font = font;
			this.declarationRenderer = Devart.Shell.IocContainerExtentions.Resolve<IDeclarationRenderer>(container, new object[0]);
			this.images = ServiceManager.Images;
			this.imageRenderer = new PoM5();
			this.syntaxSchema = Devart.Shell.IocContainerExtentions.Resolve<ISyntaxSchema>(container, new object[0]);
			this.container = container;
		}

		public void A9vC()
		{
			// The option value is cast to this list type. Each key read below must exist, because
			// the SortedList indexer throws KeyNotFoundException for a missing key.
			SortedList<string, ColoredElement> colors = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			this.M9vB = this.GetSelectedLineColor(colors, out this.M9vd);
			this.f9vW = ((ColoredElement)((TextElement)colors["Identifier"])).ForeColor;
			Color foreColor = ((ColoredElement)((TextElement)colors["Function"])).ForeColor;
			this.P9vj = foreColor;
			this.G9vG = ((ColoredElement)((TextElement)colors["Keyword"])).ForeColor;
			Color color2 = ((ColoredElement)((TextElement)colors["Operator"])).ForeColor;
			this.g9v6 = color2;
			this.e9vf = ((ColoredElement)((TextElement)colors["DataType"])).ForeColor;
			this.W9vy = ((ColoredElement)((TextElement)colors["String"])).ForeColor;
			// Runs last because i9F6 reads the color fields assigned above.
			this.i9F6(colors);
		}

		/// <summary>
		/// Returns SelectedLine's fore color and sets keepForeColors from bit 1 of EnabledControls.
		/// For example, EnabledControls 2 gives true and 3 gives false.
		/// </summary>
		private Color GetSelectedLineColor(SortedList<string, ColoredElement> colors, out bool keepForeColors)
		{
			TextElement selectedLine = (TextElement)colors["SelectedLine"];
			keepForeColors = ((int)selectedLine.EnabledControls & 1) == 0;
			return ((ColoredElement)selectedLine).ForeColor;
		}

		protected virtual void i9F6(SortedList<string, ColoredElement> colors)
		{
			// The formatter is resolved again on every rebuild and passed to each renderer.
			ICodeFormatter formatter = Devart.Shell.IocContainerExtentions.Resolve<ICodeFormatter>(this.container, new object[0]);
			// With M9vd set, each HoMa gets its own color twice and each toKF gets no color.
			// Otherwise the second color and the toKF color are the selected-line color.
			// stringRenderer is built the same way in both branches.
			if (this.M9vd)
			{
				this.nameRenderer = new toKF(this.font, formatter, string.Empty);
				this.dataTypeRenderer = new toKF(this.font, formatter, "TextCase_DataType");
				this.builtInRenderer = new HoMa(this.P9vj, this.P9vj, this.font, formatter, "TextCase_Builtin");
				this.keywordRenderer = new HoMa(this.G9vG, this.G9vG, this.font, formatter, "TextCase_Keyword");
				this.stringRenderer = new HoMa(this.W9vy, this.W9vy, this.font, formatter, string.Empty);
				this.parentNameRenderer = new HoMa(this.g9v6, this.g9v6, this.font, formatter, string.Empty);
				this.coloredTextRenderer = new toKF(this.font, formatter, string.Empty);
			}
			else
			{
				this.nameRenderer = new toKF(this.M9vB, this.font, formatter, string.Empty);
				this.dataTypeRenderer = new toKF(this.M9vB, this.font, formatter, "TextCase_DataType");
				this.builtInRenderer = new HoMa(this.P9vj, this.M9vB, this.font, formatter, "TextCase_Builtin");
				this.keywordRenderer = new HoMa(this.G9vG, this.M9vB, this.font, formatter, "TextCase_Keyword");
				this.stringRenderer = new HoMa(this.W9vy, this.W9vy, this.font, formatter, string.Empty);
				this.parentNameRenderer = new HoMa(this.g9v6, this.M9vB, this.font, formatter, string.Empty);
				this.coloredTextRenderer = new toKF(this.M9vB, this.font, formatter, string.Empty);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Font x9vM()
		{
			return this.font;
		}

		/// <summary>
		/// Setter paired with x9vM.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void J9vX(Font value)
		{
			// The renderers are built with the font, so a new font triggers a full rebuild of
			// colors and renderers.
			this.font = value;
			this.A9vC();
		}

		/// <summary>
		/// Looks up "NameColumn" in the given table through KoXN.
		/// </summary>
		public int V9vV(qoXq table)
		{
			return table.KoXN("NameColumn");
		}

		protected virtual void m9Ff(TreeTable table)
		{
		}

		public TreeTable l9F9()
		{
			TreeTable treeTable = new TreeTable();
			// Paddings and widths go through WinUtils.Scale. Each column gets its own padding: 1
			// for the image column, 2 for the name column and 5 for the parent-name column.
			int value = WinUtils.Scale(1);
			treeTable.AddColumn(new TreeTableColumn("ImageColumn", ColumnSizeType.Absolute, WinUtils.Scale(16))
			{
				LeftPadding = value,
				RightPadding = value,
				IsSelectable = false,
				IsResizable = false
			});
			value = WinUtils.Scale(2);
			treeTable.AddColumn(new TreeTableColumn("NameColumn", ColumnSizeType.Auto)
			{
				MinWidth = new TreeTableColumnWidth(WinUtils.Scale(20)),
				LeftPadding = value,
				RightPadding = value,
				Width = new TreeTableColumnWidth(40, WidthValueType.Percent)
			});
			value = WinUtils.Scale(5);
			treeTable.AddColumn(new TreeTableColumn("ParentNameColumn", ColumnSizeType.Sparse)
			{
				LeftPadding = value,
				RightPadding = value,
				IsResizable = false
			});
			// Runs after the base columns exist, so an override can insert columns in front of
			// them.
			this.m9Ff(treeTable);
			return treeTable;
		}

		public virtual TreeTable n9Fp(object item)
		{
			return null;
		}

		public virtual IList f9FE(object item)
		{
			return null;
		}

		/// <summary>
		/// Row height is the largest of 16, the image height and the font height. For example,
		/// 16-pixel images with a 20-pixel font give 20. With no font, the result is max(16, image
		/// height).
		/// </summary>
		public int g9FQ()
		{
			int num = this.images.ImageSize.Height;
			int val = Math.Max(16, num);
			if (this.font != null)
			{
				val = Math.Max(val, this.font.Height);
			}
			return val;
		}

		public virtual int V9Fk()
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
		/// The order of the tests matters. A built-in function declaration gets builtInRenderer
		/// even if it is also a JoKA. A KeywordItem whose token has the built-in category also gets
		/// builtInRenderer. Items of any other kind get null.
		/// </summary>
		private foMn GetNameRenderer(object item)
		{
			foMn result = null;
			Declaration declaration;
			if ((declaration = (item as Declaration)) != null)
			{
				if (this.IsBuiltInFunction(declaration.Type))
				{
					result = this.builtInRenderer;
				}
				else if (declaration is JoKA)
				{
					result = this.coloredTextRenderer;
				}
				else if (this.IsSystemDataType(declaration.Type))
				{
					result = this.dataTypeRenderer;
				}
				else
				{
					result = this.nameRenderer;
				}
			}
			else if (item is StringCompletionItem)
			{
				result = this.stringRenderer;
			}
			else
			{
				KeywordItem keywordItem;
				if ((keywordItem = (item as KeywordItem)) != null)
				{
					if (this.syntaxSchema.GetTokenCategories(keywordItem.Token).HasFlag(TokenCategory.CategoryBuiltIn))
					{
						result = this.builtInRenderer;
					}
					else
					{
						result = this.keywordRenderer;
					}
				}
				else if (item is b9nu || item is CodeSnippet)
				{
					result = this.nameRenderer;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the item's own data type if it has one. Otherwise, if the item is a resolved
		/// reference, it uses the type of the referenced declaration. In all other cases it returns
		/// null.
		/// </summary>
		protected string h9ve(object item)
		{
			string typeString = null;
			if (!this.TryGetTypeString(item, out typeString))
			{
				IDeclarationReference declarationReference;
				if ((declarationReference = (item as IDeclarationReference)) != null && declarationReference.State == ReferenceState.Resolved)
				{
					this.TryGetTypeString(declarationReference.ReferencedDeclaration, out typeString);
				}
			}
			return typeString;
		}

		/// <summary>
		/// Returns false when the item is not an ITypedDeclaration or has no DataTypeInfo.
		/// </summary>
		private bool TryGetTypeString(object item, out string typeString)
		{
			typeString = null;
			ITypedDeclaration typedDeclaration;
			if ((typedDeclaration = (item as ITypedDeclaration)) != null && typedDeclaration.DataTypeInfo != null)
			{
				typeString = typedDeclaration.DataTypeInfo.GetTypeString(null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// JoKA is tested first, so its own color segments take priority over the single
		/// Identifier-colored name used for other declarations. Other items give null.
		/// </summary>
		protected virtual TextColor[] S9Ay(object item)
		{
			TextColor[] result = null;
			JoKA coloredItem;
			Declaration declaration;
			ICompletionItem completionItem;
			if ((coloredItem = (item as JoKA)) != null)
			{
				result = coloredItem.TextColors.ToArray();
			}
			else if ((declaration = (item as Declaration)) != null)
			{
				result = new TextColor[]
				{
					new TextColor(declaration.Name, this.f9vW)
				};
			}
			else if ((completionItem = (item as ICompletionItem)) != null)
			{
				result = new TextColor[]
				{
					new TextColor(completionItem.Text, this.f9vW)
				};
			}
			return result;
		}

		/// <summary>
		/// Alias and ColumnAlias references yield their ReferenceText. A resolved reference of a
		/// mapped object type yields the name of its target's parent. Both of these branches return
		/// true even if the text itself is null.
		/// </summary>
		private bool TryGetReferenceText(IDeclaration declaration, out string text)
		{
			text = null;
			IDeclarationReference declarationReference = declaration as IDeclarationReference;
			if (declarationReference == null)
			{
				return false;
			}
			if (declarationReference.Type == DeclarationType.Alias || declarationReference.Type == DeclarationType.ColumnAlias)
			{
				text = declarationReference.ReferenceText;
			}
			else if (declarationReference.ReferencedDeclaration != null && DeclarationType.MappedObjects.Contains(declarationReference.Type))
			{
				text = declarationReference.ReferencedDeclaration.Parent.Name;
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Priority order: first the type string for the declaration kinds accepted by HasDataType,
		/// then reference text, then the parent's name unless the parent is an UnnamedQuery.
		/// TryGetReferenceText runs inside the second condition, so result may already hold
		/// reference text when the SpatialReferenceSystem test replaces it with the "Name"
		/// property.
		/// </summary>
		private string GetParentName(object item)
		{
			string result = null;
			Declaration declaration = item as Declaration;
			if (declaration != null)
			{
				if (this.HasDataType(declaration))
				{
					result = ((ITypedDeclaration)((object)declaration)).DataTypeInfo.GetTypeString(null);
				}
				else if (!this.TryGetReferenceText(declaration, out result) && declaration.Parent != null && declaration.Parent.Type != DeclarationType.UnnamedQuery)
				{
					result = declaration.Parent.Name;
				}
				else if (declaration.Type == DeclarationType.SpatialReferenceSystem)
				{
					result = declaration.Properties.GetProperty<string>("Name");
				}
			}
			return result;
		}

		public virtual foMn x9FI(object item, TreeTableColumn column)
		{
			switch (column.Name)
			{
			case "ImageColumn":
				return this.imageRenderer;
			case "NameColumn":
				return this.GetNameRenderer(item);
			case "ParentNameColumn":
				// Typed items show their type string in this column, so it is drawn with the
				// keyword renderer instead of the parent-name renderer.
				if (!this.HasDataType(item))
				{
					return this.parentNameRenderer;
				}
				return this.keywordRenderer;
			default:
				return null;
			}
		}

		private bool IsKeywordLikeItem(object item)
		{
			return item is ClauseCompleteItem || item is KeywordItem || item is CodeSnippet;
		}

		/// <summary>
		/// Returns 2 for ClauseCompleteItem, KeywordItem and CodeSnippet items in the name column,
		/// and 1 for every other cell.
		/// </summary>
		public int y9Fh(object item, TreeTableColumn column)
		{
			if (!(column.Name == "NameColumn") || !this.IsKeywordLikeItem(item))
			{
				return 1;
			}
			return 2;
		}

		public virtual bool C9Fn(object item)
		{
			return false;
		}

		public virtual bool n9Fi(object item)
		{
			return false;
		}

		/// <summary>
		/// Items that are not completion items get no image.
		/// </summary>
		private System.Drawing.Image GetImage(object item)
		{
			ICompletionItem completionItem;
			if ((completionItem = (item as ICompletionItem)) == null)
			{
				return null;
			}
			return this.images.GetImage(completionItem.ImageIndex, completionItem.OverlayIndex);
		}

		/// <summary>
		/// The caller must ask for a T that matches the column: Image for the image column, string
		/// or TextColor[] for the name column, and string for the parent-name column. A null or
		/// unknown column name gives default(T). For the name column with T as string, only the
		/// first text segment is returned.
		/// </summary>
		public virtual T u9FY<T>(object item, TreeTableColumn column)
		{
			string name = column.Name;
			if (name != null)
			{
				if (!(name == "ImageColumn"))
				{
					if (!(name == "NameColumn"))
					{
						if (name == "ParentNameColumn")
						{
							return (T)((object)this.GetParentName(item));
						}
					}
					else
					{
						TextColor[] array = this.S9Ay(item);
						if (typeof(T) == typeof(string))
						{
							return (T)((object)array[0].Text);
						}
						return (T)((object)array);
					}
				}
				else
				{
					return (T)((object)this.GetImage(item));
				}
			}
			return default(T);
		}

		/// <summary>
		/// The item needs DataTypeInfo and must be one of eleven declaration types, from built-in
		/// functions to constants.
		/// </summary>
		private bool HasDataType(object item)
		{
			ITypedDeclaration typedDeclaration;
			if ((typedDeclaration = (item as ITypedDeclaration)) == null || typedDeclaration.DataTypeInfo == null)
			{
				return false;
			}
			return typedDeclaration.Type == DeclarationType.BuiltInFunction || typedDeclaration.Type == DeclarationType.BuiltInTableFunction || typedDeclaration.Type == DeclarationType.Cursor || typedDeclaration.Type == DeclarationType.CursorParameter || typedDeclaration.Type == DeclarationType.CursorVariable || typedDeclaration.Type == DeclarationType.Exception || typedDeclaration.Type == DeclarationType.OutputParameter || typedDeclaration.Type == DeclarationType.Parameter || typedDeclaration.Type == DeclarationType.SystemVariable || typedDeclaration.Type == DeclarationType.Variable || typedDeclaration.Type == DeclarationType.Constant;
		}
	}
}
