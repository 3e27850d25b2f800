/*
 * Static factory whose three methods each return a new concrete shell service, typed only by its
 * interface.
 */
using Devart.Shell.ErrorReport;

namespace Devart.Shell
{
  public static class ShellFactory
  {
    public static IMefService CreateMefSerice(string config)
    {
      return new MefService(config);
    }

    public static IIocContainer CreateContainerSerice()
    {
      return new IocContainerService();
    }

    public static IOptionService CreateOptionService()
    {
      return new OptionService();
    }
  }
}
