namespace Devart.Shell
{
  /// <summary>A module that creates the option groups and options pages registered for it, by id.</summary>
  public interface IOptionProvider
  {
    IOptionGroup CreateOptionGroup(string id);

    IOptionPage CreateOptionPage(string id);
  }
}
