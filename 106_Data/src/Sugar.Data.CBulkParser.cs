/*
 * Holds, for the rest of this partial class, the integer token-type constants, a token-name array,
 * twelve state-machine tables and 792 public fields of type x named FollowSet001 to FollowSet792.
 * Every member except currentContext is static (the constants implicitly so), so one copy is
 * shared by every instance and every thread, while currentContext is the only per-instance value.
 * The constants are compile-time values, whereas the arrays and the x-typed fields are static
 * readonly, which fixes each reference once type initialization ends but does not make array
 * contents immutable. The class derives from GeneratedParserBase and is internal, so its public
 * members are reachable only from code in the same assembly unless that assembly exposes its
 * internals to others.
 */
using System.Data.Common;

using Antlr.Runtime;
using Devart.Data.Internal.Parser;

internal partial class GrammarParser : GeneratedParserBase {
    /// <summary>
    /// The token-type constants are not declared in numeric order (21 comes first here), so find a
    /// value by searching for it, not by position. Being const, each value is copied into every use
    /// at compile time, so renumbering one requires rebuilding every assembly that reads it.
    /// </summary>
    public const int TokenType21 = 21;

    public const int TokenType19 = 19;

    public const int TokenType9 = 9;

    public const int TokenType10 = 10;

    /// <summary>
    /// 40 is the largest token type declared, so an array indexed directly by these values needs at
    /// least 41 slots, indices 0 through 40.
    /// </summary>
    public const int TokenType40 = 40;

    public const int TokenType22 = 22;

    public const int TokenType26 = 26;

    public const int TokenType31 = 31;

    public const int TokenType29 = 29;

    public const int TokenType15 = 15;

    public const int TokenType30 = 30;

    public const int TokenType32 = 32;

    public const int TokenType23 = 23;

    public const int TokenType12 = 12;

    public const int TokenType11 = 11;

    public const int TokenType35 = 35;

    /// <summary>
    /// The only negative constant: -1 is the Antlr.Runtime end-of-input token type. Any array
    /// indexed directly by token type cannot hold a slot for it, so that case has to be tested
    /// before indexing.
    /// </summary>
    public const int TokenTypeEof = -1;

    public const int TokenType34 = 34;

    public const int TokenType27 = 27;

    public const int TokenType25 = 25;

    public const int TokenType18 = 18;

    public const int TokenType39 = 39;

    public const int TokenType17 = 17;

    public const int TokenType20 = 20;

    public const int TokenType7 = 7;

    public const int TokenType38 = 38;

    public const int TokenType13 = 13;

    public const int TokenType33 = 33;

    /// <summary>
    /// 4 is the smallest non-negative token type here, because the Antlr.Runtime library reserves 0
    /// (invalid), 1 (end of rule), 2 (down) and 3 (up). A new token type must not take any of those
    /// values.
    /// </summary>
    public const int TokenType4 = 4;

    public const int TokenType14 = 14;

    public const int TokenType24 = 24;

    public const int TokenType16 = 16;

    public const int TokenType8 = 8;

    public const int TokenType6 = 6;

    public const int TokenType28 = 28;

    public const int TokenType5 = 5;

    /// <summary>
    /// Declared last of the 37 constants. With no constant for 36, the non-negative values cover 4
    /// through 40 with one gap, giving 36 distinct values plus the -1 end marker. A new token
    /// should take an unused value, such as 36 or 41, so that no two names share a number.
    /// </summary>
    public const int TokenType37 = 37;

    /// <summary>
    /// Being static readonly only fixes the array reference. Its elements can still be overwritten,
    /// and any such write would be seen by every instance. If the array is indexed by a token-type
    /// value, the -1 from TokenTypeEof must be handled first, since array indices start at 0.
    /// </summary>
    public static readonly string[] TokenNames;

    /// <summary>
    /// The only instance field declared here, so it is the only state here that differs between
    /// instances. It is protected and not readonly, so this class and derived classes can replace
    /// it at any time. An instance used from several threads at once would share this one value.
    /// </summary>
    protected ParserState currentContext;

    /// <summary>
    /// Ten of the twelve tables have short elements, and only DfaTable03 and DfaTable04 have int
    /// elements. A short entry is limited to -32768 through 32767, so any entry outside that range
    /// can only be held by the two int tables.
    /// </summary>
    private static readonly short[] DfaTable01;

    /// <summary>
    /// These static tables are shared by all instances. Reading them from many threads needs no
    /// lock as long as nothing writes to their elements after type initialization.
    /// </summary>
    private static readonly short[] DfaTable02;

    /// <summary>
    /// Because int[] and short[] are distinct array types, this table and DfaTable04 cannot be
    /// stored as rows of DfaTables, whose rows must be short[]. Only the ten short tables can
    /// appear there.
    /// </summary>
    private static readonly int[] DfaTable03;

    private static readonly int[] DfaTable04;

    private static readonly short[] DfaTable05;

    private static readonly short[] DfaTable06;

    private static readonly short[] DfaTable07;

    private static readonly short[] DfaTable08;

    private static readonly short[] DfaTable09;

    private static readonly short[] DfaTable10;

    private static readonly short[] DfaTable11;

    private static readonly short[] DfaTable12;

    /// <summary>
    /// A jagged array whose rows are short[] and may differ in length. A row can be the same array
    /// object as one of the individual DfaTable fields, in which case a write through either
    /// reference changes both.
    /// </summary>
    private static readonly short[][] DfaTables;

    /// <summary>
    /// Every FollowSetNNN field has type x and is public, static and readonly. Any code in the
    /// assembly can read it directly, but only a static field initializer or a static constructor
    /// of this class can assign it. Until then it holds default(x).
    /// </summary>
    public static readonly x FollowSet001;

    public static readonly x FollowSet002;

    public static readonly x FollowSet003;

    public static readonly x FollowSet004;

    public static readonly x FollowSet005;

    public static readonly x FollowSet006;

    public static readonly x FollowSet007;

    public static readonly x FollowSet008;

    public static readonly x FollowSet009;

    public static readonly x FollowSet010;

    public static readonly x FollowSet011;

    public static readonly x FollowSet012;

    public static readonly x FollowSet013;

    public static readonly x FollowSet014;

    public static readonly x FollowSet015;

    public static readonly x FollowSet016;

    public static readonly x FollowSet017;

    public static readonly x FollowSet018;

    public static readonly x FollowSet019;

    public static readonly x FollowSet020;

    public static readonly x FollowSet021;

    public static readonly x FollowSet022;

    public static readonly x FollowSet023;

    public static readonly x FollowSet024;

    public static readonly x FollowSet025;

    public static readonly x FollowSet026;

    public static readonly x FollowSet027;

    public static readonly x FollowSet028;

    public static readonly x FollowSet029;

    public static readonly x FollowSet030;

    public static readonly x FollowSet031;

    public static readonly x FollowSet032;

    public static readonly x FollowSet033;

    public static readonly x FollowSet034;

    public static readonly x FollowSet035;

    public static readonly x FollowSet036;

    public static readonly x FollowSet037;

    public static readonly x FollowSet038;

    public static readonly x FollowSet039;

    public static readonly x FollowSet040;

    public static readonly x FollowSet041;

    public static readonly x FollowSet042;

    public static readonly x FollowSet043;

    public static readonly x FollowSet044;

    /// <summary>
    /// Unlike the token constants, these static readonly fields are read at run time instead of
    /// being copied into callers, so a change to a value needs no rebuild of the code that reads
    /// it. Because they are public, renaming one means updating every reader in the assembly.
    /// </summary>
    public static readonly x FollowSet045;

    public static readonly x FollowSet046;

    public static readonly x FollowSet047;

    public static readonly x FollowSet048;

    public static readonly x FollowSet049;

    public static readonly x FollowSet050;

    public static readonly x FollowSet051;

    public static readonly x FollowSet052;

    public static readonly x FollowSet053;

    public static readonly x FollowSet054;

    public static readonly x FollowSet055;

    public static readonly x FollowSet056;

    public static readonly x FollowSet057;

    public static readonly x FollowSet058;

    public static readonly x FollowSet059;

    public static readonly x FollowSet060;

    public static readonly x FollowSet061;

    public static readonly x FollowSet062;

    public static readonly x FollowSet063;

    public static readonly x FollowSet064;

    public static readonly x FollowSet065;

    public static readonly x FollowSet066;

    public static readonly x FollowSet067;

    public static readonly x FollowSet068;

    public static readonly x FollowSet069;

    public static readonly x FollowSet070;

    public static readonly x FollowSet071;

    public static readonly x FollowSet072;

    public static readonly x FollowSet073;

    public static readonly x FollowSet074;

    public static readonly x FollowSet075;

    public static readonly x FollowSet076;

    public static readonly x FollowSet077;

    public static readonly x FollowSet078;

    public static readonly x FollowSet079;

    public static readonly x FollowSet080;

    public static readonly x FollowSet081;

    public static readonly x FollowSet082;

    public static readonly x FollowSet083;

    public static readonly x FollowSet084;

    public static readonly x FollowSet085;

    public static readonly x FollowSet086;

    public static readonly x FollowSet087;

    public static readonly x FollowSet088;

    public static readonly x FollowSet089;

    public static readonly x FollowSet090;

    public static readonly x FollowSet091;

    public static readonly x FollowSet092;

    public static readonly x FollowSet093;

    public static readonly x FollowSet094;

    public static readonly x FollowSet095;

    public static readonly x FollowSet096;

    public static readonly x FollowSet097;

    public static readonly x FollowSet098;

    public static readonly x FollowSet099;

    public static readonly x FollowSet100;

    public static readonly x FollowSet101;

    public static readonly x FollowSet102;

    public static readonly x FollowSet103;

    public static readonly x FollowSet104;

    public static readonly x FollowSet105;

    public static readonly x FollowSet106;

    public static readonly x FollowSet107;

    public static readonly x FollowSet108;

    public static readonly x FollowSet109;

    public static readonly x FollowSet110;

    public static readonly x FollowSet111;

    public static readonly x FollowSet112;

    public static readonly x FollowSet113;

    public static readonly x FollowSet114;

    public static readonly x FollowSet115;

    public static readonly x FollowSet116;

    public static readonly x FollowSet117;

    public static readonly x FollowSet118;

    public static readonly x FollowSet119;

    public static readonly x FollowSet120;

    public static readonly x FollowSet121;

    public static readonly x FollowSet122;

    public static readonly x FollowSet123;

    public static readonly x FollowSet124;

    public static readonly x FollowSet125;

    public static readonly x FollowSet126;

    public static readonly x FollowSet127;

    public static readonly x FollowSet128;

    public static readonly x FollowSet129;

    public static readonly x FollowSet130;

    public static readonly x FollowSet131;

    public static readonly x FollowSet132;

    public static readonly x FollowSet133;

    public static readonly x FollowSet134;

    public static readonly x FollowSet135;

    public static readonly x FollowSet136;

    public static readonly x FollowSet137;

    public static readonly x FollowSet138;

    public static readonly x FollowSet139;

    public static readonly x FollowSet140;

    public static readonly x FollowSet141;

    public static readonly x FollowSet142;

    public static readonly x FollowSet143;

    public static readonly x FollowSet144;

    public static readonly x FollowSet145;

    public static readonly x FollowSet146;

    public static readonly x FollowSet147;

    public static readonly x FollowSet148;

    public static readonly x FollowSet149;

    public static readonly x FollowSet150;

    public static readonly x FollowSet151;

    public static readonly x FollowSet152;

    public static readonly x FollowSet153;

    public static readonly x FollowSet154;

    public static readonly x FollowSet155;

    public static readonly x FollowSet156;

    public static readonly x FollowSet157;

    public static readonly x FollowSet158;

    public static readonly x FollowSet159;

    public static readonly x FollowSet160;

    public static readonly x FollowSet161;

    public static readonly x FollowSet162;

    public static readonly x FollowSet163;

    public static readonly x FollowSet164;

    public static readonly x FollowSet165;

    public static readonly x FollowSet166;

    public static readonly x FollowSet167;

    public static readonly x FollowSet168;

    public static readonly x FollowSet169;

    public static readonly x FollowSet170;

    public static readonly x FollowSet171;

    public static readonly x FollowSet172;

    public static readonly x FollowSet173;

    public static readonly x FollowSet174;

    public static readonly x FollowSet175;

    public static readonly x FollowSet176;

    public static readonly x FollowSet177;

    public static readonly x FollowSet178;

    public static readonly x FollowSet179;

    public static readonly x FollowSet180;

    public static readonly x FollowSet181;

    public static readonly x FollowSet182;

    public static readonly x FollowSet183;

    public static readonly x FollowSet184;

    public static readonly x FollowSet185;

    public static readonly x FollowSet186;

    public static readonly x FollowSet187;

    public static readonly x FollowSet188;

    public static readonly x FollowSet189;

    public static readonly x FollowSet190;

    public static readonly x FollowSet191;

    public static readonly x FollowSet192;

    public static readonly x FollowSet193;

    public static readonly x FollowSet194;

    public static readonly x FollowSet195;

    public static readonly x FollowSet196;

    public static readonly x FollowSet197;

    public static readonly x FollowSet198;

    public static readonly x FollowSet199;

    public static readonly x FollowSet200;

    public static readonly x FollowSet201;

    public static readonly x FollowSet202;

    public static readonly x FollowSet203;

    public static readonly x FollowSet204;

    public static readonly x FollowSet205;

    public static readonly x FollowSet206;

    public static readonly x FollowSet207;

    public static readonly x FollowSet208;

    public static readonly x FollowSet209;

    public static readonly x FollowSet210;

    public static readonly x FollowSet211;

    public static readonly x FollowSet212;

    public static readonly x FollowSet213;

    public static readonly x FollowSet214;

    public static readonly x FollowSet215;

    public static readonly x FollowSet216;

    public static readonly x FollowSet217;

    public static readonly x FollowSet218;

    public static readonly x FollowSet219;

    public static readonly x FollowSet220;

    public static readonly x FollowSet221;

    public static readonly x FollowSet222;

    public static readonly x FollowSet223;

    public static readonly x FollowSet224;

    public static readonly x FollowSet225;

    public static readonly x FollowSet226;

    public static readonly x FollowSet227;

    public static readonly x FollowSet228;

    public static readonly x FollowSet229;

    public static readonly x FollowSet230;

    public static readonly x FollowSet231;

    public static readonly x FollowSet232;

    public static readonly x FollowSet233;

    public static readonly x FollowSet234;

    public static readonly x FollowSet235;

    public static readonly x FollowSet236;

    public static readonly x FollowSet237;

    public static readonly x FollowSet238;

    public static readonly x FollowSet239;

    public static readonly x FollowSet240;

    public static readonly x FollowSet241;

    public static readonly x FollowSet242;

    public static readonly x FollowSet243;

    public static readonly x FollowSet244;

    /// <summary>
    /// For a partial class, C# leaves unspecified the order in which its parts run their static
    /// field initializers, though initializers within one part run from top to bottom. An
    /// initializer that reads another static field should therefore not rely on a field declared in
    /// another part being set first.
    /// </summary>
    public static readonly x FollowSet245;

    public static readonly x FollowSet246;

    public static readonly x FollowSet247;

    public static readonly x FollowSet248;

    public static readonly x FollowSet249;

    public static readonly x FollowSet250;

    public static readonly x FollowSet251;

    public static readonly x FollowSet252;

    public static readonly x FollowSet253;

    public static readonly x FollowSet254;

    public static readonly x FollowSet255;

    public static readonly x FollowSet256;

    public static readonly x FollowSet257;

    public static readonly x FollowSet258;

    public static readonly x FollowSet259;

    public static readonly x FollowSet260;

    public static readonly x FollowSet261;

    public static readonly x FollowSet262;

    public static readonly x FollowSet263;

    public static readonly x FollowSet264;

    public static readonly x FollowSet265;

    public static readonly x FollowSet266;

    public static readonly x FollowSet267;

    public static readonly x FollowSet268;

    public static readonly x FollowSet269;

    public static readonly x FollowSet270;

    public static readonly x FollowSet271;

    public static readonly x FollowSet272;

    public static readonly x FollowSet273;

    public static readonly x FollowSet274;

    public static readonly x FollowSet275;

    public static readonly x FollowSet276;

    public static readonly x FollowSet277;

    public static readonly x FollowSet278;

    public static readonly x FollowSet279;

    public static readonly x FollowSet280;

    public static readonly x FollowSet281;

    public static readonly x FollowSet282;

    public static readonly x FollowSet283;

    public static readonly x FollowSet284;

    public static readonly x FollowSet285;

    public static readonly x FollowSet286;

    public static readonly x FollowSet287;

    public static readonly x FollowSet288;

    public static readonly x FollowSet289;

    public static readonly x FollowSet290;

    public static readonly x FollowSet291;

    public static readonly x FollowSet292;

    public static readonly x FollowSet293;

    public static readonly x FollowSet294;

    public static readonly x FollowSet295;

    public static readonly x FollowSet296;

    public static readonly x FollowSet297;

    public static readonly x FollowSet298;

    public static readonly x FollowSet299;

    public static readonly x FollowSet300;

    public static readonly x FollowSet301;

    public static readonly x FollowSet302;

    public static readonly x FollowSet303;

    public static readonly x FollowSet304;

    public static readonly x FollowSet305;

    public static readonly x FollowSet306;

    public static readonly x FollowSet307;

    public static readonly x FollowSet308;

    public static readonly x FollowSet309;

    public static readonly x FollowSet310;

    public static readonly x FollowSet311;

    public static readonly x FollowSet312;

    public static readonly x FollowSet313;

    public static readonly x FollowSet314;

    public static readonly x FollowSet315;

    public static readonly x FollowSet316;

    public static readonly x FollowSet317;

    public static readonly x FollowSet318;

    public static readonly x FollowSet319;

    public static readonly x FollowSet320;

    public static readonly x FollowSet321;

    public static readonly x FollowSet322;

    public static readonly x FollowSet323;

    public static readonly x FollowSet324;

    public static readonly x FollowSet325;

    public static readonly x FollowSet326;

    public static readonly x FollowSet327;

    public static readonly x FollowSet328;

    public static readonly x FollowSet329;

    public static readonly x FollowSet330;

    public static readonly x FollowSet331;

    public static readonly x FollowSet332;

    public static readonly x FollowSet333;

    public static readonly x FollowSet334;

    public static readonly x FollowSet335;

    public static readonly x FollowSet336;

    public static readonly x FollowSet337;

    public static readonly x FollowSet338;

    public static readonly x FollowSet339;

    public static readonly x FollowSet340;

    public static readonly x FollowSet341;

    public static readonly x FollowSet342;

    public static readonly x FollowSet343;

    public static readonly x FollowSet344;

    public static readonly x FollowSet345;

    public static readonly x FollowSet346;

    public static readonly x FollowSet347;

    public static readonly x FollowSet348;

    public static readonly x FollowSet349;

    public static readonly x FollowSet350;

    public static readonly x FollowSet351;

    public static readonly x FollowSet352;

    public static readonly x FollowSet353;

    public static readonly x FollowSet354;

    public static readonly x FollowSet355;

    public static readonly x FollowSet356;

    public static readonly x FollowSet357;

    public static readonly x FollowSet358;

    public static readonly x FollowSet359;

    public static readonly x FollowSet360;

    public static readonly x FollowSet361;

    public static readonly x FollowSet362;

    public static readonly x FollowSet363;

    public static readonly x FollowSet364;

    public static readonly x FollowSet365;

    public static readonly x FollowSet366;

    public static readonly x FollowSet367;

    public static readonly x FollowSet368;

    public static readonly x FollowSet369;

    public static readonly x FollowSet370;

    public static readonly x FollowSet371;

    public static readonly x FollowSet372;

    public static readonly x FollowSet373;

    public static readonly x FollowSet374;

    public static readonly x FollowSet375;

    public static readonly x FollowSet376;

    public static readonly x FollowSet377;

    public static readonly x FollowSet378;

    public static readonly x FollowSet379;

    public static readonly x FollowSet380;

    public static readonly x FollowSet381;

    public static readonly x FollowSet382;

    public static readonly x FollowSet383;

    public static readonly x FollowSet384;

    public static readonly x FollowSet385;

    public static readonly x FollowSet386;

    public static readonly x FollowSet387;

    public static readonly x FollowSet388;

    public static readonly x FollowSet389;

    public static readonly x FollowSet390;

    public static readonly x FollowSet391;

    public static readonly x FollowSet392;

    public static readonly x FollowSet393;

    public static readonly x FollowSet394;

    public static readonly x FollowSet395;

    public static readonly x FollowSet396;

    public static readonly x FollowSet397;

    public static readonly x FollowSet398;

    public static readonly x FollowSet399;

    public static readonly x FollowSet400;

    public static readonly x FollowSet401;

    public static readonly x FollowSet402;

    public static readonly x FollowSet403;

    public static readonly x FollowSet404;

    public static readonly x FollowSet405;

    public static readonly x FollowSet406;

    public static readonly x FollowSet407;

    public static readonly x FollowSet408;

    public static readonly x FollowSet409;

    public static readonly x FollowSet410;

    public static readonly x FollowSet411;

    public static readonly x FollowSet412;

    public static readonly x FollowSet413;

    public static readonly x FollowSet414;

    public static readonly x FollowSet415;

    public static readonly x FollowSet416;

    public static readonly x FollowSet417;

    public static readonly x FollowSet418;

    public static readonly x FollowSet419;

    public static readonly x FollowSet420;

    public static readonly x FollowSet421;

    public static readonly x FollowSet422;

    public static readonly x FollowSet423;

    public static readonly x FollowSet424;

    public static readonly x FollowSet425;

    public static readonly x FollowSet426;

    public static readonly x FollowSet427;

    public static readonly x FollowSet428;

    public static readonly x FollowSet429;

    public static readonly x FollowSet430;

    public static readonly x FollowSet431;

    public static readonly x FollowSet432;

    public static readonly x FollowSet433;

    public static readonly x FollowSet434;

    public static readonly x FollowSet435;

    public static readonly x FollowSet436;

    public static readonly x FollowSet437;

    public static readonly x FollowSet438;

    public static readonly x FollowSet439;

    public static readonly x FollowSet440;

    public static readonly x FollowSet441;

    public static readonly x FollowSet442;

    public static readonly x FollowSet443;

    public static readonly x FollowSet444;

    public static readonly x FollowSet445;

    public static readonly x FollowSet446;

    public static readonly x FollowSet447;

    public static readonly x FollowSet448;

    public static readonly x FollowSet449;

    public static readonly x FollowSet450;

    public static readonly x FollowSet451;

    public static readonly x FollowSet452;

    public static readonly x FollowSet453;

    public static readonly x FollowSet454;

    public static readonly x FollowSet455;

    public static readonly x FollowSet456;

    public static readonly x FollowSet457;

    public static readonly x FollowSet458;

    public static readonly x FollowSet459;

    public static readonly x FollowSet460;

    public static readonly x FollowSet461;

    public static readonly x FollowSet462;

    public static readonly x FollowSet463;

    public static readonly x FollowSet464;

    public static readonly x FollowSet465;

    public static readonly x FollowSet466;

    public static readonly x FollowSet467;

    public static readonly x FollowSet468;

    public static readonly x FollowSet469;

    public static readonly x FollowSet470;

    public static readonly x FollowSet471;

    public static readonly x FollowSet472;

    public static readonly x FollowSet473;

    public static readonly x FollowSet474;

    public static readonly x FollowSet475;

    public static readonly x FollowSet476;

    public static readonly x FollowSet477;

    public static readonly x FollowSet478;

    public static readonly x FollowSet479;

    public static readonly x FollowSet480;

    public static readonly x FollowSet481;

    public static readonly x FollowSet482;

    public static readonly x FollowSet483;

    public static readonly x FollowSet484;

    public static readonly x FollowSet485;

    public static readonly x FollowSet486;

    public static readonly x FollowSet487;

    public static readonly x FollowSet488;

    public static readonly x FollowSet489;

    public static readonly x FollowSet490;

    public static readonly x FollowSet491;

    public static readonly x FollowSet492;

    public static readonly x FollowSet493;

    public static readonly x FollowSet494;

    public static readonly x FollowSet495;

    public static readonly x FollowSet496;

    public static readonly x FollowSet497;

    public static readonly x FollowSet498;

    public static readonly x FollowSet499;

    public static readonly x FollowSet500;

    public static readonly x FollowSet501;

    public static readonly x FollowSet502;

    public static readonly x FollowSet503;

    public static readonly x FollowSet504;

    public static readonly x FollowSet505;

    public static readonly x FollowSet506;

    public static readonly x FollowSet507;

    public static readonly x FollowSet508;

    public static readonly x FollowSet509;

    public static readonly x FollowSet510;

    public static readonly x FollowSet511;

    public static readonly x FollowSet512;

    public static readonly x FollowSet513;

    public static readonly x FollowSet514;

    public static readonly x FollowSet515;

    public static readonly x FollowSet516;

    public static readonly x FollowSet517;

    public static readonly x FollowSet518;

    public static readonly x FollowSet519;

    public static readonly x FollowSet520;

    public static readonly x FollowSet521;

    public static readonly x FollowSet522;

    public static readonly x FollowSet523;

    public static readonly x FollowSet524;

    public static readonly x FollowSet525;

    public static readonly x FollowSet526;

    public static readonly x FollowSet527;

    public static readonly x FollowSet528;

    public static readonly x FollowSet529;

    public static readonly x FollowSet530;

    public static readonly x FollowSet531;

    public static readonly x FollowSet532;

    public static readonly x FollowSet533;

    public static readonly x FollowSet534;

    public static readonly x FollowSet535;

    public static readonly x FollowSet536;

    public static readonly x FollowSet537;

    public static readonly x FollowSet538;

    public static readonly x FollowSet539;

    public static readonly x FollowSet540;

    public static readonly x FollowSet541;

    public static readonly x FollowSet542;

    public static readonly x FollowSet543;

    public static readonly x FollowSet544;

    public static readonly x FollowSet545;

    public static readonly x FollowSet546;

    public static readonly x FollowSet547;

    public static readonly x FollowSet548;

    public static readonly x FollowSet549;

    public static readonly x FollowSet550;

    public static readonly x FollowSet551;

    public static readonly x FollowSet552;

    public static readonly x FollowSet553;

    public static readonly x FollowSet554;

    public static readonly x FollowSet555;

    public static readonly x FollowSet556;

    public static readonly x FollowSet557;

    public static readonly x FollowSet558;

    public static readonly x FollowSet559;

    public static readonly x FollowSet560;

    public static readonly x FollowSet561;

    public static readonly x FollowSet562;

    public static readonly x FollowSet563;

    public static readonly x FollowSet564;

    public static readonly x FollowSet565;

    public static readonly x FollowSet566;

    public static readonly x FollowSet567;

    public static readonly x FollowSet568;

    public static readonly x FollowSet569;

    public static readonly x FollowSet570;

    public static readonly x FollowSet571;

    public static readonly x FollowSet572;

    public static readonly x FollowSet573;

    public static readonly x FollowSet574;

    public static readonly x FollowSet575;

    public static readonly x FollowSet576;

    public static readonly x FollowSet577;

    public static readonly x FollowSet578;

    public static readonly x FollowSet579;

    public static readonly x FollowSet580;

    public static readonly x FollowSet581;

    public static readonly x FollowSet582;

    public static readonly x FollowSet583;

    public static readonly x FollowSet584;

    public static readonly x FollowSet585;

    public static readonly x FollowSet586;

    public static readonly x FollowSet587;

    public static readonly x FollowSet588;

    public static readonly x FollowSet589;

    public static readonly x FollowSet590;

    public static readonly x FollowSet591;

    public static readonly x FollowSet592;

    public static readonly x FollowSet593;

    public static readonly x FollowSet594;

    public static readonly x FollowSet595;

    public static readonly x FollowSet596;

    public static readonly x FollowSet597;

    public static readonly x FollowSet598;

    public static readonly x FollowSet599;

    public static readonly x FollowSet600;

    public static readonly x FollowSet601;

    public static readonly x FollowSet602;

    public static readonly x FollowSet603;

    public static readonly x FollowSet604;

    public static readonly x FollowSet605;

    public static readonly x FollowSet606;

    public static readonly x FollowSet607;

    public static readonly x FollowSet608;

    public static readonly x FollowSet609;

    public static readonly x FollowSet610;

    public static readonly x FollowSet611;

    public static readonly x FollowSet612;

    public static readonly x FollowSet613;

    public static readonly x FollowSet614;

    public static readonly x FollowSet615;

    public static readonly x FollowSet616;

    public static readonly x FollowSet617;

    public static readonly x FollowSet618;

    public static readonly x FollowSet619;

    public static readonly x FollowSet620;

    public static readonly x FollowSet621;

    public static readonly x FollowSet622;

    public static readonly x FollowSet623;

    public static readonly x FollowSet624;

    public static readonly x FollowSet625;

    public static readonly x FollowSet626;

    public static readonly x FollowSet627;

    public static readonly x FollowSet628;

    public static readonly x FollowSet629;

    public static readonly x FollowSet630;

    public static readonly x FollowSet631;

    public static readonly x FollowSet632;

    public static readonly x FollowSet633;

    public static readonly x FollowSet634;

    public static readonly x FollowSet635;

    public static readonly x FollowSet636;

    public static readonly x FollowSet637;

    public static readonly x FollowSet638;

    public static readonly x FollowSet639;

    public static readonly x FollowSet640;

    public static readonly x FollowSet641;

    public static readonly x FollowSet642;

    public static readonly x FollowSet643;

    public static readonly x FollowSet644;

    public static readonly x FollowSet645;

    public static readonly x FollowSet646;

    public static readonly x FollowSet647;

    public static readonly x FollowSet648;

    public static readonly x FollowSet649;

    public static readonly x FollowSet650;

    public static readonly x FollowSet651;

    public static readonly x FollowSet652;

    public static readonly x FollowSet653;

    public static readonly x FollowSet654;

    public static readonly x FollowSet655;

    public static readonly x FollowSet656;

    public static readonly x FollowSet657;

    public static readonly x FollowSet658;

    public static readonly x FollowSet659;

    public static readonly x FollowSet660;

    public static readonly x FollowSet661;

    public static readonly x FollowSet662;

    public static readonly x FollowSet663;

    public static readonly x FollowSet664;

    public static readonly x FollowSet665;

    public static readonly x FollowSet666;

    public static readonly x FollowSet667;

    public static readonly x FollowSet668;

    public static readonly x FollowSet669;

    public static readonly x FollowSet670;

    public static readonly x FollowSet671;

    public static readonly x FollowSet672;

    public static readonly x FollowSet673;

    public static readonly x FollowSet674;

    public static readonly x FollowSet675;

    public static readonly x FollowSet676;

    public static readonly x FollowSet677;

    public static readonly x FollowSet678;

    public static readonly x FollowSet679;

    public static readonly x FollowSet680;

    public static readonly x FollowSet681;

    public static readonly x FollowSet682;

    public static readonly x FollowSet683;

    public static readonly x FollowSet684;

    public static readonly x FollowSet685;

    public static readonly x FollowSet686;

    public static readonly x FollowSet687;

    public static readonly x FollowSet688;

    public static readonly x FollowSet689;

    public static readonly x FollowSet690;

    public static readonly x FollowSet691;

    public static readonly x FollowSet692;

    public static readonly x FollowSet693;

    public static readonly x FollowSet694;

    public static readonly x FollowSet695;

    public static readonly x FollowSet696;

    public static readonly x FollowSet697;

    public static readonly x FollowSet698;

    public static readonly x FollowSet699;

    public static readonly x FollowSet700;

    public static readonly x FollowSet701;

    public static readonly x FollowSet702;

    public static readonly x FollowSet703;

    public static readonly x FollowSet704;

    public static readonly x FollowSet705;

    public static readonly x FollowSet706;

    public static readonly x FollowSet707;

    public static readonly x FollowSet708;

    public static readonly x FollowSet709;

    public static readonly x FollowSet710;

    public static readonly x FollowSet711;

    public static readonly x FollowSet712;

    public static readonly x FollowSet713;

    public static readonly x FollowSet714;

    public static readonly x FollowSet715;

    public static readonly x FollowSet716;

    public static readonly x FollowSet717;

    public static readonly x FollowSet718;

    public static readonly x FollowSet719;

    public static readonly x FollowSet720;

    public static readonly x FollowSet721;

    public static readonly x FollowSet722;

    public static readonly x FollowSet723;

    public static readonly x FollowSet724;

    public static readonly x FollowSet725;

    public static readonly x FollowSet726;

    public static readonly x FollowSet727;

    public static readonly x FollowSet728;

    public static readonly x FollowSet729;

    public static readonly x FollowSet730;

    public static readonly x FollowSet731;

    public static readonly x FollowSet732;

    public static readonly x FollowSet733;

    public static readonly x FollowSet734;

    public static readonly x FollowSet735;

    public static readonly x FollowSet736;

    public static readonly x FollowSet737;

    public static readonly x FollowSet738;

    public static readonly x FollowSet739;

    public static readonly x FollowSet740;

    public static readonly x FollowSet741;

    public static readonly x FollowSet742;

    public static readonly x FollowSet743;

    public static readonly x FollowSet744;

    public static readonly x FollowSet745;

    public static readonly x FollowSet746;

    public static readonly x FollowSet747;

    public static readonly x FollowSet748;

    public static readonly x FollowSet749;

    public static readonly x FollowSet750;

    public static readonly x FollowSet751;

    public static readonly x FollowSet752;

    public static readonly x FollowSet753;

    public static readonly x FollowSet754;

    public static readonly x FollowSet755;

    public static readonly x FollowSet756;

    public static readonly x FollowSet757;

    public static readonly x FollowSet758;

    public static readonly x FollowSet759;

    public static readonly x FollowSet760;

    public static readonly x FollowSet761;

    public static readonly x FollowSet762;

    public static readonly x FollowSet763;

    public static readonly x FollowSet764;

    public static readonly x FollowSet765;

    public static readonly x FollowSet766;

    public static readonly x FollowSet767;

    public static readonly x FollowSet768;

    public static readonly x FollowSet769;

    public static readonly x FollowSet770;

    public static readonly x FollowSet771;

    public static readonly x FollowSet772;

    public static readonly x FollowSet773;

    public static readonly x FollowSet774;

    public static readonly x FollowSet775;

    public static readonly x FollowSet776;

    public static readonly x FollowSet777;

    public static readonly x FollowSet778;

    public static readonly x FollowSet779;

    public static readonly x FollowSet780;

    public static readonly x FollowSet781;

    public static readonly x FollowSet782;

    public static readonly x FollowSet783;

    public static readonly x FollowSet784;

    public static readonly x FollowSet785;

    public static readonly x FollowSet786;

    public static readonly x FollowSet787;

    public static readonly x FollowSet788;

    public static readonly x FollowSet789;

    public static readonly x FollowSet790;

    public static readonly x FollowSet791;

    /// <summary>
    /// The last of the 792 fields, numbered 001 through 792 with no gaps. The three-digit padding
    /// keeps alphabetical order equal to numeric order only up to 999, so a field numbered 1000
    /// would sort between FollowSet100 and FollowSet101.
    /// </summary>
    public static readonly x FollowSet792;
}
