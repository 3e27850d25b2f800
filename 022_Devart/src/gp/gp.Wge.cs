/*
 * Basic completion item. Its display text, filter parts, kind, image, overlay and content are
 * fixed at construction, while Options stays writable. Derived items override IsCodeItem,
 * IsFormattingAllowed and GetAction.
 */
using System.Diagnostics;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Windows.Forms.Drawing;
using Devart.SytaTor.ZalbeLia;

namespace gp;

[DebuggerDisplay("{Text} ({ItemType})")]
internal class TextCompletionItem : IFilterableItem, ICompletionItem
{
	private readonly Ksk completionType;

	private readonly string[] filterParts;

	private readonly ImageResource image;

	private readonly ImageResource overlay;

	private readonly string text;

	/// <summary>
	/// Never reassigned, so CanSelectAsBestMatch is always true.
	/// </summary>
	private readonly bool canSelectAsBestMatch = true;

	/// <summary>
	/// Starts at the enum's default value. CompletionItemsBuilder sets PlainText on items built
	/// from plain-text declarations.
	/// </summary>
	private CompletionTextOptions options;

	private readonly string content;

	/// <summary>
	/// Filters on the display text alone and keeps separate content. For example, keyword items
	/// pass a phrase's Start here, or null.
	/// </summary>
	public TextCompletionItem(string text, string content, Ksk completionType, ImageResource image, ImageResource overlay)
		: this(text, new string[1] { text }, completionType, image, overlay)
	{
		this.content = content;
	}

	/// <summary>
	/// Leaves content null, so items built through this constructor alone return null from
	/// GetContent.
	/// </summary>
	public TextCompletionItem(string text, string[] filterParts, Ksk completionType, ImageResource image, ImageResource overlay)
	{
		this.text = text;
		this.completionType = completionType;
		this.filterParts = filterParts;
		this.image = image;
		this.overlay = overlay;
	}

	public Ksk GetItemType()
	{
		return completionType;
	}

	public string GetContent()
	{
		return content;
	}

	public virtual TreeCellAction GetAction(int column)
	{
		return TreeCellAction.Default;
	}

	public bool CanSelectAsBestMatch => canSelectAsBestMatch;

	public string[] FilterParts => filterParts;

	public ImageResource Image => image;

	public ImageResource Overlay => overlay;

	public virtual bool IsCodeItem => false;

	public string Text => text;

	public virtual bool IsFormattingAllowed => true;

	public CompletionTextOptions Options
	{
		get
		{
			return options;
		}
		set
		{
			options = value;
		}
	}
}
