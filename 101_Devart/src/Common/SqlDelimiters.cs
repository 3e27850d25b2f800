/*
 * Nine integer constants, 10001 through 10009, and two shared static Hashtables that start empty
 * and hold only what other code adds.
 */
using Devart.Common;
using System.Collections;

namespace Devart.Common {
    internal class SqlDelimiters {
        public const int ErrorCode01 = 10001;
        public const int ErrorCode02 = 10002;
        public const int ErrorCode03 = 10003;
        public const int ErrorCode04 = 10004;
        public const int ErrorCode05 = 10005;
        public const int ErrorCode06 = 10006;
        public const int ErrorCode07 = 10007;
        public const int ErrorCode08 = 10008;
        public const int ErrorCode09 = 10009;
        public static Hashtable Registry = new Hashtable();
        public static Hashtable LookupTable = new Hashtable();
    }
}
