/*
 * Two immutable SQL tree nodes. One carries raw statement text and an opaque tag under the Custom
 * node type. The other wraps a nested node under the InformationSchema node type.
 */
namespace Devart.Data.Expressions {
internal sealed partial class SqlCustomStatement: SqlNode
{
  private string _text;
  private object _tag;

  internal SqlCustomStatement(string text, object tag) :
    base(SqlNodeType.Custom)
  {
    Text = text;
    Tag = tag;
  }

  internal string Text
  {
    get { return _text; }
    private set { _text = value; }
  }

  internal object Tag
  {
    get { return _tag; }
    private set { _tag = value; }
  }

  public override object Clone()
  {
    return new SqlCustomStatement(Text, Tag);
  }
}

internal sealed partial class SqlInformationSchemaStatement : SqlNode {
  private SqlNode _statement;

  internal SqlInformationSchemaStatement(SqlNode statement) :
    base(SqlNodeType.InformationSchema) {
    Statement = statement;
  }

  internal SqlNode Statement {
    get { return _statement; }
    private set { _statement = value; }
  }

  /// <summary>
  /// The copy is shallow: it shares the same wrapped node instead of cloning it.
  /// </summary>
  public override object Clone() {
    return new SqlInformationSchemaStatement(Statement);
  }
}
}
