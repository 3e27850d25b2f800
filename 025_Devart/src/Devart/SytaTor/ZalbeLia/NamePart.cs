/*
 * Mutable pair of a name and its BitSet type, left unset by the empty constructor or copied from a
 * declaration's Name and Type.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class NamePart
    {
        private string name;
        private BitSet type;

        public NamePart()
        {
        }

        /// <summary>
        /// declaration must be non-null, as it is read at once.
        /// </summary>
        public NamePart(IDeclaration declaration)
        {
            this.Name = declaration.Name;
            this.Type = declaration.Type;
        }

        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        public BitSet Type
        {
            get => this.type;
            set => this.type = value;
        }
    }
}
