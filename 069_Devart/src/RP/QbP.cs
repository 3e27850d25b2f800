/*
 * Pairs a command target with its CommandTargetType as an ICommandTargetItem. The constructor sets
 * both values through private setters and they do not change afterward; the debugger shows the
 * pair as type, then instance.
 */
using Devart.Shell;
using System.Diagnostics;

namespace RP
{
    [DebuggerDisplay("{Type}: {Instance}")]
    internal class QbP : ICommandTargetItem
    {
        public QbP(ICommandTarget instance, CommandTargetType type)
        {
            this.Instance = instance;
            this.Type = type;
        }

        private ICommandTarget _Instance;
        public ICommandTarget Instance
        {
            get { return _Instance; }
            private set { _Instance = value; }
        }
        private CommandTargetType _Type;
        public CommandTargetType Type
        {
            get { return _Type; }
            private set { _Type = value; }
        }
    }
}
