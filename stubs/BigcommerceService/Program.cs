// The stand-in's command line, for the data providers' example: "BigcommerceService.Stub.exe port" serves on 127.0.0.1:port
// a store with three products, until its standard input ends.
using System;
using System.Collections.Generic;

namespace BigcommerceService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var store = new StoreService(int.Parse(args[0])))
      {
        foreach (string name in new[] { "Kettle", "Toaster", "Blender" })
          store.Add("products", new Dictionary<string, string> { { "name", name } });
        Console.WriteLine("Bigcommerce store stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
