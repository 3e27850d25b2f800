/*
 * Writes buffered SQL script text to FilePath, either as a plain file or as the single entry of a
 * ZIP archive. The BufferedOperation base supplies 8,388,608-character buffers to ProcessBuffer.
 * ProcessBuffer creates a sink through CreateSink when the first non-empty buffer arrives, unless
 * a caller has already assigned Writer or Sink. OnStart creates the target directory. OnFinish
 * ends writing, closes only a writer this class created, records zip64 use and closes the
 * archive's inner stream. DeleteOnError is set by any failure while writing or closing, and at
 * finish it causes the partial file to be deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.SchemaTools;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Ie5lT2AJwUW064Yirq;
using Ionic.Zip;
using NhsBwddB8r9WxfxnFh;

namespace ScriptExportTools
{
    /// <summary>
    /// Represents the operation of writing a SQL script to a file, optionally packed into a ZIP archive.
    /// </summary>
    internal class ScriptArchiveWriter : BufferedOperation<char>
    {
        /// <summary>
        /// Path of the output file. When compressing, it is also the archive path, and GetEntryName
        /// derives the entry name from it.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Specifies the encoding of the SQL script file.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// When true, DeleteFileOnError removes FilePath at finish. ProcessBuffer and OnFinish set
        /// it when writing or closing throws, before rethrowing.
        /// </summary>
        public bool DeleteOnError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return deleteOnError;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                deleteOnError = value;
            }
        }

        public string FilePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return filePath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                filePath = value;
            }
        }
        /// <summary>
        /// Stays null until Writer or Sink assigns it, or until ProcessBuffer creates one on the
        /// first non-empty buffer.
        /// </summary>
        private IOutputSink sink;
        private CompressionInfo compression;
        /// <summary>
        /// Marks a sink supplied from outside. OnFinish closes the writer only for sinks this class
        /// built, and the Writer getter hides internally built sinks.
        /// </summary>
        private bool userSpecifiedSink;

        /// <summary>
        /// Gets ZIP archive information.
        /// </summary>
        public CompressionInfo Compression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created on first access only when the ZipSupport feature is available. Otherwise
                // it stays null unless a value is assigned.
                if (compression == null && ServiceManager.Features.IsAvailable("ZipSupport"))
                {
                    compression = new CompressionInfo();
                }
                return compression;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                compression = value;
            }
        }

        /// <summary>
        /// Gets the value indicating if the created zip file uses zip64 headers.
        /// </summary>
        public bool OutputUsedZip64
        {
            // Set only in OnFinish from the archive stream, so it stays false when the output is a
            // plain file.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return outputUsedZip64;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                outputUsedZip64 = value;
            }
        }
        private bool deleteOnError;
        private bool outputUsedZip64;

        public TextWriter Writer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A sink built by CreateSink is not exposed, so the getter returns null until a
                // caller assigns Writer or Sink.
                if (!userSpecifiedSink)
                {
                    return null;
                }
                // A user-assigned sink that is not a TextWriterSink also gives null.
                return (sink as TextWriterSink)?.hyKNsLK05Q();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replaces any existing sink and marks it as user-specified, so OnFinish will not
                // close the given writer.
                TextWriterSink textWriterSink = new TextWriterSink();
                textWriterSink.labNtua73d(value);
                sink = textWriterSink;
                userSpecifiedSink = true;
            }
        }

        /// <summary>
        /// Gets or sets the output sink.
        /// </summary>
        public IOutputSink Sink
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sink;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sink = value;
                userSpecifiedSink = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnStart()
        {
            base.OnStart();
            // Runs before any buffer is processed, so the directory already exists when CreateSink
            // opens the file.
            EnsureDirectoryExists();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnsureDirectoryExists()
        {
            // A bare file name yields an empty directory name, and the directory step is then
            // skipped.
            string text = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(text) && !Directory.Exists(text))
            {
                Directory.CreateDirectory(text);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnFinish()
        {
            base.OnFinish();
            sink?.EndWriting();
            try
            {
                TextWriterSink textWriterSink = sink as TextWriterSink;
                // The archive stream is captured before the writer is closed, because the finally
                // block still needs it for OutputUsedZip64 and for closing its inner stream. It is
                // found only when the writer is a StreamWriter over a ZipOutputStream, as
                // CreateSink builds when compressing.
                ZipOutputStream zipOutputStream = (textWriterSink?.hyKNsLK05Q() as StreamWriter)?.BaseStream as ZipOutputStream;
                try
                {
                    if (textWriterSink != null && !userSpecifiedSink)
                    {
                        textWriterSink.hyKNsLK05Q().Close();
                    }
                }
                catch
                {
                    // A failure while closing marks the file for deletion. The exception is
                    // rethrown after both finally blocks have run.
                    DeleteOnError = true;
                    throw;
                }
                finally
                {
                    if (zipOutputStream != null)
                    {
                        // Read before the inner stream is closed by the next call.
                        OutputUsedZip64 = zipOutputStream.OutputUsedZip64;
                        CloseUnderlyingStream(zipOutputStream);
                    }
                }
            }
            finally
            {
                // Runs whether or not closing threw, so a failed output file is removed.
                DeleteFileOnError();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ProcessBuffer(IList<char> c)
        {
            try
            {
                // Empty buffers are skipped, so if every buffer is empty this method never creates
                // a sink or a file.
                if (c.Count != 0)
                {
                    if (sink == null)
                    {
                        sink = CreateSink();
                    }
                    // Writes directly from the backing array of the CharList created by
                    // CreateBuffer. Clearing the buffer afterwards lets the base refill it from
                    // position 0.
                    sink.Write(((CharList)c).RawData, 0, c.Count);
                    c.Clear();
                }
            }
            catch
            {
                DeleteOnError = true;
                throw;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<char> CreateBuffer()
        {
            // Capacity is 8 × 1024 × 1024 = 8,388,608 characters per buffer.
            return new CharList(8388608);
        }

        /// <summary>
        /// Creates the output sink.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TextWriterSink CreateSink()
        {
            Stream stream = null;
            // Both the feature and Compression.Compress are required. Otherwise FileMode.Create
            // creates the file or truncates an existing one.
            if (ServiceManager.Features.IsAvailable("ZipSupport") && Compression.Compress)
            {
                ZipOutputStream zipOutputStream = new ZipOutputStream(FilePath);
                zipOutputStream.CompressionLevel = Compression.CompressionLevel;
                // Refers to the static System.Text.Encoding.Default, not the Encoding property,
                // which applies only to the script content.
                zipOutputStream.ProvisionalAlternateEncoding = Encoding.Default;
                zipOutputStream.Comment = Compression.ArchiveComment;
                // Encryption is applied only with a non-empty password. An empty or null password
                // leaves the archive unencrypted by this code.
                if (!string.IsNullOrEmpty(compression.Password))
                {
                    zipOutputStream.Encryption = compression.Encryption;
                    zipOutputStream.Password = compression.Password;
                }
                // Opens the single entry that receives all later writes. Zip64 headers are then
                // used only when sizes require them.
                zipOutputStream.PutNextEntry(GetEntryName(FilePath));
                zipOutputStream.EnableZip64 = Zip64Option.AsNecessary;
                stream = zipOutputStream;
            }
            else
            {
                stream = new FileStream(FilePath, FileMode.Create);
            }
            TextWriterSink textWriterSink = new TextWriterSink();
            // The script text is encoded with the Encoding property. Closing this writer in
            // OnFinish is the step that closes the created stream.
            textWriterSink.labNtua73d(new StreamWriter(stream, Encoding));
            return textWriterSink;
        }

        /// <summary>
        /// Reads the non-public OutputStream property of ZipOutputStream through reflection and
        /// closes that stream. Failures are only traced, so OnFinish always goes on to the deletion
        /// step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CloseUnderlyingStream(ZipOutputStream c)
        {
            if (c != null)
            {
                try
                {
                    PropertyInfo property = typeof(ZipOutputStream).GetProperty("OutputStream", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (property != null)
                    {
                        Stream stream = property.GetValue(c, null) as Stream;
                        if (stream != null)
                        {
                            stream.Close();
                        }
                        else
                        {
                            Tracer.WriteLine("\"OutputStream\" value is null");
                        }
                    }
                    else
                    {
                        Tracer.WriteLine("No \"OutputStream\" property found");
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteFileOnError()
        {
            try
            {
                // Deletes only when a failure was flagged and the file exists. A failed delete is
                // traced and not rethrown.
                if (DeleteOnError && File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        /// <summary>
        /// Replaces the last extension with ".sql". For example, if DecomposePath yields
        /// "schema.v1.txt", LastIndexOf('.') returns 9 and the result is "schema.v1.sql". A name
        /// whose only dot is at index 0, such as ".txt", keeps its dot and becomes ".txt.sql".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEntryName(string c)
        {
            string path = null;
            FileUtils.DecomposePath(c, out path, out c);
            int num = c.LastIndexOf('.');
            if (num > 0)
            {
                c = c.Remove(num);
            }
            return c + ".sql";
        }
    }
}
