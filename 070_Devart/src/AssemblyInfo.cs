using System.Reflection;

[assembly: System.Reflection.AssemblyTitleAttribute("Devart.Shell.Studio.r1")]
[assembly: System.Reflection.AssemblyVersionAttribute("2.1.23.0")]
