/*
 * Registers a "KeyValue" editor content type and works out a trial state once per process.
 * KeyValueContentDefinitions exports through MEF a content type derived from "projection" and
 * "text", and maps the ".keyvalue" extension to it. TrialLicense is a singleton built by its
 * static constructor. Its Initialize starts from "expired, zero days". It clears that state only
 * when a record file in the common application data folder passes every check and holds a date
 * that is not earlier than a reference date. Any exception keeps the expired defaults, and the
 * result never changes afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;

namespace KeyValueContentTypes
{
    internal static class KeyValueContentDefinitions
    {
        /// <summary>
        /// The attributes carry the name and base types the editor reads from the MEF export; the
        /// property value itself is not assigned here.
        /// </summary>
        [Export(typeof(ContentTypeDefinition))]
        [Name("KeyValue")]
        [BaseDefinition("projection")]
        [BaseDefinition("text")]
        internal static ContentTypeDefinition KeyValueContentType { get; set; }

        /// <summary>
        /// The ContentType name must match the Name given above for the extension mapping to apply.
        /// </summary>
        [Export(typeof(FileExtensionToContentTypeDefinition))]
        [ContentType("KeyValue")]
        [FileExtension(".keyvalue")]
        internal static FileExtensionToContentTypeDefinition KeyValueFileExtension { get; set; }
    }
}

namespace TrialLicensing
{
    internal sealed class TrialLicense {
        /// <summary>
        /// Set only in the static constructor, so Initialize runs once, when the type is first
        /// used.
        /// </summary>
        private static TrialLicense instance;

        private static readonly Guid ProductSignature;
        private bool isExpired;
        private bool isTrial;
        private int daysRemaining;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TrialLicense()
        {
            // This must run before the instance is created, because Initialize compares against
            // ProductSignature; swapping the two lines would compare against the default Guid.
            ProductSignature = new Guid(StringTable.StringResources.NgAuVJw4r2(7846));
            instance = new TrialLicense();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TrialLicense()
        {
            Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TrialLicense GetInstance()
        {
            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsTrial()
        {
            return isTrial;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsTrialExpired()
        {
            // Initialize only ever sets isTrial to true, so this currently equals isExpired.
            return IsTrial() && isExpired;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetDaysRemaining()
        {
            return daysRemaining;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize()
        {
            // These defaults stand whenever the file is missing, the read returns null, a check
            // fails or anything throws.
            isTrial = true;
            isExpired = true;
            daysRemaining = 0;
            try
            {
                var generalSettingsFile = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    StringTable.StringResources.NgAuVJw4r2(7926));

                if (System.IO.File.Exists(generalSettingsFile))
                {
                    var message = RecordFile.uLe1Amg1fb(generalSettingsFile);
                    if (message != null)
                    {
                        // Short-circuits: jfG176goa8 must be true, AR21WVegch must equal
                        // ProductSignature, B4c10BcteW must be 3500 and HDa1TgMoCw(5) must be
                        // true; later calls are skipped once one fails.
                        isExpired = !message.jfG176goa8() ||
                            message.AR21WVegch() != ProductSignature ||
                            message.B4c10BcteW() != 3500 ||
                            !message.HDa1TgMoCw(5);

                        if (!isExpired)
                        {
                            var fileDate = getFileDate();
                            message.E591FNsXo2<DateTime>(4);
                            var lastCallDate = message.E591FNsXo2<DateTime>(5);

                            // Expired when the date stored at key 5 is earlier than the reference
                            // date; otherwise the days remaining are the whole-day difference, so
                            // day 10 against day 3 gives 7.
                            isExpired = lastCallDate < fileDate;
                            if (!isExpired)
                                daysRemaining = Math.Max(0, (int)(lastCallDate.Date - fileDate.Date).TotalDays);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates a temp file, returns its last write time in UTC and deletes the file in finally;
        /// on IO, access, argument or not-supported errors it returns the current UTC time, and
        /// other exceptions go up to Initialize's catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DateTime getFileDate()
        {
            string filePath = null;
            try
            {
                filePath = System.IO.Path.GetTempFileName();
                return System.IO.File.GetLastWriteTimeUtc(filePath);
            }
            catch (Exception exception)
            {
                if (exception is System.IO.IOException ||
                    exception is System.UnauthorizedAccessException ||
                    exception is ArgumentException ||
                    exception is NotSupportedException)
                    return DateTime.UtcNow;

                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
                    System.IO.File.Delete(filePath);
            }
        }
    }
}
