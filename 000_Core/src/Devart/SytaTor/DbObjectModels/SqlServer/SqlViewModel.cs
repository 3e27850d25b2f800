namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server view.
  /// </summary>
  public class SqlViewModel : ViewModel, ISqlAnsiSettingsProvider, IAnsiQuotesSettingProvider, ISqlAuthorizableModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlViewModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlViewModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public bool IsEncrypted { get; set; }

    public bool IsSchemaBound { get; set; }

    public bool ViewMetadata { get; set; }

    public bool AnsiNulls { get; set; }

    public bool AnsiQuotes { get; set; }

    public System.DateTime CreateDate { get; set; }

    public System.DateTime ModifyDate { get; set; }
  }
}
