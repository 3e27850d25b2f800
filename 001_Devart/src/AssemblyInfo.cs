using System.Reflection;

[assembly: AssemblyVersion("6.0.1078.0")]
