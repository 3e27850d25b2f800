/*
 * Turns repository declarations into DeclarationModel records for completion lists. GetModelList
 * keeps only declarations flagged ApplicableForCompletion and maps each one through GetModel,
 * which treats the declaration as an ICompletionItem and fills in display text, type string,
 * parent name, table-source flags and a repository path. The type tree and the name converter are
 * resolved from the container once, in the constructor. Derived providers call ResolveDeclaration
 * to run the container's declaration resolver before they read typed data.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
    /// <summary>
    /// Base class for data providers.
    /// </summary>
    public class DataProviderBase
    {
        /// <summary>
        /// Consulted by IsTableSource for every model built.
        /// </summary>
        private readonly IServerTypesTree treeSchema;
        /// <summary>
        /// Used by GetDisplayText, and only for items whose options carry ReconvertIdentifier.
        /// </summary>
        private readonly ISchemaObjectNameConverter schemaObjectNameConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProviderBase"/> class.
        /// </summary>
        public DataProviderBase(IIocContainer container)
        {
            Container = container;
            treeSchema = container.Resolve<IServerTypesTree>();
            schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <value>The container.</value>
        protected IIocContainer Container { get; private set; }

        /// <summary>
        /// Gets the model list for specified declarations.
        /// </summary>
        /// <param name="declarations">The declarations list.</param>
        /// <param name="repositoryVersion">Repository version.</param>
        /// <returns>Model list.</returns>
        public IEnumerable<DeclarationModel> GetModelList(IEnumerable<IDeclaration> declarations, int repositoryVersion)
        {
            // The query is lazy, so GetModel runs only when the result is enumerated, and again on
            // each further enumeration. A null declarations argument yields an empty sequence
            // instead of throwing.
            return declarations?.Where(d => d.ApplicableForCompletion).Select(d => GetModel(d, repositoryVersion)) ?? Enumerable.Empty<DeclarationModel>();
        }

        /// <summary>
        /// Gets the declaration repository.
        /// </summary>
        /// <value>The declaration repository.</value>
        protected IDeclarationRepository Repository
        {
            get
            {
                // Looked up through the service manager on every access rather than captured in
                // the constructor like the other dependencies.
                return ServiceManager.GetService<IDeclarationRepository>();
            }
        }

        /// <summary>
        /// Resolves the declaration if it needs.
        /// </summary>
        /// <param name="declaration">The declaration for resolving.</param>
        /// <param name="environment">The zalbelia environment descriptor.</param>
        /// <param name="position">The position.</param>
        protected void ResolveDeclaration(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position)
        {
            TypedDeclaration typedDeclaration = declaration as TypedDeclaration;

            // Declarations that are not TypedDeclaration always go to the resolver; typed ones go
            // only while NeedResolve is set. The owners passed are the environment's defaults at
            // the given position.
            if (typedDeclaration == null || typedDeclaration.NeedResolve)
            {
                Container.Resolve<IDeclarationResolver>(environment).Resolve(declaration, environment.GetDefaultOwners(position), false, null);
            }
        }

        private DeclarationModel GetModel(IDeclaration d, int repositoryVersion)
        {
            // Every declaration reaching this point must also implement ICompletionItem, because
            // the direct cast throws InvalidCastException otherwise.
            var completionItem = (ICompletionItem)d;

            return new DeclarationModel
            {
                DisplayText = GetDisplayText(completionItem),
                Type = d.Type,
                Image = completionItem.Image,
                Overlay = completionItem.Overlay,
                IsTableSource = IsTableSource(d),
                IsTableSourceMember = IsTableSourceMember(d),
                TypeString = GetTypeString(d),
                ParentName = GetParentName(d, completionItem),
                Path = DeclarationByPathSearchStrategy.BuildPath(d, repositoryVersion),
                IsSystemColumn = d.IsSystemColumn(),
            };
        }

        private string GetDisplayText(ICompletionItem item)
        {
            // Items without ReconvertIdentifier show their raw Text; only flagged items go through
            // the converter.
            if (!item.Options.HasFlag(CompletionTextOptions.ReconvertIdentifier))
            {
                return item.Text;
            }

            return schemaObjectNameConverter.ValidateString(item.Text);
        }

        private string GetParentName(IDeclaration d, ICompletionItem item)
        {
            // The order of checks matters. An invisible script owner hides the parent name
            // outright, before any alias handling. Alias redefinitions come next, then the real
            // parent, and last the spatial reference system's own "Name" property.
            var scriptNode = d.Parent as ScriptVirtualOwner;
            if (scriptNode != null && scriptNode.Invisible)
            {
                return null;
            }

            string name;
            // Once IsNameRedefinition returns true, its name is used even when that name is null,
            // and the later fallbacks are skipped.
            if (IsNameRedefinition(d, out name))
            {
                return name;
            }

            // A parent is not shown when it is an unnamed query, or when the item is flagged as a
            // code script without a name.
            if (d.Parent != null &&
                d.Parent.Type != DeclarationType.UnnamedQuery &&
                !item.Options.HasFlag(CompletionTextOptions.IsCodeScriptWithoutName))
            {
                return d.Parent.Name;
            }

            if (d.Type == DeclarationType.SpatialReferenceSystem)
            {
                return d.Properties.GetProperty<string>("Name");
            }

            return null;
        }

        private string GetTypeString(IDeclaration d)
        {
            IDataTypeInfo typeInfo = (d as ITypedDeclaration)?.DataTypeInfo;

            IDeclarationReference reference = d as IDeclarationReference;
            if (reference != null)
            {
                typeInfo = (reference as ITypedDeclaration)?.DataTypeInfo;
            }

            // Declarations that carry no data type info get a null TypeString.
            if (typeInfo == null)
            {
                return null;
            }

            return typeInfo.GetTypeString(null);
        }

        private bool IsTableSource(IDeclaration d)
        {
            // Select-list aliases count as table sources even when the type tree does not report
            // them.
            return treeSchema.IsTableSource(d) || d.Type == DeclarationType.SelectListAlias;
        }

        private bool IsTableSourceMember(IDeclaration d)
        {
            // True when the declaration's type shares any bit with the TableSourceMembers mask.
            return (d.Type & DeclarationType.TableSourceMembers) != DeclarationType.None;
        }

        private bool IsNameRedefinition(IDeclaration declaration, out string name)
        {
            name = null;
            IDeclarationReference reference = declaration as IDeclarationReference;
            if (reference == null)
            {
                return false;
            }

            // For aliases, the reference's own text (the alias as written) becomes the displayed
            // parent name.
            if (reference.Type == DeclarationType.Alias || reference.Type == DeclarationType.ColumnAlias)
            {
                name = reference.ReferenceText;
            }
            else if (reference.ReferencedDeclaration != null && DeclarationType.MappedObjects.Contains(reference.Type))
            {
                // For mapped objects with a resolved target, the name comes from the target's
                // parent. It is null when that parent is missing, and the method still returns
                // true.
                name = reference.ReferencedDeclaration.Parent?.Name;
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
