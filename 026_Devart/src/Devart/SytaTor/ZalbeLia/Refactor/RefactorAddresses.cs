/*
 * Pairs a text location with result fields for a search list (RefactorAddress) and describes one
 * place a rename touches (CodeRefactorItem). An item holds its kind, its text address and either a
 * reference, a declaration, or a full name with declaration kind and script location. Every item
 * constructor goes through the (type, address) constructor, so renaming starts switched on for
 * each item.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common.Text;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    /// <summary>
    /// A moniker-and-span address that can also be shown as a search result; its display fields are
    /// plain settable properties with no checks.
    /// </summary>
    public class RefactorAddress: TextAddress, ISearchResult
    {
        /// <summary>
        /// The two trailing zeros are passed to the base constructor as given; the view name starts
        /// as "Code" and callers may overwrite it.
        /// </summary>
        public RefactorAddress(string moniker, TextSpan span)
            : base(moniker, span, 0, 0)
        {
            DocumentView = "Code";
        }

        public string Description
        {
            get; set;
        }

        public string DocumentView
        {
            get; set;
        }

        public Guid EditorFactoryId
        {
            get; set;
        }

        public string LocationInfo
        {
            get; set;
        }

        public string MatchTextLine
        {
            get; set;
        }

        public SearchResultState State
        {
            get; set;
        }

        /// <summary>
        /// Returns null, so code reading a result from this type gets no searchable target and must
        /// handle null.
        /// </summary>
        public ISearchable Target
        {
            get
            {
                return null;
            }
        }

        public string TempFileName
        {
            get; set;
        }
    }

    public class CodeRefactorItem: IRefactorItem
    {

        /// <summary>
        /// Sets PerformRenaming to true; the other constructors chain here, so they inherit that
        /// default.
        /// </summary>
        public CodeRefactorItem(RefactorItemType type, ITextAddress address)
        {
            PerformRenaming = true;
            Type = type;
            Address = address;
        }
        /// <summary>
        /// Copies the declaration from the reference, so a null reference throws
        /// NullReferenceException here rather than later.
        /// </summary>
        public CodeRefactorItem(IReference reference, ITextAddress address)
            : this(RefactorItemType.Reference, address)
        {
            Reference = reference;
            Declaration = reference.Declaration;
        }
        /// <summary>
        /// Leaves Reference null, so for declaration items it stays unset.
        /// </summary>
        public CodeRefactorItem(IDeclaration declaration, ITextAddress address)
            : this(RefactorItemType.Declaration, address)
        {
            Declaration = declaration;
        }

        /// <summary>An item of a rename found by path (022's RefactoringHelper): the declaration's full name and kind, and the place.</summary>
        public CodeRefactorItem(RefactorItemType type, IList<string> fullName, BitSet declarationType, IScriptLocation location, ITextAddress address)
            : this(type, address)
        {
            FullName = fullName;
            DeclarationType = declarationType;
            Location = location;
        }

        public IList<string> FullName
        {
            get; private set;
        }

        public BitSet DeclarationType
        {
            get; private set;
        }

        public IScriptLocation Location
        {
            get; private set;
        }

        /// <summary>
        /// Settable after construction, so a caller can exclude a single item from the rename.
        /// </summary>
        public bool PerformRenaming
        {
            get; set;
        }

        public RefactorItemType Type
        {
            get; private set;
        }

        public IReference Reference
        {
            get; private set;
        }

        public IDeclaration Declaration
        {
            get; private set;
        }

        public ITextAddress Address
        {
            get; private set;
        }

        /// <summary>
        /// Reading or setting any of these four properties throws NotSupportedException, so callers
        /// holding an IRefactorItem must not touch them on this type.
        /// </summary>
        public ITextMarker TextMarker
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string OriginalText
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string MatchTextLine
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string RenameWithText
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
