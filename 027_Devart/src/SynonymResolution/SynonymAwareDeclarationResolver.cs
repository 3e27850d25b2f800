/*
 * Extends the shared declaration resolver with synonym handling for SQL Server names. The base
 * resolution runs first. Only a synonym that it leaves unresolved goes through
 * TryResolveChainedSynonym, which retries the lookup with a copied name map whose current schema
 * and database owners are taken from the reference's own parents. The other overrides adjust the
 * lookup itself: column references target table sources, CTE and DML-alias candidates win a match,
 * and schema-, server- and linked-server owner types join the searched source types.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace SynonymResolution
{
    /// <summary>
    /// The alias for sql server declaration resolver.
    /// </summary>
    /// <exclude />
    internal class SynonymAwareDeclarationResolver : DeclarationResolver
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SynonymAwareDeclarationResolver"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="environment">The environment.</param>
        public SynonymAwareDeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment) : base(container, environment)
        {
        }

        /// <summary>
        /// Resolves the specified declaration.
        /// </summary>
        /// <param name="declaration">The declaration which must be resolved.</param>
        /// <param name="basicNameMap">The default name map.</param>
        /// <param name="incompletesStorage">Storage with collision.</param>
        /// <param name="withInitialization">True to force initialization.</param>
        /// <returns>True if declaration is resolved.</returns>
        protected override bool ResolveInternal(IDeclaration declaration, IDefaultNameMap basicNameMap, IIncompletesStorage incompletesStorage, bool withInitialization)
        {
            bool result = base.ResolveInternal(declaration, basicNameMap, incompletesStorage, withInitialization);
            // Only failed lookups of synonym-typed declarations get the second attempt; the cast
            // below assumes such a declaration is an IDeclarationReference and throws otherwise.
            if (!result && declaration.Type.Contains(DeclarationType.Synonym))
            {
                result = TryResolveChainedSynonym((IDeclarationReference)declaration, basicNameMap, incompletesStorage);
            }
            return result;
        }

        /// <summary>
        /// Gets the referenced type.
        /// </summary>
        /// <param name="reference">The reference.</param>
        protected override BitSet GetReferencedType(IDeclarationReference reference)
        {
            // Column and multi-column references are looked up among table-source types rather
            // than the type the base would choose.
            if (reference.Type == DeclarationType.MultiColumn || reference.Type == DeclarationType.Column)
            {
                return TypesTree.TableSourceTypes;
            }
            return base.GetReferencedType(reference);
        }

        /// <summary>
        /// Gets the type of the fit declaration.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="candidates">The candidates.</param>
        protected override IDeclaration GetFitDeclaration(IDeclarationReference reference, IList<IDeclaration> candidates)
        {
            // If the reference may point to a CTE table or a DML alias, the first candidate whose
            // type is exactly one of those is returned, so it wins over the base selection.
            if (IntersectionMasks(reference.ReferencedType, DeclarationType.CteTable | DeclarationType.DmlAlias))
            {
                foreach (IDeclaration candidate in candidates)
                {
                    if (candidate.Type == DeclarationType.CteTable || candidate.Type == DeclarationType.DmlAlias)
                    {
                        return candidate;
                    }
                }
            }
            return base.GetFitDeclaration(reference, candidates);
        }

        /// <summary>
        /// Gets the source database types with calculated levels for previously selected DB types.
        /// </summary>
        /// <param name="inputTypes">The input types.</param>
        protected override BitSet GetSourceTypes(BitSet inputTypes)
        {
            // Starts empty so only the owner types implied by the input are added.
            BitSet additional = DeclarationType.None;
            if (IntersectionMasks(DeclarationType.SchemaLevelObjects, inputTypes))
            {
                additional |= DeclarationType.Schema;
            }        
            if (IntersectionMasks(DeclarationType.ServerLevelObjects, inputTypes))
            {
                additional |= DeclarationType.Server | DeclarationType.LinkedServer;
            }      
            // Feeds only the newly added owner types to the base, which contributes whatever
            // further types it derives from them.
            additional |= base.GetSourceTypes(additional);     
            // The original input types are always kept in the result.
            return inputTypes | additional;
        }

        private bool TryResolveChainedSynonym(IDeclarationReference reference, IDefaultNameMap basicNameMap, IIncompletesStorage incompletesStorage)
        {
            bool result = false;
            // A reference without a referenced type is left unresolved and returns false.
            if (reference.ReferencedType != null)
            {
                string schema = reference?.Parent?.Name;
                string db = reference?.Parent?.Parent?.Name;
                // Works on a clone so the caller's map keeps its owners; the defaults read just
                // below still come from it.
                IDefaultNameMap newNameMap = (IDefaultNameMap)((System.ICloneable)basicNameMap).Clone();
                if (!string.IsNullOrEmpty(schema))
                {
                    newNameMap.SetCurrentOwner(DeclarationType.Schema, schema);
                }
                if (!string.IsNullOrEmpty(db))
                {
                    newNameMap.SetCurrentOwner(DeclarationType.Database, db);
                }
                string defaultSchema = basicNameMap.GetCurrentOwner(DeclarationType.Schema);
                string defaultDb = basicNameMap.GetCurrentOwner(DeclarationType.Database);
                // First attempt uses the synonym's own schema and database as current owners.
                result = FillReference(reference, newNameMap, incompletesStorage);
                if (!result)
                {
                    string newSchema = null;
                    // Fallback schema: a database other than the default selects the "dbo" schema;
                    // otherwise a schema that differs from the default is swapped for the default.
                    // For example, schema "sales", no database and default schema "hr" retries
                    // with "hr".
                    if (!string.IsNullOrEmpty(db) && db != defaultDb)
                    {
                        newSchema = "dbo";
                    }
                    else if (schema != defaultSchema)
                    {
                        newSchema = defaultSchema;
                    }
                    // When neither case applies, no second lookup happens and false is returned.
                    if (!string.IsNullOrEmpty(newSchema))
                    {
                        newNameMap.SetCurrentOwner(DeclarationType.Schema, newSchema );
                        // The retry's outcome is returned directly, replacing the failed first
                        // result.
                        return FillReference(reference, newNameMap, incompletesStorage);
                    }
                }
            }
            return result;
        }
    }
}
