/*
 * Context for table sources that offers join clauses, DML aliases, tables, views, synonyms and
 * databases, and marks itself as a columns owner.
 */
using System;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class TableSourceContext : CodeContext
    {
        #region Constructors

        public TableSourceContext(string name)
            : base(name, DeclarationType.JoinClause | DeclarationType.DmlAlias | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.Database)
        {
            this.SetProperty("IsColumnsOwner", true);
        }

        #endregion

        #region Methods

        public override Object Clone()
        {
            // A new instance created by name restores the constructor's types, and CopyTo then
            // brings over this context's state.
            var clone = new TableSourceContext(this.Name);
            this.CopyTo(clone);
            return clone;
        }
        #endregion

    }
}
