/*
 * Extension helpers that turn a character position in a host line into a tab-expanded column, look
 * up local owner declarations in the repository for the active scope, follow reference
 * declarations to their target, and read typed settings from a code context, plus small checks on
 * data types, quote state and collections. CalcColumnIndex relies on GetOffset for tab expansion,
 * which reads the tab size from the shell options on each call. The three public local-owner entry
 * points all funnel into FindLocalOwners and differ only in where the declaration type mask comes
 * from. Several helpers accept a null receiver and return a default value for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using App.LocalOwnerSearch;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public static class ZalbeLiaExtensionUtils
    {
        /// <summary>
        /// Turns position.X, a character index into the host line at position.Y, into a visual
        /// column with tabs expanded. A null or empty line returns X unchanged, and positions past
        /// the end add one column per extra character after the expanded line width. Example with
        /// tab size 4 and the line "\tab": X=2 gives GetOffset("\ta") = 5, while X=5 gives
        /// GetOffset of the whole line, 6, plus 5 - 3, so 8.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int CalcColumnIndex(this IZalbeLiaWindowHost host, Point position)
        {
            string sLine = host.GetLine(position.Y);
            int nColumn = 0;
            if (string.IsNullOrEmpty(sLine))
            {
                nColumn = position.X;
            }
            else if (position.X > sLine .Length)
            {
                nColumn = GetOffset(sLine) + position.X - sLine.Length;
            }
            else
            {
                nColumn = GetOffset(sLine.Substring(0, position.X));
            }

            return nColumn;
        }

        /// <summary>
        /// Only the local owners mask of codeContext is used as the declaration types to search
        /// for. Returns null when environment is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Devart.SytaTor.DeclarationRepository.IRepositorySearchResult<LocalOwners> GetLocalOwnersCorrelated(this Devart.SytaTor.DeclarationRepository.IDeclarationRepository repository, ISyntaxContext syntaxContext,
          ICodeContext codeContext, IZalbeLiaEnvironmentDescriptor environment)
        {
            return FindLocalOwners(repository, syntaxContext, environment, codeContext.LocalOwnersMask);
        }

        /// <summary>
        /// Searches with a mask supplied by the caller, to which FindLocalOwners adds Alias.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Devart.SytaTor.DeclarationRepository.IRepositorySearchResult<LocalOwners> GetLocalOwners(this Devart.SytaTor.DeclarationRepository.IDeclarationRepository repository, ISyntaxContext syntaxContext,
          IZalbeLiaEnvironmentDescriptor environment, Devart.Shell.Common.BitSet types)
        {
            return FindLocalOwners(repository, syntaxContext, environment, types);
        }

        /// <summary>
        /// Unpacks an EntireContext and searches with its code context's local owners mask, the
        /// same mask GetLocalOwnersCorrelated uses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Devart.SytaTor.DeclarationRepository.IRepositorySearchResult<LocalOwners> GetLocalOwners(this Devart.SytaTor.DeclarationRepository.IDeclarationRepository repository, EntireContext context)
        {
            return GetLocalOwners(repository, context.SyntaxContext, context.Environment, context.CodeContext.LocalOwnersMask);
        }

        /// <summary>
        /// Shared search behind the public overloads. It resolves the IoC container for the
        /// environment's factory and a declaration resolver from that container, and adds Alias to
        /// the mask. It then passes the mask as all three masks of a new CodeContext, so the
        /// strategy filters on this mask rather than on any caller context, and queries the
        /// repository in environment.ActiveScope only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Devart.SytaTor.DeclarationRepository.IRepositorySearchResult<LocalOwners> FindLocalOwners(Devart.SytaTor.DeclarationRepository.IDeclarationRepository repository, ISyntaxContext syntaxContext,
          IZalbeLiaEnvironmentDescriptor environment, Devart.Shell.Common.BitSet types)
        {
            if (environment == null)
                return null;

            Devart.Shell.IIocContainer ioc = Devart.Shell.ServiceManager.GetContainer(environment.FactoryId);
            IDeclarationResolver declarationResolver = ioc.Resolve<IDeclarationResolver>(environment);
            types |= Devart.SytaTor.DeclarationRepository.DeclarationType.Alias;

            CodeContext emptyCodeContext = new CodeContext(String.Empty, types, types, types);

            SearchStrategyParameters param = new SearchStrategyParameters()
            {
                SyntaxContext = syntaxContext,
                Environment = environment,
                CodeContext = emptyCodeContext
            };
            Devart.SytaTor.DeclarationRepository.IDeclarationSearchStrategy<LocalOwners> strategy = new LocalOwnersSearch(ioc, declarationResolver, param);
            return repository.GetDeclarations<LocalOwners>(strategy, new List<string>() { environment.ActiveScope });
        }

        /// <summary>
        /// Recursively follows a chain of ReferenceDeclaration objects and returns the first
        /// declaration that is not a reference. The walk stops and returns the current reference
        /// itself when it is a SubqueryReferenceDeclaration or its ReferencedDeclaration is null.
        /// Input that is not a reference is returned as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Devart.SytaTor.DeclarationRepository.IDeclaration GetReference(this Devart.SytaTor.DeclarationRepository.IDeclaration declaration)
        {
            Devart.SytaTor.DeclarationRepository.IDeclaration res = declaration;

            if (declaration is Devart.SytaTor.DeclarationRepository.ReferenceDeclaration)
            {
                Devart.SytaTor.DeclarationRepository.ReferenceDeclaration reference = declaration as Devart.SytaTor.DeclarationRepository.ReferenceDeclaration;
                if (!(declaration is Devart.SytaTor.DeclarationRepository.SubqueryReferenceDeclaration) &&
				    reference.ReferencedDeclaration != null)
                {
                    res = GetReference(reference.ReferencedDeclaration);
                }
            }

            return res;
        }

        /// <summary>
        /// Combines the context's TypeFilter with its LocalOwnersMask, adding the mask only when
        /// the AllowLocalOwnerNameType flag is set. A null context yields DeclarationType.None.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Devart.Shell.Common.BitSet GetAvaliableTypes(this ICodeContext codeContext)
        {
            Devart.Shell.Common.BitSet types = Devart.SytaTor.DeclarationRepository.DeclarationType.None;
            if (codeContext != null)
            {
                types |= codeContext.TypeFilter;
                if (codeContext.GetFlag("AllowLocalOwnerNameType"))
                {
                    types |= codeContext.LocalOwnersMask;
                }
            }

            return types;
        }

        /// <summary>
        /// Reads a boolean property by name; a null context counts as false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GetFlag(this ICodeContext codeContext, string propertyName)
        {
            if (codeContext == null)
                return false;
            return codeContext.GetProperty<bool>(propertyName);
        }

        /// <summary>
        /// Reads the AllowedSmartTag integer property, or 0 for a null context.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int GetSmartTagType(this ICodeContext codeContext)
        {
            if (codeContext == null)
                return 0;
            return codeContext.GetProperty<int>("AllowedSmartTag");
        }

        /// <summary>
        /// Computes the display width of text, moving each tab to the next multiple of the tab size
        /// from the Text options. Example with tab size 4 and "ab\tc": a and b reach 2, the tab
        /// adds 4 - 2 % 4 = 2 to reach 4, and c gives 5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetOffset(string sText)
        {
            int nColumn = 0;
            int tabSize = (int)Devart.Shell.ServiceManager.Options.GetValue("Text", "TabSize");
            foreach (char cCh in sText)
            {
                if (cCh != '\t')
                    nColumn++;
                else
                    nColumn += tabSize - (nColumn % tabSize);
            }
            return nColumn;
        }

        /// <summary>
        /// Returns the composite's members that match the Parameters mask, stably sorted in place
        /// by ascending Index, so entries with equal Index keep their member order. When more than
        /// one member matches, each must be a ParameterDeclaration or the comparer's cast throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IList<Devart.SytaTor.DeclarationRepository.IDeclaration> GetParameters(this Devart.SytaTor.DeclarationRepository.ICompositeDeclaration composite)
        {
            IList<Devart.SytaTor.DeclarationRepository.IDeclaration> parametersList = composite.Members.GetMembersByMask(Devart.SytaTor.DeclarationRepository.DeclarationType.Parameters);
            if (parametersList.Count > 0)
                Wintellect.PowerCollections.Algorithms.StableSortInPlace<Devart.SytaTor.DeclarationRepository.IDeclaration>(parametersList, delegate(Devart.SytaTor.DeclarationRepository.IDeclaration decl1, Devart.SytaTor.DeclarationRepository.IDeclaration decl2)
                {
                    return ((Devart.SytaTor.DeclarationRepository.ParameterDeclaration)decl1).Index - ((Devart.SytaTor.DeclarationRepository.ParameterDeclaration)decl2).Index;
                });
            return parametersList;
        }

        /// <summary>
        /// Two null types count as the same and a single null does not; otherwise the names are
        /// compared ignoring case, so INT and int match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsSameAs(this Devart.SytaTor.DeclarationRepository.IDataTypeInfo source, Devart.SytaTor.DeclarationRepository.IDataTypeInfo target)
        {
            if (source == null && target == null)
                return true;

            if (source == null || target == null)
                return false;

            return (String.Compare(source.Name, target.Name, true) == 0);
        }

        /// <summary>
        /// True when either an opening or a closing quote has been typed; false for a null context.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool NeedForceQuote(this IMemberListContext memberContext)
        {
            return (memberContext != null && (memberContext.IsStartQuoteTyped || memberContext.IsEndQuoteTyped));
        }

        /// <summary>
        /// Prefers the opening quote kind, then the closing one, and falls back to SingleQuote when
        /// neither is set or the context is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static QuoteKind GetQuotesKind(this IMemberListContext memberContext)
        {
            QuoteKind kind = QuoteKind.SingleQuote;
            if (memberContext != null)
            {
                if (memberContext.StartQuote != QuoteKind.None)
                    kind = memberContext.StartQuote;
                else if (memberContext.EndQuote != QuoteKind.None)
                    kind = memberContext.EndQuote;
            }

            return kind;
        }

        /// <summary>
        /// Null and zero-count collections are treated alike; this overload serves generic
        /// collections and the next one non-generic ones.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsNullOrEmpty(this ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
