namespace Devart.SytaTor
{
  /// <summary>
  /// The in-place editor a parameter grid registers for a database type.
  /// </summary>
  public enum RepositoryEditorType
  {
    Text,
    Memo,
    Blob,
    ButtonEdit,
    Check,
    CheckInDropDown,
    Numeric,
    Spin,
    Date,
    DateEdit,
    DateTime,
    DateTimeDropDownCalendar,
    DropDownList
  }
}
