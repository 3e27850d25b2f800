namespace Devart.SytaTor.SyntaxActions
{
    class Actions
    {
        /// <summary>
        /// Object builder action codes share the 0x80000 flag and a low sequence number; for
        /// example 0x80000 | 0x00001 is 0x80001. New codes must keep the low part unique.
        /// </summary>
        public const uint EnableObjectBuilder = 0x80000 | 0x00001;
        public const uint AlterObject = 0x80000 | 0x00002;
        public const uint StartObject = 0x80000 | 0x00003;
        public const uint EndObject = 0x80000 | 0x00004;
        public const uint AddReference = 0x80000 | 0x00005;
        public const uint SetProperty = 0x80000 | 0x00006;
        public const uint CreateObjectModel = 0x80000 | 0x00007;
        public const uint CreateTypeReference = 0x80000 | 0x00008;
        public const uint CreateTableTypeReference = 0x80000 | 0x00009;
        public const uint ChangeCurrentOwner = 0x80000 | 0x0000A;
        public const uint ChangeAnsiSetting = 0x80000 | 0x0000B;
        public const uint UpdateLocation = 0x80000 | 0x0000C;
        public const uint SetAlterAction = 0x80000 | 0x0000D;
        public const uint ExecRoutineName = 0x80000 | 0x0000E;
        public const uint ExecRoutineNumber = 0x80000 | 0x0000F;
        public const uint StartRoutineBody = 0x80000 | 0x00010;
        public const uint EndRoutineBody = 0x80000 | 0x00011;
        public const uint EndVariableScope = 0x80000 | 0x00012;


        // Singleton actions
        public const uint
            //  start master key passphrase
            SMKP = 0x20000 | 0x00001,
        //  end master key passphrase
            EMKP = 0x20000 | 0x00002,
        //  set connection string
            SC = 0x20000 | 0x00003,
        //  set master connection string
            SMC = 0x20000 | 0x00004,
        //  encrypt connection
            EC = 0x20000 | 0x00005,
        // encrypt column connection
            ECC = 0x20000 | 0x00006,
        // generate create or alter
            GCI = 0x20000 | 0x00007,
        // traget full text
            TFT = 0x20000 | 0x00008,
            SK = 0x20000 | 0x00009,
        // clustered (column store) index type
            CLAT = 0x20000 | 0x0000A,
        // inline clustered index memory optimized type
            ICLATM = 0x20000 | 0x0000B,
        // column constraint memory optimized type
            CCLATM = 0x20000 | 0x0000C;
    }
}
