// The stand-in's command line, for the data providers' example: "FreshBooksService.Stub.exe port" serves on 127.0.0.1:port
// for account acct7, with two clients, until its standard input ends.
using System;
using System.Collections.Generic;

namespace FreshBooksService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new AccountingService(int.Parse(args[0]), "acct7"))
      {
        service.AddList("users/clients", "clients", "client");
        service.Records("users/clients").Add(new Dictionary<string, object> { { "id", 1 }, { "email", "kim@example.org" }, { "organization", "Kim Bakery" }, { "vis_state", 0 } });
        service.Records("users/clients").Add(new Dictionary<string, object> { { "id", 2 }, { "email", "lou@example.org" }, { "organization", "Lou Garage" }, { "vis_state", 0 } });
        Console.WriteLine("FreshBooks stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
