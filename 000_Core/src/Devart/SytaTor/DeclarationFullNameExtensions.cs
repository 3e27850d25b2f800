using System;
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
    /// <summary>A declaration's full name (as IDeclaration.GetFullName gives it), each part made with its owner's kind.</summary>
    public static class DeclarationFullNameExtensions
    {
        public static List<T> GetFullName<T>(this IDeclaration declaration, IDefaultNameMap map, Func<string, BitSet, T> makePart)
        {
            List<string> names = declaration.GetFullName(map);
            var owners = new List<IDeclaration>();
            for (IDeclaration d = declaration; d != null; d = d.Parent)
                if (d.Name != null)
                    owners.Insert(0, d);
            var parts = new List<T>(names.Count);
            // The names are the last ones of the owner chain (the default owners in front are left out).
            for (int i = 0; i < names.Count; i++)
                parts.Add(makePart(names[i], owners[owners.Count - names.Count + i].Type));
            return parts;
        }
    }
}
