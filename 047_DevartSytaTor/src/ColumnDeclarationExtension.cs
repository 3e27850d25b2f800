/*
 * Extension check that counts a declaration as a system column only when it is non-null, is a
 * column, has an internal location and has a negative Id.
 */
namespace Devart.SytaTor
{
    using Devart.SytaTor.DeclarationRepository;

    public static class ColumnDeclarationExtension
    {
        public static bool IsSystemColumn(this IDeclaration declaration)
        {
            return declaration != null &&
                   declaration.Type == DeclarationType.Column &&
                   declaration.Location.Type == LocationType.Internal &&
                   declaration.Id < 0;
        }
    }
}
