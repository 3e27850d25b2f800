// The stand-in's command line, for the data providers' example: "MarketoService.Stub.exe port" serves on 127.0.0.1:port
// as a proxy, for client id c1, secret s1, with two static lists, until its standard input ends.
using System;

namespace MarketoService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new RestService(int.Parse(args[0]), "c1", "s1"))
      {
        service.AddList(501, "Members", "Club");
        service.AddList(502, "Guests", "Club");
        Console.WriteLine("Marketo stand-in (proxy) on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
