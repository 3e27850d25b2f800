using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Internal;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils
{
    /// <summary>
    /// Contains helper methods.
    /// </summary>
    public static partial class ZalbeLiaExtensionUtils
    {
        /// <summary>
        /// Gets the local owners.
        /// </summary>
        /// <param name="repository">The declaration repository.</param>
        /// <param name="syntaxContext">The syntax context.</param>
        /// <param name="codeContext">The code context.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>List of the declarations.</returns>
        public static IRepositorySearchResult<LocalOwners> GetLocalOwnersCorrelated(this IDeclarationRepository repository,
            ISyntaxContext syntaxContext, ICodeContext codeContext, IZalbeLiaEnvironmentDescriptor environment)
        {
            return GetLocalOwnersCore(repository, syntaxContext, environment, codeContext.LocalOwnersMask);
        }

        /// <summary>
        /// Gets the local owners.
        /// </summary>
        /// <param name="repository">The declaration repository.</param>
        /// <param name="syntaxContext">The syntax context.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="types">The types.</param>
        /// <returns>List of the declarations.</returns>
        public static IRepositorySearchResult<LocalOwners> GetLocalOwners(this IDeclarationRepository repository, ISyntaxContext syntaxContext,
            IZalbeLiaEnvironmentDescriptor environment, BitSet types)
        {
            return GetLocalOwnersCore(repository, syntaxContext, environment, types);
        }

        /// <summary>
        /// Gets the local owners.
        /// </summary>
        /// <param name="repository">The declaration repository.</param>
        /// <param name="context">The entire context.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>List of the declarations.</returns>
        public static IRepositorySearchResult<LocalOwners> GetLocalOwners(this IDeclarationRepository repository, EntireContext context,
            IZalbeLiaEnvironmentDescriptor environment)
        {
            return repository.GetLocalOwners(context.SyntaxContext, environment, context.CodeContext.LocalOwnersMask);
        }

        private static IRepositorySearchResult<LocalOwners> GetLocalOwnersCore(IDeclarationRepository repository, ISyntaxContext syntaxContext, IZalbeLiaEnvironmentDescriptor environment, BitSet types)
        {
            // With no environment there is nothing to search, so null is returned.
            if (environment == null)
            {
                return null;
            }

            // Aliases are always added to the requested types so that aliased sources resolve.
            types |= DeclarationType.Alias;
            // The same mask is used for every filter of a query context.
            var context = new CodeContext(CodeContexts.Query, types, types, types);

            var strategyParameters = new SearchStrategyParameters
            {
                SyntaxContext = syntaxContext,
                Environment = environment,
                CodeContext = context,
            };
            var strategy = new global::Devart.SytaTor.ZalbeLia.Core.Analysis.LocalOwnersSearchStrategy(ServiceManager.GetContainer(environment.FactoryId), strategyParameters);

            // Only the active scope is searched, unlike the legal scopes used for general lists.
            return repository.GetDeclarations(strategy, new List<string> { environment.ActiveScope });
        }

        /// <summary>
        /// Gets the reference.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns>The declaration reference.</returns>
        public static IDeclaration GetReference(this IDeclaration declaration)
        {
            IDeclaration result = declaration;

            ReferenceDeclaration reference = declaration as ReferenceDeclaration;
            // Subquery references stop the walk; other references are followed recursively until a
            // declaration without a target is reached.
            if (reference != null && !(declaration is SubqueryReferenceDeclaration) &&
                reference.ReferencedDeclaration != null)
            {
                result = GetReference(reference.ReferencedDeclaration);
            }

            return result;
        }

        /// <summary>
        /// Gets the avaliable types.
        /// </summary>
        /// <param name="codeContext">The code context.</param>
        /// <returns>BitSet of types.</returns>
        public static BitSet GetAvaliableTypes(this ICodeContext codeContext)
        {
            BitSet types = DeclarationType.None;

            if (codeContext != null)
            {
                types |= codeContext.TypeFilter;

                // Local owner types are added only when the context explicitly allows owner names.
                if (codeContext.GetFlag("AllowLocalOwnerNameType"))
                {
                    types |= codeContext.LocalOwnersMask;
                }
            }

            return types;
        }

        /// <summary>
        /// Gets the flag value.
        /// </summary>
        /// <param name="codeContext">The code context.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>true</c> if flag is set, otherwise - <c>false</c>.</returns>
        public static bool GetFlag(this ICodeContext codeContext, string propertyName)
        {
            return codeContext != null && codeContext.GetProperty<bool>(propertyName);
        }

        /// <summary>
        /// Adds an outer context's declaration kinds (and owner kinds) to the code context, so that what
        /// the outer context accepts is accepted at the caret too.
        /// </summary>
        public static void Extend(this CodeContext codeContext, ICodeContext outerContext)
        {
            codeContext.AddType(outerContext.TypeFilter, outerContext.OwnersTypeFilter, outerContext.LocalOwnersFilter, outerContext.LocalOwnersMask, null);
        }

        /// <summary>
        /// Gets the type of the smart tag.
        /// </summary>
        /// <param name="codeContext">The code context.</param>
        /// <returns>Allowed smart tag type.</returns>
        public static int GetSmartTagType(this ICodeContext codeContext)
        {
            if (codeContext == null)
            {
                // Zero is returned when there is no context, standing for no smart tag allowed.
                return 0;
            }

            return codeContext.GetProperty<int>("AllowedSmartTag");
        }

        /// <summary>
        /// Determines whether it is possible to highlight the occurrences of the token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="syntaxSchema">The syntax schema.</param>
        /// <param name="ansiQuotes">if set to <c>true</c> use ANSI quotes.</param>
        /// <returns>The result.</returns>
        public static bool CanHighlightOccurrences(this int token, ISyntaxSchema syntaxSchema, bool ansiQuotes)
        {
            // Any other token is highlighted only if the schema treats it as an identifier under
            // the given quoting mode.
            return token == 28 ||
                token == 21 ||
                token == 22 ||
                token == 23 ||
                syntaxSchema.IsIdentifier(token, true, ansiQuotes);
        }
    }
}
