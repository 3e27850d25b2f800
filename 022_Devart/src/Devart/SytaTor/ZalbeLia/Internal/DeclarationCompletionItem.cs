/*
 * A completion item built from a DeclarationModel. It reads the model's path, type, table-source
 * flags, parent name, type string, system-column flag and formatting flag once, when constructed.
 * It exposes these through IDeclarationCompletionItem and special-cases one key action for
 * select-list aliases.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Interfaces;
using Devart.Shell.Common;
using System.Diagnostics;
using System.Runtime.CompilerServices;

#nullable enable
namespace Devart.SytaTor.ZalbeLia.Internal
{
  [DebuggerDisplay("{Text} ({TypeString})")]
  internal class DeclarationCompletionItem : SqlCompletionItem, IDeclarationCompletionItem
  {
    private readonly bool isFormattingAllowed;
    private bool isSystemColumn;
    private readonly string? parentName;
    private readonly string? typeString;
    private readonly BitSet type;
    private readonly bool isTableSource;
    private readonly bool isTableSourceMember;
    private readonly DeclarationPath path;

    public DeclarationCompletionItem(DeclarationModel declaration, CompletionItemKind itemType = CompletionItemKind.Declaration)
      : base(declaration.DisplayText, (string) null, itemType, (Devart.Windows.Forms.Drawing.ImageResource?) declaration.Image, declaration.Overlay)
    {
      this.path = declaration.Path;
      this.type = declaration.Type;
      this.isTableSource = declaration.IsTableSource;
      this.isTableSourceMember = declaration.IsTableSourceMember;
      this.parentName = declaration.ParentName;
      this.typeString = declaration.TypeString;
      this.SetIsSystemColumn(declaration.IsSystemColumn);
      this.isFormattingAllowed = declaration.IsFormattingAllowed;
    }

    /// <summary>
    /// Only plain Declaration items count as code items, so items created with the
    /// InteractiveDeclaration kind return false.
    /// </summary>
    public override bool IsCodeItem => this.GetItemType() == CompletionItemKind.Declaration;

    [SpecialName]
    public bool GetIsSystemColumn() => this.isSystemColumn;

    [SpecialName]
    public void SetIsSystemColumn(bool value) => this.isSystemColumn = value;

    [SpecialName]
    public string? GetParentName() => this.parentName;

    [SpecialName]
    public string? GetTypeString() => this.typeString;

    [SpecialName]
    public BitSet GetDeclarationType() => this.type;

    public override bool IsFormattingAllowed => this.isFormattingAllowed;

    [SpecialName]
    public bool GetIsTableSource() => this.isTableSource;

    [SpecialName]
    public bool GetIsTableSourceMember() => this.isTableSourceMember;

    [SpecialName]
    public DeclarationPath GetPath() => this.path;

    /// <summary>
    /// Resolved through the stored path on each access, so it depends on the path set in the
    /// constructor.
    /// </summary>
    public IDeclaration Declaration => this.GetPath().Declaration;

    public override TreeCellAction GetAction(int key)
    {
      // Key code 13 on a SelectListAlias declaration gives BeforeInsert. Every other case falls
      // back to the base, which returns None.
      return key == 13 && this.Declaration.Type == DeclarationType.SelectListAlias ? TreeCellAction.BeforeInsert : base.GetAction(key);
    }
  }
}
