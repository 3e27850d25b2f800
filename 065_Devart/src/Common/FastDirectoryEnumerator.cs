using System;
using System.Security;
using System.Security.Permissions;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Devart.Common
{
    /// <summary>
    /// <para>
    /// This class is a wrapper around the FindFirstFile, FindNextFile and FindClose methods. The main point of this class is that instead of
    /// returning a string containing the file name, like the Directory class does, this class returns a FileData object which contains all
    /// the information that the FindFirstFile method returns about the file. This saves us an extra system call when working on the file
    /// because we don't have to perform the FileInfo.Refresh method before accessing e.g. the FileSize field
    /// </para>
    /// <para>
    /// This is designed to enumerate a large number of files in a directory. It doesn't load all the files at
    /// once like the Directory class does, instead it loads the files in bulk 1 at a time.
    /// </para>
    /// </summary>
    public static class FastDirectoryEnumerator
    {
        /// <summary>
        /// Returns an IEnumerable&lt;FileData&gt; that can be used to iterate through the files in the directory
        /// (subdirectories are not searched).
        /// </summary>
        /// <example>
        /// Return a list of all the cs files in the C:\Code directory and all it's subdirectories
        /// <code>
        /// IEnumerable&lt;FileData&gt; files = FastDirectoryEnumerator.EnumerateFiles(@"C:\Code", "*.cs", SearchOption.AllDirectories);
        /// foreach(FileData fileData in files)
        /// {
        ///     Console.WriteLine(@"Filename: {0}, FileSize: {1}", fileData.FullName, fileData.FileSize);
        /// }
        /// </code>
        /// </example>
        /// <param name="path">The path to enumerate</param>
        public static IEnumerable<FileData> EnumerateFiles(string path)
        {
            return EnumerateFiles(path, "*", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Returns an IEnumerable&lt;FileData&gt; that can be used to iterate through the files in the directory
        /// that match the search pattern (subdirectories are not searched).
        /// </summary>
        /// <example>
        /// Return a list of all the files in the C:\Code directory and all it's subdirectories
        /// <code>
        /// IEnumerable&lt;FileData&gt; files = FastDirectoryEnumerator.EnumerateFiles(@"C:\Code", "*", SearchOption.AllDirectories);
        /// foreach(FileData fileData in files)
        /// {
        ///     Console.WriteLine(@"Filename: {0}, FileSize: {1}", fileData.FullName, fileData.FileSize);
        /// }
        /// </code>
        /// </example>
        /// <param name="path">The path to enumerate</param>
        /// <param name="searchPattern">The search pattern to use</param>
        public static IEnumerable<FileData> EnumerateFiles(string path, string searchPattern)
        {
            return EnumerateFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Returns an IEnumerable&lt;FileData&gt; that can be used to iterate through the files in the directory and it's subdirectories.
        /// This method returns all files in all subdirectories of the current directory (it recursively enumerates the files). The files 
        /// are returned in alphabetical order for each directory but the directories are not returned alphabetically instead they are 
        /// returned as soon as they are found. The order of these is OS dependant.
        /// </summary>
        /// <example>
        /// Return a list of all the cs files in the C:\Code directory and all it's subdirectories
        /// <code>
        /// IEnumerable&lt;FileData&gt; files = FastDirectoryEnumerator.EnumerateFiles(@"C:\Code", "*.cs", SearchOption.AllDirectories);
        /// foreach(FileData fileData in files)
        /// {
        ///     Console.WriteLine(@"Filename: {0}, FileSize: {1}", fileData.FullName, fileData.FileSize);
        /// }
        /// </code>
        /// </example>
        /// <param name="path">The path to enumerate</param>
        /// <param name="searchPattern">The search pattern to use</param>
        /// <param name="searchOption">Choose to search the top directory only or the top directory and it's subdirectories</param>
        public static IEnumerable<FileData> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (searchPattern == null)
            {
                throw new ArgumentNullException("searchPattern");
            }
            if (searchOption != SearchOption.TopDirectoryOnly && searchOption != SearchOption.AllDirectories)
            {
                throw new ArgumentOutOfRangeException("searchOption");
            }
            // The path is made absolute once, so results do not depend on later current-directory
            // changes. Enumeration is lazy: only the argument checks run now, and the disk is
            // first touched by MoveNext.
            return new FileEnumerable(Path.GetFullPath(path), searchPattern, searchOption);
        }

        /// <summary>
        /// Gets the files by using a FileData[] object instead of an IEnumerable&lt;FileData&gt;.
        /// </summary>
        /// <param name="path">The path to enumerate</param>
        /// <param name="searchPattern">The search pattern to use</param>
        /// <param name="searchOption">Choose to search the top directory only or the top directory and it's subdirectories</param>
        public static FileData[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            // Runs the whole enumeration and keeps every entry in memory.
            List<FileData> fileList = new List<FileData>(EnumerateFiles(path, searchPattern, searchOption));
            FileData[] returnData = new FileData[fileList.Count];
            fileList.CopyTo(returnData);
            return returnData;
        }

        #region internal functions
        internal static bool IsDirectoryEmpty(string path)
        {
            if (Directory.Exists(path))
            {
                // includeDirs is true so subdirectories count as content. The "." and ".." entries
                // that FindFirstFile can report are ignored below.
                using (IEnumerator<FileData> i = new FileEnumerator(path, "*", SearchOption.TopDirectoryOnly, true))
                {
                    while (i.MoveNext())
                    {
                        if (i.Current.Name != "." && i.Current.Name != "..")
                        {
						    return false;
                        }
                    }

                    return true;
                }
            }
			
            // A missing path is reported as not empty.
            return false;
        }

        #endregion

        #region enumerable/enumerator class

        class FileEnumerable : IEnumerable<FileData>
        {
            string _path;
            string _searchPattern;
            SearchOption _searchOption;
            public FileEnumerable(string path, string searchPattern, SearchOption searchOption)
            {
                _path = path;
                _searchPattern = searchPattern;
                _searchOption = searchOption;
            }

            public IEnumerator<FileData> GetEnumerator()
            {
                // Each call returns a new enumerator, so the sequence can be walked more than once
                // with independent state.
                return new FileEnumerator(_path, _searchPattern, _searchOption, false);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new FileEnumerator(_path, _searchPattern, _searchOption, false);
            }
        }

        #endregion

        #region P/Invoke

        #region SafeFindHandle

        /// <summary>
        /// FindClose runs on Dispose or finalization. Handles of 0 or -1 count as invalid, so a
        /// failed FindFirstFile is never passed to FindClose.
        /// </summary>
        sealed class FindHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
        {
            [DllImport("kernel32.dll")]
            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            private static extern bool FindClose(IntPtr handle);

            [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
            internal FindHandle()
                : base(true)
            {
            }

            protected override bool ReleaseHandle()
            {
                return FindClose(handle);
            }
        }

        #endregion

        #endregion

        #region local classes

        [SuppressUnmanagedCodeSecurity]
        class FileEnumerator : IEnumerator<FileData>
        {
            string _currentPath, _fileSpec;
            SearchOption _searchOption;
            Stack<DirectoryNode> _searchStack;
            DirectoryNode _current;
            FindHandle _searchHandle;

            bool includeDirs;

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            private static extern FindHandle FindFirstFile(string lpFileName, [In, Out]WIN32_FIND_DATA lpFindFileData);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool FindNextFile(FindHandle hFindFile, [In, Out, MarshalAs(UnmanagedType.LPStruct)]WIN32_FIND_DATA lpFindFileData);

            public FileEnumerator(string path, string fileSpec, SearchOption searchOption, bool includeDirs)
            {
                _currentPath = path;
                _fileSpec = fileSpec;
                _searchOption = searchOption;
                _current = new DirectoryNode(path);

                this.includeDirs = includeDirs;

                if (_searchOption == SearchOption.AllDirectories)
                {
                    _searchStack = new Stack<DirectoryNode>();
                }
            }

            /// <summary>
            /// Each read of Current builds a new FileData from _currentPath and _findData, which
            /// the next Find call overwrites.
            /// </summary>
            public FileData Current { get { return new FileData(_currentPath, _findData); } }
            public void Dispose() { if (_searchHandle != null) _searchHandle.Dispose(); }
            object IEnumerator.Current { get { return new FileData(_currentPath, _findData); } }

            /// <summary>
            /// A depth-first walk. In each directory the entries matching _fileSpec come first.
            /// When they run out, the subdirectories are listed and each is descended into, with
            /// _searchStack holding the parents to resume.
            /// </summary>
            public bool MoveNext()
            {
                bool retVal = false;

                // A non-null SubDirectories means this directory's own entries are done. A resumed
                // parent goes straight to its remaining subdirectories.
                if (_current.SubDirectories == null)
                {
                    if (_searchHandle == null)
                    {
                        new FileIOPermission(FileIOPermissionAccess.PathDiscovery, _currentPath).Demand();
                        string searchPath = Path.Combine(_currentPath, _fileSpec);
                        _searchHandle = FindFirstFile(searchPath, _findData);
                        // An invalid handle ends this directory's entries without throwing. A
                        // pattern that matches nothing lands here.
                        retVal = !_searchHandle.IsInvalid;
                    }
                    else
                    {
                        retVal = FindNextFile(_searchHandle, _findData);
                    }
                }

                if (retVal)
                {
                    // Directory entries matching the pattern are skipped unless includeDirs is
                    // set. Descent does not rely on them.
                    if ((_findData.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory && !includeDirs)
                    {
                        return MoveNext();
                    }
                }
                else if (_searchOption == SearchOption.AllDirectories)
                {
                    if (_current.SubDirectories == null) //get all of the directories
                    {
                        // Lists every subdirectory whatever _fileSpec is, so "*.cs" still descends
                        // into all folders. Building the stack from the array makes Pop return
                        // them in reverse of the GetDirectories order.
                        string[] entries = Directory.GetDirectories(_currentPath);
                        _current.SubDirectories = new Stack<string>(entries); 
                    }

                    if (_current.SubDirectories.Count > 0)
                    {
                        string nextDir = _current.SubDirectories.Pop();
                        // The parent is pushed so its remaining subdirectories are resumed after
                        // this subtree.
                        _searchStack.Push(_current);
                        _currentPath = nextDir;
                        if (_searchHandle != null)
                        {
                            _searchHandle.Close();
                            _searchHandle = null;
                        }
                        _current = new DirectoryNode(_currentPath);
                        return MoveNext();
                    }
                    else if (_searchStack.Count > 0)
                    {
                        // The restored parent already has SubDirectories set, so no new find is
                        // started in it.
                        _current = _searchStack.Pop();
                        _currentPath = _current.DirectoryPath;
                        if (_searchHandle != null)
                        {
                            // Close releases the handle through FindClose before the parent is
                            // resumed.
                            _searchHandle.Close();
                            _searchHandle = null;
                        }
                        return MoveNext();
                    }
                }

                return retVal;
            }

            public void Reset()
            {
                _searchHandle = null;
            }

            class DirectoryNode //put all the state data in 1 structure, so that it can be kept on the 1 stack
            {
                public readonly string DirectoryPath;
                public Stack<string> SubDirectories;
                public DirectoryNode(string path)
                {
                    DirectoryPath = path;
                }
            }

            /// <summary>
            /// One WIN32_FIND_DATA is reused for every Find call. The native side fills it in place
            /// through the In/Out marshalling.
            /// </summary>
            WIN32_FIND_DATA _findData = new WIN32_FIND_DATA();
        }

        #endregion
    }
}
