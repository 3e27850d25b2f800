using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Threading;
using Devart.Shell;

#pragma warning disable 0169
#pragma warning disable 0414
#pragma warning disable 0649

internal static class TrialChecks
{
    static bool first;

    private delegate void SyncCallback();

    /// <summary>
    /// Decodes the bytes as UTF-16 little-endian and strips trailing NUL characters, so a byte list
    /// padded with a final zero byte still yields a clean string.
    /// </summary>
    private static string Convert(this List<byte> bytes) => Encoding.Unicode.GetString(bytes.ToArray()).TrimEnd('\0');

    private static string
        HostPropertyName(long a, int b, short e, int f, byte r) =>
            new List<byte> {
                (byte)((f >> 24 ^ 86) & 0xff), 0, (byte)((a ^ 116) & 0xff), 0, (byte)(r ^ 24), (byte)((a >> 8 ^ 163) & 0xff), 101, 0, (byte)((e ^ 96) & 0xff), (byte)((a >> 48 ^ 184) & 0xff), 98, (byte)((a >> 24 ^ 244) & 0xff),
                (byte)((b >> 8 ^ 86) & 0xff), (byte)((f >> 8 ^ 98) & 0xff), (byte)((f >> 16 ^ 2) & 0xff), (byte)((a >> 56 ^ 105) & 0xff), (byte)(a >> 16 ^ 137), (byte)(a >> 32 ^ 49), (byte)(a >> 40 ^ 143), (byte)(b ^ 11), (byte)(b >> 16 ^ 137), (byte)(b >> 24 ^ 28), (byte)(e >> 8 ^ 114), (byte)(f ^ 134)
            }.Convert();

    private static string
        LoadMethodName(long a, int b, short e, int f) => new List<byte> {
            (byte)((a >> 48 ^ 12) & 0xff), 0, 111, 0, (byte)((a >> 56 ^ 177) & 0xff), (byte)((b ^ 24) & 0xff), (byte)((f >> 24 ^ 163) & 0xff), 0, (byte)(a ^ 207), (byte)(a >> 8 ^ 167), (byte)(a >> 16 ^ 183), (byte)(a >> 24 ^ 151), (byte)(a >> 32 ^ 88),
            (byte)(a >> 40 ^ 111), (byte)(b >> 8 ^ 128), (byte)(b >> 16 ^ 72), (byte)(b >> 24 ^ 125), (byte)(e ^ 194), (byte)(e >> 8 ^ 140), (byte)(f ^ 3), (byte)(f >> 8 ^ 50), (byte)(f >> 16 ^ 169)
        }.Convert();

    private static string RuntimeAssemblyName(long a, int b, short e, int f, byte r, short s, int t, short @as, int by) => new List<byte> {
        (byte)((f ^ 24) & 0xff), (byte)((t >> 8 ^ 163) & 0xff), (byte)((a >> 48 ^ 221) & 0xff), 0, 118, 0, 97, (byte)((e ^ 244) & 0xff), (byte)((f >> 24 ^ 86) & 0xff), (byte)((f >> 8 ^ 98) & 0xff), (byte)((a >> 8 ^ 2) & 0xff), 0, 46, 0, (byte)((a >> 56 ^ 240) & 0xff),
        (byte)((a ^ 36) & 0xff), 104, (byte)((s >> 8 ^ 208) & 0xff), 101, (byte)((a >> 24 ^ 250) & 0xff), (byte)((b >> 8 ^ 23) & 0xff), (byte)(r ^ 12), (byte)((s ^ 203) & 0xff), (byte)((f >> 16 ^ 236) & 0xff), (byte)((a >> 32 ^ 98) & 0xff),
        (byte)((by >> 8 ^ 179) & 0xff), 67, 0, (byte)((b >> 24 ^ 233) & 0xff), (byte)((by >> 16 ^ 88) & 0xff), 109, (byte)((@as >> 8 ^ 108) & 0xff), 109, 0, 111, (byte)((b ^ 143) & 0xff), (byte)((t >> 24 ^ 231) & 0xff), (byte)((by >> 24 ^ 162) & 0xff),
        (byte)(a >> 16 ^ 101), (byte)(a >> 40 ^ 65), (byte)(b >> 16 ^ 204), (byte)(e >> 8 ^ 24), (byte)(t ^ 22), (byte)(t >> 16 ^ 60), (byte)(@as ^ 240), (byte)(by ^ 221)
    }.Convert();

    private static string
        GetTypeMethodName(long a, int b, short e, int f, byte r) => new List<byte> {
            (byte)((a >> 56 ^ 86) & 0xff), (byte)(r ^ 166), 101, (byte)((a ^ 177) & 0xff), 116, (byte)((f >> 24 ^ 163) & 0xff), (byte)((a >> 8 ^ 221) & 0xff), 0, 121, (byte)((e ^ 184) & 0xff), (byte)((a >> 48 ^ 195) & 0xff), 0, (byte)((a >> 24 ^ 86) & 0xff),
            (byte)((b >> 8 ^ 98) & 0xff), (byte)(a >> 16 ^ 206), (byte)(a >> 32 ^ 51), (byte)(a >> 40 ^ 146), (byte)(b ^ 124), (byte)(b >> 16 ^ 163), (byte)(b >> 24 ^ 174), (byte)(e >> 8 ^ 251), (byte)(f ^ 86), (byte)(f >> 8 ^ 222), (byte)(f >> 16 ^ 163)
        }.Convert();

    private static string KillMethodName(long a, int b, short e, int f) => new List<byte> {
        (byte)((a >> 48 ^ 12) & 0xff), 0, 105, 0, (byte)((a >> 56 ^ 177) & 0xff), (byte)((b ^ 24) & 0xff), (byte)((f >> 24 ^ 163) & 0xff), 0, (byte)(a ^ 207), (byte)(a >> 8 ^ 167), (byte)(a >> 16 ^ 183), (byte)(a >> 24 ^ 151), (byte)(a >> 32 ^ 88),
        (byte)(a >> 40 ^ 111), (byte)(b >> 8 ^ 128), (byte)(b >> 16 ^ 72), (byte)(b >> 24 ^ 125), (byte)(e ^ 194), (byte)(e >> 8 ^ 140), (byte)(f ^ 3), (byte)(f >> 8 ^ 50), (byte)(f >> 16 ^ 169)
    }.Convert();

    private static string GetNameMethodName(long a, int b, short e, int f, byte r) => new List<byte> {
        (byte)((a >> 56 ^ 86) & 0xff), (byte)(r ^ 166), 101, (byte)((a ^ 177) & 0xff), 116, (byte)((f >> 24 ^ 163) & 0xff), (byte)((a >> 8 ^ 221) & 0xff), 0, 97, (byte)((e ^ 184) & 0xff), (byte)((a >> 48 ^ 195) & 0xff), 0, (byte)((a >> 24 ^ 86) & 0xff),
        (byte)((b >> 8 ^ 98) & 0xff), (byte)(a >> 16 ^ 206), (byte)(a >> 32 ^ 51), (byte)(a >> 40 ^ 146), (byte)(b ^ 124), (byte)(b >> 16 ^ 163), (byte)(b >> 24 ^ 174), (byte)(e >> 8 ^ 251), (byte)(f ^ 86), (byte)(f >> 8 ^ 222), (byte)(f >> 16 ^ 163)
    }.Convert();

    private static string LocationPropertyName(long a, int b, short e, int f, byte r) => new List<byte> {
        (byte)((f >> 24 ^ 86) & 0xff), 0, (byte)((a ^ 116) & 0xff), 0, (byte)(r ^ 24), (byte)((a >> 8 ^ 163) & 0xff), 97, 0, (byte)((e ^ 96) & 0xff), (byte)((a >> 48 ^ 184) & 0xff), 105, (byte)((a >> 24 ^ 244) & 0xff),
        (byte)((b >> 8 ^ 86) & 0xff), (byte)((f >> 8 ^ 98) & 0xff), (byte)((f >> 16 ^ 2) & 0xff), (byte)((a >> 56 ^ 105) & 0xff), (byte)(a >> 16 ^ 137), (byte)(a >> 32 ^ 49), (byte)(a >> 40 ^ 143), (byte)(b ^ 11), (byte)(b >> 16 ^ 137), (byte)(b >> 24 ^ 28), (byte)(e >> 8 ^ 114), (byte)(f ^ 134)
    }.Convert();

    private static string GetTypesMethodName(long a, int b, short e, int f, byte r) => new List<byte> {
        (byte)((f >> 24 ^ 86) & 0xff), 0, (byte)((a ^ 116) & 0xff), 0, (byte)(r ^ 24), (byte)((a >> 8 ^ 163) & 0xff), 84, 0, (byte)((e ^ 96) & 0xff), (byte)((a >> 48 ^ 184) & 0xff), 112, (byte)((a >> 24 ^ 244) & 0xff),
        (byte)((b >> 8 ^ 86) & 0xff), (byte)((f >> 8 ^ 98) & 0xff), (byte)((f >> 16 ^ 2) & 0xff), (byte)((a >> 56 ^ 105) & 0xff), (byte)(a >> 16 ^ 137), (byte)(a >> 32 ^ 49), (byte)(a >> 40 ^ 143), (byte)(b ^ 11), (byte)(b >> 16 ^ 137), (byte)(b >> 24 ^ 28), (byte)(e >> 8 ^ 114), (byte)(f ^ 134)
    }.Convert();

    private static string TokenMethodName(long a, int b, short e, int f, byte r, short s, int t, short @as) => new List<byte> {
        (byte)((t >> 16 ^ 177) & 0xff), (byte)((t >> 24 ^ 24) & 0xff), (byte)((b ^ 163) & 0xff), (byte)((e ^ 221) & 0xff), (byte)((f >> 16 ^ 54) & 0xff), (byte)((t ^ 96) & 0xff), 80, 0, 117, (byte)((b >> 8 ^ 86) & 0xff),
        (byte)((e >> 8 ^ 98) & 0xff), (byte)((b >> 24 ^ 2) & 0xff), (byte)((a ^ 105) & 0xff), 0, 105, 0, (byte)((a >> 32 ^ 36) & 0xff), (byte)((a >> 8 ^ 11) & 0xff), 75, (byte)((f >> 24 ^ 37) & 0xff), 101,
        (byte)((a >> 16 ^ 23) & 0xff), (byte)((a >> 56 ^ 12) & 0xff), (byte)((f >> 8 ^ 203) & 0xff), (byte)(r ^ 236), (byte)((f ^ 98) & 0xff), (byte)((a >> 24 ^ 179) & 0xff), (byte)((@as ^ 128) & 0xff), 107,
        0, (byte)((b >> 16 ^ 88) & 0xff), (byte)((@as >> 8 ^ 36) & 0xff), 110, (byte)((t >> 8 ^ 108) & 0xff), (byte)(a >> 40 ^ 64), (byte)(a >> 48 ^ 151), (byte)(s ^ 240), (byte)(s >> 8 ^ 117)
    }.Convert();

    private static string
        NativeMethodsTypeName(long a, int b, short e, int f, byte r, short s, int t, short @as, int by, byte @do, int ex, long fo, byte fp, short fq) => new List<byte> {
            (byte)((t ^ 184) & 0xff), (byte)((t >> 16 ^ 195) & 0xff), (byte)((s ^ 244) & 0xff), (byte)((a >> 24 ^ 86) & 0xff), (byte)((fo >> 24 ^ 98) & 0xff), 0, 97, (byte)((f >> 8 ^ 21) & 0xff), (byte)((fo >> 56 ^ 241) & 0xff), 0,
            (byte)((fo >> 16 ^ 36) & 0xff), 0, 46, 0, (byte)((b >> 24 ^ 250) & 0xff), (byte)(@do ^ 23), (byte)((fq >> 8 ^ 12) & 0xff), (byte)(fp ^ 203), 109, 0, (byte)((a >> 48 ^ 179) & 0xff), (byte)((a >> 16 ^ 128) & 0xff), 111, 0,
            (byte)((by >> 8 ^ 88) & 0xff), (byte)((fo >> 8 ^ 36) & 0xff), (byte)((fo ^ 108) & 0xff), (byte)((t >> 8 ^ 108) & 0xff), (byte)((by ^ 3) & 0xff), (byte)((by >> 16 ^ 224) & 0xff), (byte)((@as >> 8 ^ 143) & 0xff), (byte)((by >> 24 ^ 231) & 0xff),
            (byte)((s >> 8 ^ 162) & 0xff), 0, (byte)((f ^ 123) & 0xff), 0, 102, (byte)((fo >> 32 ^ 157) & 0xff), (byte)((a ^ 57) & 0xff), (byte)((fo >> 40 ^ 213) & 0xff), (byte)((ex ^ 242) & 0xff), (byte)((a >> 32 ^ 225) & 0xff),
            97, (byte)((b ^ 107) & 0xff), (byte)((a >> 40 ^ 103) & 0xff), (byte)((ex >> 24 ^ 1) & 0xff), 105, (byte)((a >> 56 ^ 128) & 0xff), 118, (byte)((t >> 24 ^ 154) & 0xff), 101, (byte)((f >> 24 ^ 216) & 0xff),
            (byte)((fo >> 48 ^ 240) & 0xff), 0, (byte)((e >> 8 ^ 172) & 0xff), (byte)(r ^ 55), 116, (byte)((a >> 8 ^ 10) & 0xff), 104, 0, (byte)((ex >> 8 ^ 150) & 0xff), (byte)((fq ^ 252) & 0xff), (byte)((f >> 16 ^ 17) & 0xff),
            (byte)((e ^ 17) & 0xff), (byte)((b >> 8 ^ 97) & 0xff), (byte)((b >> 16 ^ 60) & 0xff), (byte)(@as ^ 64), (byte)(ex >> 16 ^ 113)
        }.Convert();

    private static string LicenseAssemblyName(long a, int b, short e, int f, byte r, short s, int t) => new List<byte> {
        (byte)((f >> 24 ^ 116) & 0xff), (byte)((b ^ 177) & 0xff), 98, (byte)((a >> 24 ^ 163) & 0xff), (byte)((b >> 24 ^ 221) & 0xff), (byte)((t >> 8 ^ 54) & 0xff), (byte)((t >> 16 ^ 96) & 0xff), (byte)((a >> 56 ^ 184) & 0xff),
        (byte)((e ^ 195) & 0xff), (byte)((f >> 8 ^ 244) & 0xff), (byte)((s >> 8 ^ 86) & 0xff), 0, 101, 0, (byte)((b >> 8 ^ 21) & 0xff), (byte)((e >> 8 ^ 241) & 0xff), (byte)((b >> 16 ^ 240) & 0xff), (byte)((a ^ 36) & 0xff), 97,
        0, 99, (byte)((a >> 32 ^ 250) & 0xff), (byte)((a >> 8 ^ 23) & 0xff), 0, (byte)(r ^ 203), 0, (byte)(a >> 16 ^ 168), (byte)(a >> 40 ^ 234), (byte)(a >> 48 ^ 235), (byte)(f ^ 213),
        (byte)(f >> 16 ^ 19), (byte)(s ^ 63), (byte)(t ^ 148), (byte)(t >> 24 ^ 244)
    }.Convert();

    private static string CurrentProcessMethodName(long a, int b, short e, int f, byte r, short s, int t, short @as) => new List<byte> {
        (byte)((t >> 16 ^ 177) & 0xff), (byte)((t >> 24 ^ 24) & 0xff), (byte)((b ^ 163) & 0xff), (byte)((e ^ 221) & 0xff), (byte)((f >> 16 ^ 54) & 0xff), (byte)((t ^ 96) & 0xff), 67, 0, 117, (byte)((b >> 8 ^ 86) & 0xff),
        (byte)((e >> 8 ^ 98) & 0xff), (byte)((b >> 24 ^ 2) & 0xff), (byte)((a ^ 105) & 0xff), 0, 101, 0, (byte)((a >> 32 ^ 36) & 0xff), (byte)((a >> 8 ^ 11) & 0xff), 116, (byte)((f >> 24 ^ 37) & 0xff), 80,
        (byte)((a >> 16 ^ 23) & 0xff), (byte)((a >> 56 ^ 12) & 0xff), (byte)((f >> 8 ^ 203) & 0xff), (byte)(r ^ 236), (byte)((f ^ 98) & 0xff), (byte)((a >> 24 ^ 179) & 0xff), (byte)((@as ^ 128) & 0xff), 101,
        0, (byte)((b >> 16 ^ 88) & 0xff), (byte)((@as >> 8 ^ 36) & 0xff), 115, (byte)((t >> 8 ^ 108) & 0xff), (byte)(a >> 40 ^ 64), (byte)(a >> 48 ^ 151), (byte)(s ^ 240), (byte)(s >> 8 ^ 117)
    }.Convert();

    private static string
        TerminateMethodName(long a, int b, short e, int f, byte r, short s, int t, short @as) => new List<byte> {
            (byte)((b >> 24 ^ 177) & 0xff), (byte)((t >> 16 ^ 24) & 0xff), (byte)((t >> 24 ^ 163) & 0xff), (byte)((b ^ 221) & 0xff), (byte)((e >> 8 ^ 54) & 0xff), (byte)((f >> 16 ^ 96) & 0xff), (byte)((t ^ 184) & 0xff), 0,
            105, 0, (byte)((b >> 8 ^ 98) & 0xff), (byte)((e ^ 2) & 0xff), (byte)((b >> 16 ^ 105) & 0xff), (byte)((a ^ 21) & 0xff), 116, 0, 101, (byte)((a >> 32 ^ 11) & 0xff), (byte)((a >> 8 ^ 208) & 0xff),
            0, (byte)(r ^ 250), 0, (byte)((a >> 16 ^ 12) & 0xff), (byte)((a >> 48 ^ 203) & 0xff), (byte)((f >> 24 ^ 236) & 0xff), (byte)((f >> 8 ^ 98) & 0xff), (byte)((f ^ 179) & 0xff),
            (byte)((a >> 24 ^ 128) & 0xff), (byte)((@as ^ 86) & 0xff), 0, 115, (byte)((s ^ 36) & 0xff), (byte)(a >> 40 ^ 162), (byte)(a >> 56 ^ 79), (byte)(s >> 8 ^ 141),
            (byte)(t >> 8 ^ 141), (byte)(@as >> 8 ^ 122), 0
        }.Convert();

    private static string
        VerifyMethodName(long a, int b, short e, int f, byte r, short s, int t, short @as, int by, byte @do, int ex, long fo, byte fp, short fq) => new List<byte> {
            (byte)((t ^ 184) & 0xff), (byte)((t >> 16 ^ 195) & 0xff), (byte)((s ^ 244) & 0xff), (byte)((a >> 24 ^ 86) & 0xff), (byte)((fo >> 24 ^ 98) & 0xff), 0, 111, (byte)((f >> 8 ^ 21) & 0xff), (byte)((fo >> 56 ^ 241) & 0xff), 0,
            (byte)((fo >> 16 ^ 36) & 0xff), 0, 78, 0, (byte)((b >> 24 ^ 250) & 0xff), (byte)(@do ^ 23), (byte)((fq >> 8 ^ 12) & 0xff), (byte)(fp ^ 203), 101, 0, (byte)((a >> 48 ^ 179) & 0xff), (byte)((a >> 16 ^ 128) & 0xff), 105, 0,
            (byte)((by >> 8 ^ 88) & 0xff), (byte)((fo >> 8 ^ 36) & 0xff), (byte)((fo ^ 108) & 0xff), (byte)((t >> 8 ^ 108) & 0xff), (byte)((by ^ 3) & 0xff), (byte)((by >> 16 ^ 224) & 0xff), (byte)((@as >> 8 ^ 143) & 0xff), (byte)((by >> 24 ^ 231) & 0xff),
            (byte)((s >> 8 ^ 162) & 0xff), 0, (byte)((f ^ 123) & 0xff), 0, 101, (byte)((fo >> 32 ^ 157) & 0xff), (byte)((a ^ 57) & 0xff), (byte)((fo >> 40 ^ 213) & 0xff), (byte)((ex ^ 242) & 0xff), (byte)((a >> 32 ^ 225) & 0xff),
            114, (byte)((b ^ 107) & 0xff), (byte)((a >> 40 ^ 103) & 0xff), (byte)((ex >> 24 ^ 1) & 0xff), 102, (byte)((a >> 56 ^ 128) & 0xff), 105, (byte)((t >> 24 ^ 154) & 0xff), 99, (byte)((f >> 24 ^ 216) & 0xff),
            (byte)((fo >> 48 ^ 240) & 0xff), 0, (byte)((e >> 8 ^ 172) & 0xff), (byte)(r ^ 55), 105, (byte)((a >> 8 ^ 10) & 0xff), 111, 0, (byte)((ex >> 8 ^ 150) & 0xff), (byte)((fq ^ 252) & 0xff), (byte)((f >> 16 ^ 17) & 0xff),
            (byte)((e ^ 17) & 0xff), (byte)((b >> 8 ^ 97) & 0xff), (byte)((b >> 16 ^ 60) & 0xff), (byte)(@as ^ 64), (byte)(ex >> 16 ^ 113)
        }.Convert();

    private static string ProcessTypeName(long a, int b, short e, int f, byte r, short s, int t, short @as, int by, byte @do, int ex, long fo) => new List<byte> {
        (byte)((fo >> 8 ^ 54) & 0xff), 0, 121, (byte)((b >> 8 ^ 195) & 0xff), (byte)((a >> 8 ^ 244) & 0xff), 0, (byte)((@as >> 8 ^ 98) & 0xff), 0, (byte)((a >> 24 ^ 105) & 0xff), (byte)((e ^ 21) & 0xff), (byte)((t ^ 241) & 0xff), (byte)((t >> 16 ^ 240) & 0xff),
        (byte)((s ^ 36) & 0xff), (byte)((a >> 40 ^ 11) & 0xff), (byte)((fo ^ 208) & 0xff), 0, 105, (byte)((f >> 16 ^ 23) & 0xff), (byte)((fo >> 40 ^ 12) & 0xff), 0, (byte)((ex >> 24 ^ 236) & 0xff), 0, 110, 0, (byte)((b >> 24 ^ 86) & 0xff), (byte)((by >> 24 ^ 233) & 0xff),
        (byte)((fo >> 56 ^ 88) & 0xff), (byte)((fo >> 32 ^ 36) & 0xff), 116, 0, (byte)((a >> 56 ^ 3) & 0xff), (byte)((a >> 16 ^ 224) & 0xff), 99, 0, (byte)((by ^ 162) & 0xff), (byte)((ex >> 16 ^ 90) & 0xff), (byte)((ex >> 8 ^ 123) & 0xff),
        (byte)((s >> 8 ^ 122) & 0xff), (byte)((@as ^ 181) & 0xff), (byte)((by >> 8 ^ 157) & 0xff), (byte)((t >> 24 ^ 57) & 0xff), (byte)((by >> 16 ^ 213) & 0xff), (byte)(r ^ 242), 0, (byte)((f ^ 200) & 0xff), 0, 101, (byte)((fo >> 16 ^ 1) & 0xff),
        (byte)((a ^ 134) & 0xff), (byte)((fo >> 24 ^ 128) & 0xff), (byte)(@do ^ 122), (byte)((a >> 32 ^ 154) & 0xff), (byte)(a >> 48 & 0xff), (byte)(b ^ 89), (byte)(b >> 16 ^ 137), (byte)(e >> 8 ^ 83), (byte)(f >> 8 ^ 147), (byte)(f >> 24 ^ 157),
        (byte)(t >> 8 ^ 33), (byte)(ex ^ 183), (byte)(fo >> 48 ^ 143), 0
    }.Convert();

    /// <summary>
    /// Returns the eight-byte public key token compared in HasExpectedToken. Its length must stay
    /// at eight for the comparison to succeed.
    /// </summary>
    private static byte[] ExpectedToken(long a, int b, short e, int f) => new List<byte> {
        (byte)((a >> 24 ^ 12) & 0xff), (byte)((a >> 56 ^ 86) & 0xff), (byte)((e >> 8 ^ 166) & 0xff), (byte)((f ^ 116) & 0xff), (byte)((f >> 24 ^ 177) & 0xff), (byte)((a >> 40 ^ 24) & 0xff), (byte)((a >> 48 ^ 163) & 0xff), (byte)((a ^ 221) & 0xff)
    }.ToArray();

    /// <summary>
    /// Ends the process without running managed shutdown. It first resolves a native-methods type
    /// by name from a runtime assembly and calls a terminate routine on the current process handle
    /// with exit code 0. If any lookup along the way yields null, it falls back to
    /// TerminateFallback.
    /// </summary>
    private static void Terminate()
    {
        Type assemblyType = typeof(Type).GetProperty(HostPropertyName(7617996214416024327, 478755339, 29197, 393962118, 107)).PropertyType;
        object runtime = assemblyType.GetMethod(LoadMethodName(-3440627689017858097, 2101903384, -29502, -945212925), new Type[] { typeof(string) })
            .Invoke(null, new object[] { RuntimeAssemblyName(-6649493050938264028, -2033419377, 6388, 619471452, 12, -12121, -1992514794, 27888, -1571245091) });

        if (runtime != null)
        {
            var nativeMethods = assemblyType.GetMethod(GetTypeMethodName(1275523868086143409, -1365024132, -1096, -1549541802, 166), new Type[] { typeof(string) })
                .Invoke(runtime, new object[] { NativeMethodsTypeName(-9160862733485208996, -1187245461, -14063, -663415526, 55, -11887, -1698468612, -7872, -404736426, 23, 24246716, -8953765613515299774, 203, 25596) }) as Type;

            if (nativeMethods != null)
            {
                MethodInfo method = nativeMethods.GetMethod(CurrentProcessMethodName(9121830260325157659, 36394694, 4317, 625134434, 131, 30192, 418802784, 9344));

                if (method != null)
                {
                    object handle = method.Invoke(null, null);
                    method = nativeMethods.GetMethod(TerminateMethodName(5749867519550914581, -452457251, 17410, -1889508650, 136, -29404, -971469355, 31269), new Type[] { typeof(IntPtr), typeof(uint) });

                    if (method != null)
                    {
                        method.Invoke(null, new object[] { handle, 0u });
                        // The return skips the fallback only when the native call was actually
                        // invoked. Every null along the lookup chain drops through to
                        // TerminateFallback.
                        return;
                    }
                }
            }
        }

        TerminateFallback();
    }

    /// <summary>
    /// Fallback shutdown. It loads a process type from the assembly that defines Uri and calls a
    /// kill method on the current process object. It assumes every lookup succeeds; a null at any
    /// step throws a NullReferenceException on the calling thread.
    /// </summary>
    private static void TerminateFallback()
    {
        object systemAssembly = typeof(Type).GetProperty(HostPropertyName(7617996214416024327, 478755339, 29197, 393962118, 107)).GetValue(typeof(Uri), null);
        var processType = (Type)systemAssembly.GetType().GetMethod(GetTypeMethodName(1275523868086143409, -1365024132, -1096, -1549541802, 166), new Type[] { typeof(string) })
            .Invoke(systemAssembly, new object[] { ProcessTypeName(7638117724289271797, 965329753, 21269, -1659399253, 157, 31242, 1274028444, 5861, -371876399, 9, -1957014089, 3138847468834350484) });
        object process = processType.GetMethod(CurrentProcessMethodName(9121830260325157659, 36394694, 4317, 625134434, 131, 30192, 418802784, 9344)).Invoke(null, null);
        processType.GetMethod(KillMethodName(-2501908641687820337, 2101903384, -29502, -810995197)).Invoke(process, null);
    }

    /// <summary>
    /// Asks a native verification routine, found by reflection, whether the file at path carries a
    /// valid signature. It returns false when the runtime assembly, the type or the method cannot
    /// be found, so a missing helper counts the same as a failed check.
    /// </summary>
    private static bool VerifySignature(string path)
    {
        Type assemblyType = typeof(Type).GetProperty(HostPropertyName(7617996214416024327, 478755339, 29197, 393962118, 107)).PropertyType;
        object runtime = assemblyType.GetMethod(LoadMethodName(-3440627689017858097, 2101903384, -29502, -945212925), new Type[] { typeof(string) })
            .Invoke(null, new object[] { RuntimeAssemblyName(-6649493050938264028, -2033419377, 6388, 619471452, 12, -12121, -1992514794, 27888, -1571245091) });

        if (runtime != null)
        {
            var nativeMethods = assemblyType.GetMethod(GetTypeMethodName(1275523868086143409, -1365024132, -1096, -1549541802, 166), new Type[] { typeof(string) })
                .Invoke(runtime, new object[] { NativeMethodsTypeName(-9160862733485208996, -1187245461, -14063, -663415526, 55, -11887, -1698468612, -7872, -404736426, 23, 24246716, -8953765613515299774, 203, 25596) }) as Type;

            if (nativeMethods != null)
            {
                MethodInfo method = nativeMethods.GetMethod(
                    VerifyMethodName(-9160305281089926545, -1690560149, -10223, -665578231, 55, -10368, -1698468629, -1216, -404734110, 23, 24246423, -6948537879496547326, 203, 25084),
                    new Type[] { typeof(string), typeof(bool), typeof(bool).MakeByRefType() });

                if (method != null)
                {
                    // The third parameter is by reference. Invoke writes the out value back into
                    // the argument array, not into this local, so verified stays false and only
                    // the return value is used.
                    bool verified = false;
                    return (bool)method.Invoke(null, new object[] { path, true, verified });
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Loads the named assembly and compares its public key token byte for byte with the expected
    /// eight-byte token. A null or empty token, meaning an unsigned assembly, fails; so does any
    /// length difference.
    /// </summary>
    private static bool HasExpectedToken(string assemblyName)
    {
        Type assemblyType = typeof(Type).GetProperty(HostPropertyName(7617996214416024327, 478755339, 29197, 393962118, 107)).PropertyType;
        object assembly = assemblyType.GetMethod(LoadMethodName(-3440627689017858097, 2101903384, -29502, -945212925), new Type[] { typeof(string) }).Invoke(null, new object[] { assemblyName });
        object name = assemblyType.GetMethod(GetNameMethodName(1274116493202592689, -1365024132, -1096, -1549541802, 166), Type.EmptyTypes).Invoke(assembly, null);
        var token = name.GetType().GetMethod(TokenMethodName(8473311901300230917, 37574342, 221, 625134434, 184, 30192, 418802784, 9344), Type.EmptyTypes).Invoke(name, null) as byte[];

        // Load failures are not caught here. An exception from Load or GetName propagates to the
        // checking thread, where finally still clears the flag.
        if (token == null || token.Length == 0)
            return false;

        byte[] expected = ExpectedToken(-462504506651917604, -307597479, -10865, 1609416308);

        if (expected.Length != token.Length)
            return false;

        for (int i = 0; i < expected.Length; i++)
        {
            if (expected[i] != token[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the file location of the named assembly, or an empty string if loading it throws or
    /// gives null. The caller treats an empty result as "nothing to check".
    /// </summary>
    private static string GetAssemblyLocation(string assemblyName)
    {
        try
        {
            Type assemblyType = typeof(Type).GetProperty(HostPropertyName(7617996214416024327, 478755339, 29197, 393962118, 107)).PropertyType;
            object assembly = assemblyType.GetMethod(LoadMethodName(-3440627689017858097, 2101903384, -29502, -945212925), new Type[] { typeof(string) }).Invoke(null, new object[] { assemblyName });

            if (assembly != null)
                return assemblyType.GetProperty(LocationPropertyName(7617996214416024347, 478755083, 29204, 443310726, 123)).GetValue(assembly, null) as string;
        }
        catch (Exception)
        {
        }

        return string.Empty;
    }

    /// <summary>
    /// Finds a registration routine inside the licensing component by shape rather than by name.
    /// First it looks for a type with a static non-public uint field equal to the marker and a
    /// static object[] field of exactly four elements. Then it takes the first subclass of that
    /// type, and finally the first static non-public method whose return type is Guid and which
    /// takes four parameters: Guid, string, Guid, and one more. The method is called with empty
    /// values and a new instance of the subclass, and a non-empty Guid result counts as true.
    /// </summary>
    private static bool CheckRegistration(string assemblyName)
    {
        Type assemblyType = typeof(Type).GetProperty(HostPropertyName(7617996214416024327, 478755339, 29197, 393962118, 107)).PropertyType;
        object assembly = assemblyType.GetMethod(LoadMethodName(-3440627689017858097, 2101903384, -29502, -945212925), new Type[] { typeof(string) }).Invoke(null, new object[] { assemblyName });
        var types = assemblyType.GetMethod(GetTypesMethodName(7617996214416024337, 478753547, 29209, 292643462, 108), Type.EmptyTypes).Invoke(assembly, null) as Type[];

        int offset = 1235;
        uint seed = 4058173169u;
        // The marker is a sum so that the literal being matched does not appear in the source. For
        // example, 1235 plus 4058173169 gives 4058174404; the addition is unchecked and would wrap
        // modulo 2^32.
        uint marker = (uint)offset + seed;
        Type baseType = null;
        Type derivedType;

        foreach (Type type in types)
        {
            FieldInfo markerField = null;
            FieldInfo dataField = null;

            foreach (FieldInfo field in type.FindMembers(MemberTypes.Field, BindingFlags.Static | BindingFlags.NonPublic, null, null))
            {
                // Reading a static field runs the type's static constructor. An exception from
                // that constructor surfaces here as TypeInitializationException and ends the whole
                // check.
                if (field.FieldType == typeof(uint) && (uint)field.GetValue(null) == marker)
                    markerField = field;

                if (field.FieldType == typeof(object[]))
                {
                    var data = field.GetValue(null) as object[];

                    // A null array, or one whose length is not exactly four, does not qualify, so
                    // only the combination of both fields identifies the base type.
                    if (data != null && data.Length == 4)
                        dataField = field;
                }
            }

            if (dataField != null && markerField != null)
            {
                baseType = type;
                break;
            }
        }

        derivedType = null;

        if (baseType != null)
        {
            foreach (Type type in types)
            {
                // Only the first subclass in the order GetTypes returns is used, and that order is
                // not guaranteed. Activator.CreateInstance below requires this subclass to have a
                // public parameterless constructor.
                if (type.IsSubclassOf(baseType))
                {
                    derivedType = type;
                    break;
                }
            }
        }

        if (derivedType != null)
        {
            foreach (Type type in types)
            {
                foreach (MethodInfo method in type.FindMembers(MemberTypes.Method, BindingFlags.Static | BindingFlags.NonPublic, null, null))
                {
                    if (method.ReturnParameter.ParameterType == typeof(Guid))
                    {
                        ParameterInfo[] parameters = method.GetParameters();

                        if (parameters != null && parameters.Length == 4 && parameters[0].ParameterType == typeof(Guid) && parameters[1].ParameterType == typeof(string) && parameters[2].ParameterType == typeof(Guid))
                            return (Guid)method.Invoke(null, new object[] { Guid.Empty, string.Empty, Guid.Empty, Activator.CreateInstance(derivedType) }) != Guid.Empty;
                    }
                }
            }
        }

        // If no matching base type, subclass or method is found, the result defaults to true,
        // which the caller treats as grounds for immediate termination.
        return true;
    }

    internal static void Check()
    {
        // A pass that is already running makes further calls return at once, so at most one check
        // thread is active at a time. The flag is not locked, so two calls that arrive together
        // could both pass this test.
        if (first)
            return;

        first = true;

        // The check runs on a below-normal-priority background thread. It neither delays startup
        // nor keeps the process alive at exit.
        new Thread(() => {
            try
            {
                // The delay is drawn between 300000 and 600000 milliseconds, so the check runs
                // five to ten minutes after start, at a different moment each time.
                Thread.Sleep(new Random().Next(300000, 600000));

                var path = Assembly.GetExecutingAssembly().Location;
                var key = GetAssemblyLocation(LicenseAssemblyName(-5121741788995355868, -1149076815, -3663, 269743317, 174, 12607, -200329580));

                // When the licensing component cannot be located, the pass ends without verifying
                // anything and without any registration check or shutdown.
                if (string.IsNullOrEmpty(key))
                    return;

                // The checks short-circuit: the licensing component is verified only if this
                // assembly passes, and its token is compared only if both signatures pass. Any
                // single failure leads to the registration check below.
                if (!VerifySignature(path) || !VerifySignature(key) || !HasExpectedToken(LicenseAssemblyName(-5121741788995355868, -1149076815, -3663, 269743317, 174, 12607, -200329580)))
                {
                    // The event is not disposed. Both closures capture it and terminate, so these
                    // locals outlive this block until the helper threads finish.
                    var waitHandle = new ManualResetEvent(false);
                    var terminate = false;

                    // The registration check goes through the shell's synchronizing invoker so
                    // that it runs on the UI thread. Invoke blocks this helper thread until the
                    // callback returns, which is why the call sits on its own background thread
                    // rather than on the checking thread.
                    new Thread(() =>
                    {
                        ((ISynchronizeInvoke)ServiceManager.SyncInvoke).Invoke(new SyncCallback(() =>
                        {
                            terminate = CheckRegistration(LicenseAssemblyName(-5121741788995355868, -1149076815, -3663, 269743317, 174, 12607, -200329580));
                            // The event is set only after the result has been written, so a waiter
                            // that wakes on it sees the final value of terminate. If
                            // CheckRegistration throws, the event is never set and the waiting
                            // thread stays blocked.
                            waitHandle.Set();
                        }), null);
                    })
                    { Priority = ThreadPriority.BelowNormal, IsBackground = true }.Start();

                    // Only the standalone edition schedules a shutdown. In other hosts the
                    // registration check runs but its result is not acted on here.
                    if (ServiceManager.Shell.IdeType == IdeType.SQLStudio)
                        new Thread(() =>
                        {
                            waitHandle.WaitOne();

                            // A true result from the registration check leads to immediate
                            // termination. A false result delays termination by 600000
                            // milliseconds (ten minutes), but the process is still ended
                            // afterwards.
                            if (!terminate)
                                Thread.Sleep(600000);

                            Terminate();
                        })
                        { Priority = ThreadPriority.BelowNormal, IsBackground = true }.Start();
                }
            }
            finally
            {
                // Clearing the flag in finally lets a later call to Check start a new pass once
                // this one ends, even if it returned early or threw.
                first = false;
            }
        })
        {
            Priority = ThreadPriority.BelowNormal,
            IsBackground = true
        }.Start();
        return;
    }

}
