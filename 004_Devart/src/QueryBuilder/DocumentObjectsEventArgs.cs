/*
 * Payload pairing one document with an IDbObject array; either may be null unless set.
 */
namespace QueryBuilder
{
    internal class DocumentObjectsEventArgs : System.EventArgs
    {
        public Devart.Shell.IDocument Document { get; set; }
        public Devart.SytaTor.IDbObject[] ItemIds { get; set; }
    }
}
