/*
 * Code context whose type set comes from the caller, marked as expecting a declaration.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public class ObjectOwnerContext : CodeContext
    {
        public ObjectOwnerContext(string name, Shell.Common.BitSet typesPriority) : base(name, typesPriority)
        {
            SetProperty("DeclarationExpected", true);
        }
    }
}
