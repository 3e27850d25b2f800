using System;

namespace Devart.Data
{
  /// <summary>
  /// Names of the optional columns of a data reader's schema table (GetSchemaTable) that the
  /// providers add beside the standard ones: the names ADO.NET gives them.
  /// </summary>
  public static class ExtraColumnNames
  {
    public const string BaseServerName = "BaseServerName";

    public const string BaseCatalogName = "BaseCatalogName";

    public const string IsAutoIncrement = "IsAutoIncrement";

    public const string IsRowVersion = "IsRowVersion";

    public const string IsHidden = "IsHidden";

    public const string IsReadOnly = "IsReadOnly";

    public const string ProviderSpecificDataType = "ProviderSpecificDataType";

    public const string DefaultValue = "DefaultValue";
  }
}
