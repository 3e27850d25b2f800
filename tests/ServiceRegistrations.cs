using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Devart.Shell;

namespace Tests
{
  // The shell's services are global: a test that replaces some keeps their registrations (a factory not yet asked
  // stays a factory, as another class's host services are) and puts them back, and drops again an id that had none,
  // so that no empty registration is left for the classes that run later.
  internal static class ServiceRegistrations
  {
    internal static ServiceInfo[] Save(Guid[] ids)
    {
      ServiceInfo[] all = ServiceManager.ListServices();
      return ids.Select(id => all.FirstOrDefault(s => s.Identifier == id)).ToArray();
    }

    internal static void Restore(Guid[] ids, ServiceInfo[] saved)
    {
      var services = (Dictionary<Guid, ServiceInfo>)typeof(ServiceManager).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
      for (int i = 0; i < ids.Length; i++)
        if (saved[i] != null)
          ServiceManager.RegisterService(saved[i]);
        else
          lock (ServiceManager.ServicesAndModulesSyncRoot)
          {
            ServiceManager.RegisterService(new ServiceInfo(ids[i], id => null, false)); // lets go of the test's instance
            services.Remove(ids[i]);
          }
    }
  }
}
