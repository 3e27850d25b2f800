using System.Reflection;
using System.Runtime.CompilerServices;


// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

[assembly: AssemblyVersion("2.1.16.2")]
