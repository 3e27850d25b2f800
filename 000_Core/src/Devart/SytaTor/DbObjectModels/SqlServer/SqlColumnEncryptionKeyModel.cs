using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A column encryption key of a database (Always Encrypted): its values, one for each column master key that encrypts it.</summary>
  public class SqlColumnEncryptionKeyModel : DbObjectModel
  {
    public SqlColumnEncryptionKeyModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.ColumnEncryptionKey, name, null, location)
    {
    }

    public IList<EncryptionKeyValue> Values { get; } = new List<EncryptionKeyValue>();
  }
}
