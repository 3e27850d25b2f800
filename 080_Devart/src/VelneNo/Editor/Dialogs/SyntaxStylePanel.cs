/*
 * Keeps a snapshot of syntax editor settings and colour styles so they can be edited apart from an
 * editor and then written back. The constructor fills the scalar fields from Defaults and builds a
 * single "Default" category of styles from StyleDefinitions.DefaultStyles. LoadFromEditor reads a
 * SyntaxEditor's settings and some of its colours into this state, and ApplyToEditor writes the
 * same state back the other way. Styles, the font and the named colours live in the current block
 * of syntaxDocument, while every other option is a plain field. CopyFrom copies another panel's
 * state, and CreateMemento and RestoreMemento pass state through EditorOptions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Editor;
using VelneNo.Syntax;
using VelneNo.Common;


namespace VelneNo.Editor.Dialogs
{
	internal class SyntaxStylePanel : ISelectionHost, ISearchTarget, IEditorView2
	{
		/// <summary>
		/// Number of built-in styles at the front of the style list; CreateStyles and
		/// IsDefaultStyle test index &lt; 18 with the same value written out.
		/// </summary>
		private const int BuiltInStyleCount = 18;

		private TextAppearance theme;

		private RichTextBoxScrollBars scrollBars;

		private DisplayKind fontOption;

		private ci options;

		private MarkerFlags alignment;

		private LineStyle2 indentation;

		private bool showWhitespace;

		private bool highlighting;

		private bool showLineNumbers;

		private bool useBackground;

		private bool showMargin;

		private LayoutMode renderer;

		private ShortcutRegistry owner;

		/// <summary>
		/// Holds the style categories; its current block supplies the style list, the editor font
		/// and the named colour styles. InitializeDefaults clears and refills it, and CopyFrom or
		/// SetSyntaxDocument replace it.
		/// </summary>
		private SyntaxContainer syntaxDocument = new BlockCollection();

		private bool wordWrap = true;

		private bool autoComplete = true;

		private int leftMargin = Defaults.SmallIconSize;

		private int rightMargin = Defaults.DefaultRulerWidth;

		/// <summary>
		/// Starts as a one-element array; SetSeparatorCodes always stores a fresh copy of what it
		/// is given.
		/// </summary>
		private int[] separatorCodes = new int[]{Defaults.DefaultTabSize};

		/// <summary>
		/// Empty rather than null, as is markers below, so CopyFrom can read their Length before
		/// anything has been loaded.
		/// </summary>
		private string[] fontNames = new string[0];

		private CommandBinding[] markers = new CommandBinding[0];

		public SyntaxStylePanel()
		{
			this.theme = Defaults.DefaultWrapFlags;
			this.scrollBars = RichTextBoxScrollBars.Both;
			this.fontOption = Defaults.DefaultPrintFlags;
			this.options = Defaults.DefaultMarkFlags;
			this.alignment = MarkerFlags.a;
			this.indentation = Defaults.DefaultSyntaxFlags;
			// Must run after options is assigned, because InitializeDefaults ORs flags into
			// options instead of replacing it.
			this.InitializeDefaults();
		}

		/// <summary>
		/// Builds one SyntaxStyle per entry of StyleDefinitions.DefaultStyles, in the same order,
		/// with Name taken from the definition's Description and Description from its Name.
		/// </summary>
		private void CreateStyles(out SyntaxStyle[] styles)
		{
			styles = new SyntaxStyle[StyleDefinitions.DefaultStyles.Length];
			for (int index = 0; index < styles.Length; index++)
			{
				IEntry style = new SyntaxStyle();
				DefaultStyle definition = StyleDefinitions.DefaultStyles[index];
				style.Name(definition.Description);
				style.Description(definition.Name);
				style.ForeColor(definition.ForeColor);
				style.BackColor(definition.BackColor);
				style.TextStyle(definition.FontStyle);
				style.Bold(definition.IsReadOnly);
				// The first 18 styles are always enabled and visible. A later style is enabled
				// only when its definition has a BackColor and visible only when it has a
				// ForeColor, so index 20 with an empty BackColor and a red ForeColor ends up
				// disabled but visible.
				style.Enabled(index < 18 || definition.BackColor != Color.Empty);
				style.Visible(index < 18 || definition.ForeColor != Color.Empty);
				styles[index] = (SyntaxStyle)style;
			}
		}

		/// <summary>
		/// Rebuilds syntaxDocument: existing blocks are dropped, highlighting is switched on, flags
		/// b, c and f are added to whatever options already holds, and a new "Default" category in
		/// Courier New 10pt regular is filled with freshly created styles and added.
		/// </summary>
		private void InitializeDefaults()
		{
			this.syntaxDocument.ClearBlocks();
			this.highlighting = true;
			this.options |= ci.b | ci.c | ci.f;
			SyntaxStyle[] styles;
			this.CreateStyles(out styles);
			SyntaxCategory category = new SyntaxCategory("Default", true, "Courier New", 10f, FontStyle.Regular, styles);
			// Each created style is copied onto the item the category returns for its name, so
			// lookup by Name has to find every style just built.
			foreach (IEntry entry in styles)
			{
				category.GetItem(entry.Name()).CopyFrom(entry);
			}
			this.syntaxDocument.AddBlock(category);
			this.syntaxDocument.a03(0);
		}

		/// <summary>
		/// For each source style, finds the target style with the same name, ignoring case, and
		/// copies its colours, text style and six flags onto it; Name, Description and font stay
		/// unchanged. A null array on either side does nothing, and unmatched source styles are
		/// skipped, so source "Keyword" updates target "KEYWORD" while a source "Extra" is ignored.
		/// </summary>
		private void CopyStyles(IEntry[] sourceStyles, IEntry[] targetStyles)
		{
			if (sourceStyles != null && targetStyles != null)
			{
				foreach (IEntry source in sourceStyles)
				{
					int index = this.IndexOfStyle(targetStyles, source.Name());
					if (index >= 0)
					{
						IEntry target = targetStyles[index];
						target.ForeColor(source.ForeColor());
						target.BackColor(source.BackColor());
						target.TextStyle(source.TextStyle());
						target.Visible(source.Visible());
						target.Enabled(source.Enabled());
						target.Selectable(source.Selectable());
						target.Printable(source.Printable());
						target.Exportable(source.Exportable());
					}
				}
			}
		}

		/// <summary>
		/// Linear search that returns the first index whose name matches while ignoring case, or -1
		/// when none does, including for an empty array.
		/// </summary>
		private int IndexOfStyle(IEntry[] styles, string name)
		{
			for (int index = 0; index < styles.Length; index++)
			{
				if (string.Compare(styles[index].Name(), name, true) == 0)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the token array of the editor's language, or null when the document's ach()
		/// gives null, which CopyStyles then treats as nothing to update.
		/// </summary>
		private IEntry[] GetEditorStyles(EditorHost2 editor)
		{
			if (editor.GetDocument().ach() == null)
			{
				return null;
			}
			return ((Language)(object)editor.GetDocument().ach().b7()).GetTokenArray();
		}

		/// <summary>
		/// The shared definitions are reset first because InitializeDefaults reads them; in the
		/// other order it would rebuild from the old values.
		/// </summary>
		public void ResetToDefaults()
		{
			StyleDefinitions.ResetDefaults();
			this.InitializeDefaults();
		}

		/// <summary>
		/// Negative indexes give false; any other index goes straight to the current block's item
		/// array, so one at or past its length throws. True when that style's Description is not
		/// the empty string.
		/// </summary>
		public bool HasStyleName(int index)
		{
			if (index >= 0)
			{
				return this.syntaxDocument.CurrentBlock().Items()[index].Description() != string.Empty;
			}
			return false;
		}

		/// <summary>
		/// Depends only on the index: 0 to 17 give true, while negatives and 18 or more give false.
		/// </summary>
		public bool IsDefaultStyle(int index)
		{
			if (index >= 0)
			{
				return index < 18;
			}
			return false;
		}

		/// <summary>
		/// Returns the style's Enabled flag for a non-negative index, with the same unchecked upper
		/// bound as HasStyleName.
		/// </summary>
		public bool IsStyleItalic(int index)
		{
			if (index >= 0)
			{
				return this.syntaxDocument.CurrentBlock().Items()[index].Enabled();
			}
			return false;
		}

		/// <summary>
		/// Reads every scalar option and the font from the editor through the setters, then copies
		/// chosen editor colours into the named styles of the current block.
		/// </summary>
		public void LoadFromEditor(SyntaxEditor editor)
		{
			this.SetOptions(editor.ao9().aay());
			this.SetAlignment(editor.apn().asf());
			this.SetLeftMargin(editor.ao9().z6());
			this.SetAutoComplete(editor.apr().aep());
			this.SetRightMargin(editor.apb().GetColumnWidth());
			this.SetTheme(editor.GetSelectionFlags());
			this.SetHighlighting(editor.apt().xe());
			this.SetIndentation(editor.apt().xg());
			this.SetScrollBars(editor.apx().a0a());
			this.SetFontOption(editor.ao7().aij());
			this.SetWordWrap(editor.ao9().aag());
			this.SetShowWhitespace(editor.apb().GetShowBorder());
			this.SetSeparatorCodes(editor.GetDocument().ab7().rk());
			this.SetShowLineNumbers(editor.GetDocument().ab7().rm());
			this.SetUseBackground(editor.al1());
			this.SetShowMargin(editor.apl().GetIsActive());
			this.SetRenderer(editor.apj().ayd());
			// Font names and markers keep the arrays passed to their setters with no copy made
			// here, unlike separator codes, which SetSeparatorCodes copies.
			this.SetFontNames(((ShortcutRegistry)(object)editor.ape()).GetCommands().GetCommandNames());
			this.SetMarkers(((ShortcutRegistry)(object)editor.ape()).GetAllEntries());
			this.SetOwner((ShortcutRegistry)(object)editor.ape());
			this.SetEditorFont(editor.Font);
			// Each named style is updated only if the current block has an item with that name, so
			// a category without some of these names still loads without error.
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz).BackColor(editor.BackColor);
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dn) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dn).ForeColor(editor.apv().art());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dm) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dm).ForeColor(editor.apr().asx());
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dm).TextStyle(editor.apr().asz());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dl) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dl).ForeColor(editor.ao9().aao());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d1) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d1).BackColor(editor.ao9().aaa());
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d1).ForeColor(editor.ao9().aae());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dh) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dh).ForeColor(editor.apl().GetLineColor());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dw) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dw).ForeColor(editor.ao9().abc());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dx) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dx).ForeColor(editor.ao9().abe());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dy) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dy).ForeColor(editor.apn().asl());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d0) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d0).ForeColor(editor.app().ai5());
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d0).BackColor(editor.app().ai7());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d2) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d2).ForeColor(editor.apt().xi());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d3) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d3).ForeColor(editor.ao7().aio());
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d3).BackColor(editor.ao7().aiq());
			}
			if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d4) != null)
			{
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d4).ForeColor(editor.ao7().ais());
				this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d4).BackColor(editor.ao7().aiu());
			}
		}

		/// <summary>
		/// Writes the stored state to the editor between the document's adv(EditAction.h) and rp()
		/// calls. rp() sits in finally, so it still runs when a setter throws, while Invalidate at
		/// the end runs only when every step succeeded.
		/// </summary>
		public void ApplyToEditor(SyntaxEditor editor)
		{
			editor.GetDocument().adv(EditAction.h);
			try
			{
				editor.apt().xf(this.Highlighting());
				editor.apt().xh(this.Indentation());
				// The font comes from the current block, not from a field, so it follows whichever
				// block syntaxDocument reports at this moment.
				editor.Font = this.EditorFont();
				editor.ao9().aaz(this.Options());
				editor.apn().asg(this.Alignment());
				editor.ao9().z7(this.LeftMargin());
				editor.apb().SetColumnWidth(this.RightMargin());
				editor.SetSelectionFlags(this.Theme());
				editor.apx().a0b(this.ScrollBars());
				editor.ao7().aik(this.FontOption());
				editor.ao9().aah(this.WordWrap());
				editor.apb().SetShowBorder(this.ShowWhitespace());
				editor.GetDocument().ab7().rl(this.SeparatorCodes());
				editor.GetDocument().ab7().rn(this.ShowLineNumbers());
				editor.al2(this.UseBackground());
				editor.apl().SetIsActive(this.ShowMargin());
				editor.apj().aye(this.Renderer());
				// Style colours go onto the language's token styles, matched by name; with no
				// language attached the editor list is null and this step does nothing.
				this.CopyStyles((IEntry[])this.Styles(), this.GetEditorStyles(editor));
				editor.apr().aeq(this.AutoComplete());
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dn) != null)
				{
					editor.apv().aru(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dn).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dm) != null)
				{
					editor.apr().asy(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dm).ForeColor());
					editor.apr().as0(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dm).TextStyle());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dl) != null)
				{
					editor.ao9().aap(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dl).ForeColor());
				}
				// The dz back colour goes to ao9 even when empty. The control's own BackColor is
				// set further down only for a non-empty colour, so an empty style colour leaves
				// the control background as it was.
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz) != null)
				{
					editor.ao9().aar(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz).BackColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d1) != null)
				{
					editor.ao9().aab(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d1).BackColor());
					editor.ao9().aaf(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d1).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dh) != null)
				{
					editor.apl().SetLineColor(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dh).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dw) != null)
				{
					editor.ao9().abd(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dw).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dx) != null)
				{
					editor.ao9().abf(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dx).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dy) != null)
				{
					editor.apn().asm(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dy).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz) != null && this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz).BackColor() != Color.Empty)
				{
					editor.BackColor = this.syntaxDocument.CurrentBlock().GetItem(CommonResources.dz).BackColor();
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d0) != null)
				{
					editor.app().ai6(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d0).ForeColor());
					editor.app().ai8(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d0).BackColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d2) != null)
				{
					editor.apt().xj(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d2).ForeColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d3) != null)
				{
					editor.ao7().aip(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d3).ForeColor());
					editor.ao7().air(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d3).BackColor());
				}
				if (this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d4) != null)
				{
					editor.ao7().ait(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d4).ForeColor());
					editor.ao7().aiv(this.syntaxDocument.CurrentBlock().GetItem(CommonResources.d4).BackColor());
				}
			}
			finally
			{
				editor.GetDocument().rp();
			}
			editor.Invalidate();
		}

		/// <summary>
		/// Copies only from another SyntaxStylePanel; any other source leaves this instance
		/// unchanged. Separator codes, font names and markers get new arrays, so later replacing an
		/// array slot in one panel does not show in the other. The style document is replaced by
		/// the other panel's Clone(), and the owner registry is shared by reference.
		/// </summary>
		public override void CopyFrom(IEditorView2 source)
		{
			if (source is SyntaxStylePanel)
			{
				SyntaxStylePanel other = (SyntaxStylePanel)source;
				this.theme = other.theme;
				this.scrollBars = other.scrollBars;
				this.fontOption = other.fontOption;
				this.options = other.options;
				this.alignment = other.alignment;
				this.indentation = other.indentation;
				this.showWhitespace = other.showWhitespace;
				this.wordWrap = other.wordWrap;
				this.autoComplete = other.autoComplete;
				this.highlighting = other.highlighting;
				this.showLineNumbers = other.showLineNumbers;
				this.useBackground = other.useBackground;
				this.showMargin = other.showMargin;
				this.renderer = other.renderer;
				this.leftMargin = other.leftMargin;
				this.rightMargin = other.rightMargin;
				this.SetSeparatorCodes(other.SeparatorCodes());
				this.syntaxDocument = (BlockCollection)other.syntaxDocument.Clone();
				this.fontNames = new string[other.FontNames().Length];
				other.FontNames().CopyTo(this.fontNames, 0);
				this.markers = new CommandBinding[other.Markers().Length];
				other.Markers().CopyTo(this.markers, 0);
				this.SetOwner(other.Owner());
			}
		}

		public override Type GetStateType()
		{
			return typeof(EditorOptions);
		}

		/// <summary>
		/// Returns the current block's item array itself, so writing into its slots changes the
		/// stored styles.
		/// </summary>
		public SyntaxStyle[] Styles()
		{
			return this.syntaxDocument.CurrentBlock().Items();
		}

		/// <summary>
		/// Gives the current block a new array of the same length and copies references into it, so
		/// the array is not shared with the caller but the style objects are. A null argument
		/// throws at styles.Length.
		/// </summary>
		public void SetStyles(SyntaxStyle[] styles)
		{
			this.syntaxDocument.CurrentBlock().Items(new SyntaxStyle[styles.Length]);
			Array.Copy(styles, this.syntaxDocument.CurrentBlock().Items(), styles.Length);
		}

		public SyntaxContainer SyntaxDocument()
		{
			return this.syntaxDocument;
		}

		/// <summary>
		/// Stores the container as given; the style, font and named colour accessors all read its
		/// current block from then on.
		/// </summary>
		public void SetSyntaxDocument(SyntaxContainer value)
		{
			this.syntaxDocument = value;
		}

		public SyntaxCategory[] SyntaxRules()
		{
			return (SyntaxCategory[])(object)this.syntaxDocument.Blocks();
		}

		public void SetSyntaxRules(SyntaxCategory[] value)
		{
			this.syntaxDocument.a07(value);
		}

		public Font EditorFont()
		{
			return this.syntaxDocument.CurrentBlock().Font();
		}

		public void SetEditorFont(Font value)
		{
			this.syntaxDocument.CurrentBlock().Font(value);
		}

		public TextAppearance Theme()
		{
			return this.theme;
		}

		public void SetTheme(TextAppearance value)
		{
			this.theme = value;
		}

		public RichTextBoxScrollBars ScrollBars()
		{
			return this.scrollBars;
		}

		public void SetScrollBars(RichTextBoxScrollBars value)
		{
			this.scrollBars = value;
		}

		public DisplayKind FontOption()
		{
			return this.fontOption;
		}

		public void SetFontOption(DisplayKind value)
		{
			this.fontOption = value;
		}

		public ci Options()
		{
			return this.options;
		}

		public void SetOptions(ci value)
		{
			this.options = value;
		}

		public MarkerFlags Alignment()
		{
			return this.alignment;
		}

		public void SetAlignment(MarkerFlags value)
		{
			this.alignment = value;
		}

		public LineStyle2 Indentation()
		{
			return this.indentation;
		}

		public void SetIndentation(LineStyle2 value)
		{
			this.indentation = value;
		}

		public bool ShowWhitespace()
		{
			return this.showWhitespace;
		}

		public void SetShowWhitespace(bool value)
		{
			this.showWhitespace = value;
		}

		public bool WordWrap()
		{
			return this.wordWrap;
		}

		public void SetWordWrap(bool value)
		{
			this.wordWrap = value;
		}

		public bool AutoComplete()
		{
			return this.autoComplete;
		}

		public void SetAutoComplete(bool value)
		{
			this.autoComplete = value;
		}

		public bool Highlighting()
		{
			return this.highlighting;
		}

		public void SetHighlighting(bool value)
		{
			this.highlighting = value;
		}

		public bool ShowLineNumbers()
		{
			return this.showLineNumbers;
		}

		public void SetShowLineNumbers(bool value)
		{
			this.showLineNumbers = value;
		}

		public bool UseBackground()
		{
			return this.useBackground;
		}

		public void SetUseBackground(bool value)
		{
			this.useBackground = value;
		}

		public bool ShowMargin()
		{
			return this.showMargin;
		}

		public void SetShowMargin(bool value)
		{
			this.showMargin = value;
		}

		public int LeftMargin()
		{
			return this.leftMargin;
		}

		public void SetLeftMargin(int value)
		{
			this.leftMargin = value;
		}

		public int RightMargin()
		{
			return this.rightMargin;
		}

		public void SetRightMargin(int value)
		{
			this.rightMargin = value;
		}

		public int[] SeparatorCodes()
		{
			return this.separatorCodes;
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not affect the panel; a null
		/// value throws at value.Length.
		/// </summary>
		public void SetSeparatorCodes(int[] value)
		{
			this.separatorCodes = new int[value.Length];
			Array.Copy(value, this.separatorCodes, value.Length);
		}

		public LayoutMode Renderer()
		{
			return this.renderer;
		}

		public void SetRenderer(LayoutMode value)
		{
			this.renderer = value;
		}

		public string[] FontNames()
		{
			return this.fontNames;
		}

		/// <summary>
		/// Keeps the caller's array itself, unlike SetSeparatorCodes.
		/// </summary>
		public void SetFontNames(string[] value)
		{
			this.fontNames = value;
		}

		public CommandBinding[] Markers()
		{
			return this.markers;
		}

		public void SetMarkers(CommandBinding[] value)
		{
			this.markers = value;
		}

		public ShortcutRegistry Owner()
		{
			return this.owner;
		}

		public void SetOwner(ShortcutRegistry value)
		{
			this.owner = value;
		}

		/// <summary>
		/// Packs this panel into an EditorOptions, the type GetStateType reports.
		/// </summary>
		public override object CreateMemento()
		{
			return new EditorOptions(this);
		}

		/// <summary>
		/// Accepts only an EditorOptions, since any other object fails the cast; the state then
		/// attaches itself to this panel.
		/// </summary>
		public override void RestoreMemento(object state)
		{
			((EditorOptions)state).AttachHost(this);
		}
	}
}
