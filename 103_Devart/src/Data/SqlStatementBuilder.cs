/*
 * Base for builders that turn a parsed SQL node into an executable command. The constructor
 * extracts the node's parameters, then calls the abstract factories in a fixed order: source
 * table, then accessor from that source, then result. Execute either returns a schema-only
 * single-row result or assigns incoming values and builds the statement. CreateEnumerable wraps a
 * parameter batch so that each batch row overwrites the builder's parameter values.
 */
namespace Devart.Data {
    using System.Collections.Generic;

    using Devart.Data.Expressions;

    internal abstract class SqlStatementBuilder<TSchema, TResult, TNode> : QueryBuilderBase<TSchema>
        where TSchema : SchemaInfo
        where TNode : SqlNode
    {
        private ParameterSet parameters;
        protected TNode node;

        public SqlStatementBuilder(TSchema schema, TNode node)
            : base(schema, null)
        {
            this.node = node;
            // A null from ExtractParameters is replaced by an empty builder, so parameters is
            // non-null until disposal.
            this.parameters = SalesforceCommand.ExtractParameters(node) ?? new ParameterInfoBuilder();
            // Source must exist before the accessor, which is made from it. The factories run
            // before a derived constructor's body, so overrides cannot rely on fields that body
            // sets.
            this.Source = this.CreateSource(node);
            this.Accessor = this.CreateAccessor(this.Source, node);
            this.Result = this.CreateResult(node, this.parameters);
        }

        protected abstract TableMetadata CreateSource(TNode node);

        protected abstract ConnectionContext CreateAccessor(TableMetadata source, TNode node);

        protected abstract TResult CreateResult(TNode node, ParameterSet parameters);

        protected abstract CommandResult BuildStatement(ParameterSet parameters);

        TableMetadata source;

        public TableMetadata Source
        {
            get { return this.source; }
            private set { this.source = value; }
        }

        ConnectionContext accessor;

        public ConnectionContext Accessor
        {
            get { return this.accessor; }
            private set { this.accessor = value; }
        }

        TResult result;

        public TResult Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }

        public sealed override CommandResult Execute(ParameterSet values, CommandSchemaMode mode)
        {
            // Schema-only requests skip parameter assignment and statement building entirely.
            if (mode == CommandSchemaMode.SchemaOnly)
            {
                return new SingleRowResult(0, this.Accessor);
            }

            // Null values keep the parameters' current values.
            if (values != null)
            {
                this.parameters.AssignValues(values);
            }

            return this.BuildStatement(this.parameters);
        }

        public sealed override CommandResult CreateEnumerable(ParameterBatch batch)
        {
            return this.WrapEnumerable(new MergedNodeSet(batch, this.parameters));
        }

        /// <summary>
        /// Starts as a copy of the builder's parameters, with each name, type and value. Each
        /// successful MoveNext overwrites their values from the batch's current row. When the batch
        /// ends, false is returned and the last values remain.
        /// </summary>
        sealed class MergedNodeSet : ParameterInfoBuilder, ParameterBatch, ParameterSet, IEnumerable<Column2>
        {
            public MergedNodeSet(ParameterBatch source, ParameterSet parameters)
            {
                this.source = source;

                foreach (Column2 c in parameters)
                {
                    this.AddParameter(c.GetName(), c.GetDbType(), c.GetValue());
                }
            }

            public bool MoveNext()
            {
                if (this.source.MoveNext())
                {
                    this.AssignValues(this.source);
                    return true;
                }

                return false;
            }

            ParameterBatch source;
        }

        protected override void ReleaseState(bool disposing)
        {
            // Only the parameters, Source and Result are cleared; the node and Accessor are left
            // as they are.
            if (disposing)
            {
                this.parameters = null;
                this.Source = null;
                this.Result = default(TResult);
            }
        }

        /// <summary>
        /// By default the merged batch goes to the base implementation; overrides can wrap it
        /// differently.
        /// </summary>
        protected virtual CommandResult WrapEnumerable(ParameterBatch batch)
        {
            return base.CreateEnumerable(batch);
        }
    }
}
