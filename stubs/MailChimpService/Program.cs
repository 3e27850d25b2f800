// The stand-in's command line, for the data providers' example: "MailChimpService.Stub.exe port" serves on 127.0.0.1:port
// as a proxy, for the API key 5eed-us3, with three folders, until its standard input ends.
using System;

namespace MailChimpService
{
  internal static class Program
  {
    static void Main(string[] args)
    {
      using (var service = new ChimpService(int.Parse(args[0]), "5eed-us3"))
      {
        service.AddFolder("Spring", "campaign");
        service.AddFolder("Autumn", "campaign");
        service.AddFolder("Plain", "template");
        Console.WriteLine("MailChimp stand-in (proxy) on 127.0.0.1:" + args[0]);
        Console.In.ReadToEnd();
      }
    }
  }
}
