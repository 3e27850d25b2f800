using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An object implemented in a CLR assembly (EXTERNAL NAME assembly.class.method).</summary>
  public interface IClrObjectModel : IDbObjectModel
  {
    IDbObjectReference Assembly { get; set; }

    IList<string> EntityName { get; set; }
  }
}
