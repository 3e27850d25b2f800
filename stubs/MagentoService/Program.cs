// The stand-in's command line, for the data providers' example: "MagentoService.Stub.exe port" serves on 127.0.0.1:port
// a Magento 2 store for user mia, password pw1, with two customer groups, until its standard input ends.
using System;
using System.Collections.Generic;

namespace MagentoService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var store = new StoreService(int.Parse(args[0]), "mia", "pw1"))
      {
        store.AddResource("customerGroups", "group");
        store.Records("customerGroups").Add(new Dictionary<string, object> { { "id", 1 }, { "code", "Members" }, { "tax_class_id", 3 }, { "tax_class_name", "Retail Customer" } });
        store.Records("customerGroups").Add(new Dictionary<string, object> { { "id", 2 }, { "code", "Traders" }, { "tax_class_id", 3 }, { "tax_class_name", "Retail Customer" } });
        Console.WriteLine("Magento 2 store stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
