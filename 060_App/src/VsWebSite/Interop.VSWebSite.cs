/*
 * Declares local type-equivalent views of the web site project interfaces, in the same shape as
 * for ordinary projects: VSWebSite exposes References, an enumerable of AssemblyReference items
 * that report their kind and any referenced project.
 */
namespace VsWebSite
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [TypeIdentifier("a6613cca-b54b-43b0-ae3c-ba7e299c1cc8", "VsWebSite.AssemblyReferenceType"), Guid("0F2BB482-5EDE-45A8-979D-13700E2B2520")]
    public enum AssemblyReferenceType
    {
        /// <summary>
        /// Values run 0 to 2 in declaration order and must stay aligned with the COM enum.
        /// </summary>
        AssemblyReferenceBin,
        AssemblyReferenceConfig,
        AssemblyReferenceClientProject
    }

    [ComImport, Guid("229f3491-6e60-4e50-90e5-7db14b0dc004"), TypeIdentifier, DefaultMember("DTE")]
    public interface AssemblyReference
    {
        AssemblyReferenceType ReferenceKind { [DispId(4)] get; }

        EnvDTE.Project ReferencedProject { [DispId(7)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, DefaultMember("DTE"), TypeIdentifier, Guid("2c264a1a-dbfb-43fe-9434-997b5be0fccc")]
    public interface AssemblyReferences : IEnumerable
    {
        /// <summary>
        /// As with the other enumerable COM collection, DispId -4 marks the new-enum member, and
        /// the marshaler adapts the returned IEnumVARIANT to IEnumerator.
        /// </summary>
        [DispId(-4)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [ComImport, DefaultMember("URL"), Guid("70758CA4-91F8-46AD-80A7-73BC21BAE68B"), TypeIdentifier]
    public interface VSWebSite
    {
        AssemblyReferences References { [DispId(10)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
