// The stand-in's command line, for the data providers' example: "BigQueryService.Stub.exe port" serves on 127.0.0.1:port
// as a proxy, for project harbour (client id c1, secret s1, refresh token r1), its dataset fleet with a table boats, until its standard input ends.
using System;

namespace BigQueryService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new WarehouseService(int.Parse(args[0]), "harbour", "c1", "s1", "r1"))
      {
        service.AddTable("fleet", "boats", "id:INTEGER", "name:STRING", "length:INTEGER");
        service.AddRow("fleet", "boats", 1, "Heron", 9);
        service.AddRow("fleet", "boats", 2, "Puffin", 14);
        Console.WriteLine("BigQuery stand-in (proxy) on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
