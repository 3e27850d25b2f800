/// <summary>
/// Defines named integer codes and string keys as compile-time constants; there are no methods and
/// no state beyond these values. ResultCodes builds most of its integers as a block base plus a
/// small offset, so Code1200Internal + 64 yields 1264. Its lowest run is written as plain literals
/// from -1 to 88. ToolNames, FormatNames and DiagramNames hold string constants whose text repeats
/// their identifiers or drops a Name suffix. Because every member is const, each value is fixed at
/// compile time and can appear in switch case labels, attribute arguments and other constant
/// expressions.
/// </summary>
internal static class ResultCodes {
    /// <summary>
    /// CodeMinus1 is the only negative value in the class, so it can never equal a base-plus-offset
    /// code (all of those are 200 or more) or any of the positive literals that follow.
    /// </summary>
    public const int CodeMinus1 = -1;
    /// <summary>
    /// From here up to Code88 every value is a plain literal with no shared base, and each name's
    /// digits equal its value, so Code7 is 7 and Code88 is 88. The run is contiguous from 1 to 88
    /// with no gaps or repeats.
    /// </summary>
    public const int Code1 = 1;
    public const int Code2 = 2;
    public const int Code3 = 3;
    public const int Code4 = 4;
    public const int Code5 = 5;
    public const int Code6 = 6;
    public const int Code7 = 7;
    public const int Code8 = 8;
    public const int Code9 = 9;

    /// <summary>
    /// Blank lines between declarations have no effect on values; the run still advances by exactly
    /// one from Code9 to Code30.
    /// </summary>
    public const int Code10 = 10;

    public const int Code11 = 11;

    public const int Code12 = 12;

    public const int Code13 = 13;

    public const int Code14 = 14;

    public const int Code15 = 15;

    public const int Code16 = 16;

    public const int Code17 = 17;

    public const int Code18 = 18;

    public const int Code19 = 19;

    public const int Code20 = 20;

    public const int Code21 = 21;

    public const int Code22 = 22;

    public const int Code23 = 23;

    public const int Code24 = 24;

    public const int Code25 = 25;

    public const int Code26 = 26;

    public const int Code27 = 27;

    public const int Code28 = 28;

    public const int Code29 = 29;

    public const int Code30 = 30;
    public const int Code31 = 31;
    public const int Code32 = 32;
    public const int Code33 = 33;
    public const int Code34 = 34;
    public const int Code35 = 35;
    public const int Code36 = 36;
    public const int Code37 = 37;
    public const int Code38 = 38;
    public const int Code39 = 39;
    public const int Code40 = 40;
    public const int Code41 = 41;
    public const int Code42 = 42;
    public const int Code43 = 43;
    public const int Code44 = 44;
    public const int Code45 = 45;
    public const int Code46 = 46;
    public const int Code47 = 47;
    public const int Code48 = 48;
    public const int Code49 = 49;
    public const int Code50 = 50;
    public const int Code51 = 51;
    public const int Code52 = 52;
    public const int Code53 = 53;
    public const int Code54 = 54;
    public const int Code55 = 55;
    public const int Code56 = 56;
    public const int Code57 = 57;
    public const int Code58 = 58;
    public const int Code59 = 59;
    public const int Code60 = 60;
    public const int Code61 = 61;
    public const int Code62 = 62;
    public const int Code63 = 63;
    public const int Code64 = 64;
    public const int Code65 = 65;
    public const int Code66 = 66;
    public const int Code67 = 67;
    public const int Code68 = 68;
    public const int Code69 = 69;
    public const int Code70 = 70;
    public const int Code71 = 71;
    public const int Code72 = 72;
    public const int Code73 = 73;
    public const int Code74 = 74;
    public const int Code75 = 75;
    public const int Code76 = 76;
    public const int Code77 = 77;
    public const int Code78 = 78;
    public const int Code79 = 79;
    public const int Code80 = 80;
    public const int Code81 = 81;
    public const int Code82 = 82;
    public const int Code83 = 83;
    public const int Code84 = 84;
    public const int Code85 = 85;
    public const int Code86 = 86;
    public const int Code87 = 87;
    /// <summary>
    /// Code88 is the largest literal in the run, and no constant in the class takes a value from 89
    /// through 199, because the next block starts at the ActionGroup base, 200.
    /// </summary>
    public const int Code88 = 88;

    /// <summary>
    /// RootGroup is private, so only this class can add offsets to it; code elsewhere sees only the
    /// sums, such as Code402 as 402. Changing this base would shift Code400 through Code402
    /// together.
    /// </summary>
    private const int RootGroup = 400;

    /// <summary>
    /// Offset 0 makes the first member of a block equal to the base itself: 400 + 0 = 400.
    /// </summary>
    public const int Code400 = RootGroup + 0;

    public const int Code401 = RootGroup + 1;

    public const int Code402 = RootGroup + 2;

    /// <summary>
    /// ActionGroup holds a smaller base, 200, than RootGroup above it. C# resolves constant
    /// references by name rather than by textual order, so the order of these declarations does not
    /// affect any value.
    /// </summary>
    private const int ActionGroup = 200;

    public const int Code200 = ActionGroup + 0;

    public const int Code201 = ActionGroup + 1;

    public const int Code202 = ActionGroup + 2;

    public const int Code203 = ActionGroup + 3;

    public const int Code204 = ActionGroup + 4;

    public const int Code205 = ActionGroup + 5;

    public const int Code206 = ActionGroup + 6;

    public const int Code207 = ActionGroup + 7;

    public const int Code208 = ActionGroup + 8;

    public const int Code209 = ActionGroup + 9;

    public const int Code210 = ActionGroup + 10;

    public const int Code211 = ActionGroup + 11;

    public const int Code212 = ActionGroup + 12;

    public const int Code213 = ActionGroup + 13;

    public const int Code214 = ActionGroup + 14;

    public const int Code215 = ActionGroup + 15;

    public const int Code216 = ActionGroup + 16;

    public const int Code217 = ActionGroup + 17;

    public const int Code218 = ActionGroup + 18;

    public const int Code219 = ActionGroup + 19;

    /// <summary>
    /// Code220 = 200 + 20 is the highest offset taken from ActionGroup, which leaves 221 through
    /// 399 free before RootGroup's block at 400.
    /// </summary>
    public const int Code220 = ActionGroup + 20;

    /// <summary>
    /// These bases are marked internal while the codes built on them are public, but inside an
    /// internal class both are reachable from exactly the same places: anything in the same
    /// assembly. The bases step by 100 from 1000 to 1800, so their blocks stay apart as long as no
    /// offset reaches 100.
    /// </summary>
    internal const int Code1000Internal = 1000;
    internal const int Code1100Internal = 1100;
    internal const int Code1200Internal = 1200;
    internal const int Code1300Internal = 1300;
    internal const int Code1400Internal = 1400;
    internal const int Code1500Internal = 1500;
    internal const int Code1600Internal = 1600;
    internal const int Code1700Internal = 1700;
    internal const int Code1800Internal = 1800;
    /// <summary>
    /// No base is defined at 1900; the 2000 and 2100 bases keep the same 100-wide spacing.
    /// </summary>
    internal const int Code2000Internal = 2000;
    internal const int Code2100Internal = 2100;

    /// <summary>
    /// There is no internal base from 2200 through 2500; ExtraGroup, declared further down,
    /// supplies 2500 as a private base instead.
    /// </summary>
    internal const int Code2600Internal = 2600;
    internal const int Code2700Internal = 2700;
    internal const int Code2800Internal = 2800;
    /// <summary>
    /// The 3300 and 3400 bases are only 100 apart. The 3300 block uses offsets up to 62, so its
    /// highest code, 3362, still ends below 3400.
    /// </summary>
    internal const int Code3300Internal = 3300;
    internal const int Code3400Internal = 3400;

    /// <summary>
    /// Code50000Internal stands far above every other base, and its block reaches only 50016.
    /// </summary>
    internal const int Code50000Internal = 50000;

    /// <summary>
    /// Each public code below is its block base plus an offset, and the name records the sum, so
    /// Code1005 is 1000 + 5 = 1005. Keeping name and sum in step lets a reader get the value
    /// straight from the name.
    /// </summary>
    public const int Code1000 = Code1000Internal + 0;

    public const int Code1001 = Code1000Internal + 1;

    public const int Code1002 = Code1000Internal + 2;
    public const int Code1003 = Code1000Internal + 3;
    public const int Code1004 = Code1000Internal + 4;
    public const int Code1005 = Code1000Internal + 5;
    public const int Code1006 = Code1000Internal + 6;
    public const int Code1007 = Code1000Internal + 7;
    public const int Code1008 = Code1000Internal + 8;
    public const int Code1009 = Code1000Internal + 9;
    public const int Code1010 = Code1000Internal + 10;
    public const int Code1011 = Code1000Internal + 11;
    public const int Code1012 = Code1000Internal + 12;
    public const int Code1013 = Code1000Internal + 13;
    public const int Code1014 = Code1000Internal + 14;
    public const int Code1015 = Code1000Internal + 15;
    public const int Code1016 = Code1000Internal + 16;
    public const int Code1017 = Code1000Internal + 17;
    public const int Code1018 = Code1000Internal + 18;
    public const int Code1019 = Code1000Internal + 19;
    public const int Code1020 = Code1000Internal + 20;
    public const int Code1021 = Code1000Internal + 21;
    /// <summary>
    /// After Code1021 this run jumps to 1025. Code1022, Code1023 and Code1024 are declared further
    /// down, beside the private group bases, and no constant in the class equals 1027 or 1028.
    /// </summary>
    public const int Code1025 = Code1000Internal + 25;
    public const int Code1026 = Code1000Internal + 26;
    public const int Code1029 = Code1000Internal + 29;
    public const int Code1030 = Code1000Internal + 30;
    public const int Code1031 = Code1000Internal + 31;
    /// <summary>
    /// Code1032 = 1000 + 32 is the top of the 1000 block, well below the 1100 base, so the two
    /// blocks cannot meet.
    /// </summary>
    public const int Code1032 = Code1000Internal + 32;

    /// <summary>
    /// The 1100 block holds only four codes: 1100, 1101, 1105 and 1106. No constant takes 1102
    /// through 1104.
    /// </summary>
    public const int Code1100 = Code1100Internal + 0;

    public const int Code1101 = Code1100Internal + 1;

    public const int Code1105 = Code1100Internal + 5;
    public const int Code1106 = Code1100Internal + 6;

    /// <summary>
    /// The 1200 block is the longest contiguous run on a 100-wide base, covering offsets 0 through
    /// 64 with none skipped.
    /// </summary>
    public const int Code1200 = Code1200Internal + 0;

    public const int Code1201 = Code1200Internal + 1;

    public const int Code1202 = Code1200Internal + 2;

    public const int Code1203 = Code1200Internal + 3;

    public const int Code1204 = Code1200Internal + 4;

    public const int Code1205 = Code1200Internal + 5;

    public const int Code1206 = Code1200Internal + 6;

    /// <summary>
    /// Code1206Alt adds the same offset as Code1206, so both equal 1206. Any equality test treats
    /// them as one value, and a switch that lists both as case labels does not compile, because C#
    /// rejects duplicate case values.
    /// </summary>
    public const int Code1206Alt = Code1200Internal + 6;

    public const int Code1207 = Code1200Internal + 7;

    public const int Code1208 = Code1200Internal + 8;

    public const int Code1209 = Code1200Internal + 9;

    public const int Code1210 = Code1200Internal + 10;

    public const int Code1211 = Code1200Internal + 11;

    public const int Code1212 = Code1200Internal + 12;

    public const int Code1213 = Code1200Internal + 13;

    public const int Code1214 = Code1200Internal + 14;

    public const int Code1215 = Code1200Internal + 15;

    public const int Code1216 = Code1200Internal + 16;

    public const int Code1217 = Code1200Internal + 17;
    public const int Code1218 = Code1200Internal + 18;

    public const int Code1219 = Code1200Internal + 19;

    public const int Code1220 = Code1200Internal + 20;

    public const int Code1221 = Code1200Internal + 21;

    public const int Code1222 = Code1200Internal + 22;

    public const int Code1223 = Code1200Internal + 23;

    public const int Code1224 = Code1200Internal + 24;

    public const int Code1225 = Code1200Internal + 25;

    public const int Code1226 = Code1200Internal + 26;

    public const int Code1227 = Code1200Internal + 27;

    public const int Code1228 = Code1200Internal + 28;

    public const int Code1229 = Code1200Internal + 29;

    public const int Code1230 = Code1200Internal + 30;

    public const int Code1231 = Code1200Internal + 31;

    public const int Code1232 = Code1200Internal + 32;

    public const int Code1233 = Code1200Internal + 33;

    public const int Code1234 = Code1200Internal + 34;

    public const int Code1235 = Code1200Internal + 35;

    public const int Code1236 = Code1200Internal + 36;

    public const int Code1237 = Code1200Internal + 37;

    public const int Code1238 = Code1200Internal + 38;

    public const int Code1239 = Code1200Internal + 39;

    public const int Code1240 = Code1200Internal + 40;

    public const int Code1241 = Code1200Internal + 41;

    public const int Code1242 = Code1200Internal + 42;

    public const int Code1243 = Code1200Internal + 43;

    public const int Code1244 = Code1200Internal + 44;

    public const int Code1245 = Code1200Internal + 45;

    public const int Code1246 = Code1200Internal + 46;

    public const int Code1247 = Code1200Internal + 47;

    public const int Code1248 = Code1200Internal + 48;

    public const int Code1249 = Code1200Internal + 49;

    public const int Code1250 = Code1200Internal + 50;

    public const int Code1251 = Code1200Internal + 51;
    public const int Code1252 = Code1200Internal + 52;
    public const int Code1253 = Code1200Internal + 53;
    public const int Code1254 = Code1200Internal + 54;
    public const int Code1255 = Code1200Internal + 55;
    public const int Code1256 = Code1200Internal + 56;
    public const int Code1257 = Code1200Internal + 57;
    public const int Code1258 = Code1200Internal + 58;
    public const int Code1259 = Code1200Internal + 59;
    public const int Code1260 = Code1200Internal + 60;
    public const int Code1261 = Code1200Internal + 61;
    public const int Code1262 = Code1200Internal + 62;
    public const int Code1263 = Code1200Internal + 63;
    /// <summary>
    /// Code1264 = 1200 + 64 ends the block 36 short of Code1300Internal; an offset of 100 or more
    /// here would land inside the 1300 block.
    /// </summary>
    public const int Code1264 = Code1200Internal + 64;
    /// <summary>
    /// The 3300 block sits between the 1200 and 1500 blocks in the source, so from here on the
    /// textual order does not follow numeric order. Find a code by its number rather than by its
    /// position.
    /// </summary>
    public const int Code3300 = Code3300Internal + 0;
    public const int Code3301 = Code3300Internal + 1;
    public const int Code3302 = Code3300Internal + 2;
    public const int Code3303 = Code3300Internal + 3;
    public const int Code3304 = Code3300Internal + 4;
    public const int Code3305 = Code3300Internal + 5;
    public const int Code3306 = Code3300Internal + 6;
    public const int Code3307 = Code3300Internal + 7;
    public const int Code3308 = Code3300Internal + 8;
    public const int Code3309 = Code3300Internal + 9;
    public const int Code3310 = Code3300Internal + 10;
    public const int Code3311 = Code3300Internal + 11;
    public const int Code3312 = Code3300Internal + 12;
    public const int Code3313 = Code3300Internal + 13;
    public const int Code3314 = Code3300Internal + 14;
    public const int Code3315 = Code3300Internal + 15;
    public const int Code3316 = Code3300Internal + 16;
    public const int Code3317 = Code3300Internal + 17;
    public const int Code3318 = Code3300Internal + 18;
    public const int Code3319 = Code3300Internal + 19;
    public const int Code3320 = Code3300Internal + 20;
    public const int Code3321 = Code3300Internal + 21;
    public const int Code3322 = Code3300Internal + 22;
    public const int Code3323 = Code3300Internal + 23;
    public const int Code3324 = Code3300Internal + 24;
    public const int Code3325 = Code3300Internal + 25;
    public const int Code3326 = Code3300Internal + 26;
    public const int Code3327 = Code3300Internal + 27;
    public const int Code3328 = Code3300Internal + 28;
    public const int Code3329 = Code3300Internal + 29;
    public const int Code3330 = Code3300Internal + 30;
    public const int Code3331 = Code3300Internal + 31;
    public const int Code3332 = Code3300Internal + 32;
    public const int Code3333 = Code3300Internal + 33;
    public const int Code3334 = Code3300Internal + 34;
    public const int Code3335 = Code3300Internal + 35;
    public const int Code3336 = Code3300Internal + 36;
    public const int Code3337 = Code3300Internal + 37;
    public const int Code3338 = Code3300Internal + 38;
    public const int Code3339 = Code3300Internal + 39;
    public const int Code3340 = Code3300Internal + 40;
    public const int Code3341 = Code3300Internal + 41;
    public const int Code3342 = Code3300Internal + 42;
    public const int Code3343 = Code3300Internal + 43;
    public const int Code3344 = Code3300Internal + 44;
    public const int Code3345 = Code3300Internal + 45;
    public const int Code3346 = Code3300Internal + 46;
    public const int Code3347 = Code3300Internal + 47;
    public const int Code3348 = Code3300Internal + 48;
    public const int Code3349 = Code3300Internal + 49;
    public const int Code3350 = Code3300Internal + 50;
    public const int Code3351 = Code3300Internal + 51;
    public const int Code3352 = Code3300Internal + 52;
    public const int Code3353 = Code3300Internal + 53;
    public const int Code3354 = Code3300Internal + 54;
    public const int Code3355 = Code3300Internal + 55;
    public const int Code3356 = Code3300Internal + 56;
    public const int Code3357 = Code3300Internal + 57;
    public const int Code3358 = Code3300Internal + 58;
    public const int Code3359 = Code3300Internal + 59;
    public const int Code3360 = Code3300Internal + 60;
    public const int Code3361 = Code3300Internal + 61;
    /// <summary>
    /// Code3362 = 3300 + 62 is the last code of this block, and the run from 3300 through 3362 has
    /// no gaps.
    /// </summary>
    public const int Code3362 = Code3300Internal + 62;
    /// <summary>
    /// Only offsets 0 through 3 are taken from the 3400 base, giving 3400 to 3403.
    /// </summary>
    public const int Code3400 = Code3400Internal + 0;
    public const int Code3401 = Code3400Internal + 1;
    public const int Code3402 = Code3400Internal + 2;
    public const int Code3403 = Code3400Internal + 3;
    /// <summary>
    /// The 1500 block runs without gaps from 1500 to 1513.
    /// </summary>
    public const int Code1500 = Code1500Internal + 0;
    public const int Code1501 = Code1500Internal + 1;
    public const int Code1502 = Code1500Internal + 2;
    public const int Code1503 = Code1500Internal + 3;
    public const int Code1504 = Code1500Internal + 4;
    public const int Code1505 = Code1500Internal + 5;
    public const int Code1506 = Code1500Internal + 6;
    public const int Code1507 = Code1500Internal + 7;
    public const int Code1508 = Code1500Internal + 8;
    public const int Code1509 = Code1500Internal + 9;
    public const int Code1510 = Code1500Internal + 10;
    public const int Code1511 = Code1500Internal + 11;
    public const int Code1512 = Code1500Internal + 12;
    public const int Code1513 = Code1500Internal + 13;
    /// <summary>
    /// The 1300 block follows the 1500 block in the source but holds lower numbers, 1300 through
    /// 1353, with every offset from 0 to 53 present.
    /// </summary>
    public const int Code1300 = Code1300Internal + 0;
    public const int Code1301 = Code1300Internal + 1;
    public const int Code1302 = Code1300Internal + 2;
    public const int Code1303 = Code1300Internal + 3;
    public const int Code1304 = Code1300Internal + 4;
    public const int Code1305 = Code1300Internal + 5;
    public const int Code1306 = Code1300Internal + 6;
    public const int Code1307 = Code1300Internal + 7;
    public const int Code1308 = Code1300Internal + 8;
    public const int Code1309 = Code1300Internal + 9;
    public const int Code1310 = Code1300Internal + 10;
    public const int Code1311 = Code1300Internal + 11;
    public const int Code1312 = Code1300Internal + 12;
    public const int Code1313 = Code1300Internal + 13;
    public const int Code1314 = Code1300Internal + 14;
    public const int Code1315 = Code1300Internal + 15;
    public const int Code1316 = Code1300Internal + 16;
    public const int Code1317 = Code1300Internal + 17;
    public const int Code1318 = Code1300Internal + 18;
    public const int Code1319 = Code1300Internal + 19;
    public const int Code1320 = Code1300Internal + 20;
    public const int Code1321 = Code1300Internal + 21;
    public const int Code1322 = Code1300Internal + 22;
    public const int Code1323 = Code1300Internal + 23;
    public const int Code1324 = Code1300Internal + 24;
    public const int Code1325 = Code1300Internal + 25;
    public const int Code1326 = Code1300Internal + 26;
    public const int Code1327 = Code1300Internal + 27;
    public const int Code1328 = Code1300Internal + 28;
    public const int Code1329 = Code1300Internal + 29;
    public const int Code1330 = Code1300Internal + 30;
    public const int Code1331 = Code1300Internal + 31;
    public const int Code1332 = Code1300Internal + 32;
    public const int Code1333 = Code1300Internal + 33;
    public const int Code1334 = Code1300Internal + 34;
    public const int Code1335 = Code1300Internal + 35;
    public const int Code1336 = Code1300Internal + 36;
    public const int Code1337 = Code1300Internal + 37;
    public const int Code1338 = Code1300Internal + 38;
    public const int Code1339 = Code1300Internal + 39;
    public const int Code1340 = Code1300Internal + 40;
    public const int Code1341 = Code1300Internal + 41;
    public const int Code1342 = Code1300Internal + 42;
    public const int Code1343 = Code1300Internal + 43;
    public const int Code1344 = Code1300Internal + 44;
    public const int Code1345 = Code1300Internal + 45;
    public const int Code1346 = Code1300Internal + 46;
    public const int Code1347 = Code1300Internal + 47;
    public const int Code1348 = Code1300Internal + 48;
    public const int Code1349 = Code1300Internal + 49;
    public const int Code1350 = Code1300Internal + 50;
    public const int Code1351 = Code1300Internal + 51;
    public const int Code1352 = Code1300Internal + 52;
    public const int Code1353 = Code1300Internal + 53;
    /// <summary>
    /// Code2600 is the only code built on Code2600Internal; offset 0 makes it equal to the base,
    /// 2600.
    /// </summary>
    public const int Code2600 = Code2600Internal + 0;
    /// <summary>
    /// The 1600 block covers 1600 through 1618 without gaps.
    /// </summary>
    public const int Code1600 = Code1600Internal + 0;
    public const int Code1601 = Code1600Internal + 1;
    public const int Code1602 = Code1600Internal + 2;
    public const int Code1603 = Code1600Internal + 3;
    public const int Code1604 = Code1600Internal + 4;
    public const int Code1605 = Code1600Internal + 5;
    public const int Code1606 = Code1600Internal + 6;
    public const int Code1607 = Code1600Internal + 7;
    public const int Code1608 = Code1600Internal + 8;
    public const int Code1609 = Code1600Internal + 9;
    public const int Code1610 = Code1600Internal + 10;
    public const int Code1611 = Code1600Internal + 11;
    public const int Code1612 = Code1600Internal + 12;
    public const int Code1613 = Code1600Internal + 13;
    public const int Code1614 = Code1600Internal + 14;
    public const int Code1615 = Code1600Internal + 15;
    public const int Code1616 = Code1600Internal + 16;
    public const int Code1617 = Code1600Internal + 17;
    public const int Code1618 = Code1600Internal + 18;
    /// <summary>
    /// The 1800 block, 1800 through 1806, is declared ahead of the 1700 block; the values do not
    /// depend on that order.
    /// </summary>
    public const int Code1800 = Code1800Internal + 0;
    public const int Code1801 = Code1800Internal + 1;
    public const int Code1802 = Code1800Internal + 2;
    public const int Code1803 = Code1800Internal + 3;
    public const int Code1804 = Code1800Internal + 4;
    public const int Code1805 = Code1800Internal + 5;
    public const int Code1806 = Code1800Internal + 6;
    /// <summary>
    /// The 1700 block uses offsets 0 through 6, the same span as the 1800 block before it.
    /// </summary>
    public const int Code1700 = Code1700Internal + 0;
    public const int Code1701 = Code1700Internal + 1;
    public const int Code1702 = Code1700Internal + 2;
    public const int Code1703 = Code1700Internal + 3;
    public const int Code1704 = Code1700Internal + 4;
    public const int Code1705 = Code1700Internal + 5;
    public const int Code1706 = Code1700Internal + 6;
    /// <summary>
    /// The 1400 block runs from 1400 through 1420, with every offset from 0 to 20 present.
    /// </summary>
    public const int Code1400 = Code1400Internal + 0;
    public const int Code1401 = Code1400Internal + 1;
    public const int Code1402 = Code1400Internal + 2;
    public const int Code1403 = Code1400Internal + 3;
    public const int Code1404 = Code1400Internal + 4;
    public const int Code1405 = Code1400Internal + 5;
    public const int Code1406 = Code1400Internal + 6;
    public const int Code1407 = Code1400Internal + 7;
    public const int Code1408 = Code1400Internal + 8;
    public const int Code1409 = Code1400Internal + 9;
    public const int Code1410 = Code1400Internal + 10;
    public const int Code1411 = Code1400Internal + 11;
    public const int Code1412 = Code1400Internal + 12;
    public const int Code1413 = Code1400Internal + 13;
    public const int Code1414 = Code1400Internal + 14;
    public const int Code1415 = Code1400Internal + 15;
    public const int Code1416 = Code1400Internal + 16;
    public const int Code1417 = Code1400Internal + 17;
    public const int Code1418 = Code1400Internal + 18;
    public const int Code1419 = Code1400Internal + 19;
    public const int Code1420 = Code1400Internal + 20;
    /// <summary>
    /// The 2100 block is contiguous from 2100 to 2141. Its top offset, 41, keeps it well below the
    /// 2500-based codes from ExtraGroup.
    /// </summary>
    public const int Code2100 = Code2100Internal + 0;
    public const int Code2101 = Code2100Internal + 1;
    public const int Code2102 = Code2100Internal + 2;
    public const int Code2103 = Code2100Internal + 3;
    public const int Code2104 = Code2100Internal + 4;
    public const int Code2105 = Code2100Internal + 5;
    public const int Code2106 = Code2100Internal + 6;
    public const int Code2107 = Code2100Internal + 7;
    public const int Code2108 = Code2100Internal + 8;
    public const int Code2109 = Code2100Internal + 9;
    public const int Code2110 = Code2100Internal + 10;
    public const int Code2111 = Code2100Internal + 11;
    public const int Code2112 = Code2100Internal + 12;
    public const int Code2113 = Code2100Internal + 13;
    public const int Code2114 = Code2100Internal + 14;
    public const int Code2115 = Code2100Internal + 15;
    public const int Code2116 = Code2100Internal + 16;
    public const int Code2117 = Code2100Internal + 17;
    public const int Code2118 = Code2100Internal + 18;
    public const int Code2119 = Code2100Internal + 19;
    public const int Code2120 = Code2100Internal + 20;
    public const int Code2121 = Code2100Internal + 21;
    public const int Code2122 = Code2100Internal + 22;
    public const int Code2123 = Code2100Internal + 23;
    public const int Code2124 = Code2100Internal + 24;
    public const int Code2125 = Code2100Internal + 25;
    public const int Code2126 = Code2100Internal + 26;
    public const int Code2127 = Code2100Internal + 27;
    public const int Code2128 = Code2100Internal + 28;
    public const int Code2129 = Code2100Internal + 29;
    public const int Code2130 = Code2100Internal + 30;
    public const int Code2131 = Code2100Internal + 31;
    public const int Code2132 = Code2100Internal + 32;
    public const int Code2133 = Code2100Internal + 33;
    public const int Code2134 = Code2100Internal + 34;
    public const int Code2135 = Code2100Internal + 35;
    public const int Code2136 = Code2100Internal + 36;
    public const int Code2137 = Code2100Internal + 37;
    public const int Code2138 = Code2100Internal + 38;
    public const int Code2139 = Code2100Internal + 39;
    public const int Code2140 = Code2100Internal + 40;
    public const int Code2141 = Code2100Internal + 41;
    /// <summary>
    /// The 2700 block covers 2700 through 2707 with no gaps.
    /// </summary>
    public const int Code2700 = Code2700Internal + 0;
    public const int Code2701 = Code2700Internal + 1;
    public const int Code2702 = Code2700Internal + 2;
    public const int Code2703 = Code2700Internal + 3;
    public const int Code2704 = Code2700Internal + 4;
    public const int Code2705 = Code2700Internal + 5;
    public const int Code2706 = Code2700Internal + 6;
    public const int Code2707 = Code2700Internal + 7;
    /// <summary>
    /// The 2000 block runs from 2000 to 2020, ending 80 below the 2100 base.
    /// </summary>
    public const int Code2000 = Code2000Internal + 0;
    public const int Code2001 = Code2000Internal + 1;
    public const int Code2002 = Code2000Internal + 2;
    public const int Code2003 = Code2000Internal + 3;
    public const int Code2004 = Code2000Internal + 4;
    public const int Code2005 = Code2000Internal + 5;
    public const int Code2006 = Code2000Internal + 6;
    public const int Code2007 = Code2000Internal + 7;
    public const int Code2008 = Code2000Internal + 8;
    public const int Code2009 = Code2000Internal + 9;
    public const int Code2010 = Code2000Internal + 10;
    public const int Code2011 = Code2000Internal + 11;
    public const int Code2012 = Code2000Internal + 12;
    public const int Code2013 = Code2000Internal + 13;
    public const int Code2014 = Code2000Internal + 14;
    public const int Code2015 = Code2000Internal + 15;
    public const int Code2016 = Code2000Internal + 16;
    public const int Code2017 = Code2000Internal + 17;
    public const int Code2018 = Code2000Internal + 18;
    public const int Code2019 = Code2000Internal + 19;
    public const int Code2020 = Code2000Internal + 20;
    /// <summary>
    /// The 2800 block has seven codes: 2800, 2801, 2802 and 2804 through 2807. No constant takes
    /// 2803.
    /// </summary>
    public const int Code2800 = Code2800Internal + 0;
    public const int Code2801 = Code2800Internal + 1;
    public const int Code2802 = Code2800Internal + 2;
    public const int Code2804 = Code2800Internal + 4;

    public const int Code2805 = Code2800Internal + 5;

    public const int Code2806 = Code2800Internal + 6;
    public const int Code2807 = Code2800Internal + 7;

    /// <summary>
    /// The 50000 block runs from 50000 through 50016 with no gaps, and these are the largest values
    /// in the class.
    /// </summary>
    public const int Code50000 = Code50000Internal + 0;

    public const int Code50001 = Code50000Internal + 1;

    public const int Code50002 = Code50000Internal + 2;

    public const int Code50003 = Code50000Internal + 3;

    public const int Code50004 = Code50000Internal + 4;

    public const int Code50005 = Code50000Internal + 5;
    public const int Code50006 = Code50000Internal + 6;
    public const int Code50007 = Code50000Internal + 7;
    public const int Code50008 = Code50000Internal + 8;
    public const int Code50009 = Code50000Internal + 9;
    public const int Code50010 = Code50000Internal + 10;
    public const int Code50011 = Code50000Internal + 11;
    public const int Code50012 = Code50000Internal + 12;
    public const int Code50013 = Code50000Internal + 13;
    public const int Code50014 = Code50000Internal + 14;
    public const int Code50015 = Code50000Internal + 15;
    public const int Code50016 = Code50000Internal + 16;

    /// <summary>
    /// EditorViewGroup, ClientServerExplorerGroup and AuxiliaryGroup are private bases 1000 apart,
    /// at 20000, 21000 and 22000. Their blocks use offsets of at most 17, so none comes near the
    /// next base.
    /// </summary>
    private const int EditorViewGroup = 20000;

    private const int ClientServerExplorerGroup = 21000;

    private const int AuxiliaryGroup = 22000;

    /// <summary>
    /// ExtraGroup is a private base at 2500, in the space between the 2100 block, which ends at
    /// 2141, and the 2600 code. Only offsets 10, 19 and 20 are taken from it.
    /// </summary>
    private const int ExtraGroup = 2500;

    /// <summary>
    /// Code1022 through Code1024 add to the 1000 base even though they sit among the later groups,
    /// so they fill 1022 to 1024 in the 1000 block. A C# constant may refer to any constant in
    /// scope wherever it is declared, as long as no chain of references is circular.
    /// </summary>
    public const int Code1022 = Code1000Internal + 22;

    public const int Code1023 = Code1000Internal + 23;

    public const int Code1024 = Code1000Internal + 24;

    /// <summary>
    /// EditorViewGroup + 0 gives 20000, and the block continues without gaps up to Code20017 =
    /// 20017.
    /// </summary>
    public const int Code20000 = EditorViewGroup + 0;

    public const int Code20001 = EditorViewGroup + 1;

    public const int Code20002 = EditorViewGroup + 2;

    public const int Code20003 = EditorViewGroup + 3;

    public const int Code20004 = EditorViewGroup + 4;

    public const int Code20005 = EditorViewGroup + 5;

    public const int Code20006 = EditorViewGroup + 6;

    public const int Code20007 = EditorViewGroup + 7;

    public const int Code20008 = EditorViewGroup + 8;

    public const int Code20009 = EditorViewGroup + 9;

    public const int Code20010 = EditorViewGroup + 10;

    public const int Code20011 = EditorViewGroup + 11;

    public const int Code20012 = EditorViewGroup + 12;

    public const int Code20013 = EditorViewGroup + 13;

    public const int Code20014 = EditorViewGroup + 14;

    public const int Code20015 = EditorViewGroup + 15;

    public const int Code20016 = EditorViewGroup + 16;

    public const int Code20017 = EditorViewGroup + 17;

    /// <summary>
    /// The ClientServerExplorerGroup block spans 21000 through 21008 with no gaps.
    /// </summary>
    public const int Code21000 = ClientServerExplorerGroup + 0;

    public const int Code21001 = ClientServerExplorerGroup + 1;

    public const int Code21002 = ClientServerExplorerGroup + 2;

    public const int Code21003 = ClientServerExplorerGroup + 3;

    public const int Code21004 = ClientServerExplorerGroup + 4;

    public const int Code21005 = ClientServerExplorerGroup + 5;

    public const int Code21006 = ClientServerExplorerGroup + 6;

    public const int Code21007 = ClientServerExplorerGroup + 7;

    public const int Code21008 = ClientServerExplorerGroup + 8;

    /// <summary>
    /// Only two codes, 22000 and 22001, are built on AuxiliaryGroup.
    /// </summary>
    public const int Code22000 = AuxiliaryGroup + 0;

    public const int Code22001 = AuxiliaryGroup + 1;

    /// <summary>
    /// Code2510 = 2500 + 10; offsets 0 through 9 of ExtraGroup are unused, and the only other codes
    /// built on it are 2519 and 2520.
    /// </summary>
    public const int Code2510 = ExtraGroup + 10;

    public const int Code2519 = ExtraGroup + 19;

    public const int Code2520 = ExtraGroup + 20;

    /// <summary>
    /// DataEditorGroup is a private base at 900, below every internal base. Its codes, 900 through
    /// 923, lie between the 800-based block and the 1000 block.
    /// </summary>
    private const int DataEditorGroup = 900;

    public const int Code900 = DataEditorGroup + 0;

    public const int Code901 = DataEditorGroup + 1;

    public const int Code902 = DataEditorGroup + 2;

    public const int Code903 = DataEditorGroup + 3;

    public const int Code904 = DataEditorGroup + 4;

    public const int Code905 = DataEditorGroup + 5;

    public const int Code906 = DataEditorGroup + 6;

    public const int Code907 = DataEditorGroup + 7;

    public const int Code908 = DataEditorGroup + 8;

    public const int Code909 = DataEditorGroup + 9;

    public const int Code910 = DataEditorGroup + 10;

    public const int Code911 = DataEditorGroup + 11;

    public const int Code912 = DataEditorGroup + 12;

    public const int Code913 = DataEditorGroup + 13;

    public const int Code914 = DataEditorGroup + 14;

    public const int Code915 = DataEditorGroup + 15;

    public const int Code916 = DataEditorGroup + 16;

    public const int Code917 = DataEditorGroup + 17;

    public const int Code918 = DataEditorGroup + 18;

    public const int Code919 = DataEditorGroup + 19;

    public const int Code920 = DataEditorGroup + 20;

    public const int Code921 = DataEditorGroup + 21;

    public const int Code922 = DataEditorGroup + 22;

    /// <summary>
    /// Code923 = 900 + 23 ends this block 77 short of Code1000, so the 900 and 1000 ranges stay
    /// apart.
    /// </summary>
    public const int Code923 = DataEditorGroup + 23;

    /// <summary>
    /// UtilityGroup, the last integer base declared, supplies 800. Its six codes, 800 through 805,
    /// lie below the DataEditorGroup block at 900.
    /// </summary>
    private const int UtilityGroup = 800;

    public const int Code800 = UtilityGroup + 0;

    public const int Code801 = UtilityGroup + 1;

    public const int Code802 = UtilityGroup + 2;

    public const int Code803 = UtilityGroup + 3;

    public const int Code804 = UtilityGroup + 4;

    /// <summary>
    /// Code805 = 800 + 5 is the last integer constant declared. A new code added to this block
    /// stays distinct from the 900 block only while its offset is below 100.
    /// </summary>
    public const int Code805 = UtilityGroup + 5;
}
/// <summary>
/// ToolNames holds string constants whose text is the identifier without its Name suffix, so
/// MasterDetailName is "MasterDetail". Only the string value takes part in comparisons, so renaming
/// a member leaves its text unchanged, while editing the text changes the value at every place that
/// refers to the constant.
/// </summary>
internal static class ToolNames {
    public const string MasterDetailName = "MasterDetail";
    public const string ProjectName = "Project";
    public const string FileName = "File";
    public const string EditName = "Edit";
    public const string ViewName = "View";
    public const string ToolsName = "Tools";
    public const string WindowName = "Window";
    public const string HelpName = "Help";
    public const string DocumentName = "Document";
    public const string SqlName = "Sql";
    public const string ObjectViewerName = "ObjectViewer";
    public const string ProfilerName = "Profiler";
    public const string QueryBuilderName = "QueryBuilder";
    public const string QueryName = "Query";
    public const string TableEditorName = "TableEditor";
    public const string CompareName = "Compare";
    public const string DatabaseName = "Database";
    public const string DataEditorName = "DataEditor";
    public const string LobEditorName = "LobEditor";
    public const string DataReportName = "DataReport";
    public const string DebugName = "Debug";
    /// <summary>
    /// All values in this class are distinct, so a lookup keyed on them gets one entry per
    /// constant. "Diagram" here is also a different string from DiagramNames.DatabaseDiagramName.
    /// </summary>
    public const string DiagramName = "Diagram";
}
/// <summary>
/// Unlike ToolNames, each value here spells out its own identifier in full, so FormatInt is the
/// string "FormatInt", and nameof applied to any of these members yields the same text as its
/// value.
/// </summary>
internal static class FormatNames {
    public const string FormatInt = "FormatInt";
    public const string FormatFloat = "FormatFloat";
    public const string FormatCurrency = "FormatCurrency";
    public const string FormatBool = "FormatBool";
    public const string FormatDate = "FormatDate";
    public const string FormatTime = "FormatTime";
    public const string FormatDateTime = "FormatDateTime";
    public const string FormatString = "FormatString";
    public const string FormatHexString = "FormatHexString";
    /// <summary>
    /// NullText is the one member here without the Format prefix, and like the others its value
    /// matches its identifier.
    /// </summary>
    public const string NullText = "NullText";
}
/// <summary>
/// DiagramNames holds a single string constant, which is again its identifier minus the Name
/// suffix.
/// </summary>
internal static class DiagramNames {
    public const string DatabaseDiagramName = "DatabaseDiagram";
}
