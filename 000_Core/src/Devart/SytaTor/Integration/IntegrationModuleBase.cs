using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Integration;

namespace Devart.SytaTor.Integration
{
  /// <summary>
  /// A product's module inside the host IDE (the compare add-ins 029, 030): the host loads it with its service provider,
  /// and it makes the product's shell and maps the host's commands to it.
  /// </summary>
  public abstract class IntegrationModuleBase
  {
    public ShellBase Shell { get; private set; }

    public CommandMap CommandMap { get; private set; }

    public ShellBase Initialize(IIntegratedServiceProvider serviceProvider)
    {
      Shell = CreateShell(serviceProvider);
      CommandMap = new CommandMap();
      FillCommandMap(CommandMap);
      return Shell;
    }

    protected abstract ShellBase CreateShell(IIntegratedServiceProvider serviceProvider);

    protected abstract void FillCommandMap(CommandMap commandMap);
  }
}
