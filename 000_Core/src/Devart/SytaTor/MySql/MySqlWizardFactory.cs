using Devart.Shell;
using Devart.SytaTor.Wizards;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's wizard factory: 002's, with no wizard of its own. 002's provider module makes the execute
  /// script wizard from it (ExecuteScript, group MySqlDatabase).
  /// </summary>
  internal class MySqlWizardFactory : WizardFactory
  {
    public MySqlWizardFactory(IIocContainer container)
      : base(container)
    {
    }
  }
}
