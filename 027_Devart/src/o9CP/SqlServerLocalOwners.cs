/*
 * Keeps SQL Server local owners and can mark some aliases as hidden. When an alias is added whose
 * name matches a different alias already present, it is recorded in hiddenOwners and IsHidden
 * reports it. The hidden alias is still added through the base. In a join condition with a typed
 * name, the non-default parent schemas of table-source scope owners are added as owners. Clones
 * copy the hidden list, so a clone hides what its source hides.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core;
    using Devart.SytaTor.ZalbeLia.Core.Search;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;
    using Devart.Shell;
    using Devart.Shell.LanguageService;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class SqlServerLocalOwners : LocalOwners
    {
        private IServerTypesTree serverTypesTree;
        /// <summary>
        /// Null until the first alias is hidden; IsHidden treats null as an empty list.
        /// </summary>
        private IList<IDeclaration> hiddenOwners;

        public SqlServerLocalOwners(IIocContainer container) : base(container)
        {
            this.serverTypesTree = container.Resolve<IServerTypesTree>(new object[0]);
        }

        /// <summary>
        /// The copy constructor shares the types tree and copies hiddenOwners, so a clone hides
        /// what its source hides.
        /// </summary>
        private SqlServerLocalOwners(SqlServerLocalOwners source) : base(source)
        {
            this.serverTypesTree = source.serverTypesTree;
            if (source.hiddenOwners != null)
            {
                this.hiddenOwners = new List<IDeclaration>(source.hiddenOwners);
            }
        }

        public override object Clone()
        {
            return new SqlServerLocalOwners(this);
        }

        public override bool IsHidden(IDeclaration owner)
        {
            return ((this.hiddenOwners != null) && this.hiddenOwners.Contains(owner));
        }

        public override void UpdateLocalOwnersDependentOnContext(SearchStrategyParameters searchParameters)
        {
            // Runs only when scope owners exist, the context is a JoinConditionContext and at
            // least one entered-name criterion is present; otherwise the owners are left
            // unchanged.
            if ((base.ScopeOwners != null) && ((searchParameters.CodeContext is JoinConditionContext) && searchParameters.EnteredName.Any<CriteriaInfo>()))
            {
                // ToList builds the filtered owners first, so the loop reads a fixed list even
                // while Add changes the owner set.
                using (IEnumerator<IDeclaration> enumerator = base.ScopeOwners.Where<IDeclaration>(new Func<IDeclaration, bool>(this.IsTableSource)).ToList<IDeclaration>().GetEnumerator())
                {
                    IDeclaration item;
                    while (enumerator.MoveNext())
                    {
                        item = enumerator.Current.Parent;
                        // Only parents that are schemas count, and a schema is skipped if it is a
                        // default owner or already present.
                        if (((item != null) && ((item.Type == DeclarationType.Schema) && (!searchParameters.DefaultOwners.IsDefaultOwner(item.Type, item.Name) && !base.Contains(item)))))
                        {
                            base.Add(item, 0);
                        }
                    }
                }
            }
        }

        protected override void AddCorrelatedOwner(IDeclaration owner)
        {
            // Hiding applies only to aliases and only when owners already exist; the owner reaches
            // the base afterwards either way.
            if ((!base.IsEmpty && (owner.Type == DeclarationType.Alias)))
            {
                foreach (IDeclaration owner2 in base.GetAllOwners())
                {
                    // A different instance with the same type and a case-sensitively equal name
                    // marks the new alias hidden; break keeps it from being recorded twice.
                    if ((owner2.Type == owner.Type && (owner2 != owner)) && (owner2.Name == owner.Name))
                    {
                        this.HideOwner(owner);
                        break;
                    }
                }
            }
            base.AddCorrelatedOwner(owner);
        }

        private void HideOwner(IDeclaration owner)
        {
            if (this.hiddenOwners == null)
            {
                this.hiddenOwners = new List<IDeclaration>(1);
            }
            this.hiddenOwners.Add(owner);
        }

        private bool IsTableSource(IDeclaration declaration)
        {
            // Membership comes from the TableSourceTypes of the IServerTypesTree resolved in the
            // constructor, not from a list kept here.
            return this.serverTypesTree.TableSourceTypes.Contains(declaration.Type);
        }
    }
}
