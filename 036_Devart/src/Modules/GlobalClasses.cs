/*
 * Holds fixed GUID identifiers in three static classes, for modules, components and shell
 * interfaces, plus a set of characters refused in file names. Every field is static readonly, so
 * each value is built once when its class is first used and cannot be reassigned. The strings are
 * written with and without braces and in mixed letter case; the Guid constructor accepts both
 * forms, so neither affects the parsed value or how two ids compare.
 */
using System;

namespace Modules {

  /// <summary>
  /// Identifiers for the shell, the SQL provider, the text editor and ten auxiliary modules,
  /// numbered one to ten but declared out of order.
  /// </summary>
  static class ModuleIds {
    public static readonly Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
    public static readonly Guid ModuleIdSqlProvider = new Guid("EE080012-CD49-43C9-8C94-A8FAFAA1525E");
    /// <summary>
    /// The braces here are only formatting; this parses the same as a plain hyphenated string.
    /// </summary>
    public static readonly Guid ModuleIdTextEditor = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");

    public static readonly Guid ModuleIdAux10 = new Guid("{316F4DE6-3CA4-4f0d-B003-962D28F65238}");

    public static readonly Guid ModuleIdAux9 = new Guid("{52692960-56BC-4989-B5D3-94C47A513E8D}");

    public static readonly Guid ModuleIdAux7 = new Guid("{DCD37A10-0BC0-4470-A0E4-E88FF5B7C8B8}");

    public static readonly Guid ModuleIdAux1 = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");
    public static readonly Guid ModuleIdAux2 = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");

    public static readonly Guid ModuleIdAux6 = new Guid("{3E02AA62-F0E5-43bf-AE87-C70419725A15}");

    public static readonly Guid ModuleIdAux5 = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440");
    public static readonly Guid ModuleIdAux4 = new Guid("{2991ACCE-39DD-4AD4-825A-30FFE1445E16}");

    public static readonly Guid ModuleIdAux8 = new Guid("{7F1883C8-BB38-429D-BF8A-14694BDE3794}");

    public static readonly Guid ModuleIdAux3 = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");

    /// <summary>
    /// Nine characters: backslash, pipe, slash, colon, asterisk, question mark, double quote and
    /// both angle brackets, in a form that can be passed straight to string.IndexOfAny.
    /// </summary>
    public static readonly char[] InvalidFileNameChars = new char[] { '\\', '|', '/', ':', '*', '?', '"', '<', '>' };
  }
}

namespace Components {

  /// <summary>
  /// Eight component identifiers, named by their ordinal position only.
  /// </summary>
  static class ComponentIds {
    public static readonly Guid ComponentIdOne = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
    public static readonly Guid ComponentIdTwo = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
    public static readonly Guid ComponentIdThree = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
    public static readonly Guid ComponentIdFour = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
    public static readonly Guid ComponentIdFive = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
    public static readonly Guid ComponentIdSix = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
    public static readonly Guid ComponentIdSeven = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
    public static readonly Guid ComponentIdEight = new Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
  }
}

namespace InterfaceIds {

  /// <summary>
  /// Shell interface identifiers; two carry descriptive names, while the others are named only by
  /// their ordinal position.
  /// </summary>
  static class ShellInterfaceIds {
    public static readonly Guid InterfaceIdOne = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
    public static readonly Guid InterfaceIdTwo = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
    public static readonly Guid InterfaceIdThree = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
    public static readonly Guid InterfaceIdFour = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
    public static readonly Guid InterfaceIdFive = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
    public static readonly Guid InterfaceIdSix = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
    public static readonly Guid FindResults = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
    public static readonly Guid InterfaceIdSeven = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
    public static readonly Guid InterfaceIdEight = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
    public static readonly Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
    public static readonly Guid InterfaceIdNine = new Guid("{B40D5583-8019-491C-B9F3-C558019EA512}");
    public static readonly Guid InterfaceIdTen = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
    public static readonly Guid InterfaceIdEleven = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
    public static readonly Guid InterfaceIdTwelve = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
    public static readonly Guid InterfaceIdThirteen = new Guid("{A2DBEEDC-4E6B-4680-BA12-2D6A597DCC61}");
  }
}
