using System.Collections;
using Devart.SytaTor.Projects;
using Devart.SytaTor.Wizards;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's New Project wizard (002's provider module resolves it from the provider's container as
  /// "ProjectWizard"): 001's project wizard making the studio's database project (<see cref="DbProjectFactory"/>),
  /// with one folder a kind of object.
  /// </summary>
  public class MySqlProjectWizard : ProjectWizard
  {
    public MySqlProjectWizard()
      : base(DbProjectFactory.FactoryGuid)
    {
    }

    protected override void InitObjectTypes(IServerInformation serverInformation)
    {
      objectTypes = new[] { "Table", "View", "Procedure", "Function", "Trigger" };
      objectDirectories = new Hashtable();
      foreach (string objectType in objectTypes)
        objectDirectories[objectType] = objectType + "s";
    }

    protected override void ConfigureProject()
    {
    }
  }
}
