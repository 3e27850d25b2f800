// The stand-in's command line, for the data providers' example: "SalesforceService.Stub.exe port" serves on 127.0.0.1:port
// for user mia@example.org, password pw1 and security token tk1, with two accounts, until its standard input ends.
using System;
using System.Collections.Generic;

namespace SalesforceService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new PartnerApi(int.Parse(args[0]), "mia@example.org", "pw1tk1"))
      {
        service.AddObject("Account", "001", new[] { "Name", "string" }, new[] { "Industry", "string" }, new[] { "Employees", "int" });
        service.Add("Account", new Dictionary<string, string> { { "Name", "Kim Bakery" }, { "Industry", "Food" }, { "Employees", "6" } });
        service.Add("Account", new Dictionary<string, string> { { "Name", "Lou Garage" }, { "Industry", "Transport" }, { "Employees", "3" } });
        Console.WriteLine("Salesforce stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
