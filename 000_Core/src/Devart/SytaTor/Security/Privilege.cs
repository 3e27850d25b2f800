namespace Devart.SytaTor.Security
{
  /// <summary>A privilege of a user or role on an object kind ("System" for the global ones), with or without the right to grant it on.</summary>
  public class Privilege : PrivilegeBase
  {
    public Privilege(string name, string objectType, bool withGrantOption)
      : base(name)
    {
      ObjectType = objectType;
      WithGrantOption = withGrantOption;
    }

    public string ObjectType { get; private set; }

    public bool WithGrantOption { get; set; }
  }
}
