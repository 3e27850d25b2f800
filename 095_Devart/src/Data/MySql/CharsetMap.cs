/*
 * Translates between server charset and collation names, numeric collation ids, code pages and
 * .NET Encoding objects, using lookup tables that the static constructor builds once through
 * Initialize and BuildTables. CharsetByName maps lowercase charset names and extra aliases to
 * TokenInfo objects whose Text is handed to Encoding.GetEncoding. CollationById maps ids to
 * TypeKey entries, IdByCollation is the reverse index built from those same entries plus one
 * "(default)" key per charset, and GroupByCodePage collects ColumnCollection lists of collations
 * per code page. ResolveCollationIdForCharset turns a requested name into an id for a packed
 * server version, renaming utf8 variants for servers from 6.0.4 through 6.x, and
 * GetCharsetNameForServer applies the reverse renaming when going from an id back to a name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Data.MySql
{
    /// <summary>
    /// Has only static members. Each public or internal method reads the dictionaries built by the
    /// type initializer, so the first touch of any member runs the whole of BuildTables. Lookups go
    /// in one of three directions: name to TokenInfo or Encoding, id to TokenInfo, name or
    /// Encoding, and name plus collation to id, with the server version deciding renames and
    /// version limits.
    /// </summary>
    internal class CharsetMap
    {
        /// <summary>
        /// Server versions are packed as major * 10000 + minor * 100 + patch, so 5.5.3 is 50503,
        /// 3.23 is 32300 and 8.0 is 80000, and plain integer comparison orders them. Version6_0_4
        /// and Version6_Max bound the 6.x range in which utf8 naming is shifted. Most of the others
        /// are the minimum versions stored with each collation entry.
        /// </summary>
        const int Version3_23 = 32300;
        const int Version4_1 = 40100;
        const int Version5_0 = 50000;
        const int Version5_1 = 50100;
        const int Version5_5_3 = 50503;
        const int Version6_0_4 = 60004;
        const int Version6_Max = 69999;
        const int Version5_6 = 50600;
        const int Version5_7 = 50700;
        const int Version8_0 = 80000;

        /// <summary>
        /// Pseudo-collation name that stands for the charset's default collation. It is already
        /// lowercase, so the ToLower call in ResolveCollationIdForCharset leaves it unchanged and a
        /// caller's "(DEFAULT)" still compares equal to it. It has no field initializer and is null
        /// until the static constructor assigns it.
        /// </summary>
        private static string DefaultCollation;

        /// <summary>
        /// Maps a lowercase charset name or alias to a TokenInfo. Several keys share one TokenInfo
        /// instance: binary and usa7 share ascii's, and the win1251 family shares cp1251's.
        /// GetCharsetByName lowercases its input before reading, so a key added here with capitals
        /// could never be reached.
        /// </summary>
        public static Dictionary<string, TokenInfo> CharsetByName = null;
        /// <summary>
        /// Negative sentinel ids. Every key in CollationById is positive, so GetCharsetById returns
        /// null for these, and GetEncodingById falls back to EncodingHelper.GetEncoding(0) for
        /// them.
        /// </summary>
        internal static int UnknownId;
        internal static int NoneId;
        internal static int DefaultId;
        /// <summary>
        /// Id 0 means no charset. GetCharsetById returns null for it, GetCharsetNameForServer
        /// returns an empty string, GetEncodingById goes straight to the fallback, and
        /// ResolveCollationIdForCharset returns 0 for servers older than 4.1. The first two methods
        /// test the literal 0 rather than this field, so changing the field's value would not
        /// change how they behave.
        /// </summary>
        internal static int NullCharsetId;
        /// <summary>
        /// Maps each stored TypeKey to its id, plus one key per charset whose collation is
        /// "(default)". ResolveCollationIdForCharset probes it with a newly built TypeKey, so a hit
        /// rests on TypeKey's own equality and hashing rules, not on object identity.
        /// </summary>
        internal static Dictionary<TypeKey, int> IdByCollation = null;
        /// <summary>
        /// Collation id to TypeKey. Each entry is built from the charset name, the collation name,
        /// the same id again, a flag set on one entry per charset, and a Version constant. This is
        /// the table both GetCharsetById and the version check in ResolveCollationIdForCharset
        /// read.
        /// </summary>
        internal static Dictionary<int, TypeKey> CollationById = null;
        /// <summary>
        /// Maps a code page number to a RecordBuffer holding one ColumnCollection per charset that
        /// can serve that code page. Some code pages are registered with the very same RecordBuffer
        /// object (28591 and 1252, for instance) rather than with copies of it.
        /// </summary>
        internal static Dictionary<int, RecordBuffer> GroupByCodePage = null;

        /// <summary>
        /// Runs once, before any member is used. The sentinels and DefaultCollation are assigned
        /// before Initialize because BuildTables puts DefaultCollation into the synthetic
        /// IdByCollation keys; with the order reversed those keys would hold null instead of
        /// "(default)".
        /// </summary>
        static CharsetMap()
        {
            DefaultCollation = "(default)";
            UnknownId = -3;
            NoneId = -2;
            DefaultId = -1;
            NullCharsetId = 0;
            // Has to stay last. If anything inside throws, such as a duplicate key in
            // Dictionary.Add or a missing id in a CollationById read, the runtime caches the
            // failure, and every later access to CharsetMap raises TypeInitializationException for
            // the rest of the application domain's life.
            Initialize();
        }

        /// <summary>
        /// Returns the TokenInfo for a charset name or alias, matching without regard to case
        /// because the name is lowercased first. Any failure inside the try, whether a missing key
        /// or a null name, becomes an ArgumentException naming the input, and for null the quotes
        /// come out empty because string concatenation adds nothing for null. Example: "UTF8"
        /// becomes "utf8" and returns the TokenInfo built from "utf-8", while "utf8mb5" throws.
        /// </summary>
        public static TokenInfo GetCharsetByName(string name)
        {
            try
            {
                return CharsetByName[name.ToLower()];
            }
            catch
            {
                throw new ArgumentException("Character set '" + name + "' is not supported");
            }
        }

        /// <summary>
        /// Goes by the encoding's CodePage number, so any Encoding instance with the same code page
        /// gets the same group whatever its name. Example: Encoding.UTF8 reports 65001 and yields
        /// the group whose first list is utf8. A null encoding throws NullReferenceException at
        /// this line, before GetGroupByCodePage can turn failures into ArgumentException.
        /// </summary>
        public static RecordBuffer GetGroupByEncoding(Encoding encoding)
        {
            return GetGroupByCodePage(encoding.CodePage);
        }

        /// <summary>
        /// Goes from an encoding name to its code page through Encoding.GetEncoding and then reuses
        /// GetGroupByCodePage; "utf-8", for example, gives 65001. If the platform does not know the
        /// name, Encoding.GetEncoding throws here, outside the try in GetGroupByCodePage, so the
        /// caller gets that exception rather than the codePage ArgumentException.
        /// </summary>
        public static RecordBuffer GetGroupByEncodingName(string encodingName)
        {
            return GetGroupByCodePage(System.Text.Encoding.GetEncoding(encodingName).CodePage);
        }

        /// <summary>
        /// Returns the RecordBuffer held in the table, not a copy. Only the code pages registered
        /// in BuildTables are accepted; any other number, 437 for example, raises ArgumentException
        /// with the parameter name "codePage".
        /// </summary>
        public static RecordBuffer GetGroupByCodePage(int codePage)
        {
            try
            {
                // The indexer throws KeyNotFoundException for an unregistered code page, and the
                // catch turns that, and any other failure here, into the ArgumentException below.
                return GroupByCodePage[codePage];
            }
            catch
            {
                throw new ArgumentException(string.Format("{0} is not a supported encoding codePage.", codePage), "codePage");
            }

        }

        /// <summary>
        /// Maps a collation id to its charset's TokenInfo in two steps: CollationById gives the
        /// entry, and that entry's Name is then looked up in CharsetByName. Each step swallows its
        /// own failure, so an unknown id yields null instead of an exception. Example: 83 finds the
        /// utf8_bin entry with Name "utf8", and so the TokenInfo built from "utf-8"; 45 reaches one
        /// built from the same encoding name through "utf8mb4". Callers have to handle null.
        /// </summary>
        internal static TokenInfo GetCharsetById(int id)
        {
            TokenInfo ret = null;
            TypeKey collation = null;

            if (id == 0)
                return null;
            try
            {
                // A missing id throws KeyNotFoundException, which the empty catch turns into a
                // null collation rather than an error.
                collation = CollationById[id];
            }
            catch
            {
            }
            // Every charset name used in CollationById also has a key in CharsetByName, so for
            // each id in the table this second lookup finds a TokenInfo. The catch only matters if
            // the two tables ever stop matching.
            if (collation != null)
            {
                try
                {
                    ret = CharsetByName[collation.Name];
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Resolves a charset name to the id of its default collation by passing the "(default)"
        /// pseudo-name. Example: ("latin1", 50700) finds the synthetic latin1 key, passes the 4.1
        /// minimum, and returns 8.
        /// </summary>
        internal static int ResolveCollationId(string name, int serverVersion)
        {
            return ResolveCollationIdForCharset(name, serverVersion, DefaultCollation);
        }

        /// <summary>
        /// Turns a charset name and collation name into a collation id valid for the given packed
        /// server version. The steps run in this order: lowercase both names, return 0 for servers
        /// before 4.1, rewrite utf8-family names by version, probe IdByCollation, check the stored
        /// entry's minimum version, then swap the geostd8 ids. The utf8mb4 refusal in the 6.x
        /// branch happens before the try and so escapes as a bare InvalidOperationException. A null
        /// name or collation name throws NullReferenceException from ToLower, even for old servers.
        /// </summary>
        internal static int ResolveCollationIdForCharset(string name, int serverVersion, string collationName)
        {
            TypeKey key = null;

            // Lowercasing both inputs lets callers use any casing. Every table name and
            // DefaultCollation is lowercase, so this step is what makes "UTF8" with "UTF8_BIN"
            // match.
            name = name.ToLower();
            collationName = collationName.ToLower();
            // Servers before 4.1 get 0 (no charset) for any name, known or not, without a lookup;
            // version 32300 returns 0 even for a name the tables lack.
            if (serverVersion < Version4_1)
                return 0;
            else if (serverVersion >= Version6_0_4 && serverVersion <= Version6_Max)
            {
                // From 6.0.4 up to 69999 the names are shifted one step. A requested "utf8" is
                // resolved against the internal utf8mb4 entries, a requested "utf8mb3" against the
                // internal utf8 entries, and a requested "utf8mb4" is refused. Collation names are
                // rewritten to match unless they are the pseudo-name. Example: ("utf8", 60004,
                // "utf8_unicode_ci") becomes utf8mb4 with utf8mb4_unicode_ci and resolves to 224.
                // GetCharsetNameForServer applies the reverse renaming.
                if (name == "utf8")
                {
                    name = "utf8mb4";
                    // String.Replace rewrites every occurrence of the substring, which turns names
                    // such as "utf8_bin" into "utf8mb4_bin" and "utf8_unicode_ci" into
                    // "utf8mb4_unicode_ci".
                    if (collationName != DefaultCollation)
                        collationName = collationName.Replace("utf8", "utf8mb4");
                }
                else if (name == "utf8mb3")
                {
                    // A requested "utf8mb3" becomes the internal utf8 set; "utf8mb3_bin" becomes
                    // "utf8_bin" and resolves to 83. The names are compared whole, so "utf8mb3" is
                    // not caught by the "utf8" test above it.
                    name = "utf8";
                    if (collationName != DefaultCollation)
                        collationName = collationName.Replace("utf8mb3", "utf8");
                }
                else if (name == "utf8mb4")
                    throw new InvalidOperationException(string.Format("Charset '{0}' is supported by MySQL server {1} or later.", name, global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.FormatServerVersion(Version5_5_3)));
            }
            else if (serverVersion >= Version5_5_3 && name == "utf8mb3")
            {
                // From 5.5.3, outside the 6.x range, "utf8mb3" is an alias for the internal utf8
                // set and no other name changes. Example: ("UTF8MB3", 50503, "utf8mb3_bin") is
                // lowercased, renamed to utf8 with utf8_bin, and resolves to 83. Below 5.5.3 the
                // name "utf8mb3" is left as it is, and no IdByCollation key built here carries
                // that charset name.
                name = "utf8";
                if (collationName != DefaultCollation)
                    collationName = collationName.Replace("utf8mb3", "utf8");
            }
            // The probe's flag is true only when the pseudo-name is requested, as on the synthetic
            // keys. Its id and version are 0 because supplying those is the job of the lookup.
            if (collationName == DefaultCollation)
                key = new TypeKey(name, collationName, 0, true, 0);
            else
                key = new TypeKey(name, collationName, 0, false, 0);

            // Everything from the probe on runs inside one try. A KeyNotFoundException for an
            // unknown name or collation, and also the InvalidOperationException from the version
            // check below, both reach the caller as the InnerException of MySqlDetailedError.
            try
            {
                int id = IdByCollation[key];
                // The probe key carries version 0, so the stored CollationById entry is read again
                // to get the real minimum version. For a "(default)" request this also replaces
                // the synthetic key with the charset's actual default entry.
                key = CollationById[id];
                // The stored entry's Precision is compared with the server version and is
                // formatted as a server version in the message. Example: ("utf8mb4", 50100,
                // "(default)") finds id 45, whose entry was built with Version5_5_3 (50503); 50100
                // is lower, so the call fails.
                if (serverVersion < key.Precision)
                    throw new InvalidOperationException(string.Format("Charset '{0}' is supported by MySQL server {1} or later.", name, global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.FormatServerVersion(key.Precision)));
                else
                {
                    // geostd8 collations are answered with a Unicode id instead. On 6.0.4–6.x
                    // servers 92 becomes 45 (utf8mb4_general_ci) and 93 becomes 46 (utf8mb4_bin);
                    // on other servers they become 33 (utf8_general_ci) and 83 (utf8_bin).
                    // Example: ("geostd8", 50700) finds default id 92, passes its 4.1 minimum, and
                    // returns 33. The swap runs after the version check, so that check uses the
                    // geostd8 entry's minimum, not that of the substitute id.
                    if (id == 92)
                        id = serverVersion >= Version6_0_4 && serverVersion <= Version6_Max ? 45 : 33;
                    if (id == 93)
                        id = serverVersion >= Version6_0_4 && serverVersion <= Version6_Max ? 46 : 83;
                }

                return id;
            }
            catch (Exception exp)
            {
                // The message uses name after any renaming, so a failed request for "utf8mb3" on a
                // 5.5.3 or later server reports "utf8".
                throw new MySqlDetailedError("Character set '" + name + "' is not supported",  exp);
            }
        }

        /// <summary>
        /// Gives the charset name to report for a collation id, or an empty string when the id is 0
        /// or missing from CollationById, since the lookup failure is swallowed. For 6.0.4–6.x it
        /// reverses the shift done in ResolveCollationIdForCharset: internal utf8 is reported as
        /// "utf8mb3" and internal utf8mb4 as "utf8". Example: id 224 on 60004 yields "utf8", on
        /// 80000 it yields "utf8mb4", and id 92 yields "geostd8" whatever the version.
        /// </summary>
        internal static string GetCharsetNameForServer(int id, int serverVersion)
        {
            string res = string.Empty;

            if (id == 0)
                return res;
            try
            {
                res = CollationById[id].Name;
                // Only the charset name is returned, so this charset rename is the only
                // translation needed here; names of other charsets pass through unchanged.
                if (serverVersion >= Version6_0_4 && serverVersion <= Version6_Max)
                {
                    if (res == "utf8")
                        res = "utf8mb3";
                    else if (res == "utf8mb4")
                        res = "utf8";
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Maps a charset name to a .NET Encoding through the TokenInfo's Text. Only
        /// NotSupportedException is replaced by the EncodingHelper.GetEncoding(0) fallback. The
        /// ArgumentException that GetCharsetByName throws for an unknown charset, and any other
        /// exception from Encoding.GetEncoding, reach the caller.
        /// </summary>
        public static Encoding GetEncodingByName(string name)
        {
            try
            {
                // GetCharsetByName lowercases the name, so "CP1251" works and goes to
                // Encoding.GetEncoding with the Text of the TokenInfo built from "windows-1251".
                return Encoding.GetEncoding(GetCharsetByName(name).Text);
            }
            catch (NotSupportedException)
            {
                return EncodingHelper.GetEncoding(0);
            }
        }

        /// <summary>
        /// Maps a collation id to an Encoding without treating an unknown id as an error. Id 0, the
        /// negative sentinels and ids missing from CollationById all end in
        /// EncodingHelper.GetEncoding(0). Example: 8 gives latin1, then the TokenInfo built from
        /// "windows-1252", then Encoding.GetEncoding of that name; 63 (binary) reuses the ascii
        /// TokenInfo. No server version is involved, so ids that ResolveCollationIdForCharset would
        /// refuse for a given server still decode here.
        /// </summary>
        internal static Encoding GetEncodingById(int id)
        {
            Encoding ret;

            try
            {
                if (id == NullCharsetId)
                {
                    ret = EncodingHelper.GetEncoding(0);
                }
                else
                {
                    TokenInfo charset = GetCharsetById(id);
                    // A null TokenInfo from an unknown id takes the same fallback as id 0, so the
                    // result does not tell a caller which of the two happened.
                    if (charset == null)
                        ret = EncodingHelper.GetEncoding(0);
                    else
                        ret = Encoding.GetEncoding(charset.Text);
                }
            }
            catch (NotSupportedException)
            {
                // Only NotSupportedException is caught; any other exception from
                // Encoding.GetEncoding reaches the caller.
                ret = EncodingHelper.GetEncoding(0);
            }

            return ret;
        }

        /// <summary>
        /// Each call to BuildTables assigns new dictionaries to all four fields. A caller still
        /// holding a RecordBuffer or TokenInfo from an earlier build would keep the old objects.
        /// </summary>
        private static void Initialize()
        {
            BuildTables();
        }

        // ADO classes supports the following encodings for MySQL: http://dev.mysql.com/doc/refman/4.1/en/charset-charsets.html
        private static void BuildTables()
        {
            // Built first because the alias entries below read existing keys through the indexer,
            // and an alias added before its target would throw KeyNotFoundException during type
            // initialization. Each Text must be a name that Encoding.GetEncoding accepts, since
            // GetEncodingByName and GetEncodingById pass it on unchanged.
            CharsetByName = new Dictionary<string, TokenInfo>();
            // armscii8, dec8, hp8, keybcs2 and swe7 are all given the encoding name "latin1", so
            // text in these charsets is decoded with whatever encoding that name selects.
            CharsetByName.Add("armscii8", new TokenInfo("latin1", 1));
            CharsetByName.Add("ascii", new TokenInfo("us-ascii", 1));
            CharsetByName.Add("big5", new TokenInfo("big5", 2));
            // binary reuses the ascii TokenInfo instance itself. Because that instance is read
            // through the indexer, this line must follow the "ascii" Add.
            CharsetByName.Add("binary", CharsetByName["ascii"]);
            CharsetByName.Add("cp1250", new TokenInfo("windows-1250", 1));
            CharsetByName.Add("cp1251", new TokenInfo("windows-1251", 1));
            CharsetByName.Add("cp1256", new TokenInfo("cp1256", 1));
            CharsetByName.Add("cp1257", new TokenInfo("windows-1257", 1));
            CharsetByName.Add("cp850", new TokenInfo("ibm850", 1));
            CharsetByName.Add("cp852", new TokenInfo("ibm852", 2));
            CharsetByName.Add("cp866", new TokenInfo("cp866", 1));
            CharsetByName.Add("cp932", new TokenInfo("sjis", 2));
            CharsetByName.Add("dec8", new TokenInfo("latin1", 1));
            // eucjpms and ujis both use "EUC-JP", and gbk and gb18030 reuse the "gb2312" encoding
            // name, so ids in any of those three Chinese charsets decode through the same
            // encoding.
            CharsetByName.Add("eucjpms", new TokenInfo("EUC-JP", 3));
            CharsetByName.Add("gb2312", new TokenInfo("gb2312", 2));
            CharsetByName.Add("gbk", new TokenInfo("gb2312", 2));
            CharsetByName.Add("gb18030", new TokenInfo("gb2312", 2));
            CharsetByName.Add("greek", new TokenInfo("greek", 1));
            CharsetByName.Add("hebrew", new TokenInfo("hebrew", 1));
            CharsetByName.Add("hp8", new TokenInfo("latin1", 1));
            CharsetByName.Add("keybcs2", new TokenInfo("latin1", 1));
            // koi8r and koi8u both decode through "koi8-u"; koi8_ru, further down, shares the
            // koi8u TokenInfo instance.
            CharsetByName.Add("koi8r", new TokenInfo("koi8-u", 1));
            CharsetByName.Add("koi8u", new TokenInfo("koi8-u", 1));
            // latin1 maps to "windows-1252", while the older names further down (latin1_de,
            // german1, danish) use "iso-8859-1".
            CharsetByName.Add("latin1", new TokenInfo("windows-1252", 1));
            CharsetByName.Add("latin2", new TokenInfo("latin2", 1));
            CharsetByName.Add("latin5", new TokenInfo("latin5", 1));
            CharsetByName.Add("latin7", new TokenInfo("iso-8859-7", 1));
            CharsetByName.Add("macce", new TokenInfo("x-mac-ce", 1));
            CharsetByName.Add("macroman", new TokenInfo("x-mac-romanian", 1));
            CharsetByName.Add("sjis", new TokenInfo("sjis", 2));
            CharsetByName.Add("swe7", new TokenInfo("latin1", 1));
            CharsetByName.Add("tis620", new TokenInfo("windows-874", 1));
            CharsetByName.Add("ucs2", new TokenInfo("UTF-16BE", 2));
            CharsetByName.Add("ujis", new TokenInfo("EUC-JP", 3));
            // Every utf8-family name, and also geostd8, utf16, utf16le and utf32, is given the
            // "utf-8" encoding name. GetEncodingById therefore returns an encoding for that same
            // name for 54 (utf16_general_ci) as it does for 33.
            CharsetByName.Add("utf8", new TokenInfo("utf-8", 3));
            CharsetByName.Add("geostd8", new TokenInfo("utf-8", 3));
            CharsetByName.Add("utf16", new TokenInfo("utf-8", 4));
            CharsetByName.Add("utf16le", new TokenInfo("utf-8", 4));
            CharsetByName.Add("utf32", new TokenInfo("utf-8", 4));
            // utf8mb3 has its own entry so that GetCharsetByName and GetEncodingByName accept the
            // name directly, although no collation id in CollationById carries it.
            CharsetByName.Add("utf8mb3", new TokenInfo("utf-8", 3));
            CharsetByName.Add("utf8mb4", new TokenInfo("utf-8", 4));

            // add non MySQL names
            CharsetByName.Add("euckr", new TokenInfo("euc-kr", 2));
            // Each alias shares the TokenInfo instance of its target and so must be added after
            // it; euckr is added just above because euc_kr reads it here.
            CharsetByName.Add("euc_kr", CharsetByName["euckr"]);
            CharsetByName.Add("koi8_ru", CharsetByName["koi8u"]);
            CharsetByName.Add("win1250", CharsetByName["cp1250"]);
            CharsetByName.Add("win1251ukr", CharsetByName["cp1251"]);
            CharsetByName.Add("cp1251csas", CharsetByName["cp1251"]);
            CharsetByName.Add("cp1251cias", CharsetByName["cp1251"]);
            CharsetByName.Add("win1251", CharsetByName["cp1251"]);
            CharsetByName.Add("usa7", CharsetByName["ascii"]);
            // latin3 and latin4 get TokenInfo objects of their own but have no ids in
            // CollationById, so only the name-based methods reach them.
            CharsetByName.Add("latin3", new TokenInfo("latin3", 1));
            CharsetByName.Add("latin4", new TokenInfo("latin4", 1));

                // from 3.2.3
                CharsetByName.Add("latin1_de", new TokenInfo("iso-8859-1", 1));
                // None of these older names appear in CollationById or GroupByCodePage, so only
                // GetCharsetByName and GetEncodingByName reach them. dos uses "ibm437", and
                // latvian, latvian1 and estonia use "iso-8859-13".
                CharsetByName.Add("german1", new TokenInfo("iso-8859-1", 1));
                CharsetByName.Add("danish", new TokenInfo("iso-8859-1", 1));
                CharsetByName.Add("czech", new TokenInfo("iso-8859-2", 1));
                CharsetByName.Add("hungarian", new TokenInfo("iso-8859-2", 1));
                CharsetByName.Add("croat", new TokenInfo("iso-8859-2", 1));
                CharsetByName.Add("latvian", new TokenInfo("iso-8859-13", 1));
                CharsetByName.Add("latvian1", new TokenInfo("iso-8859-13", 1));
                CharsetByName.Add("estonia", new TokenInfo("iso-8859-13", 1));
                CharsetByName.Add("dos", new TokenInfo("ibm437", 1));


            // Filled before IdByCollation because the reverse index reads these entries by id; a
            // missing id there would throw KeyNotFoundException during type initialization.
            // Dictionary.Add throws on a repeated id, so each id may appear only once. The
            // constructor argument only sets the starting capacity, and the dictionary grows past
            // it when needed.
            CollationById = new Dictionary<int, TypeKey>(195);
            // In every charset block exactly one entry is flagged true, and its id is the one the
            // charset's "(default)" key in IdByCollation maps to; for armscii8 that is 32.
            CollationById.Add(32, new TypeKey("armscii8", "armscii8_general_ci", 32, true, Version4_1));
            CollationById.Add(64, new TypeKey("armscii8", "armscii8_general_bin", 64, false, Version4_1));

            CollationById.Add(11, new TypeKey("ascii", "ascii_general_ci", 11, true, Version4_1));
            CollationById.Add(65, new TypeKey("ascii", "ascii_bin", 65, false, Version4_1));

            CollationById.Add(1, new TypeKey("big5", "big5_chinese_ci", 1, true, Version4_1));
            CollationById.Add(84, new TypeKey("big5", "big5_bin", 84, false, Version4_1));

            // binary has a single collation, also named "binary", so 63 is both its default and
            // its only id; GetEncodingById(63) decodes with the ascii TokenInfo.
            CollationById.Add(63, new TypeKey("binary", "binary", 63, true, Version4_1));

            CollationById.Add(26, new TypeKey("cp1250", "cp1250_general_ci", 26, true, Version4_1));
            CollationById.Add(66, new TypeKey("cp1250", "cp1250_bin", 66, false, Version4_1));
            CollationById.Add(44, new TypeKey("cp1250", "cp1250_croatian_ci", 44, false, Version4_1));
            CollationById.Add(34, new TypeKey("cp1250", "cp1250_czech_cs", 34, false, Version4_1));
            // cp1250_polish_ci is built with Version5_1, so ResolveCollationIdForCharset refuses
            // it on a 5.0 server (50000 < 50100) while the rest of cp1250 needs only 4.1.
            CollationById.Add(99, new TypeKey("cp1250", "cp1250_polish_ci", 99, false, Version5_1));

            CollationById.Add(51, new TypeKey("cp1251", "cp1251_general_ci", 51, true, Version4_1));
            CollationById.Add(50, new TypeKey("cp1251", "cp1251_bin", 50, false, Version4_1));
            CollationById.Add(14, new TypeKey("cp1251", "cp1251_bulgarian_ci", 14, false, Version4_1));
            CollationById.Add(52, new TypeKey("cp1251", "cp1251_general_cs", 52, false, Version4_1));
            CollationById.Add(23, new TypeKey("cp1251", "cp1251_ukrainian_ci ", 23, false, Version4_1));

            CollationById.Add(57, new TypeKey("cp1256", "cp1256_general_ci", 57, true, Version4_1));
            CollationById.Add(67, new TypeKey("cp1256", "cp1256_bin", 67, false, Version4_1));

            CollationById.Add(59, new TypeKey("cp1257", "cp1257_general_ci", 59, true, Version4_1));
            CollationById.Add(58, new TypeKey("cp1257", "cp1257_bin", 58, false, Version4_1));
            CollationById.Add(29, new TypeKey("cp1257", "cp1257_lithuanian_ci", 29, false, Version4_1));

            CollationById.Add(4, new TypeKey("cp850", "cp850_general_ci", 4, true, Version4_1));
            CollationById.Add(80, new TypeKey("cp850", "cp850_bin", 80, false, Version4_1));

            CollationById.Add(40, new TypeKey("cp852", "cp852_general_ci", 40, true, Version4_1));
            CollationById.Add(81, new TypeKey("cp852", "cp852_bin", 81, false, Version4_1));

            CollationById.Add(36, new TypeKey("cp866", "cp866_general_ci", 36, true, Version4_1));
            CollationById.Add(68, new TypeKey("cp866", "cp866_bin", 68, false, Version4_1));

            CollationById.Add(95, new TypeKey("cp932", "cp932_japanese_ci", 95, true, Version4_1));
            CollationById.Add(96, new TypeKey("cp932", "cp932_bin", 96, false, Version4_1));

            CollationById.Add(3, new TypeKey("dec8", "dec8_swedish_ci", 3, true, Version4_1));
            CollationById.Add(69, new TypeKey("dec8", "dec8_bin", 69, false, Version4_1));

            // Both eucjpms entries are built with Version5_0, so ("eucjpms", 40100) fails the
            // version check, and the failure reaches the caller wrapped in MySqlDetailedError.
            CollationById.Add(97, new TypeKey("eucjpms", "eucjpms_japanese_ci ", 97, true, Version5_0));
            CollationById.Add(98, new TypeKey("eucjpms", "eucjpms_bin ", 98, false, Version5_0));

            CollationById.Add(19, new TypeKey("euckr", "euckr_korean_ci", 19, true, Version4_1));
            CollationById.Add(85, new TypeKey("euckr", "euckr_bin", 85, false, Version4_1));

            CollationById.Add(24, new TypeKey("gb2312", "gb2312_chinese_ci", 24, true, Version4_1));
            CollationById.Add(86, new TypeKey("gb2312", "gb2312_bin", 86, false, Version4_1));

            CollationById.Add(28, new TypeKey("gbk", "gbk_chinese_ci", 28, true, Version4_1));
            CollationById.Add(87, new TypeKey("gbk", "gbk_bin", 87, false, Version4_1));

            // gb18030 is built with Version5_7, so ("gb18030", 50600) is refused.
            // GetEncodingById(248) still decodes on any server, using the "gb2312" name, because
            // it does not look at versions.
            CollationById.Add(248, new TypeKey("gb18030", "gb18030_chinese_ci", 248, true, Version5_7));
            CollationById.Add(249, new TypeKey("gb18030", "gb18030_bin", 249, false, Version5_7));
            CollationById.Add(250, new TypeKey("gb18030", "gb18030_unicode_520_ci", 250, false, Version5_7));

            // 92 and 93 are the ids that ResolveCollationIdForCharset swaps for Unicode ids after
            // its version check, so a resolve call for geostd8 never returns 92 or 93 itself.
            CollationById.Add(92, new TypeKey("geostd8", "geostd8_general_ci", 92, true, Version4_1));
            CollationById.Add(93, new TypeKey("geostd8", "geostd8_bin", 93, false, Version4_1));

            CollationById.Add(25, new TypeKey("greek", "greek_general_ci", 25, true, Version4_1));
            CollationById.Add(70, new TypeKey("greek", "greek_bin", 70, false, Version4_1));

            CollationById.Add(16, new TypeKey("hebrew", "hebrew_general_ci", 16, true, Version4_1));
            CollationById.Add(71, new TypeKey("hebrew", "hebrew_bin", 71, false, Version4_1));

            CollationById.Add(6, new TypeKey("hp8", "hp8_english_ci", 6, true, Version4_1));
            CollationById.Add(72, new TypeKey("hp8", "hp8_bin", 72, false, Version4_1));

            CollationById.Add(37, new TypeKey("keybcs2", "keybcs2_general_ci", 37, true, Version4_1));
            CollationById.Add(73, new TypeKey("keybcs2", "keybcs2_bin", 73, false, Version4_1));

            CollationById.Add(7, new TypeKey("koi8r", "koi8r_general_ci", 7, true, Version4_1));
            CollationById.Add(74, new TypeKey("koi8r", "koi8r_bin", 74, false, Version4_1));

            CollationById.Add(22, new TypeKey("koi8u", "koi8u_general_ci", 22, true, Version4_1));
            CollationById.Add(75, new TypeKey("koi8u", "koi8u_bin", 75, false, Version4_1));

            CollationById.Add(8, new TypeKey("latin1", "latin1_swedish_ci", 8, true, Version4_1));
            CollationById.Add(47, new TypeKey("latin1", "latin1_bin", 47, false, Version4_1));
            CollationById.Add(15, new TypeKey("latin1", "latin1_danish_ci", 15, false, Version4_1));
            CollationById.Add(48, new TypeKey("latin1", "latin1_general_ci", 48, false, Version4_1));
            CollationById.Add(49, new TypeKey("latin1", "latin1_general_cs", 49, false, Version4_1));
            CollationById.Add(5, new TypeKey("latin1", "latin1_german1_ci", 5, false, Version4_1));
            CollationById.Add(31, new TypeKey("latin1", "latin1_german2_ci", 31, false, Version4_1));
            CollationById.Add(94, new TypeKey("latin1", "latin1_spanish_ci", 94, false, Version4_1));

            CollationById.Add(9, new TypeKey("latin2", "latin2_general_ci", 9, true, Version4_1));
            CollationById.Add(77, new TypeKey("latin2", "latin2_bin", 77, false, Version4_1));
            CollationById.Add(27, new TypeKey("latin2", "latin2_croatian_ci ", 27, false, Version4_1));
            CollationById.Add(2, new TypeKey("latin2", "latin2_czech_cs", 2, false, Version4_1));
            CollationById.Add(21, new TypeKey("latin2", "latin2_hungarian_ci", 21, false, Version4_1));

            CollationById.Add(30, new TypeKey("latin5", "latin5_turkish_ci", 30, true, Version4_1));
            CollationById.Add(78, new TypeKey("latin5", "latin5_bin", 78, false, Version4_1));

            CollationById.Add(41, new TypeKey("latin7", "latin7_general_ci", 41, true, Version4_1));
            CollationById.Add(79, new TypeKey("latin7", "latin7_bin", 79, false, Version4_1));
            CollationById.Add(20, new TypeKey("latin7", "latin7_estonian_cs", 20, false, Version4_1));
            CollationById.Add(42, new TypeKey("latin7", "latin7_general_cs", 42, false, Version4_1));

            CollationById.Add(38, new TypeKey("macce", "macce_general_ci", 38, true, Version4_1));
            CollationById.Add(43, new TypeKey("macce", "macce_bin", 43, false, Version4_1));

            CollationById.Add(39, new TypeKey("macroman", "macroman_general_ci", 39, true, Version4_1));
            CollationById.Add(53, new TypeKey("macroman", "macroman_bin", 53, false, Version4_1));

            CollationById.Add(13, new TypeKey("sjis", "sjis_japanese_ci", 13, true, Version4_1));
            CollationById.Add(88, new TypeKey("sjis", "sjis_bin", 88, false, Version4_1));

            CollationById.Add(10, new TypeKey("swe7", "swe7_swedish_ci", 10, true, Version4_1));
            CollationById.Add(82, new TypeKey("swe7", "swe7_bin", 82, false, Version4_1));

            CollationById.Add(18, new TypeKey("tis620", "tis620_thai_ci", 18, true, Version4_1));
            CollationById.Add(89, new TypeKey("tis620", "tis620_bin", 89, false, Version4_1));

            // ucs2 uses ids 35 and 90 plus 128–159, with minimum versions stepping from 4.1 to
            // 5.0, 5.6 and, for ucs2_sinhala_ci, 6.0.4.
            CollationById.Add(35, new TypeKey("ucs2", "ucs2_general_ci", 35, true, Version4_1));
            CollationById.Add(90, new TypeKey("ucs2", "ucs2_bin ", 90, false, Version4_1));
            CollationById.Add(138, new TypeKey("ucs2", "ucs2_czech_ci", 138, false, Version4_1));
            CollationById.Add(139, new TypeKey("ucs2", "ucs2_danish_ci", 139, false, Version4_1));
            CollationById.Add(145, new TypeKey("ucs2", "ucs2_esperanto_ci", 145, false, Version5_0));
            CollationById.Add(134, new TypeKey("ucs2", "ucs2_estonian_ci", 134, false, Version4_1));
            CollationById.Add(146, new TypeKey("ucs2", "ucs2_hungarian_ci", 146, false, Version5_0));
            CollationById.Add(129, new TypeKey("ucs2", "ucs2_icelandic_ci", 129, false, Version4_1));
            CollationById.Add(130, new TypeKey("ucs2", "ucs2_latvian_ci", 130, false, Version4_1));
            CollationById.Add(140, new TypeKey("ucs2", "ucs2_lithuanian_ci", 140, false, Version4_1));
            CollationById.Add(144, new TypeKey("ucs2", "ucs2_persian_ci", 144, false, Version4_1));
            CollationById.Add(133, new TypeKey("ucs2", "ucs2_polish_ci", 133, false, Version4_1));
            CollationById.Add(143, new TypeKey("ucs2", "ucs2_roman_ci", 143, false, Version4_1));
            CollationById.Add(131, new TypeKey("ucs2", "ucs2_romanian_ci", 131, false, Version4_1));
            // Built with Version6_0_4, so a 5.7 server (50700 < 60004) is refused for this
            // collation, while 6.0.4 and 8.0 servers pass because the check is a plain number
            // comparison.
            CollationById.Add(147, new TypeKey("ucs2", "ucs2_sinhala_ci", 147, false, Version6_0_4));
            CollationById.Add(141, new TypeKey("ucs2", "ucs2_slovak_ci", 141, false, Version4_1));
            CollationById.Add(132, new TypeKey("ucs2", "ucs2_slovenian_ci", 132, false, Version4_1));
            CollationById.Add(135, new TypeKey("ucs2", "ucs2_spanish_ci", 135, false, Version4_1));
            CollationById.Add(142, new TypeKey("ucs2", "ucs2_spanish2_ci", 142, false, Version4_1));
            CollationById.Add(136, new TypeKey("ucs2", "ucs2_swedish_ci", 136, false, Version4_1));
            CollationById.Add(137, new TypeKey("ucs2", "ucs2_turkish_ci", 137, false, Version4_1));
            CollationById.Add(128, new TypeKey("ucs2", "ucs2_unicode_ci", 128, false, Version4_1));
            CollationById.Add(148, new TypeKey("ucs2", "ucs2_german2_ci", 148, false, Version5_6));
            CollationById.Add(149, new TypeKey("ucs2", "ucs2_croatian_ci", 149, false, Version5_6));
            CollationById.Add(150, new TypeKey("ucs2", "ucs2_unicode_520_ci", 150, false, Version5_6));
            CollationById.Add(151, new TypeKey("ucs2", "ucs2_vietnamese_ci", 151, false, Version5_6));
            CollationById.Add(159, new TypeKey("ucs2", "ucs2_general_mysql500_ci", 159, false, Version5_6));

            CollationById.Add(12, new TypeKey("ujis", "ujis_japanese_ci", 12, true, Version4_1));
            CollationById.Add(91, new TypeKey("ujis", "ujis_bin", 91, false, Version4_1));

            // On servers outside 6.0.4–6.x a request for "utf8" resolves into this block, and from
            // 5.5.3 so does "utf8mb3"; inside 6.0.4–6.x only "utf8mb3" reaches it. Its ids are 33
            // and 83, then 192–215 and 223, plus 76 for utf8_tolower_ci.
            CollationById.Add(33, new TypeKey("utf8", "utf8_general_ci", 33, true, Version4_1));
            CollationById.Add(83, new TypeKey("utf8", "utf8_bin", 83, false, Version4_1));
            CollationById.Add(202, new TypeKey("utf8", "utf8_czech_ci", 202, false, Version4_1));
            CollationById.Add(203, new TypeKey("utf8", "utf8_danish_ci", 203, false, Version4_1));
            CollationById.Add(209, new TypeKey("utf8", "utf8_esperanto_ci", 209, false, Version5_0));
            CollationById.Add(198, new TypeKey("utf8", "utf8_estonian_ci", 198, false, Version4_1));
            CollationById.Add(210, new TypeKey("utf8", "utf8_hungarian_ci", 210, false, Version5_0));
            CollationById.Add(193, new TypeKey("utf8", "utf8_icelandic_ci", 193, false, Version4_1));
            CollationById.Add(194, new TypeKey("utf8", "utf8_latvian_ci", 194, false, Version4_1));
            CollationById.Add(204, new TypeKey("utf8", "utf8_lithuanian_ci", 204, false, Version4_1));
            CollationById.Add(208, new TypeKey("utf8", "utf8_persian_ci", 208, false, Version4_1));
            CollationById.Add(197, new TypeKey("utf8", "utf8_polish_ci", 197, false, Version4_1));
            CollationById.Add(207, new TypeKey("utf8", "utf8_roman_ci", 207, false, Version4_1));
            CollationById.Add(195, new TypeKey("utf8", "utf8_romanian_ci", 195, false, Version4_1));
            CollationById.Add(211, new TypeKey("utf8", "utf8_sinhala_ci", 211, false, Version5_5_3));
            CollationById.Add(205, new TypeKey("utf8", "utf8_slovak_ci", 205, false, Version4_1));
            CollationById.Add(196, new TypeKey("utf8", "utf8_slovenian_ci", 196, false, Version4_1));
            CollationById.Add(199, new TypeKey("utf8", "utf8_spanish_ci", 199, false, Version4_1));
            CollationById.Add(206, new TypeKey("utf8", "utf8_spanish2_ci", 206, false, Version4_1));
            CollationById.Add(200, new TypeKey("utf8", "utf8_swedish_ci", 200, false, Version4_1));
            CollationById.Add(201, new TypeKey("utf8", "utf8_turkish_ci ", 201, false, Version4_1));
            CollationById.Add(192, new TypeKey("utf8", "utf8_unicode_ci", 192, false, Version4_1));
            CollationById.Add(212, new TypeKey("utf8", "utf8_german2_ci", 212, false, Version5_6));
            CollationById.Add(213, new TypeKey("utf8", "utf8_croatian_ci", 213, false, Version5_6));
            CollationById.Add(214, new TypeKey("utf8", "utf8_unicode_520_ci", 214, false, Version5_6));
            CollationById.Add(215, new TypeKey("utf8", "utf8_vietnamese_ci", 215, false, Version5_6));
            CollationById.Add(223, new TypeKey("utf8", "utf8_general_mysql500_ci", 223, false, Version5_6));
            CollationById.Add(76, new TypeKey("utf8", "utf8_tolower_ci", 76, false, Version5_6));

            // Every utf8mb4 entry needs at least 5.5.3, with later ones at 5.6 and 8.0. On
            // 6.0.4–6.x servers these entries are reached by asking for "utf8"; asking for
            // "utf8mb4" there is refused.
            CollationById.Add(45, new TypeKey("utf8mb4", "utf8mb4_general_ci", 45, true, Version5_5_3));
            CollationById.Add(46, new TypeKey("utf8mb4", "utf8mb4_bin", 46, false, Version5_5_3));
            CollationById.Add(234, new TypeKey("utf8mb4", "utf8mb4_czech_ci", 234, false, Version5_5_3));
            CollationById.Add(235, new TypeKey("utf8mb4", "utf8mb4_danish_ci", 235, false, Version5_5_3));
            CollationById.Add(241, new TypeKey("utf8mb4", "utf8mb4_esperanto_ci", 241, false, Version5_5_3));
            CollationById.Add(230, new TypeKey("utf8mb4", "utf8mb4_estonian_ci", 230, false, Version5_5_3));
            CollationById.Add(242, new TypeKey("utf8mb4", "utf8mb4_hungarian_ci", 242, false, Version5_5_3));
            CollationById.Add(225, new TypeKey("utf8mb4", "utf8mb4_icelandic_ci", 225, false, Version5_5_3));
            CollationById.Add(226, new TypeKey("utf8mb4", "utf8mb4_latvian_ci", 226, false, Version5_5_3));
            CollationById.Add(236, new TypeKey("utf8mb4", "utf8mb4_lithuanian_ci", 236, false, Version5_5_3));
            CollationById.Add(240, new TypeKey("utf8mb4", "utf8mb4_persian_ci", 240, false, Version5_5_3));
            CollationById.Add(229, new TypeKey("utf8mb4", "utf8mb4_polish_ci", 229, false, Version5_5_3));
            CollationById.Add(239, new TypeKey("utf8mb4", "utf8mb4_roman_ci", 239, false, Version5_5_3));
            CollationById.Add(227, new TypeKey("utf8mb4", "utf8mb4_romanian_ci", 227, false, Version5_5_3));
            CollationById.Add(243, new TypeKey("utf8mb4", "utf8mb4_sinhala_ci", 243, false, Version5_5_3));
            CollationById.Add(237, new TypeKey("utf8mb4", "utf8mb4_slovak_ci", 237, false, Version5_5_3));
            CollationById.Add(228, new TypeKey("utf8mb4", "utf8mb4_slovenian_ci", 228, false, Version5_5_3));
            CollationById.Add(231, new TypeKey("utf8mb4", "utf8mb4_spanish_ci", 231, false, Version5_5_3));
            CollationById.Add(238, new TypeKey("utf8mb4", "utf8mb4_spanish2_ci", 238, false, Version5_5_3));
            CollationById.Add(232, new TypeKey("utf8mb4", "utf8mb4_swedish_ci", 232, false, Version5_5_3));
            CollationById.Add(233, new TypeKey("utf8mb4", "utf8mb4_turkish_ci ", 233, false, Version5_5_3));
            CollationById.Add(224, new TypeKey("utf8mb4", "utf8mb4_unicode_ci", 224, false, Version5_5_3));
            CollationById.Add(244, new TypeKey("utf8mb4", "utf8mb4_german2_ci", 244, false, Version5_6));
            CollationById.Add(245, new TypeKey("utf8mb4", "utf8mb4_croatian_ci", 245, false, Version5_6));
            CollationById.Add(246, new TypeKey("utf8mb4", "utf8mb4_unicode_520_ci", 246, false, Version5_6));
            CollationById.Add(247, new TypeKey("utf8mb4", "utf8mb4_vietnamese_ci", 247, false, Version5_6));
            // The 0900 collations (ids 255–307, with 272, 276, 295, 299, 301 and 302 not used) are
            // built with Version8_0, so any 5.x or 6.x server is refused for them.
            CollationById.Add(255, new TypeKey("utf8mb4", "utf8mb4_0900_ai_ci", 255, false, Version8_0));
            CollationById.Add(256, new TypeKey("utf8mb4", "utf8mb4_de_pb_0900_ai_ci", 256, false, Version8_0));
            CollationById.Add(257, new TypeKey("utf8mb4", "utf8mb4_is_0900_ai_ci", 257, false, Version8_0));
            CollationById.Add(258, new TypeKey("utf8mb4", "utf8mb4_lv_0900_ai_ci", 258, false, Version8_0));
            CollationById.Add(259, new TypeKey("utf8mb4", "utf8mb4_ro_0900_ai_ci", 259, false, Version8_0));
            CollationById.Add(260, new TypeKey("utf8mb4", "utf8mb4_sl_0900_ai_ci", 260, false, Version8_0));
            CollationById.Add(261, new TypeKey("utf8mb4", "utf8mb4_pl_0900_ai_ci", 261, false, Version8_0));
            CollationById.Add(262, new TypeKey("utf8mb4", "utf8mb4_et_0900_ai_ci", 262, false, Version8_0));
            CollationById.Add(263, new TypeKey("utf8mb4", "utf8mb4_es_0900_ai_ci", 263, false, Version8_0));
            CollationById.Add(264, new TypeKey("utf8mb4", "utf8mb4_sv_0900_ai_ci", 264, false, Version8_0));
            CollationById.Add(265, new TypeKey("utf8mb4", "utf8mb4_tr_0900_ai_ci", 265, false, Version8_0));
            CollationById.Add(266, new TypeKey("utf8mb4", "utf8mb4_cs_0900_ai_ci", 266, false, Version8_0));
            CollationById.Add(267, new TypeKey("utf8mb4", "utf8mb4_da_0900_ai_ci", 267, false, Version8_0));
            CollationById.Add(268, new TypeKey("utf8mb4", "utf8mb4_lt_0900_ai_ci", 268, false, Version8_0));
            CollationById.Add(269, new TypeKey("utf8mb4", "utf8mb4_sk_0900_ai_ci", 269, false, Version8_0));
            CollationById.Add(270, new TypeKey("utf8mb4", "utf8mb4_es_trad_0900_ai_ci", 270, false, Version8_0));
            CollationById.Add(271, new TypeKey("utf8mb4", "utf8mb4_la_0900_ai_ci", 271, false, Version8_0));
            CollationById.Add(273, new TypeKey("utf8mb4", "utf8mb4_eo_0900_ai_ci", 273, false, Version8_0));
            CollationById.Add(274, new TypeKey("utf8mb4", "utf8mb4_hu_0900_ai_ci", 274, false, Version8_0));
            CollationById.Add(275, new TypeKey("utf8mb4", "utf8mb4_hr_0900_ai_ci", 275, false, Version8_0));
            CollationById.Add(277, new TypeKey("utf8mb4", "utf8mb4_vi_0900_ai_ci", 277, false, Version8_0));
            CollationById.Add(278, new TypeKey("utf8mb4", "utf8mb4_0900_as_cs", 278, false, Version8_0));
            CollationById.Add(279, new TypeKey("utf8mb4", "utf8mb4_de_pb_0900_as_cs", 279, false, Version8_0));
            CollationById.Add(280, new TypeKey("utf8mb4", "utf8mb4_is_0900_as_cs", 280, false, Version8_0));
            CollationById.Add(281, new TypeKey("utf8mb4", "utf8mb4_lv_0900_as_cs", 281, false, Version8_0));
            CollationById.Add(282, new TypeKey("utf8mb4", "utf8mb4_ro_0900_as_cs", 282, false, Version8_0));
            CollationById.Add(283, new TypeKey("utf8mb4", "utf8mb4_sl_0900_as_cs", 283, false, Version8_0));
            CollationById.Add(284, new TypeKey("utf8mb4", "utf8mb4_pl_0900_as_cs", 284, false, Version8_0));
            CollationById.Add(285, new TypeKey("utf8mb4", "utf8mb4_et_0900_as_cs", 285, false, Version8_0));
            CollationById.Add(286, new TypeKey("utf8mb4", "utf8mb4_es_0900_as_cs", 286, false, Version8_0));
            CollationById.Add(287, new TypeKey("utf8mb4", "utf8mb4_sv_0900_as_cs", 287, false, Version8_0));
            CollationById.Add(288, new TypeKey("utf8mb4", "utf8mb4_tr_0900_as_cs", 288, false, Version8_0));
            CollationById.Add(289, new TypeKey("utf8mb4", "utf8mb4_cs_0900_as_cs", 289, false, Version8_0));
            CollationById.Add(290, new TypeKey("utf8mb4", "utf8mb4_da_0900_as_cs", 290, false, Version8_0));
            CollationById.Add(291, new TypeKey("utf8mb4", "utf8mb4_lt_0900_as_cs", 291, false, Version8_0));
            CollationById.Add(292, new TypeKey("utf8mb4", "utf8mb4_sk_0900_as_cs", 292, false, Version8_0));
            CollationById.Add(293, new TypeKey("utf8mb4", "utf8mb4_es_trad_0900_as_cs", 293, false, Version8_0));
            CollationById.Add(294, new TypeKey("utf8mb4", "utf8mb4_la_0900_as_cs", 294, false, Version8_0));
            CollationById.Add(296, new TypeKey("utf8mb4", "utf8mb4_eo_0900_as_cs", 296, false, Version8_0));
            CollationById.Add(297, new TypeKey("utf8mb4", "utf8mb4_hu_0900_as_cs", 297, false, Version8_0));
            CollationById.Add(298, new TypeKey("utf8mb4", "utf8mb4_hr_0900_as_cs", 298, false, Version8_0));
            CollationById.Add(300, new TypeKey("utf8mb4", "utf8mb4_vi_0900_as_cs", 300, false, Version8_0));
            CollationById.Add(303, new TypeKey("utf8mb4", "utf8mb4_ja_0900_as_cs", 303, false, Version8_0));
            CollationById.Add(304, new TypeKey("utf8mb4", "utf8mb4_ja_0900_as_cs_ks", 304, false, Version8_0));
            CollationById.Add(305, new TypeKey("utf8mb4", "utf8mb4_0900_as_ci", 305, false, Version8_0));
            CollationById.Add(306, new TypeKey("utf8mb4", "utf8mb4_ru_0900_ai_ci", 306, false, Version8_0));
            CollationById.Add(307, new TypeKey("utf8mb4", "utf8mb4_ru_0900_as_cs", 307, false, Version8_0));

            // utf16 uses ids 54, 55 and 101–124, built with Version5_5_3 except the last four,
            // which use Version5_6.
            CollationById.Add(54, new TypeKey("utf16", "utf16_general_ci", 54, true, Version5_5_3));
            CollationById.Add(55, new TypeKey("utf16", "utf16_bin", 55, false, Version5_5_3));
            CollationById.Add(111, new TypeKey("utf16", "utf16_czech_ci", 111, false, Version5_5_3));
            CollationById.Add(112, new TypeKey("utf16", "utf16_danish_ci", 112, false, Version5_5_3));
            CollationById.Add(118, new TypeKey("utf16", "utf16_esperanto_ci", 118, false, Version5_5_3));
            CollationById.Add(107, new TypeKey("utf16", "utf16_estonian_ci", 107, false, Version5_5_3));
            CollationById.Add(119, new TypeKey("utf16", "utf16_hungarian_ci", 119, false, Version5_5_3));
            CollationById.Add(102, new TypeKey("utf16", "utf16_icelandic_ci", 102, false, Version5_5_3));
            CollationById.Add(103, new TypeKey("utf16", "utf16_latvian_ci", 103, false, Version5_5_3));
            CollationById.Add(113, new TypeKey("utf16", "utf16_lithuanian_ci", 113, false, Version5_5_3));
            CollationById.Add(117, new TypeKey("utf16", "utf16_persian_ci", 117, false, Version5_5_3));
            CollationById.Add(106, new TypeKey("utf16", "utf16_polish_ci", 106, false, Version5_5_3));
            CollationById.Add(116, new TypeKey("utf16", "utf16_roman_ci", 116, false, Version5_5_3));
            CollationById.Add(104, new TypeKey("utf16", "utf16_romanian_ci", 104, false, Version5_5_3));
            CollationById.Add(120, new TypeKey("utf16", "utf16_sinhala_ci", 120, false, Version5_5_3));
            CollationById.Add(114, new TypeKey("utf16", "utf16_slovak_ci", 114, false, Version5_5_3));
            CollationById.Add(105, new TypeKey("utf16", "utf16_slovenian_ci", 105, false, Version5_5_3));
            CollationById.Add(108, new TypeKey("utf16", "utf16_spanish_ci", 108, false, Version5_5_3));
            CollationById.Add(115, new TypeKey("utf16", "utf16_spanish2_ci", 115, false, Version5_5_3));
            CollationById.Add(109, new TypeKey("utf16", "utf16_swedish_ci", 109, false, Version5_5_3));
            CollationById.Add(110, new TypeKey("utf16", "utf16_turkish_ci ", 110, false, Version5_5_3));
            CollationById.Add(101, new TypeKey("utf16", "utf16_unicode_ci", 101, false, Version5_5_3));
            CollationById.Add(121, new TypeKey("utf16", "utf16_german2_ci", 121, false, Version5_6));
            CollationById.Add(122, new TypeKey("utf16", "utf16_croatian_ci", 122, false, Version5_6));
            CollationById.Add(123, new TypeKey("utf16", "utf16_unicode_520_ci", 123, false, Version5_6));
            CollationById.Add(124, new TypeKey("utf16", "utf16_vietnamese_ci", 124, false, Version5_6));

            // utf16le needs 5.6 for both of its ids, 56 and 62. Its GroupByCodePage entry is code
            // page 1200, apart from ucs2's 1201.
            CollationById.Add(56, new TypeKey("utf16le", "utf16le_general_ci", 56, true, Version5_6));
            CollationById.Add(62, new TypeKey("utf16le", "utf16le_bin", 62, false, Version5_6));

            // utf32 uses ids 60, 61 and 160–183, with the same version steps as utf16: 5.5.3 for
            // most entries and 5.6 for the last four.
            CollationById.Add(60, new TypeKey("utf32", "utf32_general_ci", 60, true, Version5_5_3));
            CollationById.Add(61, new TypeKey("utf32", "utf32_bin", 61, false, Version5_5_3));
            CollationById.Add(170, new TypeKey("utf32", "utf32_czech_ci", 170, false, Version5_5_3));
            CollationById.Add(171, new TypeKey("utf32", "utf32_danish_ci", 171, false, Version5_5_3));
            CollationById.Add(177, new TypeKey("utf32", "utf32_esperanto_ci", 177, false, Version5_5_3));
            CollationById.Add(166, new TypeKey("utf32", "utf32_estonian_ci", 166, false, Version5_5_3));
            CollationById.Add(178, new TypeKey("utf32", "utf32_hungarian_ci", 178, false, Version5_5_3));
            CollationById.Add(161, new TypeKey("utf32", "utf32_icelandic_ci", 161, false, Version5_5_3));
            CollationById.Add(162, new TypeKey("utf32", "utf32_latvian_ci", 162, false, Version5_5_3));
            CollationById.Add(172, new TypeKey("utf32", "utf32_lithuanian_ci", 172, false, Version5_5_3));
            CollationById.Add(176, new TypeKey("utf32", "utf32_persian_ci", 176, false, Version5_5_3));
            CollationById.Add(165, new TypeKey("utf32", "utf32_polish_ci", 165, false, Version5_5_3));
            CollationById.Add(175, new TypeKey("utf32", "utf32_roman_ci", 175, false, Version5_5_3));
            CollationById.Add(163, new TypeKey("utf32", "utf32_romanian_ci", 163, false, Version5_5_3));
            CollationById.Add(179, new TypeKey("utf32", "utf32_sinhala_ci", 179, false, Version5_5_3));
            CollationById.Add(173, new TypeKey("utf32", "utf32_slovak_ci", 173, false, Version5_5_3));
            CollationById.Add(164, new TypeKey("utf32", "utf32_slovenian_ci", 164, false, Version5_5_3));
            CollationById.Add(167, new TypeKey("utf32", "utf32_spanish_ci", 167, false, Version5_5_3));
            CollationById.Add(174, new TypeKey("utf32", "utf32_spanish2_ci", 174, false, Version5_5_3));
            CollationById.Add(168, new TypeKey("utf32", "utf32_swedish_ci", 168, false, Version5_5_3));
            CollationById.Add(169, new TypeKey("utf32", "utf32_turkish_ci ", 169, false, Version5_5_3));
            CollationById.Add(160, new TypeKey("utf32", "utf32_unicode_ci", 160, false, Version5_5_3));
            CollationById.Add(180, new TypeKey("utf32", "utf32_german2_ci", 180, false, Version5_6));
            CollationById.Add(181, new TypeKey("utf32", "utf32_croatian_ci", 181, false, Version5_6));
            CollationById.Add(182, new TypeKey("utf32", "utf32_unicode_520_ci", 182, false, Version5_6));
            CollationById.Add(183, new TypeKey("utf32", "utf32_vietnamese_ci", 183, false, Version5_6));

            // populate colSet
            GroupByCodePage = new Dictionary<int, RecordBuffer>(25);

            // Each GroupByCodePage value is a RecordBuffer of ColumnCollection lists. In every
            // group the number given to the RecordBuffer constructor equals the count of lists
            // added to it, and the number given to each ColumnCollection equals the count of
            // TypeKeys added to that list. Each group's first list is added with true, and the
            // rest without it.
            RecordBuffer codeSet = new RecordBuffer(6);

            // These TypeKeys are new objects, not the CollationById entries themselves, so a
            // change to an entry in one table does not show up in the other.
            ColumnCollection charSet = new ColumnCollection("latin1", 8);
            charSet.Add(new TypeKey("latin1", "latin1_swedish_ci", 8, true, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_bin", 47, false, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_danish_ci", 15, false, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_general_ci", 48, false, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_general_cs", 49, false, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_german1_ci", 5, false, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_german2_ci", 31, false, Version4_1));
            charSet.Add(new TypeKey("latin1", "latin1_spanish_ci", 94, false, Version4_1));
            codeSet.Add(charSet, true);

            charSet = new ColumnCollection("armscii8", 2);
            charSet.Add(new TypeKey("armscii8", "armscii8_general_ci", 32, true, Version4_1));
            charSet.Add(new TypeKey("armscii8", "armscii8_general_bin", 64, false, Version4_1));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("swe7", 2);
            charSet.Add(new TypeKey("swe7", "swe7_swedish_ci", 10, true, Version4_1));
            charSet.Add(new TypeKey("swe7", "swe7_bin", 82, false, Version4_1));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("hp8", 2);
            charSet.Add(new TypeKey("hp8", "hp8_english_ci", 6, true, Version4_1));
            charSet.Add(new TypeKey("hp8", "hp8_bin", 72, false, Version4_1));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("dec8", 2);
            charSet.Add(new TypeKey("dec8", "dec8_swedish_ci", 3, true, Version4_1));
            charSet.Add(new TypeKey("dec8", "dec8_bin", 69, false, Version4_1));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("keybcs2", 2);
            charSet.Add(new TypeKey("keybcs2", "keybcs2_general_ci", 37, true, Version4_1));
            charSet.Add(new TypeKey("keybcs2", "keybcs2_bin", 73, false, Version4_1));
            codeSet.Add(charSet);

            // The same RecordBuffer is registered under both 28591 and 1252, so either code page
            // returns these six lists with latin1 first.
            GroupByCodePage.Add(28591 /* Western European; alias: Latin1 */, codeSet);
            GroupByCodePage.Add(1252 /* Western European ANSI */, codeSet);

            // Code page 20127 lists ascii first, then binary and swe7. This swe7 list is a
            // separate ColumnCollection object from the one in the latin1 group.
            codeSet = new RecordBuffer(3);

            charSet = new ColumnCollection("ascii", 2);
            charSet.Add(new TypeKey("ascii", "ascii_general_ci", 11, true, Version4_1));
            charSet.Add(new TypeKey("ascii", "ascii_bin", 65, false, Version4_1));
            codeSet.Add(charSet, true);

            charSet = new ColumnCollection("binary", 1);
            charSet.Add(new TypeKey("binary", "binary", 63, true, Version4_1));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("swe7", 2);
            charSet.Add(new TypeKey("swe7", "swe7_swedish_ci", 10, true, Version4_1));
            charSet.Add(new TypeKey("swe7", "swe7_bin", 82, false, Version4_1));
            codeSet.Add(charSet);

            GroupByCodePage.Add(20127 /* English */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("big5", 2);
            charSet.Add(new TypeKey("big5", "big5_chinese_ci", 1, true, Version4_1));
            charSet.Add(new TypeKey("big5", "big5_bin", 84, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(950 /* Traditional Chinese */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp1250", 5);
            charSet.Add(new TypeKey("cp1250", "cp1250_general_ci", 26, true, Version4_1));
            charSet.Add(new TypeKey("cp1250", "cp1250_bin", 66, false, Version4_1));
            charSet.Add(new TypeKey("cp1250", "cp1250_croatian_ci", 44, false, Version4_1));
            charSet.Add(new TypeKey("cp1250", "cp1250_czech_cs", 34, false, Version4_1));
            charSet.Add(new TypeKey("cp1250", "cp1250_polish_ci", 99, false, Version5_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(1250 /* Windows Central European */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp1251", 5);
            charSet.Add(new TypeKey("cp1251", "cp1251_general_ci", 51, true, Version4_1));
            charSet.Add(new TypeKey("cp1251", "cp1251_bin", 50, false, Version4_1));
            charSet.Add(new TypeKey("cp1251", "cp1251_bulgarian_ci", 14, false, Version4_1));
            charSet.Add(new TypeKey("cp1251", "cp1251_general_cs", 52, false, Version4_1));
            charSet.Add(new TypeKey("cp1251", "cp1251_ukrainian_ci ", 23, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(1251 /* Windows Cyrillic */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp1256", 2);
            charSet.Add(new TypeKey("cp1256", "cp1256_general_ci", 57, true, Version4_1));
            charSet.Add(new TypeKey("cp1256", "cp1256_bin", 67, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(1256 /* Arabic */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp1257", 3);
            charSet.Add(new TypeKey("cp1257", "cp1257_general_ci", 59, true, Version4_1));
            charSet.Add(new TypeKey("cp1257", "cp1257_bin", 58, false, Version4_1));
            charSet.Add(new TypeKey("cp1257", "cp1257_lithuanian_ci", 29, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(1257 /* Windows Baltic */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp850", 2);
            charSet.Add(new TypeKey("cp850", "cp850_general_ci", 4, true, Version4_1));
            charSet.Add(new TypeKey("cp850", "cp850_bin", 80, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(850 /* Western European */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp852", 2);
            charSet.Add(new TypeKey("cp852", "cp852_general_ci", 40, true, Version4_1));
            charSet.Add(new TypeKey("cp852", "cp852_bin", 81, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(852 /* Central European */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("cp866", 2);
            charSet.Add(new TypeKey("cp866", "cp866_general_ci", 36, true, Version4_1));
            charSet.Add(new TypeKey("cp866", "cp866_bin", 68, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(866 /* MS-DOS Cyrillic */, codeSet);

            // cp932 and sjis share code page 932 with cp932 first. The same pairing puts eucjpms
            // ahead of ujis under 51932 and koi8r ahead of koi8u under 21866.
            codeSet = new RecordBuffer(2);

            charSet = new ColumnCollection("cp932", 2);
            charSet.Add(new TypeKey("cp932", "cp932_japanese_ci", 95, true, Version4_1));
            charSet.Add(new TypeKey("cp932", "cp932_bin", 96, false, Version4_1));
            codeSet.Add(charSet, true);

            charSet = new ColumnCollection("sjis", 2);
            charSet.Add(new TypeKey("sjis", "sjis_japanese_ci", 13, true, Version4_1));
            charSet.Add(new TypeKey("sjis", "sjis_bin", 88, false, Version4_1));
            codeSet.Add(charSet);

            GroupByCodePage.Add(932 /* Japanese */, codeSet);

            codeSet = new RecordBuffer(2);

            charSet = new ColumnCollection("eucjpms", 2);
            charSet.Add(new TypeKey("eucjpms", "eucjpms_japanese_ci ", 97, true, Version5_0));
            charSet.Add(new TypeKey("eucjpms", "eucjpms_bin ", 98, false, Version5_0));
            codeSet.Add(charSet, true);

            charSet = new ColumnCollection("ujis", 2);
            charSet.Add(new TypeKey("ujis", "ujis_japanese_ci", 12, true, Version4_1));
            charSet.Add(new TypeKey("ujis", "ujis_bin", 91, false, Version4_1));
            codeSet.Add(charSet);

            GroupByCodePage.Add(51932 /* Japanese (JUS0208-1990 and 0212-1990) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("euckr", 2);
            charSet.Add(new TypeKey("euckr", "euckr_korean_ci", 19, true, Version4_1));
            charSet.Add(new TypeKey("euckr", "euckr_bin", 85, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(949 /* Korean */, codeSet);

            // gb2312, gbk and gb18030 share code page 936 in that order; the gb18030 list holds
            // entries that ResolveCollationIdForCharset accepts only from 5.7.
            codeSet = new RecordBuffer(3);

            charSet = new ColumnCollection("gb2312", 2);
            charSet.Add(new TypeKey("gb2312", "gb2312_chinese_ci", 24, true, Version4_1));
            charSet.Add(new TypeKey("gb2312", "gb2312_bin", 86, false, Version4_1));
            codeSet.Add(charSet, true);

            charSet = new ColumnCollection("gbk", 2);
            charSet.Add(new TypeKey("gbk", "gbk_chinese_ci", 28, true, Version4_1));
            charSet.Add(new TypeKey("gbk", "gbk_bin", 87, false, Version4_1));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("gb18030", 3);
            charSet.Add(new TypeKey("gb18030", "gb18030_chinese_ci", 248, true, Version5_7));
            charSet.Add(new TypeKey("gb18030", "gb18030_bin", 249, false, Version5_7));
            charSet.Add(new TypeKey("gb18030", "gb18030_unicode_520_ci", 250, false, Version5_7));
            codeSet.Add(charSet);

            GroupByCodePage.Add(936 /* Chinese GBK */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("greek", 2);
            charSet.Add(new TypeKey("greek", "greek_general_ci", 25, true, Version4_1));
            charSet.Add(new TypeKey("greek", "greek_bin", 70, false, Version4_1));
            codeSet.Add(charSet, true);

            // greek, hebrew and latin5 are each registered under an ISO-8859 code page and a
            // Windows one, with one RecordBuffer shared by each pair.
            GroupByCodePage.Add(28597 /* Western {Greek}; Alias: ISO8859-7; Greek */, codeSet);
            GroupByCodePage.Add(1253 /* Greek */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("hebrew", 2);
            charSet.Add(new TypeKey("hebrew", "hebrew_general_ci", 16, true, Version4_1));
            charSet.Add(new TypeKey("hebrew", "hebrew_bin", 71, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(28598 /* Western Hebrew; Alias: ISO8859-8 */, codeSet);
            GroupByCodePage.Add(1255 /* Hebrew (also known as Hebrew Windows */, codeSet);

            codeSet = new RecordBuffer(2);

            charSet = new ColumnCollection("koi8r", 2);
            charSet.Add(new TypeKey("koi8r", "koi8r_general_ci", 7, true, Version4_1));
            charSet.Add(new TypeKey("koi8r", "koi8r_bin", 74, false, Version4_1));
            codeSet.Add(charSet, true);

            charSet = new ColumnCollection("koi8u", 2);
            charSet.Add(new TypeKey("koi8u", "koi8u_general_ci", 22, true, Version4_1));
            charSet.Add(new TypeKey("koi8u", "koi8u_bin", 75, false, Version4_1));
            codeSet.Add(charSet);

            GroupByCodePage.Add(21866 /* KOI8-U; Alias: KOI8-RU Ukrainian; Cyrillic (KOI8-U) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("latin2", 5);
            charSet.Add(new TypeKey("latin2", "latin2_general_ci", 9, true, Version4_1));
            charSet.Add(new TypeKey("latin2", "latin2_bin", 77, false, Version4_1));
            charSet.Add(new TypeKey("latin2", "latin2_croatian_ci ", 27, false, Version4_1));
            charSet.Add(new TypeKey("latin2", "latin2_czech_cs", 2, false, Version4_1));
            charSet.Add(new TypeKey("latin2", "latin2_hungarian_ci", 21, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(28592 /* Central European (ISO-8859-2) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("latin5", 2);
            charSet.Add(new TypeKey("latin5", "latin5_turkish_ci", 30, true, Version4_1));
            charSet.Add(new TypeKey("latin5", "latin5_bin", 78, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(28599 /* Turkish (ISO-8859-9) */, codeSet);
            GroupByCodePage.Add(1254 /* Turkish (Windows) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("latin7", 4);
            charSet.Add(new TypeKey("latin7", "latin7_general_ci", 41, true, Version4_1));
            charSet.Add(new TypeKey("latin7", "latin7_bin", 79, false, Version4_1));
            charSet.Add(new TypeKey("latin7", "latin7_estonian_cs", 20, false, Version4_1));
            charSet.Add(new TypeKey("latin7", "latin7_general_cs", 42, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(28603 /* Baltic (ISO-8859-13) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("macce", 2);
            charSet.Add(new TypeKey("macce", "macce_general_ci", 38, true, Version4_1));
            charSet.Add(new TypeKey("macce", "macce_bin", 43, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(10029 /* Central European (Mac); Extended Mac CE */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("macroman", 2);
            charSet.Add(new TypeKey("macroman", "macroman_general_ci", 39, true, Version4_1));
            charSet.Add(new TypeKey("macroman", "macroman_bin", 53, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(10010 /* Romania (Mac) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("tis620", 2);
            charSet.Add(new TypeKey("tis620", "tis620_thai_ci", 18, true, Version4_1));
            charSet.Add(new TypeKey("tis620", "tis620_bin", 89, false, Version4_1));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(874 /* Thai */, codeSet);

            codeSet = new RecordBuffer(1);

            // ucs2 is the only list under code page 1201, the big-endian UTF-16 page, which
            // matches the "UTF-16BE" encoding name its TokenInfo carries.
            charSet = new ColumnCollection("ucs2", 27);
            charSet.Add(new TypeKey("ucs2", "ucs2_general_ci", 35, true, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_bin ", 90, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_czech_ci", 138, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_danish_ci", 139, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_esperanto_ci", 145, false, Version5_0));
            charSet.Add(new TypeKey("ucs2", "ucs2_estonian_ci", 134, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_hungarian_ci", 146, false, Version5_0));
            charSet.Add(new TypeKey("ucs2", "ucs2_icelandic_ci", 129, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_latvian_ci", 130, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_lithuanian_ci", 140, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_persian_ci", 144, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_polish_ci", 133, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_roman_ci", 143, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_romanian_ci", 131, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_sinhala_ci", 147, false, Version6_0_4));
            charSet.Add(new TypeKey("ucs2", "ucs2_slovak_ci", 141, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_slovenian_ci", 132, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_spanish_ci", 135, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_spanish2_ci", 142, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_swedish_ci", 136, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_turkish_ci", 137, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_unicode_ci", 128, false, Version4_1));
            charSet.Add(new TypeKey("ucs2", "ucs2_german2_ci", 148, false, Version5_6));
            charSet.Add(new TypeKey("ucs2", "ucs2_croatian_ci", 149, false, Version5_6));
            charSet.Add(new TypeKey("ucs2", "ucs2_unicode_520_ci", 150, false, Version5_6));
            charSet.Add(new TypeKey("ucs2", "ucs2_vietnamese_ci", 151, false, Version5_6));
            charSet.Add(new TypeKey("ucs2", "ucs2_general_mysql500_ci", 159, false, Version5_6));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(1201 /* Unicode (BigEndian) */, codeSet);

            codeSet = new RecordBuffer(1);

            charSet = new ColumnCollection("utf16le", 2);
            charSet.Add(new TypeKey("utf16le", "utf16le_general_ci", 56, true, Version5_6));
            charSet.Add(new TypeKey("utf16le", "utf16le_bin ", 62, false, Version5_6));
            codeSet.Add(charSet, true);

            GroupByCodePage.Add(1200 /* Unicode */, codeSet);

            // Code page 65001 gathers five charsets in one group: utf8 first, then utf8mb4, utf16,
            // utf32 and geostd8. GetGroupByEncoding(Encoding.UTF8) returns all five, while ucs2
            // and utf16le are found only under 1201 and 1200.
            codeSet = new RecordBuffer(5);

            charSet = new ColumnCollection("utf8", 28);
            charSet.Add(new TypeKey("utf8", "utf8_general_ci", 33, true, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_bin", 83, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_czech_ci", 202, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_danish_ci", 203, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_esperanto_ci", 209, false, Version5_0));
            charSet.Add(new TypeKey("utf8", "utf8_estonian_ci", 198, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_hungarian_ci", 210, false, Version5_0));
            charSet.Add(new TypeKey("utf8", "utf8_icelandic_ci", 193, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_latvian_ci", 194, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_lithuanian_ci", 204, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_persian_ci", 208, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_polish_ci", 197, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_roman_ci", 207, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_romanian_ci", 195, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_sinhala_ci", 211, false, Version6_0_4));
            charSet.Add(new TypeKey("utf8", "utf8_slovak_ci", 205, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_slovenian_ci", 196, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_spanish_ci", 199, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_spanish2_ci", 206, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_swedish_ci", 200, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_turkish_ci ", 201, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_unicode_ci", 192, false, Version4_1));
            charSet.Add(new TypeKey("utf8", "utf8_german2_ci", 212, false, Version5_6));
            charSet.Add(new TypeKey("utf8", "utf8_croatian_ci", 213, false, Version5_6));
            charSet.Add(new TypeKey("utf8", "utf8_unicode_520_ci", 214, false, Version5_6));
            charSet.Add(new TypeKey("utf8", "utf8_vietnamese_ci", 215, false, Version5_6));
            charSet.Add(new TypeKey("utf8", "utf8_general_mysql500_ci", 223, false, Version5_6));
            charSet.Add(new TypeKey("utf8", "utf8_tolower_ci", 76, false, Version5_6));
            codeSet.Add(charSet, true);

            // utf8mb4's list holds 73 collations, from the 5.5.3 set through the 8.0 0900 set. It
            // is added after utf8 and without the true flag.
            charSet = new ColumnCollection("utf8mb4", 73);
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_general_ci", 45, true, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_bin", 46, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_czech_ci", 234, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_danish_ci", 235, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_esperanto_ci", 241, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_estonian_ci", 230, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_hungarian_ci", 242, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_icelandic_ci", 225, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_latvian_ci", 226, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_lithuanian_ci", 236, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_persian_ci", 240, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_polish_ci", 229, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_roman_ci", 239, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_romanian_ci", 227, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sinhala_ci", 243, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_slovak_ci", 237, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_slovenian_ci", 228, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_spanish_ci", 231, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_spanish2_ci", 238, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_swedish_ci", 232, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_turkish_ci ", 233, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_unicode_ci", 224, false, Version5_5_3));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_german2_ci", 244, false, Version5_6));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_croatian_ci", 245, false, Version5_6));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_unicode_520_ci", 246, false, Version5_6));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_vietnamese_ci", 247, false, Version5_6));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_0900_ai_ci", 255, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_de_pb_0900_ai_ci", 256, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_is_0900_ai_ci", 257, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_lv_0900_ai_ci", 258, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_ro_0900_ai_ci", 259, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sl_0900_ai_ci", 260, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_pl_0900_ai_ci", 261, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_et_0900_ai_ci", 262, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_es_0900_ai_ci", 263, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sv_0900_ai_ci", 264, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_tr_0900_ai_ci", 265, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_cs_0900_ai_ci", 266, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_da_0900_ai_ci", 267, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_lt_0900_ai_ci", 268, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sk_0900_ai_ci", 269, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_es_trad_0900_ai_ci", 270, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_la_0900_ai_ci", 271, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_eo_0900_ai_ci", 273, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_hu_0900_ai_ci", 274, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_hr_0900_ai_ci", 275, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_vi_0900_ai_ci", 277, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_0900_as_cs", 278, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_de_pb_0900_as_cs", 279, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_is_0900_as_cs", 280, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_lv_0900_as_cs", 281, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_ro_0900_as_cs", 282, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sl_0900_as_cs", 283, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_pl_0900_as_cs", 284, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_et_0900_as_cs", 285, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_es_0900_as_cs", 286, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sv_0900_as_cs", 287, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_tr_0900_as_cs", 288, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_cs_0900_as_cs", 289, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_da_0900_as_cs", 290, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_lt_0900_as_cs", 291, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_sk_0900_as_cs", 292, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_es_trad_0900_as_cs", 293, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_la_0900_as_cs", 294, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_eo_0900_as_cs", 296, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_hu_0900_as_cs", 297, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_hr_0900_as_cs", 298, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_vi_0900_as_cs", 300, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_ja_0900_as_cs", 303, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_ja_0900_as_cs_ks", 304, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_0900_as_ci", 305, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_ru_0900_ai_ci", 306, false, Version8_0));
            charSet.Add(new TypeKey("utf8mb4", "utf8mb4_ru_0900_as_cs", 307, false, Version8_0));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("utf16", 26);
            charSet.Add(new TypeKey("utf16", "utf16_general_ci", 54, true, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_bin", 55, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_czech_ci", 111, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_danish_ci", 112, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_esperanto_ci", 118, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_estonian_ci", 107, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_hungarian_ci", 119, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_icelandic_ci", 102, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_latvian_ci", 103, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_lithuanian_ci", 113, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_persian_ci", 117, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_polish_ci", 106, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_roman_ci", 116, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_romanian_ci", 104, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_sinhala_ci", 120, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_slovak_ci", 114, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_slovenian_ci", 105, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_spanish_ci", 108, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_spanish2_ci", 115, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_swedish_ci", 109, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_turkish_ci ", 110, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_unicode_ci", 101, false, Version5_5_3));
            charSet.Add(new TypeKey("utf16", "utf16_german2_ci", 121, false, Version5_6));
            charSet.Add(new TypeKey("utf16", "utf16_croatian_ci", 122, false, Version5_6));
            charSet.Add(new TypeKey("utf16", "utf16_unicode_520_ci", 123, false, Version5_6));
            charSet.Add(new TypeKey("utf16", "utf16_vietnamese_ci", 124, false, Version5_6));
            codeSet.Add(charSet);

            charSet = new ColumnCollection("utf32", 26);
            charSet.Add(new TypeKey("utf32", "utf32_general_ci", 60, true, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_bin", 61, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_czech_ci", 170, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_danish_ci", 171, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_esperanto_ci", 177, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_estonian_ci", 166, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_hungarian_ci", 178, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_icelandic_ci", 161, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_latvian_ci", 162, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_lithuanian_ci", 172, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_persian_ci", 176, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_polish_ci", 165, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_roman_ci", 175, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_romanian_ci", 163, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_sinhala_ci", 179, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_slovak_ci", 173, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_slovenian_ci", 164, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_spanish_ci", 167, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_spanish2_ci", 174, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_swedish_ci", 168, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_turkish_ci ", 169, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_unicode_ci", 160, false, Version5_5_3));
            charSet.Add(new TypeKey("utf32", "utf32_german2_ci", 180, false, Version5_6));
            charSet.Add(new TypeKey("utf32", "utf32_croatian_ci", 181, false, Version5_6));
            charSet.Add(new TypeKey("utf32", "utf32_unicode_520_ci", 182, false, Version5_6));
            charSet.Add(new TypeKey("utf32", "utf32_vietnamese_ci", 183, false, Version5_6));
            codeSet.Add(charSet);

            // geostd8 sits in the UTF-8 group, which fits the way ResolveCollationIdForCharset
            // replaces its ids 92 and 93 with utf8 or utf8mb4 ids.
            charSet = new ColumnCollection("geostd8", 2);
            charSet.Add(new TypeKey("geostd8", "geostd8_general_ci", 92, true, Version4_1));
            charSet.Add(new TypeKey("geostd8", "geostd8_bin", 93, false, Version4_1));
            codeSet.Add(charSet);

            // Registered only under 65001. Encoding.UTF8 and Encoding.GetEncoding("utf-8") both
            // report that code page, so both reach this group.
            GroupByCodePage.Add(65001 /* Utf-8 */, codeSet);

            // Let's make a reverse index describing collations to id
            IdByCollation = new Dictionary<TypeKey, int>(234);

            // Each charset block starts with a synthetic key whose collation is "(default)",
            // mapped to the id of the charset's flagged entry, then adds stored CollationById
            // entries, each mapped to its own id. The synthetic key is what a "(default)" probe
            // finds; ("armscii8", "(default)") yields 32. A duplicate key anywhere in this list
            // makes Dictionary.Add throw during type initialization.
            IdByCollation.Add(new TypeKey("armscii8", DefaultCollation, 32, true, Version4_1), 32);
            // The stored CollationById entry itself is the key, so its default flag and minimum
            // version are the same object's values that ResolveCollationIdForCharset later reads
            // again through CollationById[id].
            IdByCollation.Add(CollationById[32], 32);
            IdByCollation.Add(CollationById[64], 64);

            IdByCollation.Add(new TypeKey("ascii", DefaultCollation, 11, true, Version4_1), 11);
            IdByCollation.Add(CollationById[11], 11);
            IdByCollation.Add(CollationById[65], 65);

            IdByCollation.Add(new TypeKey("big5", DefaultCollation, 1, true, Version4_1), 1);
            IdByCollation.Add(CollationById[1], 1);
            IdByCollation.Add(CollationById[84], 84);

            // binary gets the synthetic key and its single real collation, and both resolve to 63.
            IdByCollation.Add(new TypeKey("binary", DefaultCollation, 63, true, Version4_1), 63);
            IdByCollation.Add(CollationById[63], 63);

            IdByCollation.Add(new TypeKey("cp1250", DefaultCollation, 26, true, Version4_1), 26);
            IdByCollation.Add(CollationById[26], 26);
            IdByCollation.Add(CollationById[66], 66);
            IdByCollation.Add(CollationById[44], 44);
            IdByCollation.Add(CollationById[34], 34);
            IdByCollation.Add(CollationById[99], 99);

            IdByCollation.Add(new TypeKey("cp1251", DefaultCollation, 51, true, Version4_1), 51);
            IdByCollation.Add(CollationById[51], 51);
            IdByCollation.Add(CollationById[50], 50);
            IdByCollation.Add(CollationById[14], 14);
            IdByCollation.Add(CollationById[52], 52);
            IdByCollation.Add(CollationById[23], 23);

            IdByCollation.Add(new TypeKey("cp1256", DefaultCollation, 57, true, Version4_1), 57);
            IdByCollation.Add(CollationById[57], 57);
            IdByCollation.Add(CollationById[67], 67);

            IdByCollation.Add(new TypeKey("cp1257", DefaultCollation, 59, true, Version4_1), 59);
            IdByCollation.Add(CollationById[59], 59);
            IdByCollation.Add(CollationById[58], 58);
            IdByCollation.Add(CollationById[29], 29);

            IdByCollation.Add(new TypeKey("cp850", DefaultCollation, 4, true, Version4_1), 4);
            IdByCollation.Add(CollationById[4], 4);
            IdByCollation.Add(CollationById[80], 80);

            IdByCollation.Add(new TypeKey("cp852", DefaultCollation, 40, true, Version4_1), 40);
            IdByCollation.Add(CollationById[40], 40);
            IdByCollation.Add(CollationById[81], 81);

            IdByCollation.Add(new TypeKey("cp866", DefaultCollation, 36, true, Version4_1), 36);
            IdByCollation.Add(CollationById[36], 36);
            IdByCollation.Add(CollationById[68], 68);

            IdByCollation.Add(new TypeKey("cp932", DefaultCollation, 95, true, Version4_1), 95);
            IdByCollation.Add(CollationById[95], 95);
            IdByCollation.Add(CollationById[96], 96);

            IdByCollation.Add(new TypeKey("dec8", DefaultCollation, 3, true, Version4_1), 3);
            IdByCollation.Add(CollationById[3], 3);
            IdByCollation.Add(CollationById[69], 69);

            // eucjpms's synthetic key carries Version5_0 like its entries, though the version
            // check reads the stored CollationById entry, not the key that matched.
            IdByCollation.Add(new TypeKey("eucjpms", DefaultCollation, 97, true, Version5_0), 97);
            IdByCollation.Add(CollationById[97], 97);
            IdByCollation.Add(CollationById[98], 98);

            IdByCollation.Add(new TypeKey("euckr", DefaultCollation, 19, true, Version4_1), 19);
            IdByCollation.Add(CollationById[19], 19);
            IdByCollation.Add(CollationById[85], 85);

            IdByCollation.Add(new TypeKey("gb2312", DefaultCollation, 24, true, Version4_1), 24);
            IdByCollation.Add(CollationById[24], 24);
            IdByCollation.Add(CollationById[86], 86);

            IdByCollation.Add(new TypeKey("gbk", DefaultCollation, 28, true, Version4_1), 28);
            IdByCollation.Add(CollationById[28], 28);
            IdByCollation.Add(CollationById[87], 87);

            // gb18030's synthetic key maps to 248. A request for it on a server below 5.7 is found
            // here and then refused by the check against CollationById[248].
            IdByCollation.Add(new TypeKey("gb18030", DefaultCollation, 248, true, Version5_7), 248);
            IdByCollation.Add(CollationById[248], 248);
            IdByCollation.Add(CollationById[249], 249);
            IdByCollation.Add(CollationById[250], 250);

            // The geostd8 keys map to the real ids 92 and 93; the Unicode substitution happens
            // later, in ResolveCollationIdForCharset, so this table itself keeps those ids.
            IdByCollation.Add(new TypeKey("geostd8", DefaultCollation, 92, true, Version4_1), 92);
            IdByCollation.Add(CollationById[92], 92);
            IdByCollation.Add(CollationById[93], 93);

            IdByCollation.Add(new TypeKey("greek", DefaultCollation, 25, true, Version4_1), 25);
            IdByCollation.Add(CollationById[25], 25);
            IdByCollation.Add(CollationById[70], 70);

            IdByCollation.Add(new TypeKey("hebrew", DefaultCollation, 16, true, Version4_1), 16);
            IdByCollation.Add(CollationById[16], 16);
            IdByCollation.Add(CollationById[71], 71);

            IdByCollation.Add(new TypeKey("hp8", DefaultCollation, 6, true, Version4_1), 6);
            IdByCollation.Add(CollationById[6], 6);
            IdByCollation.Add(CollationById[72], 72);

            IdByCollation.Add(new TypeKey("keybcs2", DefaultCollation, 37, true, Version4_1), 37);
            IdByCollation.Add(CollationById[37], 37);
            IdByCollation.Add(CollationById[73], 73);

            IdByCollation.Add(new TypeKey("koi8r", DefaultCollation, 7, true, Version4_1), 7);
            IdByCollation.Add(CollationById[7], 7);
            IdByCollation.Add(CollationById[74], 74);

            IdByCollation.Add(new TypeKey("koi8u", DefaultCollation, 22, true, Version4_1), 22);
            IdByCollation.Add(CollationById[22], 22);
            IdByCollation.Add(CollationById[75], 75);

            // latin1 has eight ids with 8 as default, all built with Version4_1, so every latin1
            // collation resolves on any server from 4.1 on.
            IdByCollation.Add(new TypeKey("latin1", DefaultCollation, 8, true, Version4_1), 8);
            IdByCollation.Add(CollationById[8], 8);
            IdByCollation.Add(CollationById[47], 47);
            IdByCollation.Add(CollationById[15], 15);
            IdByCollation.Add(CollationById[48], 48);
            IdByCollation.Add(CollationById[49], 49);
            IdByCollation.Add(CollationById[5], 5);
            IdByCollation.Add(CollationById[31], 31);
            IdByCollation.Add(CollationById[94], 94);

            IdByCollation.Add(new TypeKey("latin2", DefaultCollation, 9, true, Version4_1), 9);
            IdByCollation.Add(CollationById[9], 9);
            IdByCollation.Add(CollationById[77], 77);
            IdByCollation.Add(CollationById[27], 27);
            IdByCollation.Add(CollationById[2], 2);
            IdByCollation.Add(CollationById[21], 21);

            IdByCollation.Add(new TypeKey("latin5", DefaultCollation, 30, true, Version4_1), 30);
            IdByCollation.Add(CollationById[30], 30);
            IdByCollation.Add(CollationById[78], 78);

            IdByCollation.Add(new TypeKey("latin7", DefaultCollation, 41, true, Version4_1), 41);
            IdByCollation.Add(CollationById[41], 41);
            IdByCollation.Add(CollationById[79], 79);
            IdByCollation.Add(CollationById[20], 20);
            IdByCollation.Add(CollationById[42], 42);

            IdByCollation.Add(new TypeKey("macce", DefaultCollation, 38, true, Version4_1), 38);
            IdByCollation.Add(CollationById[38], 38);
            IdByCollation.Add(CollationById[43], 43);

            IdByCollation.Add(new TypeKey("macroman", DefaultCollation, 39, true, Version4_1), 39);
            IdByCollation.Add(CollationById[39], 39);
            IdByCollation.Add(CollationById[53], 53);

            IdByCollation.Add(new TypeKey("sjis", DefaultCollation, 13, true, Version4_1), 13);
            IdByCollation.Add(CollationById[13], 13);
            IdByCollation.Add(CollationById[88], 88);

            IdByCollation.Add(new TypeKey("swe7", DefaultCollation, 10, true, Version4_1), 10);
            IdByCollation.Add(CollationById[10], 10);
            IdByCollation.Add(CollationById[82], 82);

            IdByCollation.Add(new TypeKey("tis620", DefaultCollation, 18, true, Version4_1), 18);
            IdByCollation.Add(CollationById[18], 18);
            IdByCollation.Add(CollationById[89], 89);

            // ucs2's keys include 147, whose stored entry needs 6.0.4. The probe finds it on any
            // server, and only the version check that follows refuses it below 60004.
            IdByCollation.Add(new TypeKey("ucs2", DefaultCollation, 35, true, Version4_1), 35);
            IdByCollation.Add(CollationById[35], 35);
            IdByCollation.Add(CollationById[90], 90);
            IdByCollation.Add(CollationById[138], 138);
            IdByCollation.Add(CollationById[139], 139);
            IdByCollation.Add(CollationById[145], 145);
            IdByCollation.Add(CollationById[134], 134);
            IdByCollation.Add(CollationById[146], 146);
            IdByCollation.Add(CollationById[129], 129);
            IdByCollation.Add(CollationById[130], 130);
            IdByCollation.Add(CollationById[140], 140);
            IdByCollation.Add(CollationById[144], 144);
            IdByCollation.Add(CollationById[133], 133);
            IdByCollation.Add(CollationById[143], 143);
            IdByCollation.Add(CollationById[131], 131);
            IdByCollation.Add(CollationById[147], 147);
            IdByCollation.Add(CollationById[141], 141);
            IdByCollation.Add(CollationById[132], 132);
            IdByCollation.Add(CollationById[135], 135);
            IdByCollation.Add(CollationById[142], 142);
            IdByCollation.Add(CollationById[136], 136);
            IdByCollation.Add(CollationById[137], 137);
            IdByCollation.Add(CollationById[128], 128);
            IdByCollation.Add(CollationById[148], 148);
            IdByCollation.Add(CollationById[149], 149);
            IdByCollation.Add(CollationById[150], 150);
            IdByCollation.Add(CollationById[151], 151);
            IdByCollation.Add(CollationById[159], 159);

            // utf16le's block is added between ucs2 and ujis. Position has no effect on lookups in
            // a dictionary; only each key's uniqueness matters.
            IdByCollation.Add(new TypeKey("utf16le", DefaultCollation, 56, true, Version5_6), 56);
            IdByCollation.Add(CollationById[56], 56);
            IdByCollation.Add(CollationById[62], 62);

            IdByCollation.Add(new TypeKey("ujis", DefaultCollation, 12, true, Version4_1), 12);
            IdByCollation.Add(CollationById[12], 12);
            IdByCollation.Add(CollationById[91], 91);

            // Inside 6.0.4–6.x these utf8 keys are reached by a request for "utf8mb3", because
            // ResolveCollationIdForCharset renames before probing. Elsewhere "utf8" reaches them,
            // and from 5.5.3 "utf8mb3" does too.
            IdByCollation.Add(new TypeKey("utf8", DefaultCollation, 33, true, Version4_1), 33);
            IdByCollation.Add(CollationById[33], 33);
            IdByCollation.Add(CollationById[83], 83);
            IdByCollation.Add(CollationById[202], 202);
            IdByCollation.Add(CollationById[203], 203);
            IdByCollation.Add(CollationById[209], 209);
            IdByCollation.Add(CollationById[198], 198);
            IdByCollation.Add(CollationById[210], 210);
            IdByCollation.Add(CollationById[193], 193);
            IdByCollation.Add(CollationById[194], 194);
            IdByCollation.Add(CollationById[204], 204);
            IdByCollation.Add(CollationById[208], 208);
            IdByCollation.Add(CollationById[197], 197);
            IdByCollation.Add(CollationById[207], 207);
            IdByCollation.Add(CollationById[195], 195);
            IdByCollation.Add(CollationById[205], 205);
            IdByCollation.Add(CollationById[196], 196);
            IdByCollation.Add(CollationById[199], 199);
            IdByCollation.Add(CollationById[206], 206);
            IdByCollation.Add(CollationById[200], 200);
            IdByCollation.Add(CollationById[201], 201);
            IdByCollation.Add(CollationById[192], 192);
            IdByCollation.Add(CollationById[211], 211);
            IdByCollation.Add(CollationById[212], 212);
            IdByCollation.Add(CollationById[213], 213);
            IdByCollation.Add(CollationById[214], 214);
            IdByCollation.Add(CollationById[215], 215);
            IdByCollation.Add(CollationById[223], 223);
            IdByCollation.Add(CollationById[76], 76);

            // The utf8mb4 keys, including the synthetic one for 45, are reached by "utf8mb4"
            // outside 6.0.4–6.x and by "utf8" inside it; the version check then refuses all of
            // them below 5.5.3.
            IdByCollation.Add(new TypeKey("utf8mb4", DefaultCollation, 45, true, Version5_5_3), 45);
            IdByCollation.Add(CollationById[45], 45);
            IdByCollation.Add(CollationById[46], 46);
            IdByCollation.Add(CollationById[234], 234);
            IdByCollation.Add(CollationById[235], 235);
            IdByCollation.Add(CollationById[241], 241);
            IdByCollation.Add(CollationById[230], 230);
            IdByCollation.Add(CollationById[242], 242);
            IdByCollation.Add(CollationById[225], 225);
            IdByCollation.Add(CollationById[226], 226);
            IdByCollation.Add(CollationById[236], 236);
            IdByCollation.Add(CollationById[240], 240);
            IdByCollation.Add(CollationById[229], 229);
            IdByCollation.Add(CollationById[239], 239);
            IdByCollation.Add(CollationById[227], 227);
            IdByCollation.Add(CollationById[243], 243);
            IdByCollation.Add(CollationById[237], 237);
            IdByCollation.Add(CollationById[228], 228);
            IdByCollation.Add(CollationById[231], 231);
            IdByCollation.Add(CollationById[238], 238);
            IdByCollation.Add(CollationById[232], 232);
            IdByCollation.Add(CollationById[233], 233);
            IdByCollation.Add(CollationById[224], 224);
            IdByCollation.Add(CollationById[244], 244);
            IdByCollation.Add(CollationById[245], 245);
            IdByCollation.Add(CollationById[246], 246);
            IdByCollation.Add(CollationById[247], 247);
            IdByCollation.Add(CollationById[255], 255);
            IdByCollation.Add(CollationById[256], 256);
            IdByCollation.Add(CollationById[257], 257);
            IdByCollation.Add(CollationById[258], 258);
            IdByCollation.Add(CollationById[259], 259);
            IdByCollation.Add(CollationById[260], 260);
            IdByCollation.Add(CollationById[261], 261);
            IdByCollation.Add(CollationById[262], 262);
            IdByCollation.Add(CollationById[263], 263);
            IdByCollation.Add(CollationById[264], 264);
            IdByCollation.Add(CollationById[265], 265);
            IdByCollation.Add(CollationById[266], 266);
            IdByCollation.Add(CollationById[267], 267);
            IdByCollation.Add(CollationById[268], 268);
            IdByCollation.Add(CollationById[269], 269);
            IdByCollation.Add(CollationById[270], 270);
            IdByCollation.Add(CollationById[271], 271);
            IdByCollation.Add(CollationById[273], 273);
            IdByCollation.Add(CollationById[274], 274);
            IdByCollation.Add(CollationById[275], 275);
            IdByCollation.Add(CollationById[277], 277);
            IdByCollation.Add(CollationById[278], 278);
            IdByCollation.Add(CollationById[279], 279);
            IdByCollation.Add(CollationById[280], 280);
            IdByCollation.Add(CollationById[281], 281);
            IdByCollation.Add(CollationById[282], 282);
            IdByCollation.Add(CollationById[283], 283);
            IdByCollation.Add(CollationById[284], 284);
            IdByCollation.Add(CollationById[285], 285);
            IdByCollation.Add(CollationById[286], 286);
            IdByCollation.Add(CollationById[287], 287);
            IdByCollation.Add(CollationById[288], 288);
            IdByCollation.Add(CollationById[289], 289);
            IdByCollation.Add(CollationById[290], 290);
            IdByCollation.Add(CollationById[291], 291);
            IdByCollation.Add(CollationById[292], 292);
            IdByCollation.Add(CollationById[293], 293);
            IdByCollation.Add(CollationById[294], 294);
            IdByCollation.Add(CollationById[296], 296);
            IdByCollation.Add(CollationById[297], 297);
            IdByCollation.Add(CollationById[298], 298);
            IdByCollation.Add(CollationById[300], 300);
            IdByCollation.Add(CollationById[303], 303);
            IdByCollation.Add(CollationById[304], 304);
            IdByCollation.Add(CollationById[305], 305);
            IdByCollation.Add(CollationById[306], 306);
            IdByCollation.Add(CollationById[307], 307);

            // utf16 follows the same pattern as the blocks above: synthetic default first (54 for
            // utf16_general_ci), then the stored entries of the charset, each mapped to its own
            // id.
            IdByCollation.Add(new TypeKey("utf16", DefaultCollation, 54, true, Version5_5_3), 54);
            IdByCollation.Add(CollationById[54], 54);
            IdByCollation.Add(CollationById[55], 55);
            IdByCollation.Add(CollationById[111], 111);
            IdByCollation.Add(CollationById[112], 112);
            IdByCollation.Add(CollationById[118], 118);
            IdByCollation.Add(CollationById[107], 107);
            IdByCollation.Add(CollationById[119], 119);
            IdByCollation.Add(CollationById[102], 102);
            IdByCollation.Add(CollationById[103], 103);
            IdByCollation.Add(CollationById[113], 113);
            IdByCollation.Add(CollationById[117], 117);
            IdByCollation.Add(CollationById[106], 106);
            IdByCollation.Add(CollationById[116], 116);
            IdByCollation.Add(CollationById[104], 104);
            IdByCollation.Add(CollationById[120], 120);
            IdByCollation.Add(CollationById[114], 114);
            IdByCollation.Add(CollationById[105], 105);
            IdByCollation.Add(CollationById[108], 108);
            IdByCollation.Add(CollationById[115], 115);
            IdByCollation.Add(CollationById[109], 109);
            IdByCollation.Add(CollationById[110], 110);
            IdByCollation.Add(CollationById[101], 101);
            IdByCollation.Add(CollationById[121], 121);
            IdByCollation.Add(CollationById[122], 122);
            IdByCollation.Add(CollationById[123], 123);
            IdByCollation.Add(CollationById[124], 124);

            // utf32's synthetic default maps to 60, its utf32_general_ci entry, and the stored
            // entries follow in the same order as in CollationById.
            IdByCollation.Add(new TypeKey("utf32", DefaultCollation, 60, true, Version5_5_3), 60);
            IdByCollation.Add(CollationById[60], 60);
            IdByCollation.Add(CollationById[61], 61);
            IdByCollation.Add(CollationById[170], 170);
            IdByCollation.Add(CollationById[171], 171);
            IdByCollation.Add(CollationById[177], 177);
            IdByCollation.Add(CollationById[166], 166);
            IdByCollation.Add(CollationById[178], 178);
            IdByCollation.Add(CollationById[161], 161);
            IdByCollation.Add(CollationById[162], 162);
            IdByCollation.Add(CollationById[172], 172);
            IdByCollation.Add(CollationById[176], 176);
            IdByCollation.Add(CollationById[165], 165);
            IdByCollation.Add(CollationById[175], 175);
            IdByCollation.Add(CollationById[163], 163);
            IdByCollation.Add(CollationById[179], 179);
            IdByCollation.Add(CollationById[173], 173);
            IdByCollation.Add(CollationById[164], 164);
            IdByCollation.Add(CollationById[167], 167);
            IdByCollation.Add(CollationById[174], 174);
            IdByCollation.Add(CollationById[168], 168);
            IdByCollation.Add(CollationById[169], 169);
            IdByCollation.Add(CollationById[160], 160);
            IdByCollation.Add(CollationById[180], 180);
            IdByCollation.Add(CollationById[181], 181);
            IdByCollation.Add(CollationById[182], 182);
            // Last Add. After it BuildTables returns to Initialize, the static constructor
            // finishes, and all four tables are ready for every method of the class.
            IdByCollation.Add(CollationById[183], 183);
        }
    }
}
