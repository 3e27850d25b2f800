/*
 * Turns a repository declaration into a display model with name, type, icon, overlay, table-source
 * flags, a data type string, a parent name and a path. The parent name comes from a chain of
 * fallbacks: a reference's alias text or target owner, then the real parent, then a Name property
 * for spatial reference systems. A data type string is built only for a fixed set of declaration
 * kinds that carry type info.
 */
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils
{
    public static class DeclarationModelUtils
    {
        #region methods

        public static DeclarationModel CreateDeclarationModel(IDeclaration declaration, IServerTypesTree typesTree)
        {
            // The cast throws if the declaration does not also implement ICompletionItem, so
            // callers must pass such declarations.
            var completionItem = (ICompletionItem) declaration;
            return new DeclarationModel
            {
                DisplayText = declaration.Name,
                Type = declaration.Type,
                Image = completionItem.Image,
                Overlay = completionItem.Overlay,
                IsTableSource = GetIsTableSource(declaration, typesTree),
                IsTableSourceMember = GetIsTableSourceMember(declaration),
                TypeString = GetDataTypeString(declaration),
                ParentName = GetParentNameString(declaration),
                Path = global::Devart.SytaTor.ZalbeLia.Core.Search.DeclarationByPathSearchStrategy.BuildPath(declaration, -1)
            };
        }

        private static string GetDataTypeString(IDeclaration declaration)
        {
            // Returns null when the declaration has no type info or is not one of the kinds listed
            // in IsDataTypeDeclaration.
            if (!IsDataTypeDeclaration(declaration))
                return null;
            var typedDeclaration = (ITypedDeclaration) declaration;
            return typedDeclaration.DataTypeInfo.GetTypeString(null);
        }

        public static string GetParentNameString(IDeclaration declaration)
        {
            string result;
            if (TryGetReferencedTypeOwnerName(declaration, out result))
                return result;

            // Parents that are unnamed queries or that carry the fixed name compared here are
            // skipped, so no parent name comes from them.
            if (declaration.Parent != null && declaration.Parent.Type != DeclarationType.UnnamedQuery && declaration.Parent.Name != "FC7E87D4-D48E-47A1-B2DE-5F801EFB786B")
                return declaration.Parent.Name;

            // Spatial reference systems without a usable parent fall back to their Name property.
            if (declaration.Type == DeclarationType.SpatialReferenceSystem)
                return declaration.Properties.GetProperty<string>("Name");

            return null;
        }

        private static bool GetIsTableSource(IDeclaration declaration, IServerTypesTree typesTree)
        {
            return typesTree.IsTableSource(declaration);
        }

        private static bool GetIsTableSourceMember(IDeclaration declaration)
        {
            // Bitwise test that is true when the type shares any flag with the table source member
            // set.
            return (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None;
        }

        private static bool TryGetReferencedTypeOwnerName(IDeclaration declaration, out string name)
        {
            name = null;

            var refer = declaration as IDeclarationReference;

            if (refer == null)
            {
                return false;
            }

            // Aliases yield their reference text. Mapped objects with a target yield the target's
            // parent name, which may be null while the method still returns true.
            if (refer.Type == DeclarationType.Alias || refer.Type == DeclarationType.ColumnAlias)
                name = refer.ReferenceText;
            else if (refer.ReferencedDeclaration != null && DeclarationType.MappedObjects.Contains(refer.Type))
                name = refer.ReferencedDeclaration.Parent?.Name;
            else
            {
                // Any other reference falls through to the parent checks in GetParentNameString.
                return false;
            }

            return true;
        }

        private static bool IsDataTypeDeclaration(object declaration)
        {
            var typed = declaration as ITypedDeclaration;
            if (typed == null || typed.DataTypeInfo == null)
                return false;

            return typed.Type == DeclarationType.BuiltInFunction
                   || typed.Type == DeclarationType.BuiltInTableFunction
                   || typed.Type == DeclarationType.Cursor
                   || typed.Type == DeclarationType.CursorParameter
                   || typed.Type == DeclarationType.CursorVariable
                   || typed.Type == DeclarationType.Exception
                   || typed.Type == DeclarationType.OutputParameter
                   || typed.Type == DeclarationType.Parameter
                   || typed.Type == DeclarationType.SystemVariable
                   || typed.Type == DeclarationType.Column
                   || typed.Type == DeclarationType.Variable
                   || typed.Type == DeclarationType.Constant;
        }

        #endregion
    }
}
