// The stand-in's command line, for the data providers' example: "SugarService.Stub.exe port" serves on 127.0.0.1:port
// for user mia, password pw1, with two accounts, until its standard input ends.
using System;
using System.Collections.Generic;

namespace SugarService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new CrmService(int.Parse(args[0]), "mia", "pw1"))
      {
        service.AddModule("Accounts", "id", "id", "name", "name", "industry", "varchar");
        service.Records("Accounts").Add(new Dictionary<string, object> { { "id", "k1" }, { "name", "Kim Bakery" }, { "industry", "Food" } });
        service.Records("Accounts").Add(new Dictionary<string, object> { { "id", "l2" }, { "name", "Lou Garage" }, { "industry", "Transport" } });
        Console.WriteLine("Sugar stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
