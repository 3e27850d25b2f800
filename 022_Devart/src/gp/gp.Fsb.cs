/*
 * Wraps a declaration model as a completion item. The constructor copies the model's path,
 * declaration type, table-source flags, parent name, type string, system-column flag and
 * formatting permission. After construction, only the system-column flag can change. Display text,
 * image and overlay go to TextCompletionItem with null content.
 */
using System.Diagnostics;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Interfaces;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor;

namespace gp;

[DebuggerDisplay("{Text} ({TypeString})")]
internal class DeclarationCompletionItem : TextCompletionItem, IDeclarationCompletionItem
{
	private readonly bool isFormattingAllowed;

	private bool isSystemColumn;

	private readonly string parentName;

	private readonly string typeString;

	private readonly BitSet declarationType;

	private readonly bool isTableSource;

	private readonly bool isTableSourceMember;

	private readonly DeclarationPath path;

	/// <summary>
	/// True only for kind Ksk.Keyword, the constructor's default. Items built with Ksk.PlainText
	/// are not code items.
	/// </summary>
	public override bool IsCodeItem => GetItemType() == Ksk.Keyword;

	public bool IsSystemColumn()
	{
		return isSystemColumn;
	}

	public void SetIsSystemColumn(bool value)
	{
		isSystemColumn = value;
	}

	public string GetParentName()
	{
		return parentName;
	}

	public string GetTypeString()
	{
		return typeString;
	}

	public BitSet GetDeclarationType()
	{
		return declarationType;
	}

	public override bool IsFormattingAllowed => isFormattingAllowed;

	public bool IsTableSource()
	{
		return isTableSource;
	}

	public bool IsTableSourceMember()
	{
		return isTableSourceMember;
	}

	public DeclarationPath GetPath()
	{
		return path;
	}

	public DeclarationCompletionItem(DeclarationModel model, Ksk completionType = Ksk.Keyword)
		: base(model.DisplayText, content: null, completionType, model.Image, model.Overlay)
	{
		path = model.Path;
		declarationType = model.Type;
		isTableSource = model.IsTableSource;
		isTableSourceMember = model.IsTableSourceMember;
		parentName = model.ParentName;
		typeString = model.TypeString;
		SetIsSystemColumn(model.IsSystemColumn);
		isFormattingAllowed = model.IsFormattingAllowed;
	}

	/// <summary>
	/// Read through the stored path on every access rather than cached.
	/// </summary>
	public IDeclaration Declaration => GetPath().Declaration;

	public override TreeCellAction GetAction(int column)
	{
		// Column 13 of a select-list alias gets a custom action. Any other column or declaration
		// kind falls back to the base, which returns Default.
		if (column == 13 && Declaration.Type == DeclarationType.SelectListAlias)
		{
			return TreeCellAction.CustomAction;
		}
		return base.GetAction(column);
	}
}
