namespace StartupChecks
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    internal sealed class StartupChecker
    {
        private static volatile bool isStarted;
        private static System.Threading.ThreadStart runChecksStart;

        private static string BuildVerifyMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14, int k15, byte k16, int k17, byte k18, short k19, long k20, byte k21, byte k22, int k23, int k24, long k25, long k26)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k13 >> 32) ^ 99L) & 255L));
            bytes.Add((byte)(((k26 >> 32) ^ 171L) & 255L));
            bytes.Add((byte)116);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k17) ^ 116) & 255));
            bytes.Add((byte)(((k2 >> 16) ^ 250) & 255));
            bytes.Add((byte)(((k4 >> 32) ^ 166L) & 255L));
            bytes.Add((byte)(((k10 >> 8) ^ 104L) & 255L));
            bytes.Add((byte)110);
            bytes.Add((byte)(((k4 >> 8) ^ 92L) & 255L));
            bytes.Add((byte)(((k13 >> 24) ^ 182L) & 255L));
            bytes.Add((byte)(((k9) ^ 160) & 255));
            bytes.Add((byte)78);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k9 >> 8) ^ 135) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k11 >> 8) ^ 64) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)101);
            bytes.Add((byte)(((k2 >> 24) ^ 172) & 255));
            bytes.Add((byte)83);
            bytes.Add((byte)(((k10 >> 40) ^ 101L) & 255L));
            bytes.Add((byte)105);
            bytes.Add((byte)(((k13) ^ 222L) & 255L));
            bytes.Add((byte)(((k1 >> 16) ^ 99) & 255));
            bytes.Add((byte)(((k16) ^ 132) & 255));
            bytes.Add((byte)(((k8 >> 32) ^ 57L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k17 >> 16) ^ 171) & 255));
            bytes.Add((byte)(((k26 >> 16) ^ 109L) & 255L));
            bytes.Add((byte)(((k1 >> 24) ^ 250) & 255));
            bytes.Add((byte)(((k23 >> 8) ^ 141) & 255));
            bytes.Add((byte)(((k24 >> 24) ^ 254) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)114);
            bytes.Add((byte)(((k18) ^ 144) & 255));
            bytes.Add((byte)(((k8 >> 40) ^ 237L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)86);
            bytes.Add((byte)(((k10 >> 24) ^ 170L) & 255L));
            bytes.Add((byte)101);
            bytes.Add((byte)(((k10 >> 16) ^ 108L) & 255L));
            bytes.Add((byte)114);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k17 >> 8) ^ 85) & 255));
            bytes.Add((byte)(((k13 >> 16) ^ 4L) & 255L));
            bytes.Add((byte)(((k20 >> 56) ^ 137L) & 255L));
            bytes.Add((byte)(((k12 >> 8) ^ 188) & 255));
            bytes.Add((byte)(((k5 >> 48) ^ 114L) & 255L));
            bytes.Add((byte)(((k4 >> 56) ^ 31L) & 255L));
            bytes.Add((byte)(((k20 >> 8) ^ 228L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k8 >> 16) ^ 58L) & 255L));
            bytes.Add((byte)(((k9 >> 16) ^ 65) & 255));
            bytes.Add((byte)(((k5 >> 56) ^ 89L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)105);
            bytes.Add((byte)0);
            bytes.Add((byte)111);
            bytes.Add((byte)0);
            bytes.Add((byte)110);
            bytes.Add((byte)0);
            bytes.Add((byte)69);
            bytes.Add((byte)(((k26) ^ 79L) & 255L));
            bytes.Add((byte)(((k12 >> 16) ^ 98) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)((k1) ^ 93));
            bytes.Add((byte)((k1 >> 8) ^ 158));
            bytes.Add((byte)((k2) ^ 192));
            bytes.Add((byte)((k2 >> 8) ^ 80));
            bytes.Add((byte)((k3) ^ 237));
            bytes.Add((byte)((k4) ^ 20L));
            bytes.Add((byte)((k4 >> 16) ^ 34L));
            bytes.Add((byte)((k4 >> 24) ^ 39L));
            bytes.Add((byte)((k4 >> 40) ^ 181L));
            bytes.Add((byte)((k4 >> 48) ^ 251L));
            bytes.Add((byte)((k5) ^ 6L));
            bytes.Add((byte)((k5 >> 8) ^ 193L));
            bytes.Add((byte)((k5 >> 16) ^ 36L));
            bytes.Add((byte)((k5 >> 24) ^ 234L));
            bytes.Add((byte)((k5 >> 32) ^ 110L));
            bytes.Add((byte)((k5 >> 40) ^ 208L));
            bytes.Add((byte)((k6) ^ 32));
            bytes.Add((byte)((k6 >> 8) ^ 148));
            bytes.Add((byte)((k7) ^ 193));
            bytes.Add((byte)((k8) ^ 116L));
            bytes.Add((byte)((k8 >> 8) ^ 242L));
            bytes.Add((byte)((k8 >> 24) ^ 73L));
            bytes.Add((byte)((k8 >> 48) ^ 88L));
            bytes.Add((byte)((k8 >> 56) ^ 112L));
            bytes.Add((byte)((k9 >> 24) ^ 192));
            bytes.Add((byte)((k10) ^ 36L));
            bytes.Add((byte)((k10 >> 32) ^ 138L));
            bytes.Add((byte)((k10 >> 48) ^ 243L));
            bytes.Add((byte)((k10 >> 56) ^ 205L));
            bytes.Add((byte)((k11) ^ 119));
            bytes.Add((byte)((k11 >> 16) ^ 32));
            bytes.Add((byte)((k11 >> 24) ^ 69));
            bytes.Add((byte)((k12) ^ 196));
            bytes.Add((byte)((k12 >> 24) ^ 17));
            bytes.Add((byte)((k13 >> 8) ^ 196L));
            bytes.Add((byte)((k13 >> 40) ^ 122L));
            bytes.Add((byte)((k13 >> 48) ^ 5L));
            bytes.Add((byte)((k13 >> 56) ^ 8L));
            bytes.Add((byte)((k14) ^ 129));
            bytes.Add((byte)((k15) ^ 49));
            bytes.Add((byte)((k15 >> 8) & 255));
            bytes.Add((byte)((k15 >> 16) ^ 206));
            bytes.Add((byte)((k15 >> 24) ^ 79));
            bytes.Add((byte)((k17 >> 24) ^ 3));
            bytes.Add((byte)((k19) ^ 6));
            bytes.Add((byte)((k19 >> 8) ^ 51));
            bytes.Add((byte)((k20) ^ 152L));
            bytes.Add((byte)((k20 >> 16) ^ 194L));
            bytes.Add((byte)((k20 >> 24) ^ 200L));
            bytes.Add((byte)((k20 >> 32) ^ 232L));
            bytes.Add((byte)((k20 >> 40) ^ 204L));
            bytes.Add((byte)((k20 >> 48) ^ 217L));
            bytes.Add((byte)((k21) ^ 142));
            bytes.Add((byte)((k22) ^ 128));
            bytes.Add((byte)((k23) ^ 85));
            bytes.Add((byte)((k23 >> 16) ^ 220));
            bytes.Add((byte)((k23 >> 24) ^ 155));
            bytes.Add((byte)((k24) ^ 22));
            bytes.Add((byte)((k24 >> 8) ^ 53));
            bytes.Add((byte)((k24 >> 16) ^ 221));
            bytes.Add((byte)((k25) ^ 161L));
            bytes.Add((byte)((k25 >> 8) ^ 192L));
            bytes.Add((byte)((k25 >> 16) ^ 193L));
            bytes.Add((byte)((k25 >> 24) ^ 132L));
            bytes.Add((byte)((k25 >> 32) ^ 190L));
            bytes.Add((byte)((k25 >> 40) ^ 23L));
            bytes.Add((byte)((k25 >> 48) ^ 151L));
            bytes.Add((byte)((k25 >> 56) ^ 210L));
            bytes.Add((byte)((k26 >> 8) ^ 108L));
            bytes.Add((byte)((k26 >> 24) ^ 37L));
            bytes.Add((byte)((k26 >> 40) ^ 47L));
            bytes.Add((byte)((k26 >> 48) ^ 170L));
            bytes.Add((byte)((k26 >> 56) ^ 174L));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildCurrentInstanceMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14, int k15)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)('G'));
            bytes.Add((byte)(((k8 >> 56) ^ 164L) & 255L));
            bytes.Add((byte)(((k9 >> 8) ^ 49) & 255));
            bytes.Add((byte)(((k8) ^ 70L) & 255L));
            bytes.Add((byte)116);
            bytes.Add((byte)(((k15 >> 24) ^ 9) & 255));
            bytes.Add((byte)(((k1 >> 24) ^ 36) & 255));
            bytes.Add((byte)(((k13 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 48) ^ 136L) & 255L));
            bytes.Add((byte)(((k2) ^ 237) & 255));
            bytes.Add((byte)(((k6 >> 8) ^ 213) & 255));
            bytes.Add((byte)(((k5 >> 32) ^ 99L) & 255L));
            bytes.Add((byte)(((k9 >> 24) ^ 171) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k4) ^ 52L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)110);
            bytes.Add((byte)(((k5) ^ 166L) & 255L));
            bytes.Add((byte)(((k15 >> 16) ^ 104) & 255));
            bytes.Add((byte)(((k4 >> 8) ^ 189L) & 255L));
            bytes.Add((byte)80);
            bytes.Add((byte)0);
            bytes.Add((byte)114);
            bytes.Add((byte)(((k11 >> 24) ^ 168) & 255));
            bytes.Add((byte)(((k8 >> 8) ^ 137L) & 255L));
            bytes.Add((byte)(((k10 >> 40) ^ 135L) & 255L));
            bytes.Add((byte)(((k8 >> 48) ^ 234L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)101);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k10 >> 56) ^ 172L) & 255L));
            bytes.Add((byte)(((k1 >> 16) ^ 123) & 255));
            bytes.Add((byte)((k3) ^ 101));
            bytes.Add((byte)((k7) ^ 112));
            bytes.Add((byte)((k1) ^ 95));
            bytes.Add((byte)((k1 >> 8) ^ 40));
            bytes.Add((byte)((k2 >> 8) ^ 157));
            bytes.Add((byte)((k2 >> 16) ^ 64));
            bytes.Add((byte)((k2 >> 24) ^ 11));
            bytes.Add((byte)((k4 >> 16) ^ 164L));
            bytes.Add((byte)((k4 >> 24) ^ 94L));
            bytes.Add((byte)((k4 >> 32) ^ 156L));
            bytes.Add((byte)((k4 >> 40) ^ 73L));
            bytes.Add((byte)((k4 >> 48) ^ 30L));
            bytes.Add((byte)((k4 >> 56) ^ 248L));
            bytes.Add((byte)((k5 >> 8) ^ 94L));
            bytes.Add((byte)((k5 >> 16) ^ 58L));
            bytes.Add((byte)((k5 >> 24) ^ 100L));
            bytes.Add((byte)((k5 >> 40) ^ 197L));
            bytes.Add((byte)((k5 >> 56) ^ 8L));
            bytes.Add((byte)((k6) ^ 76));
            bytes.Add((byte)((k8 >> 16) ^ 112L));
            bytes.Add((byte)((k8 >> 24) ^ 247L));
            bytes.Add((byte)((k8 >> 32) ^ 73L));
            bytes.Add((byte)((k8 >> 40) ^ 130L));
            bytes.Add((byte)((k9) ^ 122));
            bytes.Add((byte)((k9 >> 16) ^ 27));
            bytes.Add((byte)((k10) ^ 223L));
            bytes.Add((byte)((k10 >> 8) ^ 111L));
            bytes.Add((byte)((k10 >> 16) ^ 154L));
            bytes.Add((byte)((k10 >> 24) ^ 194L));
            bytes.Add((byte)((k10 >> 32) ^ 143L));
            bytes.Add((byte)((k10 >> 48) ^ 235L));
            bytes.Add((byte)((k11) ^ 130));
            bytes.Add((byte)((k11 >> 8) ^ 4));
            bytes.Add((byte)((k11 >> 16) ^ 222));
            bytes.Add((byte)((k12) ^ 16));
            bytes.Add((byte)((k12 >> 8) ^ 43));
            bytes.Add((byte)((k12 >> 16) ^ 140));
            bytes.Add((byte)((k12 >> 24) ^ 180));
            bytes.Add((byte)((k13) ^ 12L));
            bytes.Add((byte)((k13 >> 8) ^ 54L));
            bytes.Add((byte)((k13 >> 16) ^ 61L));
            bytes.Add((byte)((k13 >> 24) ^ 14L));
            bytes.Add((byte)((k13 >> 32) ^ 66L));
            bytes.Add((byte)((k13 >> 40) ^ 175L));
            bytes.Add((byte)((k13 >> 48) ^ 20L));
            bytes.Add((byte)((k14) ^ 113));
            bytes.Add((byte)((k15) ^ 245));
            bytes.Add((byte)((k15 >> 8) ^ 125));
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildExitMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k6) ^ 174) & 255));
            bytes.Add((byte)(((k13) ^ 11L) & 255L));
            bytes.Add((byte)(((k8 >> 40) ^ 164L) & 255L));
            bytes.Add((byte)(((k8 >> 56) ^ 49L) & 255L));
            bytes.Add((byte)((k7) ^ 70));
            bytes.Add((byte)0);
            bytes.Add((byte)((k14) ^ 9));
            bytes.Add((byte)(((k1 >> 24) ^ 36) & 255));
            bytes.Add((byte)(((k13 >> 24) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 32) ^ 136L) & 255L));
            bytes.Add((byte)(((k2) ^ 237) & 255));
            bytes.Add((byte)(((k5 >> 48) ^ 213L) & 255L));
            bytes.Add((byte)(((k5 >> 16) ^ 99L) & 255L));
            bytes.Add((byte)(((k9 >> 8) ^ 171) & 255));
            bytes.Add((byte)116);
            bytes.Add((byte)((k3) ^ 52));
            bytes.Add((byte)101);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k4 >> 56) ^ 166L) & 255L));
            bytes.Add((byte)(((k13 >> 56) ^ 104L) & 255L));
            bytes.Add((byte)(((k4 >> 8) ^ 189L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)111);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k11) ^ 168) & 255));
            bytes.Add((byte)(((k8) ^ 137L) & 255L));
            bytes.Add((byte)(((k10 >> 24) ^ 135L) & 255L));
            bytes.Add((byte)(((k8 >> 32) ^ 234L) & 255L));
            bytes.Add((byte)115);
            bytes.Add((byte)0);
            bytes.Add((byte)115);
            bytes.Add((byte)(((k10 >> 32) ^ 172L) & 255L));
            bytes.Add((byte)((k1) ^ 248));
            bytes.Add((byte)((k1 >> 8) ^ 144));
            bytes.Add((byte)((k1 >> 16) ^ 210));
            bytes.Add((byte)((k2 >> 8) ^ 226));
            bytes.Add((byte)((k2 >> 16) ^ 20));
            bytes.Add((byte)((k2 >> 24) ^ 2));
            bytes.Add((byte)((k4) ^ 79L));
            bytes.Add((byte)((k4 >> 16) ^ 27L));
            bytes.Add((byte)((k4 >> 24) ^ 193L));
            bytes.Add((byte)((k4 >> 32) ^ 141L));
            bytes.Add((byte)((k4 >> 40) ^ 50L));
            bytes.Add((byte)((k4 >> 48) ^ 103L));
            bytes.Add((byte)((k5) ^ 156L));
            bytes.Add((byte)((k5 >> 8) ^ 73L));
            bytes.Add((byte)((k5 >> 24) ^ 248L));
            bytes.Add((byte)((k5 >> 40) ^ 142L));
            bytes.Add((byte)((k5 >> 56) ^ 70L));
            bytes.Add((byte)((k6 >> 8) ^ 61));
            bytes.Add((byte)((k8 >> 8) ^ 94L));
            bytes.Add((byte)((k8 >> 16) ^ 58L));
            bytes.Add((byte)((k8 >> 24) ^ 100L));
            bytes.Add((byte)((k8 >> 48) ^ 150L));
            bytes.Add((byte)((k9) ^ 229));
            bytes.Add((byte)((k9 >> 16) ^ 166));
            bytes.Add((byte)((k9 >> 24) ^ 54));
            bytes.Add((byte)((k10) ^ 71L));
            bytes.Add((byte)((k10 >> 8) ^ 176L));
            bytes.Add((byte)((k10 >> 16) ^ 112L));
            bytes.Add((byte)((k10 >> 40) ^ 130L));
            bytes.Add((byte)((k10 >> 48) ^ 131L));
            bytes.Add((byte)((k10 >> 56) ^ 135L));
            bytes.Add((byte)((k11 >> 8) ^ 229));
            bytes.Add((byte)((k11 >> 16) ^ 27));
            bytes.Add((byte)((k11 >> 24) ^ 234));
            bytes.Add((byte)((k12) ^ 144));
            bytes.Add((byte)((k12 >> 8) ^ 186));
            bytes.Add((byte)((k12 >> 16) ^ 235));
            bytes.Add((byte)((k12 >> 24) ^ 128));
            bytes.Add((byte)((k13 >> 8) ^ 4L));
            bytes.Add((byte)((k13 >> 16) ^ 222L));
            bytes.Add((byte)((k13 >> 32) ^ 222L));
            bytes.Add((byte)((k13 >> 40) ^ 111L));
            bytes.Add((byte)((k13 >> 48) ^ 154L));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildKeyTokenMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14, int k15)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)('G'));
            bytes.Add((byte)(((k8 >> 56) ^ 164L) & 255L));
            bytes.Add((byte)(((k9 >> 8) ^ 49) & 255));
            bytes.Add((byte)(((k8) ^ 70L) & 255L));
            bytes.Add((byte)116);
            bytes.Add((byte)(((k15 >> 24) ^ 9) & 255));
            bytes.Add((byte)(((k1 >> 24) ^ 36) & 255));
            bytes.Add((byte)(((k13 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 48) ^ 136L) & 255L));
            bytes.Add((byte)(((k2) ^ 237) & 255));
            bytes.Add((byte)(((k6 >> 8) ^ 213) & 255));
            bytes.Add((byte)(((k5 >> 32) ^ 99L) & 255L));
            bytes.Add((byte)(((k9 >> 24) ^ 171) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k4) ^ 52L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)99);
            bytes.Add((byte)(((k5) ^ 166L) & 255L));
            bytes.Add((byte)(((k15 >> 16) ^ 104) & 255));
            bytes.Add((byte)(((k4 >> 8) ^ 189L) & 255L));
            bytes.Add((byte)101);
            bytes.Add((byte)0);
            bytes.Add((byte)121);
            bytes.Add((byte)(((k11 >> 24) ^ 168) & 255));
            bytes.Add((byte)(((k8 >> 8) ^ 137L) & 255L));
            bytes.Add((byte)(((k10 >> 40) ^ 135L) & 255L));
            bytes.Add((byte)(((k8 >> 48) ^ 234L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)107);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k10 >> 56) ^ 172L) & 255L));
            bytes.Add((byte)(((k1 >> 16) ^ 123) & 255));
            bytes.Add((byte)((k3) ^ 101));
            bytes.Add((byte)((k7) ^ 112));
            bytes.Add((byte)((k1) ^ 95));
            bytes.Add((byte)((k1 >> 8) ^ 40));
            bytes.Add((byte)((k2 >> 8) ^ 157));
            bytes.Add((byte)((k2 >> 16) ^ 64));
            bytes.Add((byte)((k2 >> 24) ^ 11));
            bytes.Add((byte)((k4 >> 16) ^ 164L));
            bytes.Add((byte)((k4 >> 24) ^ 94L));
            bytes.Add((byte)((k4 >> 32) ^ 156L));
            bytes.Add((byte)((k4 >> 40) ^ 73L));
            bytes.Add((byte)((k4 >> 48) ^ 30L));
            bytes.Add((byte)((k4 >> 56) ^ 248L));
            bytes.Add((byte)((k5 >> 8) ^ 94L));
            bytes.Add((byte)((k5 >> 16) ^ 58L));
            bytes.Add((byte)((k5 >> 24) ^ 100L));
            bytes.Add((byte)((k5 >> 40) ^ 197L));
            bytes.Add((byte)((k5 >> 56) ^ 8L));
            bytes.Add((byte)((k6) ^ 76));
            bytes.Add((byte)((k8 >> 16) ^ 112L));
            bytes.Add((byte)((k8 >> 24) ^ 247L));
            bytes.Add((byte)((k8 >> 32) ^ 73L));
            bytes.Add((byte)((k8 >> 40) ^ 130L));
            bytes.Add((byte)((k9) ^ 122));
            bytes.Add((byte)((k9 >> 16) ^ 27));
            bytes.Add((byte)((k10) ^ 223L));
            bytes.Add((byte)((k10 >> 8) ^ 111L));
            bytes.Add((byte)((k10 >> 16) ^ 154L));
            bytes.Add((byte)((k10 >> 24) ^ 194L));
            bytes.Add((byte)((k10 >> 32) ^ 143L));
            bytes.Add((byte)((k10 >> 48) ^ 235L));
            bytes.Add((byte)((k11) ^ 130));
            bytes.Add((byte)((k11 >> 8) ^ 4));
            bytes.Add((byte)((k11 >> 16) ^ 222));
            bytes.Add((byte)((k12) ^ 16));
            bytes.Add((byte)((k12 >> 8) ^ 43));
            bytes.Add((byte)((k12 >> 16) ^ 140));
            bytes.Add((byte)((k12 >> 24) ^ 180));
            bytes.Add((byte)((k13) ^ 12L));
            bytes.Add((byte)((k13 >> 8) ^ 54L));
            bytes.Add((byte)((k13 >> 16) ^ 61L));
            bytes.Add((byte)((k13 >> 24) ^ 14L));
            bytes.Add((byte)((k13 >> 32) ^ 66L));
            bytes.Add((byte)((k13 >> 40) ^ 175L));
            bytes.Add((byte)((k13 >> 48) ^ 20L));
            bytes.Add((byte)((k14) ^ 113));
            bytes.Add((byte)((k15) ^ 245));
            bytes.Add((byte)((k15 >> 8) ^ 125));
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildHelperAssemblyName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14, int k15, byte k16)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k9 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k8 >> 8) ^ 49L) & 255L));
            bytes.Add((byte)('e'));
            bytes.Add((byte)((k16) ^ 250));
            bytes.Add((byte)((k2) ^ 9));
            bytes.Add((byte)((k14) ^ 36));
            bytes.Add((byte)(((k5 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k1 >> 24) ^ 136) & 255));
            bytes.Add((byte)(((k6 >> 8) ^ 237) & 255));
            bytes.Add((byte)(((k5 >> 40) ^ 213L) & 255L));
            bytes.Add((byte)(((k9 >> 24) ^ 99) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k4) ^ 3L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)83);
            bytes.Add((byte)(((k5 >> 8) ^ 250L) & 255L));
            bytes.Add((byte)(((k15 >> 24) ^ 166) & 255));
            bytes.Add((byte)(((k4 >> 16) ^ 104L) & 255L));
            bytes.Add((byte)101);
            bytes.Add((byte)0);
            bytes.Add((byte)108);
            bytes.Add((byte)(((k12) ^ 160) & 255));
            bytes.Add((byte)(((k8 >> 16) ^ 168L) & 255L));
            bytes.Add((byte)(((k10 >> 48) ^ 137L) & 255L));
            bytes.Add((byte)(((k8 >> 56) ^ 135L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)85);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k10 >> 56) ^ 78L) & 255L));
            bytes.Add((byte)(((k2 >> 8) ^ 172) & 255));
            bytes.Add((byte)((k3) ^ 123));
            bytes.Add((byte)(((k8) ^ 101L) & 255L));
            bytes.Add((byte)108);
            bytes.Add((byte)(((k2 >> 24) ^ 222) & 255));
            bytes.Add((byte)(((k10 >> 16) ^ 99L) & 255L));
            bytes.Add((byte)(((k5 >> 48) ^ 132L) & 255L));
            bytes.Add((byte)((k1) ^ 56));
            bytes.Add((byte)((k1 >> 8) ^ 175));
            bytes.Add((byte)((k1 >> 16) ^ 164));
            bytes.Add((byte)((k2 >> 16) ^ 150));
            bytes.Add((byte)((k4 >> 8) ^ 31L));
            bytes.Add((byte)((k4 >> 24) ^ 139L));
            bytes.Add((byte)((k4 >> 32) ^ 44L));
            bytes.Add((byte)((k4 >> 40) ^ 194L));
            bytes.Add((byte)((k4 >> 48) ^ 18L));
            bytes.Add((byte)((k4 >> 56) ^ 183L));
            bytes.Add((byte)((k5) ^ 104L));
            bytes.Add((byte)((k5 >> 16) ^ 82L));
            bytes.Add((byte)((k5 >> 24) ^ 136L));
            bytes.Add((byte)((k5 >> 32) ^ 90L));
            bytes.Add((byte)((k6) ^ 149));
            bytes.Add((byte)((k7) ^ 253));
            bytes.Add((byte)((k8 >> 24) ^ 238L));
            bytes.Add((byte)((k8 >> 32) ^ 90L));
            bytes.Add((byte)((k8 >> 40) ^ 5L));
            bytes.Add((byte)((k8 >> 48) ^ 196L));
            bytes.Add((byte)((k9) ^ 178));
            bytes.Add((byte)((k9 >> 16) ^ 56));
            bytes.Add((byte)((k10) ^ 16L));
            bytes.Add((byte)((k10 >> 8) ^ 111L));
            bytes.Add((byte)((k10 >> 24) ^ 125L));
            bytes.Add((byte)((k10 >> 32) ^ 91L));
            bytes.Add((byte)((k10 >> 40) ^ 55L));
            bytes.Add((byte)((k11) ^ 207));
            bytes.Add((byte)((k11 >> 8) ^ 124));
            bytes.Add((byte)((k11 >> 16) ^ 100));
            bytes.Add((byte)((k11 >> 24) ^ 178));
            bytes.Add((byte)((k12 >> 8) ^ 125));
            bytes.Add((byte)((k12 >> 16) ^ 55));
            bytes.Add((byte)((k12 >> 24) ^ 122));
            bytes.Add((byte)((k13) ^ 153L));
            bytes.Add((byte)((k13 >> 8) ^ 168L));
            bytes.Add((byte)((k13 >> 16) ^ 163L));
            bytes.Add((byte)((k13 >> 24) ^ 156L));
            bytes.Add((byte)((k13 >> 32) ^ 237L));
            bytes.Add((byte)((k13 >> 40) ^ 126L));
            bytes.Add((byte)((k13 >> 48) ^ 135L));
            bytes.Add((byte)((k13 >> 56) ^ 252L));
            bytes.Add((byte)((k15) ^ 71));
            bytes.Add((byte)((k15 >> 8) ^ 154));
            bytes.Add((byte)((k15 >> 16) ^ 64));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildHelperTypeName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14, int k15, byte k16, int k17, byte k18, short k19, long k20, byte k21, byte k22, int k23, int k24, long k25, long k26)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k13 >> 32) ^ 99L) & 255L));
            bytes.Add((byte)(((k26 >> 32) ^ 171L) & 255L));
            bytes.Add((byte)101);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k17) ^ 116) & 255));
            bytes.Add((byte)(((k2 >> 16) ^ 250) & 255));
            bytes.Add((byte)(((k4 >> 32) ^ 166L) & 255L));
            bytes.Add((byte)(((k10 >> 8) ^ 104L) & 255L));
            bytes.Add((byte)114);
            bytes.Add((byte)(((k4 >> 8) ^ 92L) & 255L));
            bytes.Add((byte)(((k13 >> 24) ^ 182L) & 255L));
            bytes.Add((byte)(((k9) ^ 160) & 255));
            bytes.Add((byte)46);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k9 >> 8) ^ 135) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k11 >> 8) ^ 64) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)109);
            bytes.Add((byte)(((k2 >> 24) ^ 172) & 255));
            bytes.Add((byte)109);
            bytes.Add((byte)(((k10 >> 40) ^ 101L) & 255L));
            bytes.Add((byte)111);
            bytes.Add((byte)(((k13) ^ 222L) & 255L));
            bytes.Add((byte)(((k1 >> 16) ^ 99) & 255));
            bytes.Add((byte)(((k16) ^ 132) & 255));
            bytes.Add((byte)(((k8 >> 32) ^ 57L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k17 >> 16) ^ 171) & 255));
            bytes.Add((byte)(((k26 >> 16) ^ 109L) & 255L));
            bytes.Add((byte)(((k1 >> 24) ^ 250) & 255));
            bytes.Add((byte)(((k23 >> 8) ^ 141) & 255));
            bytes.Add((byte)(((k24 >> 24) ^ 254) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)97);
            bytes.Add((byte)(((k18) ^ 144) & 255));
            bytes.Add((byte)(((k8 >> 40) ^ 237L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)101);
            bytes.Add((byte)(((k10 >> 24) ^ 170L) & 255L));
            bytes.Add((byte)78);
            bytes.Add((byte)(((k10 >> 16) ^ 108L) & 255L));
            bytes.Add((byte)97);
            bytes.Add((byte)0);
            bytes.Add((byte)(((k17 >> 8) ^ 85) & 255));
            bytes.Add((byte)(((k13 >> 16) ^ 4L) & 255L));
            bytes.Add((byte)(((k20 >> 56) ^ 137L) & 255L));
            bytes.Add((byte)(((k12 >> 8) ^ 188) & 255));
            bytes.Add((byte)(((k5 >> 48) ^ 114L) & 255L));
            bytes.Add((byte)(((k4 >> 56) ^ 31L) & 255L));
            bytes.Add((byte)(((k20 >> 8) ^ 228L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k8 >> 16) ^ 58L) & 255L));
            bytes.Add((byte)(((k9 >> 16) ^ 65) & 255));
            bytes.Add((byte)(((k5 >> 56) ^ 89L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)116);
            bytes.Add((byte)0);
            bytes.Add((byte)104);
            bytes.Add((byte)0);
            bytes.Add((byte)111);
            bytes.Add((byte)0);
            bytes.Add((byte)100);
            bytes.Add((byte)(((k26) ^ 79L) & 255L));
            bytes.Add((byte)(((k12 >> 16) ^ 98) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)((k1) ^ 93));
            bytes.Add((byte)((k1 >> 8) ^ 158));
            bytes.Add((byte)((k2) ^ 192));
            bytes.Add((byte)((k2 >> 8) ^ 80));
            bytes.Add((byte)((k3) ^ 237));
            bytes.Add((byte)((k4) ^ 20L));
            bytes.Add((byte)((k4 >> 16) ^ 34L));
            bytes.Add((byte)((k4 >> 24) ^ 39L));
            bytes.Add((byte)((k4 >> 40) ^ 181L));
            bytes.Add((byte)((k4 >> 48) ^ 251L));
            bytes.Add((byte)((k5) ^ 6L));
            bytes.Add((byte)((k5 >> 8) ^ 193L));
            bytes.Add((byte)((k5 >> 16) ^ 36L));
            bytes.Add((byte)((k5 >> 24) ^ 234L));
            bytes.Add((byte)((k5 >> 32) ^ 110L));
            bytes.Add((byte)((k5 >> 40) ^ 208L));
            bytes.Add((byte)((k6) ^ 32));
            bytes.Add((byte)((k6 >> 8) ^ 148));
            bytes.Add((byte)((k7) ^ 193));
            bytes.Add((byte)((k8) ^ 116L));
            bytes.Add((byte)((k8 >> 8) ^ 242L));
            bytes.Add((byte)((k8 >> 24) ^ 73L));
            bytes.Add((byte)((k8 >> 48) ^ 88L));
            bytes.Add((byte)((k8 >> 56) ^ 112L));
            bytes.Add((byte)((k9 >> 24) ^ 192));
            bytes.Add((byte)((k10) ^ 36L));
            bytes.Add((byte)((k10 >> 32) ^ 138L));
            bytes.Add((byte)((k10 >> 48) ^ 243L));
            bytes.Add((byte)((k10 >> 56) ^ 205L));
            bytes.Add((byte)((k11) ^ 119));
            bytes.Add((byte)((k11 >> 16) ^ 32));
            bytes.Add((byte)((k11 >> 24) ^ 69));
            bytes.Add((byte)((k12) ^ 196));
            bytes.Add((byte)((k12 >> 24) ^ 17));
            bytes.Add((byte)((k13 >> 8) ^ 196L));
            bytes.Add((byte)((k13 >> 40) ^ 122L));
            bytes.Add((byte)((k13 >> 48) ^ 5L));
            bytes.Add((byte)((k13 >> 56) ^ 8L));
            bytes.Add((byte)((k14) ^ 129));
            bytes.Add((byte)((k15) ^ 49));
            bytes.Add((byte)((k15 >> 8) & 255));
            bytes.Add((byte)((k15 >> 16) ^ 206));
            bytes.Add((byte)((k15 >> 24) ^ 79));
            bytes.Add((byte)((k17 >> 24) ^ 3));
            bytes.Add((byte)((k19) ^ 6));
            bytes.Add((byte)((k19 >> 8) ^ 51));
            bytes.Add((byte)((k20) ^ 152L));
            bytes.Add((byte)((k20 >> 16) ^ 194L));
            bytes.Add((byte)((k20 >> 24) ^ 200L));
            bytes.Add((byte)((k20 >> 32) ^ 232L));
            bytes.Add((byte)((k20 >> 40) ^ 204L));
            bytes.Add((byte)((k20 >> 48) ^ 217L));
            bytes.Add((byte)((k21) ^ 142));
            bytes.Add((byte)((k22) ^ 128));
            bytes.Add((byte)((k23) ^ 85));
            bytes.Add((byte)((k23 >> 16) ^ 220));
            bytes.Add((byte)((k23 >> 24) ^ 155));
            bytes.Add((byte)((k24) ^ 22));
            bytes.Add((byte)((k24 >> 8) ^ 53));
            bytes.Add((byte)((k24 >> 16) ^ 221));
            bytes.Add((byte)((k25) ^ 161L));
            bytes.Add((byte)((k25 >> 8) ^ 192L));
            bytes.Add((byte)((k25 >> 16) ^ 193L));
            bytes.Add((byte)((k25 >> 24) ^ 132L));
            bytes.Add((byte)((k25 >> 32) ^ 190L));
            bytes.Add((byte)((k25 >> 40) ^ 23L));
            bytes.Add((byte)((k25 >> 48) ^ 151L));
            bytes.Add((byte)((k25 >> 56) ^ 210L));
            bytes.Add((byte)((k26 >> 8) ^ 108L));
            bytes.Add((byte)((k26 >> 24) ^ 37L));
            bytes.Add((byte)((k26 >> 40) ^ 47L));
            bytes.Add((byte)((k26 >> 48) ^ 170L));
            bytes.Add((byte)((k26 >> 56) ^ 174L));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildGetTypeMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k5 >> 16) ^ 151L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)('e'));
            bytes.Add((byte)(((k5 >> 56) ^ 180L) & 255L));
            bytes.Add((byte)(((k2 >> 16) ^ 212) & 255));
            bytes.Add((byte)(((k8 >> 56) ^ 29L) & 255L));
            bytes.Add((byte)(((k4 >> 40) ^ 174L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k6 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k5 >> 40) ^ 49L) & 255L));
            bytes.Add((byte)(((k5) ^ 70L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 32) ^ 9L) & 255L));
            bytes.Add((byte)(((k6) ^ 36) & 255));
            bytes.Add((byte)((k1) ^ 65));
            bytes.Add((byte)((k1 >> 8) ^ 93));
            bytes.Add((byte)((k1 >> 16) ^ 28));
            bytes.Add((byte)((k1 >> 24) ^ 194));
            bytes.Add((byte)((k2) ^ 155));
            bytes.Add((byte)((k2 >> 8) ^ 249));
            bytes.Add((byte)((k2 >> 24) ^ 56));
            bytes.Add((byte)((k3) ^ 99));
            bytes.Add((byte)((k4) ^ 241L));
            bytes.Add((byte)((k4 >> 8) ^ 251L));
            bytes.Add((byte)((k4 >> 16) ^ 130L));
            bytes.Add((byte)((k4 >> 24) ^ 68L));
            bytes.Add((byte)((k4 >> 32) ^ 132L));
            bytes.Add((byte)((k4 >> 48) ^ 76L));
            bytes.Add((byte)((k4 >> 56) ^ 66L));
            bytes.Add((byte)((k5 >> 8) ^ 88L));
            bytes.Add((byte)((k5 >> 24) ^ 70L));
            bytes.Add((byte)((k5 >> 48) ^ 103L));
            bytes.Add((byte)((k7) ^ 15));
            bytes.Add((byte)((k8) ^ 224L));
            bytes.Add((byte)((k8 >> 8) ^ 252L));
            bytes.Add((byte)((k8 >> 16) ^ 170L));
            bytes.Add((byte)((k8 >> 24) ^ 206L));
            bytes.Add((byte)((k8 >> 32) ^ 90L));
            bytes.Add((byte)((k8 >> 40) ^ 62L));
            bytes.Add((byte)((k8 >> 48) ^ 223L));
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildAssemblyNameMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k5 >> 16) ^ 151L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)101);
            bytes.Add((byte)(((k5 >> 56) ^ 180L) & 255L));
            bytes.Add((byte)(((k2 >> 16) ^ 212) & 255));
            bytes.Add((byte)(((k8 >> 56) ^ 29L) & 255L));
            bytes.Add((byte)(((k4 >> 40) ^ 174L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k6 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k5 >> 40) ^ 49L) & 255L));
            bytes.Add((byte)(((k5) ^ 70L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 32) ^ 9L) & 255L));
            bytes.Add((byte)(((k6) ^ 36) & 255));
            bytes.Add((byte)((k1) ^ 65));
            bytes.Add((byte)((k1 >> 8) ^ 93));
            bytes.Add((byte)((k1 >> 16) ^ 28));
            bytes.Add((byte)((k1 >> 24) ^ 194));
            bytes.Add((byte)((k2) ^ 155));
            bytes.Add((byte)((k2 >> 8) ^ 249));
            bytes.Add((byte)((k2 >> 24) ^ 56));
            bytes.Add((byte)((k3) ^ 99));
            bytes.Add((byte)((k4) ^ 241L));
            bytes.Add((byte)((k4 >> 8) ^ 251L));
            bytes.Add((byte)((k4 >> 16) ^ 130L));
            bytes.Add((byte)((k4 >> 24) ^ 68L));
            bytes.Add((byte)((k4 >> 32) ^ 132L));
            bytes.Add((byte)((k4 >> 48) ^ 76L));
            bytes.Add((byte)((k4 >> 56) ^ 66L));
            bytes.Add((byte)((k5 >> 8) ^ 88L));
            bytes.Add((byte)((k5 >> 24) ^ 70L));
            bytes.Add((byte)((k5 >> 48) ^ 103L));
            bytes.Add((byte)((k7) ^ 15));
            bytes.Add((byte)((k8) ^ 224L));
            bytes.Add((byte)((k8 >> 8) ^ 252L));
            bytes.Add((byte)((k8 >> 16) ^ 170L));
            bytes.Add((byte)((k8 >> 24) ^ 206L));
            bytes.Add((byte)((k8 >> 32) ^ 90L));
            bytes.Add((byte)((k8 >> 40) ^ 62L));
            bytes.Add((byte)((k8 >> 48) ^ 223L));
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildLoadMethodName(int k1, int k2, byte k3, long k4, long k5, short k6)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k1 >> 8) ^ 59) & 255));
            bytes.Add((byte)(((k2 >> 16) ^ 241) & 255));
            bytes.Add((byte)(((k6 >> 8) ^ 151) & 255));
            bytes.Add((byte)(((k2) ^ 209) & 255));
            bytes.Add((byte)(((k4 >> 48) ^ 164L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)100);
            bytes.Add((byte)(((k5 >> 8) ^ 29L) & 255L));
            bytes.Add((byte)((k1) ^ 238));
            bytes.Add((byte)((k1 >> 16) ^ 28));
            bytes.Add((byte)((k1 >> 24) ^ 254));
            bytes.Add((byte)((k2 >> 8) ^ 100));
            bytes.Add((byte)((k2 >> 24) ^ 58));
            bytes.Add((byte)((k3) ^ 165));
            bytes.Add((byte)((k4) ^ 163L));
            bytes.Add((byte)((k4 >> 8) ^ 255L));
            bytes.Add((byte)((k4 >> 16) ^ 180L));
            bytes.Add((byte)((k4 >> 24) ^ 209L));
            bytes.Add((byte)((k4 >> 32) ^ 237L));
            bytes.Add((byte)((k4 >> 40) ^ 10L));
            bytes.Add((byte)((k4 >> 56) ^ 52L));
            bytes.Add((byte)((k5) ^ 18L));
            bytes.Add((byte)((k5 >> 16) ^ 1L));
            bytes.Add((byte)((k5 >> 24) ^ 187L));
            bytes.Add((byte)((k5 >> 32) ^ 16L));
            bytes.Add((byte)((k5 >> 40) ^ 193L));
            bytes.Add((byte)((k5 >> 48) ^ 71L));
            bytes.Add((byte)((k5 >> 56) ^ 80L));
            bytes.Add((byte)((k6) ^ 38));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildFallbackMethodName(int k1, int k2, byte k3, long k4, long k5, short k6)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)(((k1 >> 8) ^ 59) & 255));
            bytes.Add((byte)(((k2 >> 16) ^ 241) & 255));
            bytes.Add((byte)(((k6 >> 8) ^ 151) & 255));
            bytes.Add((byte)(((k2) ^ 209) & 255));
            bytes.Add((byte)(((k4 >> 48) ^ 164L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)108);
            bytes.Add((byte)(((k5 >> 8) ^ 29L) & 255L));
            bytes.Add((byte)((k1) ^ 238));
            bytes.Add((byte)((k1 >> 16) ^ 28));
            bytes.Add((byte)((k1 >> 24) ^ 254));
            bytes.Add((byte)((k2 >> 8) ^ 100));
            bytes.Add((byte)((k2 >> 24) ^ 58));
            bytes.Add((byte)((k3) ^ 165));
            bytes.Add((byte)((k4) ^ 163L));
            bytes.Add((byte)((k4 >> 8) ^ 255L));
            bytes.Add((byte)((k4 >> 16) ^ 180L));
            bytes.Add((byte)((k4 >> 24) ^ 209L));
            bytes.Add((byte)((k4 >> 32) ^ 237L));
            bytes.Add((byte)((k4 >> 40) ^ 10L));
            bytes.Add((byte)((k4 >> 56) ^ 52L));
            bytes.Add((byte)((k5) ^ 18L));
            bytes.Add((byte)((k5 >> 16) ^ 1L));
            bytes.Add((byte)((k5 >> 24) ^ 187L));
            bytes.Add((byte)((k5 >> 32) ^ 16L));
            bytes.Add((byte)((k5 >> 40) ^ 193L));
            bytes.Add((byte)((k5 >> 48) ^ 71L));
            bytes.Add((byte)((k5 >> 56) ^ 80L));
            bytes.Add((byte)((k6) ^ 38));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildFallbackTypeName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9, long k10, int k11, int k12, long k13, byte k14, int k15, byte k16, int k17, byte k18, short k19, long k20, byte k21)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)('S'));
            bytes.Add((byte)(((k4 >> 8) ^ 134L) & 255L));
            bytes.Add((byte)('y'));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 40) ^ 213L) & 255L));
            bytes.Add((byte)((k21) ^ 99));
            bytes.Add((byte)(((k4 >> 24) ^ 171L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)'e');
            bytes.Add((byte)0);
            bytes.Add((byte)(((k13 >> 56) ^ 250L) & 255L));
            bytes.Add((byte)(((k8 >> 48) ^ 166L) & 255L));
            bytes.Add((byte)(((k12 >> 16) ^ 104) & 255));
            bytes.Add((byte)(((k10 >> 8) ^ 189L) & 255L));
            bytes.Add((byte)'D');
            bytes.Add((byte)0);
            bytes.Add((byte)'i');
            bytes.Add((byte)(((k12 >> 24) ^ 168) & 255));
            bytes.Add((byte)(((k2) ^ 137) & 255));
            bytes.Add((byte)(((k4 >> 16) ^ 135L) & 255L));
            bytes.Add((byte)(((k8 >> 32) ^ 234L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k2 >> 24) ^ 156) & 255));
            bytes.Add((byte)(((k11) ^ 78) & 255));
            bytes.Add((byte)(((k8 >> 8) ^ 172L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)'s');
            bytes.Add((byte)(((k8 >> 16) ^ 112L) & 255L));
            bytes.Add((byte)'t');
            bytes.Add((byte)(((k9 >> 24) ^ 99) & 255));
            bytes.Add((byte)'i');
            bytes.Add((byte)0);
            bytes.Add((byte)(((k2 >> 8) ^ 137) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k9 >> 8) ^ 109) & 255));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k10 >> 48) ^ 141L) & 255L));
            bytes.Add((byte)(((k1 >> 8) ^ 254) & 255));
            bytes.Add((byte)(((k13 >> 8) ^ 29L) & 255L));
            bytes.Add((byte)(((k6 >> 8) ^ 15) & 255));
            bytes.Add((byte)'r');
            bytes.Add((byte)(((k13 >> 24) ^ 237L) & 255L));
            bytes.Add((byte)(((k20 >> 40) ^ 98L) & 255L));
            bytes.Add((byte)(((k1 >> 16) ^ 93) & 255));
            bytes.Add((byte)(((k17) ^ 170) & 255));
            bytes.Add((byte)((k18) ^ 14));
            bytes.Add((byte)'e');
            bytes.Add((byte)0);
            bytes.Add((byte)(((k13 >> 16) ^ 81L) & 255L));
            bytes.Add((byte)(((k6) ^ 85) & 255));
            bytes.Add((byte)'s');
            bytes.Add((byte)0);
            bytes.Add((byte)((k1) ^ 186));
            bytes.Add((byte)((k1 >> 24) ^ 169));
            bytes.Add((byte)((k2 >> 16) ^ 122));
            bytes.Add((byte)((k3) ^ 93));
            bytes.Add((byte)((k4) ^ 171L));
            bytes.Add((byte)((k4 >> 32) ^ 223L));
            bytes.Add((byte)((k4 >> 40) ^ 163L));
            bytes.Add((byte)((k4 >> 48) ^ 77L));
            bytes.Add((byte)((k4 >> 56) ^ 126L));
            bytes.Add((byte)((k5) ^ 20L));
            bytes.Add((byte)((k5 >> 8) ^ 57L));
            bytes.Add((byte)((k5 >> 16) ^ 26L));
            bytes.Add((byte)((k5 >> 24) ^ 50L));
            bytes.Add((byte)((k5 >> 32) ^ 168L));
            bytes.Add((byte)((k5 >> 48) ^ 253L));
            bytes.Add((byte)((k5 >> 56) ^ 52L));
            bytes.Add((byte)((k7) ^ 120));
            bytes.Add((byte)((k8) ^ 202L));
            bytes.Add((byte)((k8 >> 24) ^ 22L));
            bytes.Add((byte)((k8 >> 40) ^ 169L));
            bytes.Add((byte)((k8 >> 56) ^ 244L));
            bytes.Add((byte)((k9) ^ 15));
            bytes.Add((byte)((k9 >> 16) ^ 144));
            bytes.Add((byte)((k10) ^ 173L));
            bytes.Add((byte)((k10 >> 16) ^ 205L));
            bytes.Add((byte)((k10 >> 24) ^ 218L));
            bytes.Add((byte)((k10 >> 32) ^ 89L));
            bytes.Add((byte)((k10 >> 40) ^ 3L));
            bytes.Add((byte)((k10 >> 56) ^ 138L));
            bytes.Add((byte)((k11 >> 8) ^ 80));
            bytes.Add((byte)((k11 >> 16) ^ 66));
            bytes.Add((byte)((k11 >> 24) ^ 42));
            bytes.Add((byte)((k12) ^ 42));
            bytes.Add((byte)((k12 >> 8) ^ 180));
            bytes.Add((byte)((k13) ^ 112L));
            bytes.Add((byte)((k13 >> 32) ^ 8L));
            bytes.Add((byte)((k13 >> 40) ^ 212L));
            bytes.Add((byte)((k13 >> 48) ^ 220L));
            bytes.Add((byte)((k14) ^ 219));
            bytes.Add((byte)((k15) ^ 231));
            bytes.Add((byte)((k15 >> 8) ^ 219));
            bytes.Add((byte)((k15 >> 16) ^ 106));
            bytes.Add((byte)((k15 >> 24) ^ 132));
            bytes.Add((byte)((k16) ^ 7));
            bytes.Add((byte)((k17 >> 8) ^ 218));
            bytes.Add((byte)((k17 >> 16) ^ 161));
            bytes.Add((byte)((k17 >> 24) ^ 118));
            bytes.Add((byte)((k19) ^ 56));
            bytes.Add((byte)((k19 >> 8) ^ 119));
            bytes.Add((byte)((k20) ^ 192L));
            bytes.Add((byte)((k20 >> 8) ^ 80L));
            bytes.Add((byte)((k20 >> 16) ^ 180L));
            bytes.Add((byte)((k20 >> 24) ^ 156L));
            bytes.Add((byte)((k20 >> 32) ^ 92L));
            bytes.Add((byte)((k20 >> 48) ^ 98L));
            bytes.Add((byte)((k20 >> 56) ^ 3L));
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildTargetAssemblyName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)('q'));
            bytes.Add((byte)(((k6 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k2 >> 24) ^ 180) & 255));
            bytes.Add((byte)(((k9 >> 24) ^ 212) & 255));
            bytes.Add((byte)(((k4 >> 56) ^ 29L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k8) ^ 11L) & 255L));
            bytes.Add((byte)(((k5 >> 56) ^ 164L) & 255L));
            bytes.Add((byte)(((k5 >> 24) ^ 49L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 48) ^ 250L) & 255L));
            bytes.Add((byte)((k7) ^ 9));
            bytes.Add((byte)(((k4 >> 32) ^ 36L) & 255L));
            bytes.Add((byte)(((k8 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 8) ^ 136L) & 255L));
            bytes.Add((byte)(((k5) ^ 237L) & 255L));
            bytes.Add((byte)((k1) ^ 67));
            bytes.Add((byte)((k1 >> 8) ^ 114));
            bytes.Add((byte)((k1 >> 16) ^ 88));
            bytes.Add((byte)((k1 >> 24) ^ 170));
            bytes.Add((byte)((k2) ^ 67));
            bytes.Add((byte)((k2 >> 8) ^ 237));
            bytes.Add((byte)((k2 >> 16) ^ 29));
            bytes.Add((byte)((k3) ^ 253));
            bytes.Add((byte)((k4) ^ 91L));
            bytes.Add((byte)((k4 >> 8) ^ 62L));
            bytes.Add((byte)((k4 >> 16) ^ 223L));
            bytes.Add((byte)((k4 >> 24) ^ 183L));
            bytes.Add((byte)((k4 >> 40) ^ 109L));
            bytes.Add((byte)((k4 >> 48) ^ 128L));
            bytes.Add((byte)((k5 >> 16) ^ 27L));
            bytes.Add((byte)((k5 >> 32) ^ 224L));
            bytes.Add((byte)((k5 >> 40) ^ 252L));
            bytes.Add((byte)((k6) ^ 106));
            bytes.Add((byte)((k8 >> 8) ^ 140L));
            bytes.Add((byte)((k8 >> 16) ^ 207L));
            bytes.Add((byte)((k8 >> 24) ^ 253L));
            bytes.Add((byte)((k8 >> 32) ^ 171L));
            bytes.Add((byte)((k8 >> 40) ^ 216L));
            bytes.Add((byte)((k8 >> 48) ^ 218L));
            bytes.Add((byte)((k9) ^ 207));
            bytes.Add((byte)((k9 >> 8) ^ 5));
            bytes.Add((byte)((k9 >> 16) ^ 245));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildTypePropertyName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)65);
            bytes.Add((byte)(((k6 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k2 >> 24) ^ 180) & 255));
            bytes.Add((byte)(((k9 >> 24) ^ 212) & 255));
            bytes.Add((byte)(((k4 >> 56) ^ 29L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k8) ^ 11L) & 255L));
            bytes.Add((byte)(((k5 >> 56) ^ 164L) & 255L));
            bytes.Add((byte)(((k5 >> 24) ^ 49L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 48) ^ 250L) & 255L));
            bytes.Add((byte)((k7) ^ 9));
            bytes.Add((byte)(((k4 >> 32) ^ 36L) & 255L));
            bytes.Add((byte)(((k8 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 8) ^ 136L) & 255L));
            bytes.Add((byte)(((k5) ^ 237L) & 255L));
            bytes.Add((byte)((k1) ^ 67));
            bytes.Add((byte)((k1 >> 8) ^ 114));
            bytes.Add((byte)((k1 >> 16) ^ 88));
            bytes.Add((byte)((k1 >> 24) ^ 170));
            bytes.Add((byte)((k2) ^ 67));
            bytes.Add((byte)((k2 >> 8) ^ 237));
            bytes.Add((byte)((k2 >> 16) ^ 29));
            bytes.Add((byte)((k3) ^ 253));
            bytes.Add((byte)((k4) ^ 91L));
            bytes.Add((byte)((k4 >> 8) ^ 62L));
            bytes.Add((byte)((k4 >> 16) ^ 223L));
            bytes.Add((byte)((k4 >> 24) ^ 183L));
            bytes.Add((byte)((k4 >> 40) ^ 109L));
            bytes.Add((byte)((k4 >> 48) ^ 128L));
            bytes.Add((byte)((k5 >> 16) ^ 27L));
            bytes.Add((byte)((k5 >> 32) ^ 224L));
            bytes.Add((byte)((k5 >> 40) ^ 252L));
            bytes.Add((byte)((k6) ^ 106));
            bytes.Add((byte)((k8 >> 8) ^ 140L));
            bytes.Add((byte)((k8 >> 16) ^ 207L));
            bytes.Add((byte)((k8 >> 24) ^ 253L));
            bytes.Add((byte)((k8 >> 32) ^ 171L));
            bytes.Add((byte)((k8 >> 40) ^ 216L));
            bytes.Add((byte)((k8 >> 48) ^ 218L));
            bytes.Add((byte)((k9) ^ 207));
            bytes.Add((byte)((k9 >> 8) ^ 5));
            bytes.Add((byte)((k9 >> 16) ^ 245));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildPathPropertyName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)76);
            bytes.Add((byte)(((k6 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k2 >> 24) ^ 180) & 255));
            bytes.Add((byte)(((k9 >> 24) ^ 212) & 255));
            bytes.Add((byte)(((k4 >> 56) ^ 29L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k8) ^ 11L) & 255L));
            bytes.Add((byte)(((k5 >> 56) ^ 164L) & 255L));
            bytes.Add((byte)(((k5 >> 24) ^ 49L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 48) ^ 250L) & 255L));
            bytes.Add((byte)((k7) ^ 9));
            bytes.Add((byte)(((k4 >> 32) ^ 36L) & 255L));
            bytes.Add((byte)(((k8 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 8) ^ 136L) & 255L));
            bytes.Add((byte)(((k5) ^ 237L) & 255L));
            bytes.Add((byte)((k1) ^ 67));
            bytes.Add((byte)((k1 >> 8) ^ 114));
            bytes.Add((byte)((k1 >> 16) ^ 88));
            bytes.Add((byte)((k1 >> 24) ^ 170));
            bytes.Add((byte)((k2) ^ 67));
            bytes.Add((byte)((k2 >> 8) ^ 237));
            bytes.Add((byte)((k2 >> 16) ^ 29));
            bytes.Add((byte)((k3) ^ 253));
            bytes.Add((byte)((k4) ^ 91L));
            bytes.Add((byte)((k4 >> 8) ^ 62L));
            bytes.Add((byte)((k4 >> 16) ^ 223L));
            bytes.Add((byte)((k4 >> 24) ^ 183L));
            bytes.Add((byte)((k4 >> 40) ^ 109L));
            bytes.Add((byte)((k4 >> 48) ^ 128L));
            bytes.Add((byte)((k5 >> 16) ^ 27L));
            bytes.Add((byte)((k5 >> 32) ^ 224L));
            bytes.Add((byte)((k5 >> 40) ^ 252L));
            bytes.Add((byte)((k6) ^ 106));
            bytes.Add((byte)((k8 >> 8) ^ 140L));
            bytes.Add((byte)((k8 >> 16) ^ 207L));
            bytes.Add((byte)((k8 >> 24) ^ 253L));
            bytes.Add((byte)((k8 >> 32) ^ 171L));
            bytes.Add((byte)((k8 >> 40) ^ 216L));
            bytes.Add((byte)((k8 >> 48) ^ 218L));
            bytes.Add((byte)((k9) ^ 207));
            bytes.Add((byte)((k9 >> 8) ^ 5));
            bytes.Add((byte)((k9 >> 16) ^ 245));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        private static string BuildTypesMethodName(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7, long k8, int k9)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add((byte)71);
            bytes.Add((byte)(((k6 >> 8) ^ 164) & 255));
            bytes.Add((byte)(((k2 >> 24) ^ 180) & 255));
            bytes.Add((byte)(((k9 >> 24) ^ 212) & 255));
            bytes.Add((byte)(((k4 >> 56) ^ 29L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k8) ^ 11L) & 255L));
            bytes.Add((byte)(((k5 >> 56) ^ 164L) & 255L));
            bytes.Add((byte)(((k5 >> 24) ^ 49L) & 255L));
            bytes.Add((byte)0);
            bytes.Add((byte)(((k5 >> 48) ^ 250L) & 255L));
            bytes.Add((byte)((k7) ^ 9));
            bytes.Add((byte)(((k4 >> 32) ^ 36L) & 255L));
            bytes.Add((byte)(((k8 >> 56) ^ 134L) & 255L));
            bytes.Add((byte)(((k5 >> 8) ^ 136L) & 255L));
            bytes.Add((byte)(((k5) ^ 237L) & 255L));
            bytes.Add((byte)((k1) ^ 67));
            bytes.Add((byte)((k1 >> 8) ^ 114));
            bytes.Add((byte)((k1 >> 16) ^ 88));
            bytes.Add((byte)((k1 >> 24) ^ 170));
            bytes.Add((byte)((k2) ^ 67));
            bytes.Add((byte)((k2 >> 8) ^ 237));
            bytes.Add((byte)((k2 >> 16) ^ 29));
            bytes.Add((byte)((k3) ^ 253));
            bytes.Add((byte)((k4) ^ 91L));
            bytes.Add((byte)((k4 >> 8) ^ 62L));
            bytes.Add((byte)((k4 >> 16) ^ 223L));
            bytes.Add((byte)((k4 >> 24) ^ 183L));
            bytes.Add((byte)((k4 >> 40) ^ 109L));
            bytes.Add((byte)((k4 >> 48) ^ 128L));
            bytes.Add((byte)((k5 >> 16) ^ 27L));
            bytes.Add((byte)((k5 >> 32) ^ 224L));
            bytes.Add((byte)((k5 >> 40) ^ 252L));
            bytes.Add((byte)((k6) ^ 106));
            bytes.Add((byte)((k8 >> 8) ^ 140L));
            bytes.Add((byte)((k8 >> 16) ^ 207L));
            bytes.Add((byte)((k8 >> 24) ^ 253L));
            bytes.Add((byte)((k8 >> 32) ^ 171L));
            bytes.Add((byte)((k8 >> 40) ^ 216L));
            bytes.Add((byte)((k8 >> 48) ^ 218L));
            bytes.Add((byte)((k9) ^ 207));
            bytes.Add((byte)((k9 >> 8) ^ 5));
            bytes.Add((byte)((k9 >> 16) ^ 245));
            bytes.Add((byte)0);
            string text = System.Text.Encoding.Unicode.GetString(bytes.ToArray());
            char[] trimChars = new char[1];
            trimChars[0] = (char)0;
            return text.TrimEnd(trimChars);
        }
        internal static void EnsureWorkerStarted()
        {
            if (isStarted)
            {
                return;
            }
            isStarted = true;
            if (runChecksStart == null)
            {
                runChecksStart = new System.Threading.ThreadStart(RunChecks);
            }
            System.Threading.Thread worker = new System.Threading.Thread(runChecksStart);
            worker.Priority = System.Threading.ThreadPriority.BelowNormal;
            worker.IsBackground = true;
            worker.Start();
        }
        private static void ReactToTampering()
        {
            PropertyInfo typeProperty = typeof(Type).GetProperty(BuildTypePropertyName(-1437044157, -954340029, 253, 7962484300280970843L, -6586236414481141267L, -23446, 9, -8729426694495040402L, -722139697));
            Type assemblyType = typeProperty.PropertyType;
            MethodInfo loadMethod = assemblyType.GetMethod(BuildLoadMethodName(-31688722, 988898513, 165, 3802457476926078883L, 5784804523981741330L, -2010), new Type[] { typeof(string) });
            object helperAssembly = loadMethod.Invoke(null, new object[] { BuildHelperAssemblyName(-2002473160, -560550785, 18, -5254924318614741203L, -1764050569211479448L, -24683, 253, -6213835697753411227L, 389603506, 4217963392088960784L, -1302037297, 2050456992, -250091695295453031L, 36, -834627001, 250) });
            if (helperAssembly != null)
            {
                MethodInfo getTypeMethod = assemblyType.GetMethod(BuildGetTypeMethodName(-1038328511, 950073755, 99, 4777468750725315569L, -5447330883167037386L, -8924, 15, 2152507706641677536L), new Type[] { typeof(string) });
                Type helperType = getTypeMethod.Invoke(helperAssembly, new object[] { BuildHelperTypeName(-1811046819, -1392881472, 237, 2304635501289823252L, 4324810716975776006L, -27616, 193, 8095373262331572852L, -1069431648, -3606427230354511836L, 1159737207, 286375108, 578002438364382430L, 129, 1338900529, 132, 66986242, 144, 13062, -2244537639094812264L, 142, 128, -1680044715, -1914882794, -3272120497222860639L, -5860819552955438001L) }) as Type;
                if (helperType != null)
                {
                    MethodInfo method = helperType.GetMethod(BuildCurrentInstanceMethodName(1736124511, 188784109, 22, -567935567050523311L, 647890952085200550L, -22708, 112, -6590593325484415418L, -652520326, -2311604932209643553L, -1461844862, -1265882352, -8785204274851400180L, 113, 152862197));
                    if (method != null)
                    {
                        object handle = method.Invoke(null, null);
                        method = helperType.GetMethod(BuildExitMethodName(617779448, 34923139, 52, -691528433366479025L, 5104142471621921180L, 15866, 52, 3573256566813122185L, 916892645, -8681951977595162553L, -367270453, -2132034928, 7537459929655673867L, 100), new Type[] { typeof(System.IntPtr), typeof(uint) });
                        if (method != null)
                        {
                            method.Invoke(null, new object[] { handle, 0u });
                            return;
                        }
                    }
                }
            }
            ReactToTamperingFallback();
        }
        private static void ReactToTamperingFallback()
        {
            PropertyInfo typeProperty = typeof(Type).GetProperty(BuildTypePropertyName(-1437044157, -954340029, 253, 7962484300280970843L, -6586236414481141267L, -23446, 9, -8729426694495040402L, -722139697));
            object systemAssembly = typeProperty.GetValue(typeof(Uri), null);
            MethodInfo getTypeMethod = systemAssembly.GetType().GetMethod(BuildGetTypeMethodName(-1038328511, 950073755, 99, 4777468750725315569L, -5447330883167037386L, -8924, 15, 2152507706641677536L), new Type[] { typeof(string) });
            Type fallbackType = (Type)getTypeMethod.Invoke(systemAssembly, new object[] { BuildFallbackTypeName(-1453457734, -226825496, 93, 9101110603908875947L, 3818391300405344532L, 3925, 120, -817779858889194550L, 1670389263, -8456911990813770323L, 708989006, -1471761366, -7503889744302813840L, 219, -2073371673, 7, 1990318793, 14, 30520, 243772021248643264L, 99) });
            object instance = fallbackType
                .GetMethod(BuildCurrentInstanceMethodName(1736124511, 188784109, 22, -567935567050523311L, 647890952085200550L, -22708, 112, -6590593325484415418L, -652520326, -2311604932209643553L, -1461844862, -1265882352, -8785204274851400180L, 113, 152862197))
                .Invoke(null, null);
            fallbackType.GetMethod(BuildFallbackMethodName(-31690514, 988898513, 165, 3803301901856210851L, 5784804523981741330L, -474))
                .Invoke(instance, null);
        }
        private static bool VerifySignature(string path)
        {
            PropertyInfo typeProperty = typeof(Type).GetProperty(BuildTypePropertyName(-1437044157, -954340029, 253, 7962484300280970843L, -6586236414481141267L, -23446, 9, -8729426694495040402L, -722139697));
            Type assemblyType = typeProperty.PropertyType;
            MethodInfo loadMethod = assemblyType.GetMethod(BuildLoadMethodName(-31688722, 988898513, 165, 3802457476926078883L, 5784804523981741330L, -2010), new Type[] { typeof(string) });
            object helperAssembly = loadMethod.Invoke(null, new object[] { BuildHelperAssemblyName(-2002473160, -560550785, 18, -5254924318614741203L, -1764050569211479448L, -24683, 253, -6213835697753411227L, 389603506, 4217963392088960784L, -1302037297, 2050456992, -250091695295453031L, 36, -834627001, 250) });
            if (helperAssembly != null)
            {
                MethodInfo getTypeMethod = assemblyType.GetMethod(BuildGetTypeMethodName(-1038328511, 950073755, 99, 4777468750725315569L, -5447330883167037386L, -8924, 15, 2152507706641677536L), new Type[] { typeof(string) });
                Type helperType = getTypeMethod.Invoke(helperAssembly, new object[] { BuildHelperTypeName(-1811046819, -1392881472, 237, 2304635501289823252L, 4324810716975776006L, -27616, 193, 8095373262331572852L, -1069431648, -3606427230354511836L, 1159737207, 286375108, 578002438364382430L, 129, 1338900529, 132, 66986242, 144, 13062, -2244537639094812264L, 142, 128, -1680044715, -1914882794, -3272120497222860639L, -5860819552955438001L) }) as Type;
                if (helperType != null)
                {
                    MethodInfo verifyMethod = helperType.GetMethod(BuildVerifyMethodName(-1912299939, -1392881472, 237, 2304635509879757844L, 3250420730871202054L, -27616, 193, 8095370238672761460L, -1069422944, -3606427230354511836L, 1159736695, 286964932, 578002477270746334L, 129, 1338900529, 132, 63585286, 144, 13062, -1163673728525891688L, 142, 128, -1680044715, -1948437226, -3272120497222860639L, -5860819552955438001L), new Type[] { typeof(string), typeof(bool), typeof(bool).MakeByRefType() });
                    if (verifyMethod != null)
                    {
                        bool wasVerified = false;
                        return (bool)verifyMethod.Invoke(null, new object[] { path, true, wasVerified });
                    }
                }
            }
            return false;
        }
        private static byte[] GetExpectedToken(int k1, int k2, byte k3, long k4, long k5, short k6, byte k7)
        {
            return new List<byte>() { (byte)(((k1 >> 8) ^ 241) & 255), (byte)(((k5 >> 8) ^ 151L) & 255L), (byte)(((k2 >> 16) ^ 209) & 255), (byte)((k3) ^ 164), (byte)((k7) ^ 180), (byte)(((k1) ^ 212) & 255), (byte)(((k2 >> 8) ^ 29) & 255), (byte)(((k4 >> 56) ^ 174L) & 255L) }.ToArray();
        }
        private static bool HasExpectedToken(string assemblyName)
        {
            PropertyInfo typeProperty = typeof(Type).GetProperty(BuildTypePropertyName(-1437044157, -954340029, 253, 7962484300280970843L, -6586236414481141267L, -23446, 9, -8729426694495040402L, -722139697));
            Type assemblyType = typeProperty.PropertyType;
            MethodInfo loadMethod = assemblyType.GetMethod(BuildLoadMethodName(-31688722, 988898513, 165, 3802457476926078883L, 5784804523981741330L, -2010), new Type[] { typeof(string) });
            object assembly = loadMethod.Invoke(null, new object[] { assemblyName });
            object name = assemblyType
                .GetMethod(BuildAssemblyNameMethodName(-1038328511, 950073755, 99, 4777440163422993393L, -5447330883167037397L, -15068, 15, 2152507706641677536L), new Type[] { })
                .Invoke(assembly, null);
            byte[] token = name
                .GetType()
                .GetMethod(BuildKeyTokenMethodName(1954228319, 188784109, 11, -567935567050523299L, 647890952085200550L, -18612, 112, -6591719225391260346L, -954510214, -3896872001044058145L, -1461844862, -1265882352, -8785204274851400180L, 113, 153320949), new Type[] { })
                .Invoke(name, null) as byte[];
            if (token == null || token.Length == 0)
            {
                return false;
            }
            byte[] expected = GetExpectedToken(-1148717034, -1784534319, 164, -5828587081475857188L, 5997697405523605734L, 13947, 90);
            if (expected.Length != token.Length)
            {
                return false;
            }
            for (int index = 0; index < expected.Length; index++)
            {
                if (expected[index] != token[index])
                {
                    return false;
                }
            }
            return true;
        }
        private static string ResolveAssemblyPath(string assemblyName)
        {
            try
            {
                PropertyInfo typeProperty = typeof(Type).GetProperty(BuildTypePropertyName(-1437044157, -954340029, 253, 7962484300280970843L, -6586236414481141267L, -23446, 9, -8729426694495040402L, -722139697));
                Type assemblyType = typeProperty.PropertyType;
                MethodInfo loadMethod = assemblyType.GetMethod(BuildLoadMethodName(-31688722, 988898513, 165, 3802457476926078883L, 5784804523981741330L, -2010), new Type[] { typeof(string) });
                object assembly = loadMethod.Invoke(null, new object[] { assemblyName });
                if (assembly != null)
                {
                    return assemblyType.GetProperty(BuildPathPropertyName(-1437044157, -618795709, 253, 9115405817772719707L, -6587643789750573331L, -23446, 9, -8729426694495040406L, -722139697)).GetValue(assembly, null) as string;
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
        private static bool RunLicenseCheck(string assemblyName)
        {
            PropertyInfo typeProperty = typeof(Type).GetProperty(BuildTypePropertyName(-1437044157, -954340029, 253, 7962484300280970843L, -6586236414481141267L, -23446, 9, -8729426694495040402L, -722139697));
            Type assemblyType = typeProperty.PropertyType;
            MethodInfo loadMethod = assemblyType.GetMethod(BuildLoadMethodName(-31688722, 988898513, 165, 3802457476926078883L, 5784804523981741330L, -2010), new Type[] { typeof(string) });
            object assembly = loadMethod.Invoke(null, new object[] { assemblyName });
            Type[] types = (assemblyType.GetMethod(BuildTypesMethodName(-1437044157, -786567869, 253, 7602196300026560091L, -6590177064490632211L, -23446, 9, -8729426694495040417L, -722139697), new Type[] { })).Invoke(assembly, null) as Type[];
            uint markerBase = 1235;
            uint markerOffset = 4058173169;
            uint marker = markerBase + markerOffset;
            Type baseType = null;
            foreach (Type type in types)
            {
                FieldInfo markerField = null;
                FieldInfo arrayField = null;
                System.Reflection.MemberInfo[] fields = type.FindMembers(System.Reflection.MemberTypes.Field, (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static), null, null);
                foreach (System.Reflection.MemberInfo member in fields)
                {
                    FieldInfo field = (FieldInfo)member;
                    if (field.FieldType == typeof(uint))
                    {
                        uint value = (uint)field.GetValue(null);
                        if (value == marker)
                        {
                            markerField = field;
                        }
                    }
                    if (field.FieldType == typeof(object[]))
                    {
                        object[] values = field.GetValue(null) as object[];
                        if (values != null && values.Length == 4)
                        {
                            arrayField = field;
                        }
                    }
                }
                if (arrayField != null && markerField != null)
                {
                    baseType = type;
                    break;
                }
            }
            {
                Type derivedType = null;
                if (baseType != null)
                {
                    foreach (Type candidate in types)
                    {
                        if (candidate.IsSubclassOf(baseType))
                        {
                            derivedType = candidate;
                            break;
                        }
                    }
                }
                if (derivedType != null)
                {
                    foreach (Type type in types)
                    {
                        System.Reflection.MemberInfo[] methods = type.FindMembers(System.Reflection.MemberTypes.Method, (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static), null, null);
                        foreach (System.Reflection.MemberInfo member in methods)
                        {
                            MethodInfo method = (MethodInfo)member;
                            if (method.ReturnParameter.ParameterType == typeof(Guid))
                            {
                                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                                if (parameters != null && parameters.Length == 4 && parameters[0].ParameterType == typeof(Guid) && parameters[1].ParameterType == typeof(string) && parameters[2].ParameterType == typeof(Guid))
                                {
                                    bool result = (Guid)method.Invoke(null, new object[] { Guid.Empty, string.Empty, Guid.Empty, Activator.CreateInstance(derivedType) }) != Guid.Empty;
                                    return result;
                                }
                            }
                        }
                    }
                }
                return true;
            }
        }
        private static void RunChecks()
        {
            try
            {
                Random random = new Random();
                int delay = random.Next(300000, 600000);
                System.Threading.Thread.Sleep(delay);
                string ownPath = Assembly.GetExecutingAssembly().Location;
                string targetPath = ResolveAssemblyPath(BuildTargetAssemblyName(-1437044157, -702681789, 253, 7530138705988632155L, -6584547564604097811L, -23446, 9, -8729426694495040414L, -722139697));
                if (String.IsNullOrEmpty(targetPath))
                {
                    return;
                }
                if (!VerifySignature(ownPath) || !VerifySignature(targetPath) || !HasExpectedToken(BuildTargetAssemblyName(-1437044157, -702681789, 253, 7530138705988632155L, -6584547564604097811L, -23446, 9, -8729426694495040414L, -722139697)))
                {
                    CheckWorker worker = new CheckWorker();
                    worker.waitHanle = new System.Threading.ManualResetEvent(false);
                    worker.terminate = false;
                    System.Threading.ThreadStart invokeStart = new System.Threading.ThreadStart(worker.InvokeOnUiThread);
                    System.Threading.Thread invokeThread = new System.Threading.Thread(invokeStart);
                    invokeThread.Priority = ThreadPriority.BelowNormal;
                    invokeThread.IsBackground = true;
                    invokeThread.Start();
                    System.Threading.ThreadStart waitStart = new System.Threading.ThreadStart(worker.WaitAndRun);
                    System.Threading.Thread waitThread = new System.Threading.Thread(waitStart);
                    waitThread.Priority = ThreadPriority.BelowNormal;
                    waitThread.IsBackground = true;
                    waitThread.Start();
                }
            }
            finally
            {
                isStarted = false;
            }
        }
        private sealed class CheckWorker
        {
            public System.Threading.EventWaitHandle waitHanle;
            public bool terminate;
            public void InvokeOnUiThread()
            {
                ((System.ComponentModel.ISynchronizeInvoke)Devart.Shell.ServiceManager.SyncInvoke).Invoke(new WorkerCallback(RunCheckAndSignal), null);
            }
            public void WaitAndRun()
            {
                this.waitHanle.WaitOne();
                if (!terminate)
                {
                    System.Threading.Thread.Sleep(600000);
                }
                StartupChecker.ReactToTampering();
            }
            public void RunCheckAndSignal()
            {
                terminate = RunLicenseCheck(BuildTargetAssemblyName(-1437044157, -702681789, 253, 7530138705988632155L, -6584547564604097811L, -23446, 9, -8729426694495040414L, -722139697));
                waitHanle.Set();
            }
        }
        private delegate void WorkerCallback();
    }
}
