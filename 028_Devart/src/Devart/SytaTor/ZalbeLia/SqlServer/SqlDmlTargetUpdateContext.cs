/*
 * Context for an update target. The base set spans CTE tables, aliases, variables, parameters,
 * tables, views, table-valued functions, synonyms, schemas, databases and linked servers. The
 * filter keeps only those variables and parameters that are table sources, and smart tag kind 3 is
 * set.
 */
using System;
using System.Drawing; 
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    public class SqlDmlTargetUpdateContext : CodeContext
    {
        public SqlDmlTargetUpdateContext(string name)
            : base(name, DeclarationType.CteTable | DeclarationType.Alias | DeclarationType.Variable
                | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View |
                DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.Variable |
                DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer)
        {
            this.SetProperty(SqlContextProps.ParameterInfoAllowed, true);
            this.SetProperty(SqlContextProps.AllowedSmartTag, 3);
        }

        /// <summary>
        /// Variables and parameters bypass the base filter and pass only when IsTableSource()
        /// holds, so one for which it is false is dropped. Every other declaration is decided by
        /// the base filter.
        /// </summary>
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            if ((declaration.Type == DeclarationType.Variable) || (declaration.Type == DeclarationType.Parameter))
            {
                return declaration.IsTableSource();
            }
            
            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
