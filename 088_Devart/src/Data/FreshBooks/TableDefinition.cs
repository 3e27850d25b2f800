namespace Devart.Data.FreshBooks
{
    /// <summary>
    /// Table metadata for the service: the API endpoint, entity and list names, paging and caching
    /// flags, and the name of the ID field.
    /// </summary>
    internal sealed class TableDefinition : EntityDefinition
    {
        string endpoint;

        string entityName;

        string listName;

        string singularName;

        bool isPageable;

        bool isPublic;

        bool isCacheable;

        string idField;

        internal TableDefinition(FreshBooksModel model) : base(model)
        {
        }

        /// <summary>
        /// Makes every field added to this table a ColumnDefinition.
        /// </summary>
        protected override Devart.Data.ColumnDefinition CreateField()
        {
            return new ColumnDefinition();
        }

        internal string Endpoint()
        {
            return endpoint;
        }

        internal void Endpoint(string value)
        {
            endpoint = value;
        }

        internal string EntityName()
        {
            return entityName;
        }

        internal void EntityName(string value)
        {
            entityName = value;
        }

        internal string ListName()
        {
            return listName;
        }

        internal void ListName(string value)
        {
            listName = value;
        }

        internal string SingularName()
        {
            return singularName;
        }

        internal void SingularName(string value)
        {
            singularName = value;
        }

        internal bool IsPageable()
        {
            return isPageable;
        }

        internal void IsPageable(bool value)
        {
            isPageable = value;
        }

        public bool IsPublic()
        {
            return isPublic;
        }

        public void IsPublic(bool value)
        {
            isPublic = value;
        }

        /// <summary>
        /// Hides the option-bit IsCacheable of SchemaObject with its own flag, so the two values
        /// can differ depending on the reference type used.
        /// </summary>
        internal new bool IsCacheable()
        {
            return isCacheable;
        }

        internal new void IsCacheable(bool value)
        {
            isCacheable = value;
        }

        internal string IdField()
        {
            return idField;
        }

        internal void IdField(string value)
        {
            idField = value;
        }

        /// <summary>
        /// Null and empty both count as having no ID field.
        /// </summary>
        internal bool HasIdField()
        {
            return !string.IsNullOrEmpty(this.IdField());
        }
    }
}
