/*
 * Keeps a named completion context that builds its declaration-type filters and keyword list from
 * stored ranges, plus a bag of named properties. Each constructor or AddType/RemoveTypes call
 * records a CodeContextTypes range in rangesList, and UpdateFilters then rebuilds all four BitSet
 * filters from scratch by folding every range through its Apply. Keyword predicates collected
 * during that rebuild prune the Keywords list whenever it is assigned, or when a single new
 * predicate is added. Clone rebuilds an instance through its fewest-parameter constructor and then
 * copies the state across with CopyTo.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace Devart.SytaTor.ZalbeLia
{
    public class CodeContext : ICodeContext, ICloneable
    {
        #region Fields

        /// <summary>
        /// Backing list for Keywords; the setter prunes it in place, so the list handed in is
        /// itself modified.
        /// </summary>
        IList<ICompletionItem> keywords;
        /// <summary>
        /// Every range ever added or removed, in call order; the filters are always rebuilt from
        /// this list, never patched.
        /// </summary>
        List<CodeContextTypes> rangesList = new List<CodeContextTypes>();
        /// <summary>
        /// Predicates gathered by the last UpdateFilters; a predicate returning true removes that
        /// keyword.
        /// </summary>
        List<Predicate<KeywordItem>> keywordsFiltersList = new List<Predicate<KeywordItem>>();

        Dictionary<string, object> properties = new Dictionary<string, object>();

        #endregion

        #region .ctor(s)
        /// <summary>
        /// Registers the given range first, then any ranges from DeclarationTypesAttribute
        /// instances found through TypeDescriptor, and only then builds the filters and sets the
        /// default properties.
        /// </summary>
        public CodeContext(string name, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, Predicate<KeywordItem> keywordsFilter)
        {
            Name = name;
            AddTypesInternal(types, ownerTypes, localOwnersTypes, null, keywordsFilter);

            // TypeDescriptor reads the attributes of the runtime type, so a subclass's attributes
            // are included here.
            foreach (Attribute attribute in TypeDescriptor.GetAttributes(this))
            {
                var declarationTypesAttribute = attribute as DeclarationTypesAttribute;
                if (declarationTypesAttribute != null)
                    AddTypesInternal(declarationTypesAttribute.Types);
            }

            UpdateFilters();
            SetProperty("NeedSortItems", true);
            SetProperty("AnalyzeReference", true);
            SetProperty("Supported", true);

            // Stored as a boxed int, so it must be read back as GetProperty<int>; asking for
            // another numeric type makes the unboxing cast fail.
            SetProperty("AllowedSmartTag", 0);
            SetProperty("DeclarationExpected", false);
        }
        
        public CodeContext(string name, BitSet types, BitSet ownerTypes, BitSet localOwnersTypes) : 
            this(name, types, ownerTypes, localOwnersTypes, null)
        {
        }

        public CodeContext(string name, BitSet types, BitSet ownerTypes) : this(name, types, ownerTypes, null)
        {
        }

        public CodeContext(string name, BitSet types, Predicate<KeywordItem> keywordsFilter) :
            this(name, types, null, null, keywordsFilter)
        {
        }

        public CodeContext(string name, BitSet types) : this(name, types, null, null)
        {
        }

        public CodeContext(string name) : this(name, null, null, null)
        {
        }
        #endregion

        #region Private members

        /// <summary>
        /// Ranges a subclass supplies; they are folded in last on every rebuild but are never
        /// stored in rangesList.
        /// </summary>
        protected virtual List<CodeContextTypes> AdditionalRanges
        {
            get { return null; }
        }

        void AddTypesInternal(BitSet types, BitSet ownerTypes, BitSet localOwnersTypes, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter)
        {
            AddTypesInternal(new CodeContextTypes(types, ownerTypes, localOwnersTypes, localOwnersMask, keywordsFilter, true));
        }

        /// <summary>
        /// A range with a null TypesFilter is dropped, so calling the constructor with null types
        /// records nothing.
        /// </summary>
        void AddTypesInternal(CodeContextTypes codeTypes)
        {
            if (codeTypes.TypesFilter != null)
                rangesList.Add(codeTypes);
        }

        /// <summary>
        /// Resets all filters to DeclarationType.None and replays the ranges in three passes:
        /// extending ranges, then non-extending ones, then AdditionalRanges. Because of this, a
        /// removal always runs after every addition, even one made after it.
        /// </summary>
        void UpdateFilters()
        {
            TypeFilter = DeclarationType.None;
            OwnersTypeFilter = DeclarationType.None;
            LocalOwnersFilter = DeclarationType.None;
            LocalOwnersMask = DeclarationType.None;
            keywordsFiltersList.Clear();

            List<CodeContextTypes> additionalRangesList = new List<CodeContextTypes>();
            foreach (CodeContextTypes codeTypes in rangesList)
            {
                if (codeTypes.Extend)
                    UpdateFilters(codeTypes);
                else
                    additionalRangesList.Add(codeTypes);
            }

            foreach (CodeContextTypes codeTypes in additionalRangesList)
            {
                UpdateFilters(codeTypes);
            }

            List<CodeContextTypes> additionalRanges = AdditionalRanges;
            if (additionalRanges != null)
            {
                foreach (CodeContextTypes codeTypes in additionalRanges)
                {
                    UpdateFilters(codeTypes);
                }
            }
        }

        /// <summary>
        /// Extending ranges fold their types into the owner and local-owner mask filters too, so
        /// added types also count as owners; removal ranges only touch the filters they name.
        /// </summary>
        void UpdateFilters(CodeContextTypes range)
        {
            TypeFilter = range.Apply(TypeFilter, range.TypesFilter);
            if (range.Extend)
                OwnersTypeFilter = range.Apply(OwnersTypeFilter, range.TypesFilter);
            OwnersTypeFilter = range.Apply(OwnersTypeFilter, range.OwnerTypesFilter);
            LocalOwnersFilter = range.Apply(LocalOwnersFilter, range.LocalOwnersFilter);
            if (range.Extend)
                LocalOwnersMask = range.Apply(LocalOwnersMask, range.LocalOwnersFilter);
            LocalOwnersMask = range.Apply(LocalOwnersMask, range.LocalOwnersMask);

            if (range.KeywordsFilter != null)
                keywordsFiltersList.Add(range.KeywordsFilter);
        }

        /// <summary>
        /// Runs every collected predicate over the current Keywords; used by the Keywords setter.
        /// </summary>
        void FilterKeywords()
        {
            if (Keywords != null && keywordsFiltersList.Count > 0)
            {
                for (int i = 0; i < keywordsFiltersList.Count; i++)
                {
                    FilterKeywords(keywordsFiltersList[i]);
                }
            }
        }

        void FilterKeywords(Predicate<KeywordItem> keywordsFilter)
        {
            if (Keywords != null && keywordsFilter != null)
            {
                // Walks backwards so RemoveAt does not shift items that are still to be checked.
                for (int i = Keywords.Count - 1; i >= 0; i--)
                {
                    if (keywordsFilter((KeywordItem) Keywords[i]))
                        Keywords.RemoveAt(i);
                }
            }
        }

        #endregion

        #region ICodeContext Members


        public string Name { get; private set; }

        public bool IsEmpty
        {
            // Counts as empty with no type bits and a null or empty keyword list.
            get { return TypeFilter == 0 && (Keywords == null || Keywords.Count == 0); }
        }

        public BitSet TypeFilter { get; private set; }

        public BitSet OwnersTypeFilter { get; private set; }

        public BitSet LocalOwnersFilter { get; private set; }

        public BitSet LocalOwnersMask { get; private set; }
        
        public IList<ICompletionItem> Keywords
        {
            get { return keywords; }
            set 
            { 
                keywords = value;
                FilterKeywords();
            }
        }

        public virtual List<char> ForbiddenAutoCommitCharacters
        {
            get { return null; }
        }

        #endregion

        #region Public methods

        public void AddType(BitSet types)
        {
            AddType(types, null, null);
        }

        public void AddType(BitSet types, Predicate<KeywordItem> keywordsFilter)
        {
            AddType(types, null, null, keywordsFilter);
        }

        public void AddType(BitSet types, BitSet ownerTypes)
        {
            AddType(types, ownerTypes, null);
        }

        public void AddType(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter)
        {
            AddType(types, ownerTypes, localOwnersFilter, null);
        }

        public void AddType(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, Predicate<KeywordItem> keywordsFilter)
        {
            AddType(types, ownerTypes, localOwnersFilter, null, keywordsFilter);
        }

        /// <summary>
        /// After the rebuild only the new predicate is run, because the earlier ones have already
        /// pruned the current Keywords.
        /// </summary>
        public void AddType(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter)
        {
            AddTypesInternal(types, ownerTypes, localOwnersFilter, localOwnersMask, keywordsFilter);
            UpdateFilters();
            FilterKeywords(keywordsFilter);
        }

        /// <summary>
        /// A zero mask is ignored. The removal is stored as a non-extending range and does not
        /// prune Keywords.
        /// </summary>
        public void RemoveTypes(BitSet removeMask)
        {
            if (removeMask != 0)
            {
                rangesList.Add(new CodeContextTypes(removeMask, null, null, null, null, false));
                UpdateFilters();
            }
        }

        public virtual bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            return true;
        }

        /// <summary>
        /// Returns default(T) for an unknown name; a stored value of another type makes the cast
        /// throw.
        /// </summary>
        public virtual T GetProperty<T>(string propertyName)
        {
            object value;
            if (!properties.TryGetValue(propertyName, out value))
                return default(T);

            return (T) value;
        }

        public void SetProperty(string propertyName, object value)
        {
            properties[propertyName] = value;
        }
        #endregion

        /// <summary>
        /// The ranges and properties are copied into new collections, but keywords is the same list
        /// instance. Because the field is set instead of the property, no keyword filtering runs
        /// again.
        /// </summary>
        protected virtual void CopyTo(CodeContext context)
        {
            context.Name = Name;
            context.rangesList = new List<CodeContextTypes>(rangesList);
            context.properties = new Dictionary<string, object>(properties);
            context.keywords = keywords;
            context.UpdateFilters();
        }

        /// <summary>
        /// Sorts the public constructors by parameter count and calls the shortest one. It passes
        /// Name as the first argument and null for the rest (for CodeContext itself that is the
        /// one-argument constructor). CopyTo then overwrites whatever that constructor built.
        /// </summary>
        public virtual object Clone()
        {
            var constructors = this.GetType().GetConstructors();
            Array.Sort(constructors, delegate(ConstructorInfo info1, ConstructorInfo info2)
            {
                return info1.GetParameters().Length - info2.GetParameters().Length;
            });
            var constructor = constructors[0];
            int length = constructor.GetParameters().Length;
            var array = new object[length];
            if (length > 0)
            {
                array[0] = this.Name;
                for (int i = 1; i < length; i++)
                {
                    array[i] = null;
                }
            }
            var result = (CodeContext)constructor.Invoke(array);
            CopyTo(result);
            return result;
        }
    }
}
