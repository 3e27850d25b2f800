using Devart.Common;

[assembly: System.Security.AllowPartiallyTrustedCallers]
[assembly:AssemblyBuildDate("2010.9.15")]
