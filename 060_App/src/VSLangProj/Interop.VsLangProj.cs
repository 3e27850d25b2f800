/*
 * Declares local type-equivalent views of the project reference interfaces, exposing only the
 * members needed to walk a project's references: VSProject gives References, whose enumerator
 * yields Reference items that carry their kind and source project.
 */
namespace VSLangProj
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [Guid("B21668EF-29F1-425D-85D7-118CB838C362"), TypeIdentifier("49a1950e-3e35-4595-8cb9-920c64c44d67", "VSLangProj.prjReferenceType")]
    public enum prjReferenceType
    {
        prjReferenceTypeAssembly,
        prjReferenceTypeActiveX
    }

    [ComImport, Guid("35D6FB50-35B6-4c81-B91C-3930B0D95386"), TypeIdentifier()]
    public interface Reference
    {
        prjReferenceType Type { [DispId(6)] get; }

        EnvDTE.Project SourceProject { [DispId(0x10)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, DefaultMember("Item"), TypeIdentifier, Guid("B8758EE4-0553-4bc9-8432-440449D35C14")]
    public interface References : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enum member; the custom marshaler turns the COM
        /// IEnumVARIANT into a .NET IEnumerator so foreach works.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [TypeIdentifier, ComImport, Guid("2CFB826F-F6BF-480d-A546-95A0381CC411")]
    public interface VSProject
    {
        References References { [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
