/*
 * Holds a literal from a parsed SQL tree together with its SqlDataType, which is String unless a
 * type is given, and the OriginalValue text. Clone copies the three fields, so when Value is a
 * reference type the same object is shared by the original and the clone.
 */
namespace Devart.Data.Expressions
{
    internal sealed class SqlConstant : SqlNode
    {
        internal object Value;
        internal SqlDataType ValueType;
        internal string OriginalValue;

        internal SqlConstant() :
            base(SqlNodeType.Constant)
        {
            // Both value-taking constructors chain here, so the one-argument form leaves the type
            // as String whatever the runtime type of the value.
            this.ValueType = SqlDataType.String;
        }

        internal SqlConstant(object value) :
            this()
        {
            this.Value = value;
        }

        internal SqlConstant(object value, SqlDataType dataType) :
            this()
        {
            this.Value = value;
            this.ValueType = dataType;
        }

        #region Cloneable members

        public override object Clone()
        {
            SqlConstant constant = new SqlConstant();
            constant.Value = this.Value;
            constant.ValueType = this.ValueType;
            constant.OriginalValue = this.OriginalValue;

            return constant;
        }

        #endregion

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitConstant(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitConstant(this);
        }
    }
}
