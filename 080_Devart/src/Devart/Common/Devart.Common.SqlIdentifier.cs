/*
 * Holds a SQL name made of catalog, schema, table, name and alias parts, or an expression that
 * takes the place of the dotted parts. As a TextSpan it can remember where it sits in source text.
 * Each setter marks it dirty, so that remembered range stops counting as valid. Format rebuilds
 * the text from the parts. Equals and GetHashCode compare the five parts only.
 */
namespace Devart.Common {
    using System.Runtime.CompilerServices;
    internal sealed partial class SqlIdentifier : TextSpan {
        private string catalog;
        private string schema;
        private string table;
        private string name;
        private string alias;
        private string expression;
        /// <summary>
        /// Other parts become empty strings and the position stays unset at -1.
        /// </summary>
        public SqlIdentifier(string name) : this(string.Empty, string.Empty, string.Empty, name, string.Empty) {
        }
        public SqlIdentifier(string schema, string table, string name, string alias) : this(string.Empty, schema, table, name, alias, null, -1, -1) {
        }
        public SqlIdentifier(string catalog, string schema, string table, string name, string alias) : this(catalog, schema, table, name, alias, null, -1, -1) {
        }
        /// <summary>
        /// The only constructor that sets a text position and an expression; the public ones pass
        /// -1 and null.
        /// </summary>
        internal SqlIdentifier(string catalog, string schema, string table, string name, string alias, string expression, int start, int end) {
            this.catalog = catalog;
            this.schema = schema;
            this.table = table;
            this.name = name;
            this.expression = expression;
            Start = start;
            base.End = end;
            this.alias = alias;
        }
        [SpecialName]
        public string GetCatalog() {
            return catalog;
        }
        [SpecialName]
        public void SetCatalog(string value) {
            catalog = value;
            base.MarkDirty();
        }
        [SpecialName]
        public string GetSchema() {
            return schema;
        }
        [SpecialName]
        public void SetSchema(string value) {
            schema = value;
            base.MarkDirty();
        }
        [SpecialName]
        public string GetTable() {
            return table;
        }
        [SpecialName]
        public void SetTable(string value) {
            table = value;
            base.MarkDirty();
        }
        [SpecialName]
        public string GetName() {
            return name;
        }
        [SpecialName]
        public void SetName(string value) {
            name = value;
            base.MarkDirty();
        }
        [SpecialName]
        public string GetAlias() {
            return alias;
        }
        [SpecialName]
        public void SetAlias(string value) {
            alias = value;
            base.MarkDirty();
        }
        [SpecialName]
        public string GetExpression() {
            return expression;
        }
        /// <summary>
        /// A non-null expression sets catalog, schema, table and name to null but keeps the alias;
        /// setting null afterwards does not bring those parts back.
        /// </summary>
        [SpecialName]
        public void SetExpression(string value) {
            expression = value;
            if (expression != null)
                catalog = this.schema = this.table = this.name = null;
            base.MarkDirty();
        }
        public override string ToString() {
            return Format(" ");
        }
        /// <summary>
        /// The alias follows the separator unless the separator is null or g(alias) holds. When
        /// g(expression) holds, the table, schema and catalog are joined with dots before the name;
        /// schema and catalog are added only when the table is. If g is false for every part, the
        /// separator " " gives "c.s.t.n a" for catalog c, schema s, table t, name n and alias a.
        /// Otherwise the expression is followed by the alias text.
        /// </summary>
        internal override string Format(string separator) {
            string s = (separator == null || ConnectionHelper.g(alias)) ? null : separator + alias;
            if (ConnectionHelper.g(this.GetExpression())) {
                s = this.name + s;
                bool empty;
                empty = ConnectionHelper.g(this.table);
                if (!empty) {
                    s = this.table + "." + s;
                    empty = ConnectionHelper.g(schema);
                    if (!empty)
                        s = this.schema + "." + s;
                    empty = ConnectionHelper.g(this.catalog);
                    if (!empty)
                        s = this.catalog + "." + s;
                }
                return s;
            }
            else return expression + s;
        }
        /// <summary>
        /// Requires the exact same runtime type and compares the parts with ordinal string
        /// equality; the expression and Start/End are not compared.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType())
                return false;
            SqlIdentifier other = (SqlIdentifier)obj;
            return other.alias == alias && other.name == name && other.schema == schema && other.table == table && other.catalog == catalog;
        }
        /// <summary>
        /// Null parts hash as empty strings; Equals tells null from empty, but equal objects still
        /// get equal hashes.
        /// </summary>
        public override int GetHashCode() {
            return (catalog ?? string.Empty).GetHashCode() ^ (this.schema ?? string.Empty).GetHashCode() ^ (this.table ?? string.Empty).GetHashCode() ^ (this.name ?? string.Empty).GetHashCode() ^ (alias ?? string.Empty).GetHashCode();
        }
    }
}
