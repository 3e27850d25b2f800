/*
 * Streams character buffers from an asynchronous buffered operation into a file, either as plain
 * text or as a single-entry zip archive. StartedAsync creates the target directory, and the writer
 * is built on the first non-empty buffer or on first access to OutputWriter, with CompressionInfo
 * choosing a file stream or a zip stream. OnFinish closes the writer, records whether Zip64 was
 * used, closes the zip's inner stream, and deletes the output if the operation was cancelled,
 * failed, or could not close. BackupException wraps another exception and reuses its message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Common;
using System.IO;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Ionic.Zip;
using System.Reflection;

namespace Devart.SytaTor
{
    public class AsyncFileOutput : BufferAsyncOperation<char>
    {
        /// <summary>
        /// Stays false until OnFinish has closed a zip-backed writer and copied the stream's Zip64
        /// flag.
        /// </summary>
        private bool _zip64Used;

        private string _fileName;
        private Encoding _encoding;
        private StreamWriter _outputWriter;


        /// <summary>
        /// Set when closing the writer throws, so PossiblyDeleteFile removes the incomplete output.
        /// </summary>
        private bool _errKrillIt;
        private CompressionInfo _compressionInfo;
        private bool _isCancelling;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        public Encoding Encoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }
        public CompressionInfo CompressionInfo
        {
            // Lazily creates a default instance, so CreateWriter can read Compress without a null
            // check.
            get { return _compressionInfo ?? (_compressionInfo = new CompressionInfo()); }
            set { _compressionInfo = value; }
        }

        public bool Zip64Used
        {
            get { return _zip64Used; }
        }


        public TextWriter OutputWriter
        {
            // Reading this property creates or truncates the output file at once.
            get { return _outputWriter ?? (_outputWriter = CreateWriter()); }
        }

        protected override void DoCancel()
        {
            _isCancelling = true;

            base.DoCancel();
        }

        protected override void StartedAsync()
        {
            base.StartedAsync();

            CreateDirIfNotExisting();
        }

        private void CreateDirIfNotExisting()
        {
            string dirName = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName)) {
                Directory.CreateDirectory(dirName);
            }
        }

        protected override void OnFinish()
        {
            base.OnFinish();

            try {

                // The zip stream is captured before Close, so the finally block can still read its
                // Zip64 flag and close its inner stream.
                ZipOutputStream zipStream = null;
                if (_outputWriter != null) {
                    zipStream = _outputWriter.BaseStream as ZipOutputStream;
                }

                try {
                    if (_outputWriter != null) {
                        _outputWriter.Close();
                    }
                } catch {
                    // Rethrowing keeps the original failure for the caller, while the flag still
                    // triggers deletion in the outer finally.
                    _errKrillIt = true;
                    throw;
                } finally {
                    if (zipStream != null) {
                        _zip64Used = zipStream.OutputUsedZip64;
                    }

                    CloseZipOutputStreamFix(zipStream);
                }
            } finally {
                PossiblyDeleteFile();
            }
        }

        private static void CloseZipOutputStreamFix(ZipOutputStream zipStream)
        {
            if (zipStream != null) {
                try {

                    // Looks up the non-public "OutputStream" property by name; a missing property
                    // or null value is only traced, and any exception is swallowed.
                    PropertyInfo outputStreamProperty = typeof(ZipOutputStream).GetProperty("OutputStream", BindingFlags.Instance | BindingFlags.NonPublic);

                    if(outputStreamProperty != null)
                    {
                        var stream = outputStreamProperty.GetValue(zipStream, null) as Stream;
                        if (stream != null) {
                            stream.Close();
                        } else {
                            Tracer.WriteLine("\"OutputStream\" value is null");
                        }
                    } else {
                        Tracer.WriteLine("No \"OutputStream\" property found");
                    }
                } catch (Exception) {
                }
            }
        }

        private void PossiblyDeleteFile()
        {
            try {
                // Partial output is removed when the operation was cancelled, closing failed, or
                // the state is Failed; any error while deleting is ignored.
                if (_isCancelling || _errKrillIt || State == BufferAsyncOperationState.Failed) {
                    if (File.Exists(FileName)) {
                        File.Delete(FileName);
                    }
                }
            } catch (Exception) {
            }
        }

        protected override bool ProcessBuffer(IList<char> buffer)
        {
            if (buffer.Count != 0) {
                if (_outputWriter == null) {
                    _outputWriter = CreateWriter();
                }
                // The cast relies on CreateBuffer returning a CharList; only the first Count
                // characters of RawData are written, and clearing afterwards lets the buffer be
                // reused.
                _outputWriter.Write(((CharList) buffer).RawData, 0, buffer.Count);
                buffer.Clear();
            }
            return false;
        }

        protected override IList<char> CreateBuffer()
        {
            // Capacity is 8 * 1024 * 1024 = 8,388,608 characters.
            return new CharList(8 * 1024 * 1024);
        }

        private StreamWriter CreateWriter()
        {
            Stream baseStream;
            if (CompressionInfo.Compress) {
                var zipStream = new ZipOutputStream(FileName) { CompressionLevel = (Ionic.Zlib.CompressionLevel)CompressionInfo.CompressionLevel };
                //As ZipEntry can handle encoding in case of the Unicode flag being set
                //and we don't use it in a SQL file, we set fallback encoding of the ZipEntry to the default ANSI one
                //to avoid the entry file name corruption 
                zipStream.ProvisionalAlternateEncoding = Encoding.Default;
                zipStream.Comment = CompressionInfo.ArchiveComment;
                // The single entry is named from the output file, so "out\db.zip" yields an entry
                // "db.sql".
                zipStream.PutNextEntry(BuildEntryName(FileName));
                zipStream.EnableZip64 = Zip64Option.AsNecessary;
                baseStream = zipStream;
            } else {
                // FileMode.Create overwrites any existing file at this path.
                baseStream = new FileStream(FileName, FileMode.Create);
            }

            return new StreamWriter(baseStream, Encoding);
        }

        private static string BuildEntryName(string fileName)
        {
            string directory = null;
            string name = null;

            FileUtils.DecomposePath(fileName, ref directory, ref name);

            int lastDotIndex = name.LastIndexOf('.');
            // Only a dot after the first character is an extension: "a.b.zip" becomes "a.b.sql",
            // while ".backup" keeps its dot and becomes ".backup.sql".
            if (lastDotIndex > 0) {
                name = name.Remove(lastDotIndex);
            }

            return name + ".sql";
        }

    }

    public class BackupException : Exception
    {
        public BackupException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}
