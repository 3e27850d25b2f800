/*
 * A custom-type node that holds statement text and an arbitrary tag, both set only in the
 * constructor. Clone builds a new node that shares the same text and the same tag object, which is
 * not copied.
 */
namespace Devart.Data.Expressions
{
    internal sealed class SqlCustomStatement : SqlNode
    {
        public override object Clone()
        {
            return new SqlCustomStatement(Text, Tag);
        }

        #region Constructors
        internal SqlCustomStatement(string text, object tag)
            : base(SqlNodeType.Custom)
        {
            this.Text = text;
            this.Tag = tag;
        }
        #endregion

        #region Text

        string text;
        internal string Text
        {
            get { return text; }
            private set { text = value; }
        }

        #endregion

        #region Tag

        object tag;
        internal object Tag
        {
            get { return tag; }
            private set { tag = value; }
        }

        #endregion
    }
}
