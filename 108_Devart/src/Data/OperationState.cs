namespace Devart.Data
{
    internal sealed class OperationState : DataRecordBase
    {
        private int nativeType;

        internal OperationState(int nativeType) : base(nativeType)
        {
            this.nativeType = nativeType;
        }

        internal OperationState(int nativeType, ConnectionInfo metadata) : base(metadata, nativeType)
        {
        }
    }
}
