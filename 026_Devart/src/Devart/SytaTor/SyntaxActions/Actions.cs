/*
 * Defines uint codes for syntax actions in two blocks. The named actions from EnableObjectBuilder
 * to EndVariableScope run from 0x80001 to 0x80012, which is 18 codes. The abbreviated ones run
 * from 0x20001 to 0x2000C, which is 12 codes. Within each block the values rise by one with no
 * gaps, and the two blocks differ in their high digits, so no code appears in both.
 */
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.SyntaxActions
{
  internal class Actions
  {
    public const uint EnableObjectBuilder = 0x80001;
    public const uint AlterObject = 0x80002;
    public const uint StartObject = 0x80003;
    public const uint EndObject = 0x80004;
    public const uint AddReference = 0x80005;
    public const uint SetProperty = 0x80006;
    public const uint CreateObjectModel = 0x80007;
    public const uint CreateTypeReference = 0x80008;
    public const uint CreateTableTypeReference = 0x80009;
    public const uint ChangeCurrentOwner = 0x8000A;
    public const uint ChangeAnsiSetting = 0x8000B;
    public const uint UpdateLocation = 0x8000C;
    public const uint SetAlterAction = 0x8000D;
    public const uint ExecRoutineName = 0x8000E;
    public const uint ExecRoutineNumber = 0x8000F;
    public const uint StartRoutineBody = 0x80010;
    public const uint EndRoutineBody = 0x80011;
    public const uint EndVariableScope = 0x80012;

    public const uint SMKP = 0x20001;
    public const uint EMKP = 0x20002;
    public const uint SC = 0x20003;
    public const uint SMC = 0x20004;
    public const uint EC = 0x20005;
    public const uint ECC = 0x20006;
    public const uint GCI = 0x20007;
    public const uint TFT = 0x20008;
    public const uint SK = 0x20009;
    public const uint CLAT = 0x2000A;
    public const uint ICLATM = 0x2000B;
    public const uint CCLATM = 0x2000C;
  }
}
