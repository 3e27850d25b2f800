/*
 * Supplies the column layout, cell controls and cell values for a completion member list.
 * UpdateColors must run before cells are drawn: it reads the text colors from the options and
 * builds the name, type and parent controls, which stay null until then and are rebuilt whenever
 * Font is set. GetMainTable defines the columns by name, and GetControl and GetValue switch on
 * those same names to pick a control and a value for each item. BeginWait and EndWait count
 * pending loads and run an animator whose frames raise Invalidated so that loading rows redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;
using DevExpress.Utils.DPI;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;

namespace gp
{
	internal class MemberListColumnModel : HWR, IWaitable
	{
		// Fields

		protected Color backgroundColor;

		/// <summary>
		/// These text colors are filled by UpdateColors from the font color options and feed the
		/// controls built in SpecifyColorSchema.
		/// </summary>
		protected Color identifierColor;

		protected Color hintColor;

		protected Color functionColor;

		protected Color keywordColor;

		protected Color operatorColor;

		protected Color dataTypeColor;

		protected Color stringColor;

		protected readonly IIocContainer container;

		private readonly Func<ScaleHelper> scaleHelperProvider;

		private Font font;

		private Animator animator;

		/// <summary>
		/// Number of BeginWait calls not yet matched by EndWait; the animator lives while it is
		/// above zero.
		/// </summary>
		private int waitCount;

		/// <summary>
		/// One image control is shared by the image cell of every row.
		/// </summary>
		private readonly VaT imageControl;

		private ATz defaultNameControl;

		private ATz dataTypeNameControl;

		private Yaa builtInFunctionControl;

		private Yaa keywordControl;

		private Yaa parentNameControl;

		private ATz plainNameControl;

		private Yaa snippetControl;

		private Yaa sqlTypeControl;

		// Methods

		public MemberListColumnModel(IIocContainer container, Font font, Func<ScaleHelper> scaleHelperProvider)
		{
			this.scaleHelperProvider = scaleHelperProvider;
			imageControl = new VaT();
			this.container = container;
			this.font = font;
		}

		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				// Setting the font rebuilds all text controls, since each is constructed with the
				// font.
				UpdateColors(ServiceManager.TryGetService<IVisualStyleService>());
			}
		}

		/// <summary>
		/// The provider is called on every access, so sizes follow whatever scale helper is current
		/// at that moment.
		/// </summary>
		protected ScaleHelper Scale => scaleHelperProvider();

		protected bool NoVisualStyle { get; private set; }

		public event EventHandler Invalidated;

		public void UpdateColors(IVisualStyleService visualStyleService)
		{
			// The SortedList indexer throws if any of the seven color names below is missing from
			// the options.
			SortedList<string, ColoredElement> colors = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			// Must come before SpecifyColorSchema, because it sets NoVisualStyle, which chooses
			// the control variant built there.
			backgroundColor = GetBackgroundColor(visualStyleService);
			identifierColor = ((TextElement)colors["Identifier"]).ForeColor;
			hintColor = ((TextElement)colors["Hint"]).ForeColor;
			functionColor = ((TextElement)colors["Function"]).ForeColor;
			keywordColor = ((TextElement)colors["Keyword"]).ForeColor;
			operatorColor = ((TextElement)colors["Operator"]).ForeColor;
			dataTypeColor = ((TextElement)colors["DataType"]).ForeColor;
			stringColor = ((TextElement)colors["String"]).ForeColor;
			SpecifyColorSchema(colors);
		}

		private Color GetBackgroundColor(IVisualStyleService visualStyleService)
		{
			// With no style service the background is Color.Empty and the controls are built
			// without a background color.
			NoVisualStyle = visualStyleService == null;
			if (!NoVisualStyle)
			{
				return visualStyleService.GetColor(SkinColors.IntelliSenseBackgroundColor);
			}
			return Color.Empty;
		}

		protected virtual void SpecifyColorSchema(SortedList<string, ColoredElement> a)
		{
			ICodeFormatter c = container.Resolve<ICodeFormatter>();
			// Without a visual style, colored controls get their text color passed a second time
			// where the styled variant passes the background color; the snippet control gets the
			// keyword color there instead.
			if (NoVisualStyle)
			{
				defaultNameControl = new ATz(font, c, string.Empty);
				dataTypeNameControl = new ATz(font, c, "TextCase_DataType");
				builtInFunctionControl = new Yaa(functionColor, functionColor, font, c, "TextCase_Builtin");
				keywordControl = new Yaa(keywordColor, keywordColor, font, c, "TextCase_Keyword");
				snippetControl = new Yaa(stringColor, keywordColor, font, c, string.Empty);
				parentNameControl = new Yaa(operatorColor, operatorColor, font, c, string.Empty);
				plainNameControl = new ATz(font, c, string.Empty);
				sqlTypeControl = new Yaa(dataTypeColor, dataTypeColor, Font, c, "TextCase_DataType");
				return;
			}
			defaultNameControl = new ATz(backgroundColor, font, c, string.Empty);
			dataTypeNameControl = new ATz(backgroundColor, font, c, "TextCase_DataType");
			builtInFunctionControl = new Yaa(functionColor, backgroundColor, font, c, "TextCase_Builtin");
			keywordControl = new Yaa(keywordColor, backgroundColor, font, c, "TextCase_Keyword");
			snippetControl = new Yaa(stringColor, backgroundColor, font, c, string.Empty);
			parentNameControl = new Yaa(operatorColor, backgroundColor, font, c, string.Empty);
			plainNameControl = new ATz(backgroundColor, font, c, string.Empty);
			sqlTypeControl = new Yaa(dataTypeColor, backgroundColor, Font, c, "TextCase_DataType");
		}

		/// <summary>
		/// Hook called last by GetMainTable so subclasses can add columns; the base adds none.
		/// </summary>
		protected virtual void CreateAdditionalColumns(Oau table)
		{
		}

		public virtual bool CanExpand(ICompletionItem item)
		{
			return false;
		}

		/// <summary>
		/// The column names given here are the keys GetControl and GetValue switch on, so renaming
		/// one means changing all three places.
		/// </summary>
		public Oau GetMainTable()
		{
			Oau table = new Oau();
			int num = Scale.ScaleHorizontal(1);
			anN imageColumn = new anN("ImageColumn", Tnr.hsr, Scale.ScaleHorizontal(16));
			imageColumn.VnK(num);
			imageColumn.gnq(num);
			imageColumn.Snn(false);
			imageColumn.unv(false);
			table.qaq(imageColumn);
			num = Scale.ScaleHorizontal(2);
			anN nameColumn = new anN("NameColumn", Tnr.EsC);
			nameColumn.snd(new tnZ(Scale.ScaleHorizontal(20)));
			nameColumn.VnK(num);
			nameColumn.gnq(num);
			nameColumn.vno(new tnZ(40, JnC.rnG));
			table.qaq(nameColumn);
			anN sqlTypeColumn = new anN("SqlTypeColumn", Tnr.AutoSize);
			sqlTypeColumn.VnK(Scale.ScaleHorizontal(5));
			sqlTypeColumn.gnq(Scale.ScaleHorizontal(2));
			sqlTypeColumn.unv(false);
			sqlTypeColumn.wnB(true);
			table.qaq(sqlTypeColumn);
			num = Scale.ScaleHorizontal(5);
			anN parentNameColumn = new anN("ParentNameColumn", Tnr.AutoSize);
			parentNameColumn.VnK(num);
			parentNameColumn.gnq(num);
			parentNameColumn.unv(false);
			table.qaq(parentNameColumn);
			CreateAdditionalColumns(table);
			return table;
		}

		public virtual Oau GetTableForItem(ICompletionItem item)
		{
			return null;
		}

		public int GetRowHeight()
		{
			// Height is the largest of 16, the scaled 16x16 icon height and the font height; if
			// ScaleVertical(16) gives 24 and the font is 20 high, rows are 24.
			int num = Math.Max(16, Scale.ScaleVertical(ImageResource.Size_16x16.Height));
			if (font != null)
			{
				num = Math.Max(num, font.Height);
			}
			return num;
		}

		public virtual int GetTablesIndent()
		{
			return 0;
		}

		private bool IsBuiltInFunction(BitSet a)
		{
			return a == DeclarationType.BuiltInFunction || a == DeclarationType.BuiltInTableFunction;
		}

		private bool IsDataType(BitSet a)
		{
			return a == DeclarationType.SystemDataType || a == DeclarationType.Sql92DataType;
		}

		private Gab GetNameControl(ICompletionItem a)
		{
			Gab result = null;
			// Checks run in this order: usL items, then Fsb declarations by declaration type and
			// kind, then Wge by kind, then snippet wrappers, snippets and R1T; anything else gets
			// null.
			if (a is usL)
			{
				result = plainNameControl;
			}
			else
			{
				Fsb declaration = a as Fsb;
				if (declaration != null)
				{
					if (IsBuiltInFunction(declaration.nsR()))
					{
						result = builtInFunctionControl;
					}
					else if (IsDataType(declaration.nsR()))
					{
						result = dataTypeNameControl;
					}
					else
					{
						if (declaration.pg7() == Ksk.snippet)
						{
							return snippetControl;
						}
						result = defaultNameControl;
					}
				}
				else
				{
					Wge wge = a as Wge;
					if (wge != null)
					{
						switch (wge.pg7())
						{
							case Ksk.Function:
							case Ksk.BuiltInFunction:
								return keywordControl;
							case Ksk.BuiltInFunction_2:
								return builtInFunctionControl;
							case Ksk.snippet:
								return snippetControl;
							default:
								// Other Wge kinds get null, since result is still unset here.
								return result;
						}
					}
					if (a is CodeSnippetWrapper
						|| a is CodeSnippet
						|| a is R1T)
					{
						result = defaultNameControl;
					}
				}
			}
			return result;
		}

		protected string GetSqlType(object a)
		{
			Fsb declaration = a as Fsb;
			if (declaration == null)
			{
				return null;
			}
			return declaration.Ts1();
		}

		protected virtual TextColor[] GetItemTextColor(ICompletionItem a)
		{
			TextColor[] result = null;
			Tgo compound = a as Tgo;
			if (compound != null)
			{
				// Tgo items supply their own list of colored pieces from HqC.
				result = compound.HqC().ToArray();
			}
			else
			{
				Fsb declaration = a as Fsb;
				if (declaration != null)
				{
					// Declarations use the hint color when CsU() is true and the identifier color
					// otherwise.
					result = new TextColor[1]
					{
						new TextColor(declaration.Text, declaration.CsU() ? hintColor : identifierColor)
					};
				}
				else if (a != null)
				{
					result = new TextColor[1]
					{
						new TextColor(a.Text, identifierColor)
					};
				}
			}
			return result;
		}

		protected virtual bool CanShowSqlTypeColumn(ICompletionItem a)
		{
			return HasSqlType(a);
		}

		protected bool HasSqlType(ICompletionItem a)
		{
			Fsb declaration = a as Fsb;
			// True for Fsb declarations that pass asa() or whose declaration type is Variable.
			return declaration != null && (declaration.asa() || declaration.nsR() == DeclarationType.Variable);
		}

		private string GetParentName(ICompletionItem a)
		{
			Fsb declaration = a as Fsb;
			if (declaration == null)
			{
				return null;
			}
			return declaration.bso();
		}

		public virtual Gab GetControl(ICompletionItem a, anN c)
		{
			switch (c.Name)
			{
				case "ImageColumn":
					return imageControl;
				case "NameColumn":
					return GetNameControl(a);
				case "ParentNameColumn":
					return parentNameControl;
				case "SqlTypeColumn":
					// Subclasses may widen this check; the base shows the type control only where
					// HasSqlType holds.
					if (!CanShowSqlTypeColumn(a))
					{
						return null;
					}
					return sqlTypeControl;
				default:
					return null;
			}
		}

		public virtual bool IsExpandedByDefault(ICompletionItem a)
		{
			return false;
		}

		public virtual bool NeedFilterChildren(ICompletionItem a)
		{
			return false;
		}

		public virtual T GetValue<T>(ICompletionItem a, anN c)
		{
			switch (c.Name)
			{
				case "ImageColumn":
					return (T)(object)GetItemImage(a);
				case "NameColumn":
					{
						TextColor[] textColors = GetItemTextColor(a);
						// A string request gets only the first piece's text, while any other T
						// gets the whole TextColor array; a string request for a null item fails,
						// because the array is then null.
						if (!(typeof(T) == typeof(string)))
						{
							return (T)(object)textColors;
						}
						return (T)(object)textColors[0].Text;
					}
				case "ParentNameColumn":
					return (T)(object)GetParentName(a);
				case "SqlTypeColumn":
					return (T)(object)GetSqlType(a);
				default:
					// Unknown column names give default(T), so an added column needs a case here
					// or an override.
					return default(T);
			}
		}

		private Image GetItemImage(ICompletionItem a)
		{
			// R1T rows show the current animator frame, or the static loading circle when no wait
			// is active.
			if (!(a is R1T))
			{
				if (a == null)
				{
					return null;
				}
				// Other items combine their image and overlay at the current scale.
				return TableControl.CombineDeclarationImage(a.Image, a.Overlay, Scale);
			}
			return animator?.CurrentFrame ?? UiUtils.LoadingCircle;
		}

		public bool IsWaiting => waitCount > 0;

		public void BeginWait()
		{
			// Only the first BeginWait creates and starts the animator; nested calls just raise
			// the count.
			waitCount++;
			if (animator != null)
			{
				return;
			}
			animator = new Animator(null);
			animator.FrameChanged += OnAnimatorFrameChanged;
			animator.Start();
		}

		public void EndWait()
		{
			// Calls must pair with BeginWait, because the animator is released only when the count
			// falls exactly to zero.
			waitCount--;
			if (waitCount == 0 && animator != null)
			{
				animator.FrameChanged -= OnAnimatorFrameChanged;
				animator.Dispose();
				animator = null;
			}
		}

		private void OnAnimatorFrameChanged(object a, Image c)
		{
			// Each frame change raises Invalidated so owners repaint the animated R1T images.
			Invalidated?.Invoke(this, EventArgs.Empty);
		}
	}
}
