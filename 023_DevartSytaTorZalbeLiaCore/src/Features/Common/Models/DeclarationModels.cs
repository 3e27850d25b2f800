/*
 * Holds the models for declaration suggestions: keyword and phrase text, per-declaration display
 * data, local owners in scope, and DeclarationPath, which ties a declaration to its chain of
 * parent paths and a repository version. LocalOwnersModel keeps owner paths in two lists plus a
 * level per path, and GetLocalOwners turns them into a LocalOwners resolved from the container.
 * DeclarationPath equality and hashing depend only on the declaration, so the Levels dictionary
 * treats paths to the same declaration as one key whatever their version or parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

#nullable enable

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Models
{
    /// <summary>
    /// Represents the local owners in the current scope.
    /// </summary>
    public class LocalOwnersModel
    {
        /// <summary>
        /// Gets or sets the list of correlated owners (like in "FROM t2 WHERE t1.* = 0 AND (t2.* = t1.* AND t2.*...)").
        /// </summary>
        public List<DeclarationPath> CorrelatedOwners { get; set; }
        /// <summary>
        /// Gets or sets the list of owners in the current scope.
        /// </summary>
        public List<DeclarationPath> ScopeOwners { get; set; }
        /// <summary>
        /// Gets or sets the level of each owner.
        /// </summary>
        public Dictionary<DeclarationPath, int> Levels { get; set; }

        /// <summary>
        /// Correlated owners are added before scope owners, and either list may be null and is then
        /// skipped. A path present in both lists is added once per list.
        /// </summary>
        public LocalOwners GetLocalOwners(IIocContainer container)
        {
            var localOwners = container.Resolve<LocalOwners>();

            if (CorrelatedOwners != null)
            {
                foreach (var path in CorrelatedOwners)
                {
                    AddOwner(localOwners, path);
                }
            }

            if (ScopeOwners != null)
            {
                foreach (var path in ScopeOwners)
                {
                    AddOwner(localOwners, path);
                }
            }

            return localOwners;
        }

        /// <summary>
        /// New lists and a new dictionary are made, so edits to the clone's collections leave this
        /// model alone, while the DeclarationPath items are shared. All three collections must be
        /// non-null, since the List and Dictionary copy constructors throw on null.
        /// </summary>
        public LocalOwnersModel Clone()
        {
            var model = new LocalOwnersModel
            {
                CorrelatedOwners = new List<DeclarationPath>(CorrelatedOwners),
                ScopeOwners = new List<DeclarationPath>(ScopeOwners),
                Levels = new Dictionary<DeclarationPath, int>(Levels),
            };

            return model;
        }

        /// <summary>
        /// Overwrites the level of any equal path, and equality is by declaration only.
        /// </summary>
        public void Add(DeclarationPath path, int level)
        {
            Levels[path] = level;
        }

        /// <summary>
        /// Checks only the Levels keys, not the two owner lists.
        /// </summary>
        public bool Contains(DeclarationPath path)
        {
            return Levels.ContainsKey(path);
        }

        /// <summary>
        /// A path with no entry in Levels gets level -1; for example, a scope owner that was never
        /// passed to Add is added with -1.
        /// </summary>
        private void AddOwner(LocalOwners localOwners, DeclarationPath path)
        {
            var result = DeclarationByPathSearchStrategy.SearchPath(path);

            if (!Levels.TryGetValue(path, out var level))
            {
                level = -1;
            }

            // The path is first resolved by SearchPath, and only its Result is stored in
            // LocalOwners.
            localOwners.Add(result.Result, level);
        }
    }

    /// <summary>
    /// Immutable keyword text exposed through Text.
    /// </summary>
    public class KeywordModel
    {
        private readonly string keyword;

        public KeywordModel(string keyword)
        {
            this.keyword = keyword;
        }

        public string Text
        {
            get { return keyword; }
        }
    }

    /// <summary>
    /// Adds a separate Start string to the phrase text, both fixed at construction.
    /// </summary>
    public class PhraseModel : KeywordModel
    {
        private readonly string start;

        public PhraseModel(string text, string start)
            : base(text)
        {
            this.start = start;
        }

        public string Start
        {
            get { return start; }
        }
    }

    /// <summary>
    /// Mutable display data for one suggested declaration, set property by property.
    /// </summary>
    public class DeclarationModel
    {
        private bool isSystemColumn;
        private string? parentName;
        private string? typeString;
        private string? displayText;
        private ImageResource? image;
        private ImageResource? overlay;
        private BitSet? type;
        private bool istableSource;
        private bool isTableSourceMember;
        private DeclarationPath path;

        /// <summary>
        /// Gets a value indicating whether this instance is system column.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is system column; otherwise, <c>false</c>.
        /// </value>
        public bool IsSystemColumn
        {
            get => isSystemColumn;
            set => isSystemColumn = value;
        }

        public string? ParentName
        {
            get => parentName;
            set => parentName = value;
        }

        public string? TypeString
        {
            get => typeString;
            set => typeString = value;
        }

        public string? DisplayText
        {
            get => displayText;
            set => displayText = value;
        }

        public ImageResource? Image
        {
            get => image;
            set => image = value;
        }

        public ImageResource? Overlay
        {
            get => overlay;
            set => overlay = value;
        }

        public BitSet? Type
        {
            get => type;
            set => type = value;
        }

        public bool IsTableSource
        {
            get => istableSource;
            set => istableSource = value;
        }

        public bool IsTableSourceMember
        {
            get => isTableSourceMember;
            set => isTableSourceMember = value;
        }

        public DeclarationPath? Path
        {
            get => path;
            set => path = value;
        }

        /// <summary>
        /// Path must be set before reading this, since the null-forgiving dereference throws
        /// otherwise. The result is true unless the declaration is a FunctionDeclaration whose
        /// OnlyOriginalCase is set.
        /// </summary>
        public bool IsFormattingAllowed
        {
            get
            {
                var function = Path!.Declaration as FunctionDeclaration;
                return function == null || !function.OnlyOriginalCase;
            }
        }
    }

    public class DeclarationPath : IEquatable<DeclarationPath>
    {
        private readonly IDeclaration declaration;
        private readonly DeclarationPath? parent;
        private readonly int repoVersion;

        /// <summary>
        /// The parent path is built at construction through BuildPath with the same repository
        /// version, so the chain of parents is fixed when the path is created.
        /// </summary>
        public DeclarationPath(IDeclaration declaration, int repositoryVersion)
        {
            this.declaration = declaration;
            this.parent = DeclarationByPathSearchStrategy.BuildPath(declaration.Parent, repositoryVersion);
            this.repoVersion = repositoryVersion;
        }

        public IDeclaration Declaration { get { return declaration; } }

        public ILocation? Location { get { return declaration.Location; } }

        public string Name { get { return declaration.Name; } }

        public BitSet Type { get { return declaration.Type; } }

        public DeclarationPath? Parent { get { return parent; } }

        /// <summary>
        /// True only when the wrapped declaration is a ReferenceDeclaration.
        /// </summary>
        public bool IsReference { get { return Declaration is ReferenceDeclaration; } }

        public int Version { get { return repoVersion; } }

        /// <summary>
        /// Declaration is an interface type, so == compares references. Parent and Version are
        /// ignored, which makes two paths to the same declaration built at versions 3 and 5 equal.
        /// </summary>
        public bool Equals(DeclarationPath? other)
        {
            return ((other != null) && other.Declaration == Declaration);
        }

        public override bool Equals(object? obj)
        {
            return (obj is DeclarationPath decl && Equals(decl));
        }

        /// <summary>
        /// Matches Equals by hashing only the declaration.
        /// </summary>
        public override int GetHashCode()
        {
            return Declaration.GetHashCode();
        }
    }
}
