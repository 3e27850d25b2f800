/*
 * Holds FreshBooks table metadata: API endpoint, entity, list and singular names, paging, public
 * and cache flags, and the name of the ID field. Its fields are created as FreshBooks
 * ColumnDefinition objects through the CreateField override.
 */
namespace Devart.Data.FreshBooks
{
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
        /// Overridden so each field the base class creates is the FreshBooks ColumnDefinition,
        /// carrying parent path, key and default-value data.
        /// </summary>
        protected override Devart.Data.ColumnDefinition CreateField()
        {
            return new ColumnDefinition();
        }

        internal string Endpoint
        {
            get { return endpoint; }
            set { endpoint = value; }
        }

        internal string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        internal string ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        internal string SingularName
        {
            get { return singularName; }
            set { singularName = value; }
        }

        internal bool IsPageable
        {
            get { return isPageable; }
            set { isPageable = value; }
        }

        public bool IsPublic
        {
            get { return isPublic; }
            set { isPublic = value; }
        }

        /// <summary>
        /// The new modifier hides the base member named IsCacheable and keeps a separate flag. Code
        /// that reads through a base-typed reference sees the base member, not this flag.
        /// </summary>
        internal new bool IsCacheable
        {
            get { return isCacheable; }
            set { isCacheable = value; }
        }

        internal string IdField
        {
            get { return idField; }
            set { idField = value; }
        }

        /// <summary>
        /// False for both a null and an empty IdField.
        /// </summary>
        internal bool HasIdField
        {
            get { return !string.IsNullOrEmpty(this.IdField); }
        }
    }
}
