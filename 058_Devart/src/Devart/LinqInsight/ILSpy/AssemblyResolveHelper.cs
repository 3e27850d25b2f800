/*
 * Answers the application domain's assembly-resolve requests for the Mono.Cecil assembly and its
 * PDB assembly with the copies already loaded alongside this code, matched by exact full name. Any
 * other name gets null, which leaves the request to other handlers.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mono.Cecil;
using Mono.Cecil.Pdb;

namespace Devart.LinqInsight.ILSpy
{
    public static class AssemblyResolveHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Finilize()
        {
            // Removal works because a new delegate for the same static method equals the one
            // added; each Initialize call needs its own Finilize call.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string name = args.Name;
            if (name == typeof(AssemblyDefinition).Assembly.FullName)
            {
                return typeof(AssemblyDefinition).Assembly;
            }
            if (name == typeof(PdbReader).Assembly.FullName)
            {
                return typeof(PdbReader).Assembly;
            }
            return null;
        }
    }
}
