/*
 * Typed event whose payload carries a document and its IDbObject items.
 */
namespace QueryBuilder
{
    internal class DocumentObjectsEvent : Devart.Shell.CompositePresentationEvent<DocumentObjectsEventArgs>
    {
    }
}
