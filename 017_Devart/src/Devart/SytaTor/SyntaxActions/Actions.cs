/*
 * Holds the numeric codes for builder syntax actions: enabling the builder, starting, altering and
 * ending objects, references, properties, owner and ANSI changes, routine execution and bodies,
 * and variable scopes. Every code shares the 0x0008 high word and numbers its actions 1 to 0x12 in
 * its low word.
 */
namespace Devart.SytaTor.SyntaxActions
{
    internal class Actions
    {
        public const uint EnableObjectBuilder = 0x00080001;
        public const uint AlterObject = 0x00080002;
        public const uint StartObject = 0x00080003;
        public const uint EndObject = 0x00080004;
        public const uint AddReference = 0x00080005;
        public const uint SetProperty = 0x00080006;
        public const uint CreateObjectModel = 0x00080007;
        public const uint CreateTypeReference = 0x00080008;
        public const uint CreateTableTypeReference = 0x00080009;
        public const uint ChangeCurrentOwner = 0x0008000A;
        public const uint ChangeAnsiSetting = 0x0008000B;
        public const uint UpdateLocation = 0x0008000C;
        public const uint SetAlterAction = 0x0008000D;
        public const uint ExecRoutineName = 0x0008000E;
        public const uint ExecRoutineNumber = 0x0008000F;
        public const uint StartRoutineBody = 0x00080010;
        public const uint EndRoutineBody = 0x00080011;
        public const uint EndVariableScope = 0x00080012;
    }
}
