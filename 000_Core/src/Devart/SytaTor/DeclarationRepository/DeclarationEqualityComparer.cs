using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// Compares declarations the way the server compares their names: the same kind, the same name by the
    /// provider's name rules, and the same owners.
    /// </summary>
    public class DeclarationEqualityComparer : IEqualityComparer<IDeclaration>
    {
        private readonly ISchemaObjectNameConverter nameConverter;

        public DeclarationEqualityComparer(ISchemaObjectNameConverter nameConverter)
        {
            this.nameConverter = nameConverter;
        }

        /// <summary>True when both name the same object: same kind, names equal and owners identical up the chain.</summary>
        public bool AreIdentical(IDeclaration x, IDeclaration y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null || x.Type != y.Type || !NamesEqual(x.Name, y.Name))
                return false;
            return x.Parent == null || y.Parent == null ? x.Parent == y.Parent : AreIdentical(x.Parent, y.Parent);
        }

        public bool Equals(IDeclaration x, IDeclaration y)
        {
            return AreIdentical(x, y);
        }

        public int GetHashCode(IDeclaration obj)
        {
            string name = obj == null || obj.Name == null ? string.Empty : nameConverter != null ? nameConverter.ClearQuotes(obj.Name) : obj.Name;
            return name.ToUpperInvariant().GetHashCode();
        }

        private bool NamesEqual(string x, string y)
        {
            if (x == null || y == null)
                return x == y;
            return nameConverter != null ? nameConverter.Compare(x, y, ValidateOptions.None) == 0 : string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
