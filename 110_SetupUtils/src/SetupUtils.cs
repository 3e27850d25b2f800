/*
 * Finds Visual Studio installations in two ways: versions 8.0 to 14.0 by the InstallDir value
 * under HKLM's 32-bit registry view, and VS2017-style instances by enumerating the setup
 * configuration COM API. VS2017 wraps that COM enumeration as a lazy IEnumerable, and SetupUtils
 * builds its directory lookups and installed checks on top of it and on two registry helpers.
 * GetVSDir maps a version code to a directory, then trims it to maxLength through
 * CreateReturnString and returns the resulting length. Nothing is cached, so every call queries
 * the registry or COM again.
 */
using Microsoft.VisualStudio.Setup.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SetupUtils
{
    /// <summary>
    /// VS2017ラッパー
    /// </summary>
    public static class VS2017
    {
        /// <summary>
        /// Runs action on each element in source order; a null source throws as soon as the foreach
        /// starts.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T element in source)
                action(element);
        }

        /// <summary>
        /// インストールされているVisualStudio2017インスタンスの一覧の取得
        /// </summary>
        /// <returns>インストールされているVisualStudio2017インスタンスの一覧</returns>
        public static IEnumerable<ISetupInstance> GetVs2017Instances()
        {
            // Only builds the wrapper; the COM query runs when the result is enumerated, and again
            // on every new enumeration.
            return new VS2017SetupInstances();
        }

        /// <summary>
        /// VS2017インスタンスをColeciton-でラップして列挙処理がしやすいようにしたもの
        /// </summary>
        private class VS2017SetupInstances : IEnumerable<ISetupInstance>
        {
            /// <summary>
            /// COMクエリーAPIの呼び出し
            /// </summary>
            /// <param name="configuration"></param>
            /// <param name="reserved"></param>
            /// <returns></returns>
            [DllImport("Microsoft.VisualStudio.Setup.Configuration.Native.dll", ExactSpelling = true, EntryPoint = "GetSetupConfiguration")]
            private static extern int GetSetupConfiguration([MarshalAs(UnmanagedType.Interface), Out] out ISetupConfiguration configuration, IntPtr reserved);

            /// <summary>
            /// VisualStudioセットアップ情報を取得するクエリの取得
            /// </summary>
            /// <returns>ISetupConfigurationの実装（実装は.NETではやらない）</returns>
            private static ISetupConfiguration GetQuery()
            {
                // Tries the registered COM class first; only a COMException from that attempt
                // falls back to the native export, while other exceptions, such as a missing DLL,
                // propagate to callers.
                try
                {
                    return new SetupConfiguration();
                }
                catch (COMException)
                {
                    ISetupConfiguration query;

                    // A negative HRESULT means the native call failed, and null is returned so
                    // enumeration yields nothing.
                    if (GetSetupConfiguration(out query, IntPtr.Zero) < 0)
                    {
                        return null;
                    }

                    return query;
                }
            }

            /// <summary>
            /// インストールされているVisualStudioインスタンスの一覧の取得
            /// </summary>
            /// <returns>インストールされているVisualStudioインスタンスの一覧</returns>
            public IEnumerator<ISetupInstance> GetEnumerator()
            {
                ISetupConfiguration query = GetQuery();

                // A null query ends the sequence empty instead of throwing.
                if (query == null)
                    yield break;

                IEnumSetupInstances enumerator = query.EnumInstances();

                // A one-slot buffer is reused, so each Next call fetches and yields one instance
                // at a time.
                ISetupInstance[] instances = new ISetupInstance[1];

                int fetched = 0;

                do
                {
                    // The return code of Next is ignored; the loop relies only on fetched, and
                    // stops once it reaches 0.
                    enumerator.Next(1, instances, out fetched);

                    if (fetched > 0)
                        yield return instances[0];
                }
                while (fetched > 0);
            }

            /// <summary>
            /// インストールされているVisualStudioインスタンスの列挙子の取得
            /// </summary>
            /// <returns>インストールされているVisualStudioインスタンスの列挙子</returns>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                // The non-generic enumerator delegates to the generic one, so both share the same
                // lazy COM walk.
                return GetEnumerator();
            }
        }
    }


    /// <summary>
    /// VisualStudio関連ユーティリティ
    /// </summary>
    public class SetupUtils
    {
        /// <summary>
        /// インストールディレクトリ取得
        /// </summary>
        /// <param name="vsType">VS型番</param>
        /// <param name="dir">インストールディレクトリ</param>
        /// <param name="maxLength">最大文字数</param>
        /// <returns>インストールディレクトリ</returns>
        public static int GetVSDir([MarshalAs(UnmanagedType.AnsiBStr)]string vsType, [MarshalAs(UnmanagedType.AnsiBStr)]out string dir, int maxLength)
        {
            // 返却文字情報生成
            string temp = string.Empty;

            // VS2005
            if (vsType == "VS8")
                temp = RegValue(@"Software\Microsoft\VisualStudio\8.0", "InstallDir");
            // VS2008
            else if (vsType == "VS9")
                temp = RegValue(@"Software\Microsoft\VisualStudio\9.0", "InstallDir");
            // VS2010
            else if (vsType == "VS10")
                temp = RegValue(@"Software\Microsoft\VisualStudio\10.0", "InstallDir");
            // VS2012
            else if (vsType == "VS11")
                temp = RegValue(@"Software\Microsoft\VisualStudio\11.0", "InstallDir");
            // VS2013
            else if (vsType == "VS12")
                temp = RegValue(@"Software\Microsoft\VisualStudio\12.0", "InstallDir");
            // VS2015
            else if (vsType == "VS14")
                temp = RegValue(@"Software\Microsoft\VisualStudio\14.0", "InstallDir");
            // VS2017
            else if (vsType == "VS17_1")
                temp = GetVsInstanceInstallationDir(0);
            // VS2017
            else if (vsType == "VS17_2")
                temp = GetVsInstanceInstallationDir(1);
            // VS2017
            else if (vsType == "VS17_3")
                temp = GetVsInstanceInstallationDir(2);

            // An unknown vsType leaves temp empty, giving dir "" and 0. A missing registry value
            // makes temp null, which CreateReturnString turns into "" and 0. A 40-character path
            // with maxLength 32 becomes its first 32 characters, and 32 is returned.
            int retVal = CreateReturnString(ref temp, maxLength);

            dir = temp;

            return retVal;
        }  

        /// <summary>
        /// VS2017インスタンスがインストールされているかどうかの取得
        /// </summary>
        /// <param name="i">インデックス</param>
        /// <returns>VS2017インスタンスがインストールされているかどうか</returns>
        public static bool VS2017InstanceInstalled(int i)
        {
            // An index past the instance count, a failed query, or an empty path all yield "" and
            // so false.
            return string.IsNullOrEmpty(GetVsInstanceInstallationDir(i)) ? false : true;
        }

        /// <summary>
        /// インストールディレクトリ有無チェック
        /// </summary>
        /// <returns>インストールディレクトリ有無</returns>
        public static bool VS2017Installed()
        {
            try
            {
                // FirstOrDefault stops after the first instance, so at most one COM fetch is done.
                // Any failure, including the native fallback throwing, counts as not installed.
                return VS2017.GetVs2017Instances().FirstOrDefault() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// インストールディレクトリ有無チェック
        /// </summary>
        /// <returns>インストールディレクトリ有無</returns>
        public static bool VS2015Installed()
        {
            // Only checks that the InstallDir value exists in the 32-bit view, not that the
            // directory is present on disk. The checks for 12.0 down to 9.0 below work the same
            // way.
            return RegValueExists(@"Software\Microsoft\VisualStudio\14.0", "InstallDir");
        }

        /// <summary>
        /// インストールディレクトリ有無チェック
        /// </summary>
        /// <returns>インストールディレクトリ有無</returns>
        public static bool VS2013Installed()
        {
            return RegValueExists(@"Software\Microsoft\VisualStudio\12.0", "InstallDir");
        }

        /// <summary>
        /// インストールディレクトリ有無チェック
        /// </summary>
        /// <returns>インストールディレクトリ有無</returns>
        public static bool VS2012Installed()
        {
            return RegValueExists(@"Software\Microsoft\VisualStudio\11.0", "InstallDir");
        }

        /// <summary>
        /// インストールディレクトリ有無チェック
        /// </summary>
        /// <returns>インストールディレクトリ有無</returns>
        public static bool VS2010Installed()
        {
            return RegValueExists(@"Software\Microsoft\VisualStudio\10.0", "InstallDir");
        }

        /// <summary>
        /// インストールディレクトリ有無チェック
        /// </summary>
        /// <returns>インストールディレクトリ有無</returns>
        public static bool VS2008Installed()
        {
            return RegValueExists(@"Software\Microsoft\VisualStudio\9.0", "InstallDir");
        }

        /// <summary>
        /// レジストリ数値の存在チェック
        /// </summary>
        /// <param name="keyString">レジストリキー文字列</param>
        /// <param name="valueName">数値名</param>
        /// <returns>存在するかどうか</returns>
        private static bool RegValueExists(string keyString, string valueName)
        {

            // The Registry32 view makes a 64-bit process read the same entries a 32-bit one would.
            // OpenSubKey opens read-only and returns null for a missing key; using accepts null.
            using (Microsoft.Win32.RegistryKey reg = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(keyString, false))
            {
                if (reg != null)
                {
                    // A value of any type counts, even an empty string.
                    if (reg.GetValue(valueName, null) != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// レジストリ数値の取得
        /// </summary>
        /// <param name="keyString">レジストリキー文字列</param>
        /// <param name="valueName">数値名</param>
        /// <returns>レジストリ数値</returns>
        private static string RegValue(string keyString, string valueName)
        {

            using (Microsoft.Win32.RegistryKey reg = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(keyString, false))
            {
                if (reg != null)
                {
                    // Non-string values are turned into text by ToString. A missing value returns
                    // null, which GetVSDir later turns into an empty result.
                    object value = reg.GetValue(valueName, null);
                    if (value != null)
                    {
                        // 正常値
                        return value.ToString();
                    }
                }
            }

            // 異常値
            return null;
        }

        /// <summary>
        /// VisualStudio2017インスタンスのインストールディレクトリの取得
        /// </summary>
        /// <param name="index">VisualStudio2017インスタンスのインデックス番号</param>
        /// <returns>VisualStudio2017インスタンスのインストールディレクトリ</returns>
        private static string GetVsInstanceInstallationDir(int index)
        {
            // Each call enumerates every instance again, so repeated calls with different indexes
            // repeat the COM query.
            try
            {
                // インストールされているVS2017インスタンスゲット
                var vs2017Inst = VS2017.GetVs2017Instances();
                // 配列化
                var vs2017InstArray = vs2017Inst.ToArray();

                // The index follows the order the COM enumerator yields. A negative index passes
                // this test and then throws on the array access, which the catch turns into "".
                // For example, -1 gives "".
                if (vs2017Inst != null && vs2017InstArray.Length > index)
                {
                    // 指定インデックスのインスタンスのインストールディレクトリをゲット
                    return vs2017InstArray[index].GetInstallationPath();
                }

                // 該当インスタンスが無ければ空文字
                return "";
            }
            catch (Exception)
            {
                // 異常が発生したら空文字
                return "";
            }
        }

        /// <summary>
        /// 返却用の文字列の生成
        /// </summary>
        /// <param name="res">文字列</param>
        /// <param name="maxLength">文字列の最大数</param>
        /// <returns>文字数</returns>
        private static int CreateReturnString(ref string res, int maxLength)
        {
            // Starts as maxLength so that it serves as the cut length when res is too long.
            int LengthOfRetVal = maxLength;

            try
            {
                // 文字数の厳密化処理
                if (res.Length > maxLength)
                    res = res.Substring(0, LengthOfRetVal);

                // After a cut this equals maxLength; otherwise it is the original length. For
                // example, "abc" with maxLength 10 returns 3.
                LengthOfRetVal = res.Length;
            }
            catch (Exception)
            {
                // 異常が発生したら空文字列
                res = string.Empty;
                // Reached when res is null (NullReferenceException) or when maxLength is negative
                // and Substring throws, so in both cases dir becomes "" and 0 is returned.
                LengthOfRetVal = 0;
            }

            // 文字数返却
            return LengthOfRetVal;
        }
    }
}
