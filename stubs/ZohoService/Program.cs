// The stand-in's command line, for the data providers' example: "ZohoService.Stub.exe port" serves on 127.0.0.1:port
// (API 1) for the token tk1, with two leads, until its standard input ends.
using System;
using System.Collections.Generic;

namespace ZohoService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new CrmService(int.Parse(args[0]), "tk1"))
      {
        service.AddModule("Leads", new[] { "Lead Owner", "OwnerLookup", "false" }, new[] { "Last Name", "Text", "true" }, new[] { "Company", "Text", "false" }, new[] { "Email", "Email", "false" });
        service.Records("Leads").Add(new Dictionary<string, string> { { "LEADID", "1" }, { "Last Name", "Kim" }, { "Company", "Kim Bakery" }, { "Email", "kim@example.org" } });
        service.Records("Leads").Add(new Dictionary<string, string> { { "LEADID", "2" }, { "Last Name", "Lou" }, { "Company", "Lou Garage" }, { "Email", "lou@example.org" } });
        Console.WriteLine("Zoho stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
