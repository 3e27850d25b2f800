/*
 * Record-reader state built from a native type code, optionally with column metadata; only the
 * first constructor stores the code in its own field.
 */
namespace Devart.Data
{
    internal sealed class OperationState : RecordReaderBase
    {
        private int nativeType;

        internal OperationState(int nativeType) : base(nativeType)
        {
            this.nativeType = nativeType;
        }

        internal OperationState(int nativeType, ColumnInfoCollection metadata) : base(metadata, nativeType)
        {
        }
    }
}
