/*
 * Registers help keyword ids when running in SSMS, and defines a comparer that puts higher
 * priorities first and a plain processing-state record. The core is EchoManager, which collects
 * the declarations a user picks and rebuilds completion text for all of them. It keeps an item
 * list and an owner list in which each owner holds its child items, and every Add or Remove call
 * updates both lists and then regenerates the whole text. For a select the text is "items from
 * owners"; for an insert statement it is "owners (items) values ()" with the caret placed inside
 * the final parentheses. Each owner's text is generated once, with an optional alias, and items
 * are then generated against that alias's cloned members.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using Devart.Shell;
using Devart.Shell.Utils;
using ServiceManager = Devart.Shell.ServiceManager;
using CommonHelpKeywords = Devart.Shell.Common.CommonHelpKeywords;

using Devart.SytaTor.DeclarationRepository;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  static class HelpKeywordsRegistrar
  {
    /// <summary>
    /// Returns without adding a table unless the shell reports SSMS, so other IDEs get no keyword
    /// mapping from here.
    /// </summary>
    internal static void Register()
    {
      if (ServiceManager.Shell.IdeType != IdeType.Ssms)
        return;

      CommonHelpKeywords.AddKeywordTable(new Hashtable()
      {
        { HelpKeywords.Options, 560 },
        { HelpKeywords.Snippets, 581 },
        { HelpKeywords.General, 559 },
        { HelpKeywords.Formatting, 580 }
      });
    }
  }

  class ControllerPriorityComparer : IComparer<Pair<int, IZalbeLiaController>>
  {
    /// <summary>
    /// Orders pairs by descending First. For x.First = 1 and y.First = 5 the result is 4, so x
    /// sorts after y.
    /// </summary>
    public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
    {
      return y.First - x.First;
    }
  }

  /// <summary>
  /// Plain mutable holder with no behaviour of its own.
  /// </summary>
  class ProcessingState
  {
    public int Priority;
    public bool Handled;
    public int Count;
    public List<ProcessingItem> Items = new List<ProcessingItem>();
  }

  class EchoManager
  {
    /// <summary>
    /// Set in the constructor from the syntax context's start and end, and exposed through
    /// TextSpan. Text generation does not read it.
    /// </summary>
    private TextSpan _textSpan;
    private ICompletionTextGenerator _generator;
    private EntireContext _context;
    private LocalOwners _localOwners;
    /// <summary>
    /// Read once from the code context flag "IsInsertStatement". It selects GenerateInsert or
    /// GenerateSelect and turns off alias generation for owners.
    /// </summary>
    private bool _isInsertStatement;
    /// <summary>
    /// Kept in the order the items were added, which is also the order they appear in the generated
    /// list.
    /// </summary>
    private List<ItemInfo> _items = new List<ItemInfo>();
    /// <summary>
    /// Owners are unique by reference to their original declaration, and each holds its own items
    /// in Children.
    /// </summary>
    private List<ItemInfo> _owners = new List<ItemInfo>();

    public EchoManager(ICompletionTextGenerator generator, EntireContext context, LocalOwners localOwners)
    {
      _generator = generator;
      _context = context;
      _localOwners = localOwners;
      _isInsertStatement = ZalbeLiaExtensionUtils.GetFlag(context.CodeContext, "IsInsertStatement");
      _textSpan = new TextSpan(context.SyntaxContext.Start, context.SyntaxContext.End);
    }

    public bool HasItems
    {
      get { return _items.Count > 0; }
    }

    public bool HasOwners
    {
      get { return _owners.Count > 0; }
    }

    public TextSpan TextSpan
    {
      get { return _textSpan; }
      set { _textSpan = value; }
    }

    /// <summary>
    /// Returns null when there are no outside local owners and no collected owners. Otherwise it
    /// lists the outside scope owners first, then each collected owner's Declaration (the alias
    /// copy when one exists), and keeps the outside correlated owners. Example: outside scope
    /// owners [a] and collected owner t aliased as x give the scope owners [a, x].
    /// </summary>
    private LocalOwners CreateLocalOwners()
    {
      LocalOwners result = null;
      if (_localOwners != null || _owners.Count > 0)
      {
        List<IDeclaration> scopeOwners = new List<IDeclaration>();
        IList<IDeclaration> correlatedOwners = null;
        if (_localOwners != null)
        {
          correlatedOwners = _localOwners.CorrelatedOwners;
          if (_localOwners.HasScopeOwners)
            scopeOwners.AddRange(_localOwners.ScopeOwners);
        }

        for (int i = 0; i < _owners.Count; i++)
          scopeOwners.Add(_owners[i].Declaration);

        result = new LocalOwners(scopeOwners, correlatedOwners);
      }
      return result;
    }

    /// <summary>
    /// Built fresh on every call so that LocalOwners reflects the current _owners. Column and
    /// ColumnKeyword are always added to the context's type filter.
    /// </summary>
    private GenerationSettings CreateSettings(bool generateAlias)
    {
      IMemberListContext memberListContext = _context.SyntaxContext as IMemberListContext;
      return new GenerationSettings()
      {
        ["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(memberListContext),
        ["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(memberListContext),
        ["FullName"] = true,
        ["GenerateAsClause"] = true,
        ["GenerateAlias"] = generateAlias,
        ["AvaliableTypes"] = _context.CodeContext.TypeFilter | DeclarationType.Column | DeclarationType.ColumnKeyword,
        ["DefaultOwners"] = _context.Environment.GetDefaultOwners(_context.Position),
        ["LocalOwners"] = CreateLocalOwners(),
        ["SyntaxContext"] = _context.SyntaxContext,
        ["CodeContext"] = _context.CodeContext,
        ["Environment"] = _context.Environment
      };
    }

    /// <summary>
    /// A null or empty alias gives null, and the caller then falls back to the owner itself. For a
    /// composite owner, every member is cloned into the alias declaration so that items can be
    /// resolved against the alias.
    /// </summary>
    private Declaration CreateAliasDeclaration(string alias, IDeclaration owner)
    {
      if (string.IsNullOrEmpty(alias))
        return null;

      ResolvedReferenceDeclaration aliasDeclaration =
        new ResolvedReferenceDeclaration(alias, DeclarationType.Alias, -1, owner.Location, owner, true);
      CompositeDeclaration composite = owner as CompositeDeclaration;
      if (composite != null)
      {
        foreach (KeyValuePair<BitSet, IList<IDeclaration>> pair in
          (IEnumerable<KeyValuePair<BitSet, IList<IDeclaration>>>)composite.Members)
        {
          foreach (IDeclaration member in pair.Value)
            ((CompositeDeclaration)aliasDeclaration).Members.Add((IDeclaration)((ICloneable)member).Clone());
        }
      }
      return aliasDeclaration;
    }

    /// <summary>
    /// Returns null when the declaration has no parent, or when the parent is already one of the
    /// outside local owners. Such items stay ungrouped and add nothing to the owner list. The owner
    /// text is generated before the owner joins _owners, so its own settings do not list it as a
    /// local owner.
    /// </summary>
    private ItemInfo AddOwner(IDeclaration declaration)
    {
      Declaration owner = (Declaration)declaration.Parent;
      ItemInfo ownerInfo = null;
      if (owner != null && (_localOwners == null || !_localOwners.Contains(owner)))
      {
        ownerInfo = _owners.Find(info => ReferenceEquals(info.Original, owner));
        if (ownerInfo == null)
        {
          GenerationSettings settings = CreateSettings(!_isInsertStatement);
          CompletionResult result = _generator.Generate(owner, settings);
          AliasedResult aliasedResult = result as AliasedResult;
          string alias = aliasedResult != null ? aliasedResult.Alias : null;
          Declaration aliasDeclaration = CreateAliasDeclaration(alias, owner);
          ownerInfo = new ItemInfo(owner, aliasDeclaration ?? owner, result.Text);
          _owners.Add(ownerInfo);
        }
      }
      return ownerInfo;
    }

    /// <summary>
    /// When the owner has an alias copy, this takes the first alias member whose type matches and
    /// whose name is exactly equal; with no match it keeps the original declaration. Item text
    /// stays null because AppendItems regenerates it every time. Nothing stops the same declaration
    /// from being added twice.
    /// </summary>
    private ItemInfo AddItem(Declaration declaration, ItemInfo ownerInfo)
    {
      Declaration itemDeclaration = declaration;
      if (ownerInfo != null && !ReferenceEquals(ownerInfo.Declaration, ownerInfo.Original))
      {
        foreach (IDeclaration member in
          ((ICompositeDeclaration)ownerInfo.Declaration).Members.GetMembersOfType(declaration.Type))
        {
          if (member.Name == declaration.Name)
          {
            itemDeclaration = (Declaration)member;
            break;
          }
        }
      }

      ItemInfo itemInfo = new ItemInfo(declaration, itemDeclaration, null);
      _items.Add(itemInfo);
      if (ownerInfo != null)
        ownerInfo.Children.Add(itemInfo);

      return itemInfo;
    }

    private void AddDeclaration(Declaration declaration)
    {
      ItemInfo ownerInfo = AddOwner(declaration);
      AddItem(declaration, ownerInfo);
    }

    /// <summary>
    /// Matches the first item by reference to its original declaration and detaches it from its
    /// owner. It drops the owner once that owner has no children left, which removes it from the
    /// owner clause. Returns false when the declaration is not tracked.
    /// </summary>
    private bool RemoveDeclaration(Declaration declaration)
    {
      bool removed = false;
      int index = _items.FindIndex(info => ReferenceEquals(info.Original, declaration));
      if (index >= 0)
      {
        ItemInfo itemInfo = _items[index];
        _items.RemoveAt(index);
        for (int i = 0; i < _owners.Count; i++)
        {
          List<ItemInfo> children = _owners[i].Children;
          int childIndex = children.IndexOf(itemInfo);
          if (childIndex >= 0)
          {
            children.RemoveAt(childIndex);
            if (children.Count == 0)
              _owners.RemoveAt(i);
            break;
          }
        }
        removed = true;
      }
      return removed;
    }

    /// <summary>
    /// Regenerates every item with aliasing off and joins them with ", ".
    /// </summary>
    private void AppendItems(StringBuilder builder)
    {
      GenerationSettings settings = CreateSettings(false);
      for (int i = 0; i < _items.Count; i++)
      {
        CompletionResult result = _generator.Generate(_items[i].Declaration, settings);
        if (i > 0)
          builder.Append(", ");
        builder.Append(result.Text);
      }
    }

    /// <summary>
    /// Uses each owner's text cached when the owner was added; owners are not regenerated.
    /// </summary>
    private void AppendOwners(StringBuilder builder)
    {
      for (int i = 0; i < _owners.Count; i++)
      {
        if (i > 0)
          builder.Append(", ");
        builder.Append(_owners[i].Text);
      }
    }

    /// <summary>
    /// Passes the literal, including its spaces and punctuation, through the generator as a keyword
    /// so the generator applies its keyword formatting.
    /// </summary>
    private string FormatKeyword(string keyword)
    {
      KeywordItem item = new KeywordItem(keyword, default(TokenCategory));
      return _generator.Generate(item, null).Text;
    }

    /// <summary>
    /// Example: items a and b with owner t give "a, b from t" (keyword formatted), with the caret
    /// at the end of the text. With no owners the text is just "a, b".
    /// </summary>
    private CompletionResult GenerateSelect()
    {
      StringBuilder builder = new StringBuilder();
      AppendItems(builder);
      if (_owners.Count > 0)
      {
        builder.Append(FormatKeyword(" from "));
        AppendOwners(builder);
      }
      return new CompletionResult(builder.ToString(), builder.Length);
    }

    /// <summary>
    /// Example: owner t with items a and b gives "t (a, b) values ()". The caret is set to Length -
    /// 1, which is just before the last character, the closing parenthesis. With no owners only the
    /// item list is produced and the caret goes to its end.
    /// </summary>
    private CompletionResult GenerateInsert()
    {
      StringBuilder builder = new StringBuilder();
      int caretOffset = 0;
      if (_owners.Count > 0)
      {
        AppendOwners(builder);
        builder.Append(" (");
        AppendItems(builder);
        builder.Append(FormatKeyword(") values ()"));
        caretOffset = builder.Length - 1;
      }
      else
      {
        AppendItems(builder);
        caretOffset = builder.Length;
      }
      return new CompletionResult(builder.ToString(), caretOffset);
    }

    private CompletionResult Generate()
    {
      if (!_isInsertStatement)
        return GenerateSelect();
      return GenerateInsert();
    }

    /// <summary>
    /// Always regenerates the complete text, not only the part for the new declaration.
    /// </summary>
    public CompletionResult Add(Declaration declaration)
    {
      AddDeclaration(declaration);
      return Generate();
    }

    /// <summary>
    /// Returns null when the declaration was not tracked, so the caller keeps its current text.
    /// </summary>
    public CompletionResult Remove(Declaration declaration)
    {
      if (!RemoveDeclaration(declaration))
        return null;
      return Generate();
    }

    /// <summary>
    /// Returns null for a null or empty list. Otherwise it generates once, after all the
    /// declarations are added.
    /// </summary>
    public CompletionResult AddRange(IList<Declaration> declarations)
    {
      CompletionResult result = null;
      if (declarations != null && declarations.Count > 0)
      {
        for (int i = 0; i < declarations.Count; i++)
          AddDeclaration(declarations[i]);
        result = Generate();
      }
      return result;
    }

    /// <summary>
    /// For a non-empty list it regenerates even when none of the declarations were tracked.
    /// </summary>
    public CompletionResult RemoveRange(IList<Declaration> declarations)
    {
      CompletionResult result = null;
      if (declarations != null && declarations.Count > 0)
      {
        for (int i = 0; i < declarations.Count; i++)
          RemoveDeclaration(declarations[i]);
        result = Generate();
      }
      return result;
    }

    /// <summary>
    /// Original is the declaration as passed in and is used for reference lookups. Declaration is
    /// what gets generated, either the alias-backed copy or the original. Text and Children are
    /// only filled in for owners.
    /// </summary>
    private class ItemInfo
    {
      public readonly Declaration Original;
      public readonly Declaration Declaration;
      public readonly string Text;
      public List<ItemInfo> Children = new List<ItemInfo>();

      public ItemInfo(Declaration original, Declaration declaration, string text)
      {
        Original = original;
        Declaration = declaration;
        Text = text;
      }
    }
  }
}
