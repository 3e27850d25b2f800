/*
 * Builds insertion text for a set of picked columns. Each added column is registered with its
 * parent declaration as an owner, and the owner's text and optional alias are generated once and
 * cached in _owners. Every add or remove rebuilds the whole text from _columns and _owners. The
 * result is either "columns from owners" or "owners (columns) values ()", chosen once at
 * construction from the code context's IsInsertStatement flag. Owners link to their columns
 * through Children, and an owner is dropped when its last column is removed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
  internal class ColumnPicker
  {
    /// <summary>
    /// Starts as the syntax context's start and end and can be replaced through the TextSpan
    /// property.
    /// </summary>
    private TextSpan _textSpan;
    private EntireContext _context;
    private LocalOwners _localOwners;
    private bool _isInsertStatement;
    private List<ItemInfo> _columns = new List<ItemInfo>();
    private List<ItemInfo> _owners = new List<ItemInfo>();

    public ColumnPicker(EntireContext context, LocalOwners localOwners)
    {
      _context = context;
      _localOwners = localOwners;
      _isInsertStatement = ZalbeLiaExtensionUtils.GetFlag(context.CodeContext, "IsInsertStatement");
      _textSpan = new TextSpan(context.SyntaxContext.Start, context.SyntaxContext.End);
    }

    public bool HasColumnInfos()
    {
      return _columns.Count > 0;
    }

    public bool HasOwnerInfos()
    {
      return _owners.Count > 0;
    }

    public TextSpan TextSpan
    {
      get
      {
        return _textSpan;
      }
      set
      {
        _textSpan = value;
      }
    }

    /// <summary>
    /// Adds each picked owner's Target, which is either its alias declaration or the owner itself,
    /// with value 0 to a clone of the local owners. Generated column text can then resolve against
    /// owners picked in this session.
    /// </summary>
    private LocalOwners GetLocalOwners()
    {
      LocalOwners localOwners = null;
      if (_localOwners != null || _owners.Count > 0)
      {
        localOwners = _localOwners.Clone() as LocalOwners;
        for (int i = 0; i < _owners.Count; i++)
        {
          localOwners.Add(_owners[i].Target, 0);
        }
      }
      return localOwners;
    }

    /// <summary>
    /// LocalOwners is recomputed on every call, so settings always reflect the owners picked so
    /// far. Column and ColumnKeyword are added to whatever types the code context allows.
    /// </summary>
    private GenerationSettings GetSettings(bool generateAlias)
    {
      IMemberListContext memberListContext = _context.SyntaxContext as IMemberListContext;
      return new GenerationSettings
      {
        ["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(memberListContext),
        ["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(memberListContext),
        ["FullName"] = true,
        ["GenerateAsClause"] = true,
        ["GenerateAlias"] = generateAlias,
        ["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(_context.CodeContext) | DeclarationType.Column | DeclarationType.ColumnKeyword,
        ["DefaultOwners"] = _context.Environment.GetDefaultOwners(_context.Position),
        ["LocalOwners"] = GetLocalOwners(),
        ["SyntaxContext"] = _context.SyntaxContext,
        ["CodeContext"] = _context.CodeContext,
        ["Environment"] = _context.Environment
      };
    }

    /// <summary>
    /// An empty or null alias yields null, and the caller then falls back to the owner itself.
    /// Otherwise every member of a composite owner is cloned under the alias declaration, so
    /// CreateColumnInfo can find the same-named column through the alias.
    /// </summary>
    private Declaration CreateAliasDeclaration(string alias, IDeclaration owner)
    {
      if (string.IsNullOrEmpty(alias))
      {
        return null;
      }

      ResolvedReferenceDeclaration aliasDeclaration = new ResolvedReferenceDeclaration(alias, DeclarationType.Alias, -1, owner.Location, owner, true);
      CompositeDeclaration composite = owner as CompositeDeclaration;
      if (composite != null)
      {
        foreach (KeyValuePair<BitSet, IList<IDeclaration>> pair in composite.Members)
        {
          foreach (IDeclaration member in pair.Value)
          {
            aliasDeclaration.Members.Add((IDeclaration)((ICloneable)member).Clone());
          }
        }
      }
      return aliasDeclaration;
    }

    /// <summary>
    /// Returns null when the column has no parent or the parent is already a local owner, so no
    /// owner entry or from-clause item is added. Owner entries are cached by Source, so each
    /// owner's text is generated once. For a select statement an alias is always requested. For an
    /// insert statement it is requested only when the code context allows alias generating.
    /// </summary>
    private ItemInfo GetOwnerInfo(IDeclaration column, ICompletionTextGenerator generator)
    {
      Declaration owner = (Declaration)column.Parent;
      ItemInfo ownerInfo = null;
      if (owner != null && !_localOwners.Contains(owner))
      {
        ownerInfo = _owners.Find(info => info.Source == owner);
        if (ownerInfo == null)
        {
          bool generateAlias = !_isInsertStatement || _context.CodeContext.GetProperty<bool>("AllowAliasGenerating");
          GenerationSettings settings = GetSettings(generateAlias);
          CompletionResult result = generator.Generate(owner, settings);
          AliasedResult aliasedResult = result as AliasedResult;
          string alias = aliasedResult != null ? aliasedResult.Alias : null;
          Declaration aliasDeclaration = CreateAliasDeclaration(alias, owner);
          ownerInfo = new ItemInfo(owner, aliasDeclaration ?? owner, result.Text);
          _owners.Add(ownerInfo);
        }
      }
      return ownerInfo;
    }

    private ItemInfo CreateColumnInfo(Declaration column, ItemInfo ownerInfo)
    {
      Declaration target = column;
      // When the owner was aliased, the column is retargeted to the same-named member of the alias
      // declaration, so its generated text goes through the alias. For example, column "id" of an
      // owner aliased "t" becomes t's "id" member. If no member matches, the original column stays
      // the target.
      if (ownerInfo != null && ownerInfo.Target != ownerInfo.Source)
      {
        foreach (IDeclaration member in ((ICompositeDeclaration)ownerInfo.Target).Members.GetMembersOfType(column.Type))
        {
          if (member.Name == column.Name)
          {
            target = (Declaration)member;
            break;
          }
        }
      }

      // Columns keep no text of their own, because AppendColumns regenerates their text on every
      // rebuild.
      ItemInfo columnInfo = new ItemInfo(column, target, null);
      _columns.Add(columnInfo);
      if (ownerInfo != null)
      {
        ownerInfo.Children.Add(columnInfo);
      }
      return columnInfo;
    }

    private void RegisterColumn(Declaration column, ICompletionTextGenerator generator)
    {
      ItemInfo ownerInfo = GetOwnerInfo(column, generator);
      CreateColumnInfo(column, ownerInfo);
    }

    /// <summary>
    /// Duplicate registrations each add their own entry, and only the first matching entry is
    /// removed here. A column entry sits in at most one owner's Children, so the search stops at
    /// the first hit. Removing an owner's last child drops that owner, and the from clause then no
    /// longer lists it.
    /// </summary>
    private bool UnregisterColumn(Declaration column)
    {
      bool removed = false;
      int index = _columns.FindIndex(info => info.Source == column);
      if (index >= 0)
      {
        ItemInfo columnInfo = _columns[index];
        _columns.RemoveAt(index);
        for (int i = 0; i < _owners.Count; i++)
        {
          List<ItemInfo> children = _owners[i].Children;
          int childIndex = children.IndexOf(columnInfo);
          if (childIndex >= 0)
          {
            children.RemoveAt(childIndex);
            if (children.Count == 0)
            {
              _owners.RemoveAt(i);
            }
            break;
          }
        }
        removed = true;
      }
      return removed;
    }

    /// <summary>
    /// Alias generation is off for columns. Settings are built once per pass, so every column sees
    /// the same set of local owners.
    /// </summary>
    private void AppendColumns(StringBuilder builder, ICompletionTextGenerator generator)
    {
      GenerationSettings settings = GetSettings(false);
      for (int i = 0; i < _columns.Count; i++)
      {
        CompletionResult result = generator.Generate(_columns[i].Target, settings);
        if (i > 0)
        {
          builder.Append(", ");
        }
        builder.Append(result.Text);
      }
    }

    private void AppendOwners(StringBuilder builder)
    {
      for (int i = 0; i < _owners.Count; i++)
      {
        if (i > 0)
        {
          builder.Append(", ");
        }
        builder.Append(_owners[i].Text);
      }
    }

    /// <summary>
    /// Sends literal text through the generator as a keyword item with null settings, and uses
    /// whatever text the generator returns.
    /// </summary>
    private string GenerateKeyword(string text, ICompletionTextGenerator generator)
    {
      KeywordItem keyword = new KeywordItem(-1, text, default(Devart.SytaTor.LanguageService.TokenCategory));
      return generator.Generate(keyword, null).Text;
    }

    /// <summary>
    /// The caret goes to the end of the text. For example, columns a and b of owner t give "a, b
    /// from t", and the caret sits after "t". Without owners, only the column list is produced.
    /// </summary>
    private CompletionResult GenerateSelect(ICompletionTextGenerator generator)
    {
      StringBuilder builder = new StringBuilder();
      AppendColumns(builder, generator);
      if (_owners.Count > 0)
      {
        builder.Append(GenerateKeyword(" from ", generator));
        AppendOwners(builder);
      }
      return new CompletionResult(builder.ToString(), builder.Length);
    }

    /// <summary>
    /// With owners the text has the shape "t (a, b) values ()". The caret lands at length minus 1,
    /// which puts it before the last character. Without owners, only the column list is produced
    /// and the caret goes at its end.
    /// </summary>
    private CompletionResult GenerateInsert(ICompletionTextGenerator generator)
    {
      StringBuilder builder = new StringBuilder();
      int caretPosition = 0;
      if (_owners.Count > 0)
      {
        AppendOwners(builder);
        builder.Append(" (");
        AppendColumns(builder, generator);
        builder.Append(GenerateKeyword(") values ()", generator));
        caretPosition = builder.Length - 1;
      }
      else
      {
        AppendColumns(builder, generator);
        caretPosition = builder.Length;
      }
      return new CompletionResult(builder.ToString(), caretPosition);
    }

    private CompletionResult GenerateResult(ICompletionTextGenerator generator)
    {
      // Once every column is removed and the context is filtered, the filter text is returned with
      // the caret at its end.
      if (!HasColumnInfos())
      {
        FilteredSyntaxContext filteredContext = _context.SyntaxContext as FilteredSyntaxContext;
        if (filteredContext != null)
        {
          return new CompletionResult(filteredContext.Filter, filteredContext.Filter.Length);
        }
      }

      if (!_isInsertStatement)
      {
        return GenerateSelect(generator);
      }
      return GenerateInsert(generator);
    }

    public CompletionResult AddColumn(Declaration column, ICompletionTextGenerator generator)
    {
      RegisterColumn(column, generator);
      return GenerateResult(generator);
    }

    /// <summary>
    /// Returns null when the column was not registered, so nothing is rebuilt.
    /// </summary>
    public CompletionResult RemoveColumn(Declaration column, ICompletionTextGenerator generator)
    {
      if (!UnregisterColumn(column))
      {
        return null;
      }
      return GenerateResult(generator);
    }

    /// <summary>
    /// Returns null for a null or empty list. Otherwise all columns are registered first and the
    /// text is rebuilt once.
    /// </summary>
    public CompletionResult AddColumns(IList<Declaration> columns, ICompletionTextGenerator generator)
    {
      CompletionResult result = null;
      if (columns != null && columns.Count > 0)
      {
        for (int i = 0; i < columns.Count; i++)
        {
          RegisterColumn(columns[i], generator);
        }
        result = GenerateResult(generator);
      }
      return result;
    }

    /// <summary>
    /// Columns that are not registered are skipped silently. The text is still rebuilt once for any
    /// non-empty list.
    /// </summary>
    public CompletionResult RemoveColumns(IList<Declaration> columns, ICompletionTextGenerator generator)
    {
      CompletionResult result = null;
      if (columns != null && columns.Count > 0)
      {
        for (int i = 0; i < columns.Count; i++)
        {
          UnregisterColumn(columns[i]);
        }
        result = GenerateResult(generator);
      }
      return result;
    }

    /// <summary>
    /// Source is the declaration as picked. Target is the declaration text is generated from, which
    /// is the alias or the alias member when one exists. Text is the cached owner text and is null
    /// for columns. Children holds an owner's picked columns.
    /// </summary>
    private class ItemInfo
    {
      public readonly Declaration Source;
      public readonly Declaration Target;
      public readonly string Text;
      public List<ItemInfo> Children = new List<ItemInfo>();

      public ItemInfo(Declaration source, Declaration target, string text)
      {
        Source = source;
        Target = target;
        Text = text;
      }
    }
  }
}
