namespace Devart.Data.Sugar
{
  /// <summary>
  /// The service's field types (105 SugarSchemaBuilder maps the metadata's type names to them and stores the
  /// value as a column's native type; SugarTypeMapper gives their DbType). Written from the callers: the
  /// reader reads native type 14 as a list of options and 13 and 15 as one option each, and the query
  /// builder filters 13 and 15 as choice fields, so the option kinds stand at 13 (Enum), 14 (MultiEnum)
  /// and 15 (RadioEnum); the others follow the schema builder's table.
  /// </summary>
  internal enum SugarNativeType
  {
    None,
    AssignedUserName,
    Boolean,
    Char,
    VarChar,
    Date,
    DateTime,
    DateTimeCombo,
    Text,
    LongText,
    TextArea,
    Html,
    Json,
    Enum,
    MultiEnum,
    RadioEnum,
    Email,
    Image,
    link,
    Name,
    FullName,
    Phone,
    Relate,
    TeamList,
    Url,
    Id,
    Decimal,
    Float,
    Currency,
    Int,
    Password,
    CurrencyId,
    File,
    ParentType,
    Parent,
    Discount,
    Integer,
    PricingFormula,
    String,
    Timeperiod,
    Time,
    Function,
    Encrypt,
    UserName,
    ModifiedUserName,
    Long,
    ULong,
    Default,
    IFrame,
    DownloadLink,
    Collection,
    Tag
  }
}
