using Devart.Common;
using MailChimp = Devart.Data.MailChimp;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Represents collection names.
  /// </summary>
  public class MailChimpMetaDataCollectionNames
  {
    /// <summary>
    /// Represents Tables collection name.
    /// </summary>
    public const string Tables = "Tables";

    /// <summary>
    /// Represents Columns collection name.
    /// </summary>
    public const string Columns = "Columns";

    /// <summary>
    /// Represents Indexes collection name.
    /// </summary>
    public const string Indexes = "Indexes";

    /// <summary>
    /// Represents IndexColumns collection name.
    /// </summary>
    public const string IndexColumns = "IndexColumns";

    /// <summary>
    /// Represents PrimaryKeys collection name.
    /// </summary>
    public const string PrimaryKeys = "PrimaryKeys";

    /// <summary>
    /// Represents PrimaryKeyColumns collection name.
    /// </summary>
    public const string PrimaryKeyColumns = "PrimaryKeyColumns";

    /// <summary>
    /// Represents UniqueKeys collection name.
    /// </summary>
    public const string UniqueKeys = "UniqueKeys";

    /// <summary>
    /// Represents UniqueKeyColumns collection name.
    /// </summary>
    public const string UniqueKeyColumns = "UniqueKeyColumns";

    /// <summary>
    /// Represents ForeignKeys collection name.
    /// </summary>
    public const string ForeignKeys = "ForeignKeys";

    /// <summary>
    /// Represents ForeignKeyColumns collection name.
    /// </summary>
    public const string ForeignKeyColumns = "ForeignKeyColumns";
  }
}
