/*
 * Works out which declaration types and keywords a context admits. Each context keeps an ordered
 * list of CodeContextTypes layers, taken from its constructor arguments, class attributes, types
 * registered for its class, and later AddType or RemoveTypes calls. UpdateFilters folds these
 * layers, starting from empty, into four BitSet filters and a list of keyword predicates. The
 * predicates prune the keyword list when it is assigned and when a type is added. Named properties
 * live in a dictionary, and Clone builds a new instance through reflection, then copies the
 * layers, properties and keyword list.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using KeywordList = Devart.SytaTor.ZalbeLia.Core.KeywordList;

namespace Devart.SytaTor.ZalbeLia {

  public class CodeContext : ICodeContext, ICloneable {
    private KeywordList fKeywords;
    /// <summary>
    /// Ordered layers. The four filters are never edited in place: they are always rebuilt from
    /// this list by UpdateFilters, so every change has to go through it.
    /// </summary>
    private List<CodeContextTypes> fRanges = new List<CodeContextTypes>();
    /// <summary>
    /// Rebuilt together with the filters; each predicate marks keywords to drop.
    /// </summary>
    private List<Predicate<KeywordItem>> fKeywordsFilters = new List<Predicate<KeywordItem>>();
    private static IServerTypesTree fTypesTree;
    /// <summary>
    /// Shared by all instances of a context class; every read and write is guarded by locking this
    /// dictionary itself.
    /// </summary>
    private static readonly Dictionary<Type, List<CodeContextTypes>> fRegisteredTypes = new Dictionary<Type, List<CodeContextTypes>>();
    private Dictionary<string, object> fProperties = new Dictionary<string, object>();
    private CodeContexts fId;
    private BitSet fTypeFilter;
    private BitSet fOwnersTypeFilter;
    private BitSet fLocalOwnersFilter;
    private BitSet fLocalOwnersMask;


    public CodeContext(CodeContexts id, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, Predicate<KeywordItem> keywordsFilter) {
      Id = id;
      // If types is null, AddRange drops the whole layer, so the owner sets and keyword filter
      // passed with it are ignored too.
      AddRange(types, ownerTypes, localOwnersTypes, null, keywordsFilter);
      foreach (Attribute info in TypeDescriptor.GetAttributes(this)) {
        DeclarationTypesAttribute attr = info as DeclarationTypesAttribute;
        if (attr != null)
          AddRange(attr.Types);
      }

      // Layers registered for the context's class (CodeContextsFactory) apply to all its instances.
      List<CodeContextTypes> registered;
      lock (fRegisteredTypes)
        if (fRegisteredTypes.TryGetValue(GetType(), out registered))
          registered.ForEach(AddRange);

      // Runs once all layers are in place. It also reads the virtual AdditionalRanges, so an
      // override runs before any derived constructor body.
      UpdateFilters();

      // Defaults that SetProperty can later overwrite; SetKeywords may turn DeclarationExpected
      // on.
      SetProperty("NeedSortItems", true);
      SetProperty("AnalyzeReference", true);
      SetProperty("Supported", true);
      SetProperty("AllowedSmartTag", SmartTagTypes.None);
      SetProperty("DeclarationExpected", false);
    }

    public CodeContext(CodeContexts id, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes)
      : this(id, types, ownerTypes, localOwnersTypes, null) { }

    public CodeContext(CodeContexts id, BitSet types, BitSet ownerTypes)
      : this(id, types, ownerTypes, null) { }

    public CodeContext(CodeContexts id, BitSet types, Predicate<KeywordItem> keywordsFilter)
      : this(id, types, null, null, keywordsFilter) { }

    public CodeContext(CodeContexts id, BitSet types)
      : this(id, types, null, null) { }

    public CodeContext(CodeContexts id)
      : this(id, null, null, null) { }

    /// <summary>Adds a layer of types to every context of the class made from now on.</summary>
    public static void RegisterType(Type contextType, CodeContextTypes types) {
      lock (fRegisteredTypes) {
        List<CodeContextTypes> list;
        if (!fRegisteredTypes.TryGetValue(contextType, out list))
          fRegisteredTypes[contextType] = list = new List<CodeContextTypes>();
        list.Add(types);
      }
    }

    public static Devart.SytaTor.ZalbeLia.Core.SyntaxSchemaWrapper SyntaxSchemaWrapper { get; set; }

    public static IServerTypesTree TypesTree {
      get { return fTypesTree; }
      set { fTypesTree = value; }
    }


    protected virtual List<CodeContextTypes> AdditionalRanges {
      get { return null; }
    }

    protected virtual void SetKeywords(IKeywordList keywords) {
      // The cast requires the concrete KeywordList, so any other IKeywordList throws
      // InvalidCastException. The reference is kept, not copied, and DeclarationExpected is only
      // ever set to true here, so a later list without the flag does not clear it.
      fKeywords = (KeywordList)keywords;
      if (keywords.IsDeclarationExpected)
        SetProperty("DeclarationExpected", true);
    }

    private void AddRange(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter) {
      AddRange(new CodeContextTypes(types, ownerTypes, localOwnersFilter, localOwnersMask, keywordsFilter, true));
    }

    /// <summary>
    /// Layers without a types set are discarded. RemoveTypes adds its layer to fRanges directly
    /// instead.
    /// </summary>
    private void AddRange(CodeContextTypes ranges) {
      if (ranges.TypesFilter != null)
        fRanges.Add(ranges);
    }

    private void UpdateFilters() {
      TypeFilter = DeclarationType.None;
      OwnersTypeFilter = DeclarationType.None;
      LocalOwnersFilter = DeclarationType.None;
      LocalOwnersMask = DeclarationType.None;
      fKeywordsFilters.Clear();
      List<CodeContextTypes> secondaryIncludedRanges = new List<CodeContextTypes>();
      // Adding layers are folded before removing ones, whatever order they were added in, so a
      // removal wins: AddType(A|B), RemoveTypes(B), AddType(B) still yields A. Additional ranges
      // come last, in their own order.
      foreach (CodeContextTypes item in fRanges) {
        if (item.Extend)
          IncludeRangeFilter(item);
        else
          secondaryIncludedRanges.Add(item);
      }
      foreach (CodeContextTypes item in secondaryIncludedRanges)
        IncludeRangeFilter(item);

      List<CodeContextTypes> additionalRanges = AdditionalRanges;
      if (additionalRanges != null) {
        foreach (CodeContextTypes item in additionalRanges)
          IncludeRangeFilter(item);
      }
    }

    private void IncludeRangeFilter(CodeContextTypes rf) {
      TypeFilter = rf.Apply(TypeFilter, rf.TypesFilter);
      // An added type also counts as an owner type, and an added local-owner filter also enters
      // the mask. A RemoveTypes layer has null owner sets, so it clears bits only in TypeFilter.
      if (rf.Extend)
        OwnersTypeFilter = rf.Apply(OwnersTypeFilter, rf.TypesFilter);
      OwnersTypeFilter = rf.Apply(OwnersTypeFilter, rf.OwnerTypesFilter);
      LocalOwnersFilter = rf.Apply(LocalOwnersFilter, rf.LocalOwnersFilter);
      if (rf.Extend)
        LocalOwnersMask = rf.Apply(LocalOwnersMask, rf.LocalOwnersFilter);
      LocalOwnersMask = rf.Apply(LocalOwnersMask, rf.LocalOwnersMask);
      if (rf.KeywordsFilter != null)
        fKeywordsFilters.Add(rf.KeywordsFilter);
    }

    private void UpdateKeywordFilters() {
      // Runs every collected predicate against the list; with no list or no predicates, nothing
      // happens.
      if (fKeywords != null && fKeywordsFilters.Count > 0) {
        for (int i = 0; i < fKeywordsFilters.Count; i++)
          fKeywords.RemoveWhere(fKeywordsFilters[i]);
      }
    }

    public CodeContexts Id {
      get { return fId; }
      private set { fId = value; }
    }

    public bool IsEmpty {
      // True only when no declaration type bit is set and the keyword list is missing or has no
      // items.
      get { return TypeFilter == 0 && (fKeywords == null || fKeywords.Count == 0); }
    }

    public BitSet TypeFilter {
      get { return fTypeFilter; }
      private set { fTypeFilter = value; }
    }

    public BitSet OwnersTypeFilter {
      get { return fOwnersTypeFilter; }
      private set { fOwnersTypeFilter = value; }
    }

    public BitSet LocalOwnersFilter {
      get { return fLocalOwnersFilter; }
      private set { fLocalOwnersFilter = value; }
    }

    public BitSet LocalOwnersMask {
      get { return fLocalOwnersMask; }
      private set { fLocalOwnersMask = value; }
    }

    public IKeywordList Keywords {
      get { return fKeywords; }
      set {
        // Keyword predicates run only here and in AddType, so RemoveTypes never prunes keywords
        // already held.
        SetKeywords(value);
        UpdateKeywordFilters();
      }
    }

    public virtual List<char> ForbiddenAutoCommitCharacters {
      get {
        return null;
      }
    }

    public void AddType(BitSet types) {
      AddType(types, null, null);
    }

    public void AddType(BitSet types, Predicate<KeywordItem> keywordsFilter) {
      AddType(types, null, null, keywordsFilter);
    }


    public void AddType(BitSet types, BitSet ownerTypes) {
      AddType(types, ownerTypes, null);
    }

    public void AddType(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter) {
      AddType(types, ownerTypes, localOwnersFilter, null);
    }

    public void AddType(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, Predicate<KeywordItem> keywordsFilter) {
      AddType(types, ownerTypes, localOwnersFilter, null, keywordsFilter);
    }

    public void AddType(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter) {
      // The filters are recomputed first; the existing list is then pruned with just the new
      // predicate, because the older ones already ran on it.
      AddRange(types, ownerTypes, localOwnersFilter, localOwnersMask, keywordsFilter);
      UpdateFilters();
      if (fKeywords != null)
        fKeywords.RemoveWhere(keywordsFilter);
    }

    public void RemoveTypes(BitSet removeMask) {
      if (removeMask != 0) {
        // A zero mask adds no layer and skips the rebuild.
        fRanges.Add(new CodeContextTypes(removeMask, null, null, null, null, false));
        UpdateFilters();
      }
    }

    public virtual bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position) {
      return true;
    }

    public virtual bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters) {
      return true;
    }

    public virtual bool MembersFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters) {
      return true;
    }

    public virtual void Process(IEnumerable<IMemberListItem> items) {
    }

    public virtual T GetProperty<T>(string propertyName) {
      object value = null;
      // A missing name yields default(T); a stored value is cast, so a mismatched type throws.
      if (!fProperties.TryGetValue(propertyName, out value))
        return default(T);
      return (T)value;
    }

    public ContextProperties Properties {
      get { return new ContextProperties(fProperties); }
    }

    public ICodeContext SetProperty(string propertyName, object value) {
      fProperties[propertyName] = value;
      // Returns the context so calls can be chained.
      return this;
    }

    public virtual object Clone() {
      // Only public constructors are considered, and the one with the fewest parameters is taken,
      // e.g. CodeContext(CodeContexts id) for this class. Its first parameter receives Id and the
      // rest receive null. Array.Sort is not stable, so when several constructors tie for the
      // fewest, any one of them may be picked.
      ConstructorInfo[] constructors = GetType().GetConstructors();
      Array.Sort(constructors, (info1, info2) => (info1.GetParameters().Length - info2.GetParameters().Length));
      ConstructorInfo constructor = constructors[0];
      int paramCount = constructor.GetParameters().Length;

      object[] parameters = new object[paramCount];
      if (paramCount > 0) {
        parameters[0] = Id;
        for (int i = 1; i < paramCount; i++) {
          parameters[i] = null;
        }
      }

      // The new instance builds its own layers in its constructor; CopyTo then replaces them with
      // a copy of the source's layers.
      CodeContext context = (CodeContext)constructor.Invoke(parameters);
      CopyTo(context);
      return context;
    }

    protected virtual void CopyTo(CodeContext context) {
      context.Id = Id;
      // The list and dictionary are new, but the layers, property values and keyword list are
      // shared with the source.
      context.fRanges = new List<CodeContextTypes>(fRanges);
      context.fProperties = new Dictionary<string, object>(fProperties);
      context.fKeywords = fKeywords;
      context.UpdateFilters();
    }

  }

}
