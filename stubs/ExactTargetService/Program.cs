// The stand-in's command line, for the data providers' example: "ExactTargetService.Stub.exe port" serves on 127.0.0.1:port
// for user mia, password pw1, with two subscribers, until its standard input ends.
using System;
using System.Collections.Generic;

namespace ExactTargetService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new PartnerService(int.Parse(args[0]), "mia", "pw1"))
      {
        service.AddObject("Subscriber", new[] { "ID", "Int32" }, new[] { "EmailAddress", "String" }, new[] { "SubscriberKey", "String" }, new[] { "Status", "SubscriberStatus" });
        service.Records("Subscriber").Add(new Dictionary<string, string> { { "ID", "1" }, { "EmailAddress", "kim@example.org" }, { "SubscriberKey", "kim" }, { "Status", "Active" } });
        service.Records("Subscriber").Add(new Dictionary<string, string> { { "ID", "2" }, { "EmailAddress", "lou@example.org" }, { "SubscriberKey", "lou" }, { "Status", "Active" } });
        Console.WriteLine("ExactTarget stand-in on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
