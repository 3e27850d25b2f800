/*
 * Streams character buffers from a buffered asynchronous operation into a file, either plain or as
 * a single-entry zip archive. The StreamWriter is created lazily, by the OutputWriter getter or by
 * the first non-empty buffer in ProcessBuffer, and both share the writer field. StartedAsync
 * creates the target folder if needed. OnFinish closes the writer, records zip64 use, closes the
 * zip's inner stream and then runs CleanUp, which deletes the file if writenSuccessfully is set or
 * the state is Failed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Devart.Shell.Utils;
using Ionic.Zip;
using System.Reflection;

namespace Devart.SytaTor
{
    public class AsyncFileOutput : BufferAsyncOperation<Char>
    {
        /// <summary>
        /// When true, CleanUp deletes the output file; DoCancel sets it, and so does a failed
        /// writer close in OnFinish.
        /// </summary>
        private bool writenSuccessfully;

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private System.Text.Encoding encoding;
        public System.Text.Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        private CompressionInfo compressionInfo;
        public CompressionInfo CompressionInfo
        {
            get { return compressionInfo ?? (compressionInfo = new CompressionInfo()); }
            set { compressionInfo = value; }
        }

        /// <summary>
        /// Set only in OnFinish from the zip stream's OutputUsedZip64, so it stays false for
        /// uncompressed output.
        /// </summary>
        private bool zip64Used;
        public bool Zip64Used
        {
            get { return zip64Used; }
        }

        private StreamWriter writer;
        public TextWriter OutputWriter
        {
            get { return writer ?? (writer = CreateWriter()); }
        }

        protected override void DoCancel()
        {
            writenSuccessfully = true;
            base.DoCancel();
        }

        protected override void StartedAsync()
        {
            base.StartedAsync();
            CreateDirectory();
        }
        private void CreateDirectory()
        {
            string directoryName = Path.GetDirectoryName(FileName);
            // A bare file name gives an empty directory name and a null FileName gives null, so
            // neither case creates a folder.
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);
        }
        protected override void OnFinish()
        {
            base.OnFinish();

            try
            {
                // The zip stream is captured before Close so the finally block can still read
                // OutputUsedZip64 and close its inner stream even when Close throws.
                ZipOutputStream zipStream = null;
                if (writer != null)
                    zipStream = writer.BaseStream as ZipOutputStream;
                try
                {
                    if (writer != null)
                        writer.Close();
                }
                catch
                {
                    // Marks the file for deletion by CleanUp before rethrowing the close error.
                    writenSuccessfully = true;
                    throw;
                }
                finally
                {
                    if (zipStream != null)
                        zip64Used = zipStream.OutputUsedZip64;

                    CloseOutputStream(zipStream);
                }
            }
            finally
            {
                CleanUp();
            }
        }

        private static void CloseOutputStream(ZipOutputStream zipStream)
        {
            if (zipStream != null)
            {
                try
                {
                    // Reads the zip stream's non-public OutputStream property by reflection and
                    // closes that stream directly; a missing property or null value is only
                    // traced, and any exception is swallowed.
                    PropertyInfo fieldInfo = typeof(ZipOutputStream).GetProperty("OutputStream", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fieldInfo != null)
                    {
                        Stream stream = fieldInfo.GetValue(zipStream, null) as Stream;
                        if (stream != null)
                            stream.Close();
                        else
                            Tracer.WriteLine("\"OutputStream\" value is null");
                    }
                    else
                    {
                        Tracer.WriteLine("No \"OutputStream\" property found");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void CleanUp()
        {
            try
            {
                // Any deletion error is swallowed, so CleanUp cannot replace an exception already
                // leaving OnFinish.
                if (writenSuccessfully || State == BufferAsyncOperationState.Failed)
                {
                    if (File.Exists(FileName))
                        File.Delete(FileName);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override bool ProcessBuffer(IList<char> buffer)
        {
            if (buffer.Count > 0)
            {
                if (writer == null)
                    writer = CreateWriter();
                // The cast relies on the buffer being the CharList from CreateBuffer; RawData is
                // written up to Count, then the buffer is cleared for reuse.
                writer.Write(((CharList)buffer).RawData, 0, buffer.Count);
                buffer.Clear();
            }
            return false;
        }

        protected override IList<char> CreateBuffer()
        {
            return new CharList(8 * 1024 * 1024);
        }

        private StreamWriter CreateWriter()
        {
            Stream stream = null;
            if (CompressionInfo.Compress)
            {
                // The archive is created at FileName itself and holds one entry named by
                // GetEntryName, and the StreamWriter writes into that entry.
                ZipOutputStream zipStream = new ZipOutputStream(FileName);
                zipStream.CompressionLevel = CompressionInfo.CompressionLevel;
                zipStream.ProvisionalAlternateEncoding = System.Text.Encoding.Default;
                zipStream.Comment = CompressionInfo.ArchiveComment;

                zipStream.PutNextEntry(GetEntryName(FileName));
                zipStream.EnableZip64 = Zip64Option.AsNecessary;
                stream = zipStream;
            }
            else
            {
                stream = new FileStream(FileName, FileMode.Create);
            }

            // Encoding must be assigned beforehand, since StreamWriter rejects a null encoding.
            return new StreamWriter(stream, Encoding);
        }

        private static string GetEntryName(string fileName)
        {
            string folderName;
            FileUtils.DecomposePath(fileName, out folderName, out fileName);
            // The extension is cut at the last dot and .sql added: a name part of backup.zip gives
            // backup.sql, while .hidden has its dot at index 0 and gives .hidden.sql.
            int index = fileName.LastIndexOf('.');
            if (index > 0)
                fileName = fileName.Remove(index);
            return fileName + ".sql";
        }
    }
}
