using System;
using System.Reflection;
using System.Runtime.CompilerServices;

#region Version control

[assembly: AssemblyVersion("6.1.111.0")]

#endregion
