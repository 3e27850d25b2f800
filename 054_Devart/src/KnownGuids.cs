/*
 * Holds a fixed set of Guid constants for use inside the assembly. Each is a static readonly field
 * parsed from its string literal when the class is first touched, so each value is built once and
 * compares by value with Guid.Equals or ==.
 */
using System;

internal static class KnownGuids
{
    /// <summary>
    /// A literal that failed to parse would surface as a TypeInitializationException on the first
    /// access to any field of this class, not only on the bad one.
    /// </summary>
    public static readonly Guid AlphaGuid = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
    public static readonly Guid BravoGuid = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
    public static readonly Guid CharlieGuid = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
    public static readonly Guid DeltaGuid = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
    public static readonly Guid EchoGuid = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
    public static readonly Guid FoxtrotGuid = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
    public static readonly Guid GolfGuid = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
    public static readonly Guid HotelGuid = new Guid("{A2DBEEDC-4E6B-4680-BA12-2D6A597DCC61}");
    public static readonly Guid IndiaGuid = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
    public static readonly Guid JulietGuid = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
    public static readonly Guid KiloGuid = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
    public static readonly Guid LimaGuid = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
    public static readonly Guid MikeGuid = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
    /// <summary>
    /// Guid parsing ignores the case of hex letters and accepts the braces, so the lowercase digits
    /// here give the same value as their uppercase form.
    /// </summary>
    public static readonly Guid NovemberGuid = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
    public static readonly Guid OscarGuid = new Guid("{6B4050CF-886B-47B7-8980-890EA0061F4B}");
    public static readonly Guid PapaGuid = new Guid("{66042C70-062A-4297-A321-E86F94885B00}");
    public static readonly Guid QuebecGuid = new Guid("{2E672CC2-AA16-4aa7-A9A7-8A86ED4C34D0}");
    public static readonly Guid RomeoGuid = new Guid("{91028806-2107-4d59-92A2-8D4875D51B1F}");
    public static readonly Guid SierraGuid = new Guid("{DC01C37F-5BFB-46C4-AA29-123E74FC9B7B}");
    public static readonly Guid TangoGuid = new Guid("{0504FF91-9D61-11D0-A794-00A0C9110051}");
    public static readonly Guid UniformGuid = new Guid("{1274EDA1-BEF5-4A3A-AC87-F018350E3CDE}");
    public static readonly Guid VictorGuid = new Guid("{7C52F745-814E-474D-AC62-55448C2145FA}");
    public static readonly Guid WhiskeyGuid = new Guid("{4F1C24DB-B716-4A32-A7D9-43284312524D}");
}
