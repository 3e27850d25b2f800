using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>An owner named in a script and not declared there; once resolved it stands for the real declaration.</summary>
    public class ScriptVirtualOwner : CompositeDeclaration, IScriptVirtualOwner
    {
        public ScriptVirtualOwner(string name, BitSet type, ILocation location)
            : base(name, type, default(ImageResource), location)
        {
        }

        /// <summary>Not shown in lists (an owner made only to hold the script's names).</summary>
        public bool Invisible { get; set; }

        public IDeclaration RealDeclaration { get; private set; }

        public bool NeedResolve
        {
            get { return RealDeclaration == null; }
        }

        public void Resolve(IDeclaration realDeclaration)
        {
            RealDeclaration = realDeclaration;
        }
    }
}
