/*
 * Holds two document keys: DocumentOutline comes from nameof, while Options is a literal that
 * differs from its constant name.
 */
namespace Devart.SytaTor.Features
{
    public static class SqlDocument
    {
        public const string DocumentOutline = nameof(DocumentOutline);
        public const string Options = "SqlDocumentsOptions";
    }
}
