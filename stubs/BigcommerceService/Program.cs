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
        string[] names = { "Kettle", "Toaster", "Blender" };
        for (int i = 0; i < names.Length; i++)
          store.Add("products", new Dictionary<string, string> { { "id", (i + 1).ToString() }, { "name", names[i] } });
        Console.WriteLine("Bigcommerce store stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
