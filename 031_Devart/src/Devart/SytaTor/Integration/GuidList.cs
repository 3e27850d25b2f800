/*
 * String constants identify each package, and the three command sets also have Guid fields parsed
 * from their strings. The parsing happens once, when the type is first initialized. An unparsable
 * string would fail at that point, on first access to any member that needs initialization. Code
 * that needs a Guid value reads the readonly fields. Code that needs a compile-time constant reads
 * the strings.
 */
using System;

namespace Devart.SytaTor.Integration
{
  internal static class GuidList
  {
    public const string guidZalbeLiaPkgString = "E3D67C28-293C-4843-845F-97BE1720CDE7";
    public const string guidSqlSearchPkgString = "5FEC2E68-A10B-40D0-84EF-5E5D9D04F8EF";
    public const string guidSqlTestSupportPkgString = "78C5B4FA-95C5-43C9-95DC-31C41F46672C";
    public const string guidSourceControlPkgString = "9198588B-92E0-4483-83C2-D8696D4735F8";
    public const string guidIndexManagerPkgString = "0C198767-5D02-4406-A1A2-7BEF2DD520AE";
    public const string guidDataPumpPkgString = "8C46DEF6-95D7-4F9A-93D5-98F9FAAC0DA2";
    public const string guidDataGenerationPkgString = "8B8C870A-0F6B-4FAD-A948-6320A2124BF7";
    public const string guidDataComparePkgString = "2886185F-CBCB-483F-B83B-7CA6BCDAEEC3";
    public const string guidSchemaComparePkgString = "3F52149C-3BC8-451F-A515-01BF6A812079";
    public const string guidDocumenterPkgString = "F23F5914-6795-4CAA-A9A4-BD9E405B0DCB";
    public const string guidMonitorPkgString = "EC5E6241-A072-4554-96F2-06BFBA70310F";

    /// <summary>
    /// Each command set keeps the const string next to its Guid, because only the string form can
    /// appear in attribute arguments.
    /// </summary>
    public const string guidZalbeLiaCmdSetString = "2196c0fc-a547-4877-859f-cf8b4f44d953";
    public static readonly Guid guidZalbeLiaCmdSet = new Guid(guidZalbeLiaCmdSetString);

    public const string guidSqlSearchCmdSetString = "b282502f-8043-480a-9905-6e447aa15520";
    public static readonly Guid guidSqlSearchCmdSet = new Guid(guidSqlSearchCmdSetString);

    public const string guidSqlTestSupportCmdSetString = "c0c039d8-7567-4a86-8de0-4258d1262ef3";
    public static readonly Guid guidSqlTestSupportCmdSet = new Guid(guidSqlTestSupportCmdSetString);

    /// <summary>
    /// Exposed only as a string. No parsed Guid field exists for it.
    /// </summary>
    public const string ShellInitialized = "E80EF1CB-6D64-4609-8FAA-FEACFD3BC89F";
  }
}
