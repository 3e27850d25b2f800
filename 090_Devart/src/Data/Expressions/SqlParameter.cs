/*
 * A parameter placeholder in a parsed SQL tree, identified by Name and optionally typed;
 * ParameterCollector gathers these nodes into a parameter collection.
 */
namespace Devart.Data.Expressions
{
    internal sealed class SqlParameter : SqlNode
    {
        internal string Name;
        internal SqlDataType DataType;

        internal SqlParameter():
            base(SqlNodeType.Parameter)
        {
        }

        /// <summary>
        /// DataType defaults to Unknown, which ParameterCollector turns into DbType.String when it
        /// registers the parameter.
        /// </summary>
        internal SqlParameter(string name, SqlDataType dataType = SqlDataType.Unknown) :
            this()
        {
            this.Name = name;
            this.DataType = dataType;
        }

        /// <summary>
        /// Only a null Name marks the parameter as unnamed; an empty string still counts as named.
        /// </summary>
        internal bool IsUnnamed
        {
            get { return (Name == null); }
        }

        #region ICloneable members

        public override object Clone()
        {
            SqlParameter parameter = new SqlParameter();
            parameter.Name = Name;
            parameter.DataType = DataType;

            return parameter;
        }

        #endregion

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitParameter(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitParameter(this);
        }
    }
}
