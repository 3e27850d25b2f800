using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
    /// <summary>A scope that holds declarations, found by kind.</summary>
    public class Scope : IScope
    {
        private readonly List<IDeclaration> declarations = new List<IDeclaration>();

        public Scope(ILocation location)
        {
            Location = location;
        }

        public ILocation Location { get; private set; }

        public void AddDeclaration(IDeclaration declaration)
        {
            declarations.Add(declaration);
        }

        /// <summary>The declarations of this scope whose kind shares a bit with the mask.</summary>
        public IList<IDeclaration> GetDeclarations(BitSet type)
        {
            return declarations.Where(d => d.Type != null && d.Type.Contains(type)).ToList();
        }

        public IList<IDeclaration> GetAllDeclarations()
        {
            return declarations.ToList();
        }
    }
}
