using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

namespace o9CP
{
  /// <summary>
  /// An o9CP reader of what belongs to objects of one kind (their extended properties, constraints): the object's name
  /// and schema, and the lookup of an object that the reader it depends on has read (by name, or by schema and name).
  /// </summary>
  internal abstract class j9HL : M9Ni
  {
    protected DbObjectType x9HO;
    private readonly string objectName;
    private readonly string schemaName;
    private IDescribeModelCollection owners;
    private int ownerIndex;

    protected j9HL(DbObjectType objectType, string name, string objectName, string schemaName)
      : base(name)
    {
      x9HO = objectType;
      this.objectName = objectName;
      this.schemaName = schemaName;
    }

    protected string H9H2()
    {
      return objectName;
    }

    protected string u9HV()
    {
      return schemaName;
    }

    public override void BeforeFetch()
    {
      base.BeforeFetch();
      owners = Context.GetCollection(this, x9HO);
      ownerIndex = 0;
    }

    protected virtual IDbObjectModel D95a(string name, string schema = null)
    {
      return schema == null ? DescriberHelper.GetModel(owners, name, ref ownerIndex) : DescriberHelper.GetModel(owners, schema, name, ref ownerIndex);
    }
  }
}
