// The stand-in's command line, for the data providers' example: "QuickBooksService.Stub.exe port" serves on 127.0.0.1:port
// as a proxy, for company 777, consumer key ck7, access token at7, with two customers, until its standard input ends.
using System;
using System.Collections.Generic;

namespace QuickBooksService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new AccountingService(int.Parse(args[0]), "777", "ck7", "at7"))
      {
        service.Add("Customer", new Dictionary<string, object> { { "DisplayName", "Kim" }, { "CompanyName", "Kim Bakery" } });
        service.Add("Customer", new Dictionary<string, object> { { "DisplayName", "Lou" }, { "CompanyName", "Lou Garage" } });
        Console.WriteLine("QuickBooks stand-in (proxy) on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
