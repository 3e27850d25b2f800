using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The summary window's service (054's module creates it): the controller of a type is the
  /// ISummaryController registered in the container under the type's full name, or under one of
  /// its base types'; one instance for each type, as the window tells its requests apart by the
  /// controller that answers.
  /// </summary>
  public class SummaryWindowService : ISummaryWindowService
  {
    private readonly Dictionary<Type, ISummaryController> controllers = new Dictionary<Type, ISummaryController>();

    public ISummaryController GetController(Type objectType)
    {
      ISummaryController controller;
      if (!controllers.TryGetValue(objectType, out controller))
      {
        for (Type type = objectType; type != null && controller == null; type = type.BaseType)
          if (ServiceManager.Container.IsRegistered<ISummaryController>(type.FullName))
            controller = ServiceManager.Container.Resolve<ISummaryController>(type.FullName);
        controllers[objectType] = controller;
      }
      return controller;
    }
  }
}
