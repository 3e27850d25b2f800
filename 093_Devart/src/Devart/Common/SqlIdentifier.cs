/*
 * Holds one SQL name reference, made of database, schema, name and alias parts, or a text
 * expression that takes the place of the three name parts. It also holds optional prefix and
 * suffix text, and ToString renders all of it back as SQL text. Each setter stores its value and
 * then calls the inherited h(). The internal constructor's start and end go into the inherited dyk
 * and b fields, and the public constructors pass -1 for both. Equality and hashing look only at
 * database, schema, name and alias.
 */
namespace Devart.Common
{
    internal sealed class SqlIdentifier : NameBase
    {
        private string database;

        private string schema;

        private string name;

        private string alias;

        private string expression;

        internal string prefix;

        internal string suffix;

        /// <summary>
        /// Only the name is given here. Database, schema and alias become empty strings, not null,
        /// and expression stays null.
        /// </summary>
        public SqlIdentifier(string name) : this(string.Empty, string.Empty, name, string.Empty)
        {
        }

        public SqlIdentifier(string schema, string name, string alias) : this(string.Empty, schema, name, alias, null, -1, -1)
        {
        }

        public SqlIdentifier(string database, string schema, string name, string alias) : this(database, schema, name, alias, null, -1, -1)
        {
        }

        /// <summary>
        /// start and end are stored as given, with no range check. -1 is what every public
        /// constructor passes.
        /// </summary>
        internal SqlIdentifier(string database, string schema, string name, string alias, string expression, int start, int end)
        {
            this.database = database;
            this.schema = schema;
            this.name = name;
            this.alias = alias;
            this.expression = expression;
            this.dyk = start;
            this.b = end;
        }

        public string Database()
        {
            return this.database;
        }

        public void Database(string value)
        {
            this.database = value;
            this.h();
        }

        public string Schema()
        {
            return this.schema;
        }

        public void Schema(string value)
        {
            this.schema = value;
            this.h();
        }

        public string Name()
        {
            return this.name;
        }

        public void Name(string value)
        {
            this.name = value;
            this.h();
        }

        public string Alias()
        {
            return this.alias;
        }

        public void Alias(string value)
        {
            this.alias = value;
            this.h();
        }

        public string Expression()
        {
            return this.expression;
        }

        /// <summary>
        /// Any non-null expression, even an empty one, nulls database, schema and name. Setting
        /// null leaves the name parts as they are. The alias, prefix and suffix are kept either
        /// way.
        /// </summary>
        public void Expression(string value)
        {
            this.expression = value;
            if (this.expression is object)
            {
                this.database = null;
                this.schema = null;
                this.name = null;
            }

            this.h();
        }

        public string Prefix()
        {
            return this.prefix;
        }

        public void Prefix(string value)
        {
            this.prefix = value;
            this.h();
        }

        public string Suffix()
        {
            return this.suffix;
        }

        public void Suffix(string value)
        {
            this.suffix = value;
            this.h();
        }

        public override string ToString()
        {
            // aliasPart is null when KeywordTable.g(alias) is true. String concatenation treats
            // null as empty, so the output then has no alias and no separating space.
            string aliasPart = KeywordTable.g(this.alias) ? null : " " + this.alias;
            string result = "";
            string[] parts;
            // The expression branch is taken whenever KeywordTable.g(expression) is false. In that
            // branch database, schema and name are not used.
            if (!KeywordTable.g(this.expression))
            {
                result = this.expression + aliasPart;
                if (!KeywordTable.g(this.prefix))
                {
                    // The suffix is written whenever the prefix is, even if the suffix is null.
                    // With prefix P, body R and a null suffix, the result is P + " " + R + " ",
                    // which ends in a trailing space.
                    parts = new[] { this.prefix, " ", result, " ", this.suffix };
                    result = string.Concat(parts);
                }

                return result;
            }
            else
            {
                string qualified;
                // A database part is written only together with a schema part. When
                // KeywordTable.g(schema) is true, the database is dropped even if it is set,
                // leaving just the name and alias.
                if (!KeywordTable.g(this.schema))
                {
                    if (!KeywordTable.g(this.database))
                    {
                        parts = new[] { this.database, ".", this.schema, ".", this.name, aliasPart };
                        qualified = string.Concat(parts);
                    }
                    else
                    {
                        qualified = this.schema + "." + this.name + aliasPart;
                    }
                }
                else
                {
                    qualified = this.name + aliasPart;
                }

                result = qualified;
                if (!KeywordTable.g(this.prefix))
                {
                    parts = new[] { this.prefix, " ", result, " ", this.suffix };
                    result = string.Concat(parts);
                }

                return result;
            }
        }

        public override bool Equals(object obj)
        {
            // The types must match exactly, so comparing against any other type, or against null,
            // returns false.
            if (obj is null || base.GetType() != obj.GetType())
            {
                return false;
            }

            var other = (SqlIdentifier)obj;
            // Expression, prefix and suffix are not compared. Two identifiers with different
            // expressions but the same alias compare equal once the expression setter has nulled
            // their name parts.
            return other.alias == this.alias && other.name == this.name && other.schema == this.schema && other.database == this.database;
        }

        public override int GetHashCode()
        {
            // Null parts hash like empty strings. Equal objects have identical parts, so they
            // still hash alike.
            return (this.database ?? string.Empty).GetHashCode() ^ (this.schema ?? string.Empty).GetHashCode() ^ (this.name ?? string.Empty).GetHashCode() ^ (this.alias ?? string.Empty).GetHashCode();
        }
    }
}
