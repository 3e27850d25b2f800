/*
 * Adds three computed columns to the product media rows. File returns just the file name from the
 * record's file path. ImageContent and ImageType download the image from the shop's media folder
 * and return its bytes and a value derived from its Content-Type header. A one-entry cache keyed
 * by URL means that IsDBNull, GetValue and GetString on the same row cause one download rather
 * than several.
 */
#region USING

using Devart.Data.Rest;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

#endregion

namespace Devart.Data.Magento2
{
    internal class ProductMediasResultSet : MagentoResultSet
    {
        /// <summary>
        /// Cache of the most recent download. All three fields are reset together when a download
        /// fails.
        /// </summary>
        string lastUrl = null;
        byte[] lastContent = null;
        string lastImageType = null;

        internal ProductMediasResultSet(IMagentoService nativeService, IMetadataObject mdObject,
            FieldInfoCollection fields, MagentoQuery query, IParameters parameters)
            : base(nativeService, mdObject, fields, query, parameters)
        { }

        /// <summary>
        /// The computed columns count as null exactly when GetValue returns null. For the image
        /// columns this check may itself start the download, which later reads then reuse.
        /// </summary>
        public override bool IsDBNull(int i)
        {
            if (string.Equals(FieldsInfo[i].Name, "ImageContent", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(FieldsInfo[i].Name, "ImageType", StringComparison.OrdinalIgnoreCase))
                return GetValue(i) == null;

            if (string.Equals(FieldsInfo[i].Name, "File", StringComparison.OrdinalIgnoreCase))
                return GetValue(i) == null;

            return base.IsDBNull(i);
        }

        public override object GetValue(int i)
        {
            if (string.Equals(FieldsInfo[i].Name, "ImageContent", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(FieldsInfo[i].Name, "ImageType", StringComparison.OrdinalIgnoreCase))
            {
                var file = currentRecord["file"];
                if (file == null)
                    return null;
                string fileName = file.Value<string>();
                if (String.IsNullOrEmpty(fileName))
                    return null;
                // No separator is inserted, so the file value must begin with a slash. For
                // example, /a/b/img.jpg becomes Domain + /pub/media/catalog/product/a/b/img.jpg.
                // The cast requires the service to be a MagentoService.
                string url = ((MagentoService)nativeService).Domain + "/pub/media/catalog/product" + fileName;
                // The return value is not used. Both image columns read the cached fields, which
                // are null after a failed download.
                DownloadByUrl(url);
                if (string.Equals(FieldsInfo[i].Name, "ImageContent", StringComparison.OrdinalIgnoreCase))
                    return lastContent;
                if (string.Equals(FieldsInfo[i].Name, "ImageType", StringComparison.OrdinalIgnoreCase))
                    return FindEnumValue(mdObject.GetField(FieldsInfo[i].Name), lastImageType);
            }
            else if (string.Equals(FieldsInfo[i].Name, "File", StringComparison.OrdinalIgnoreCase))
            {
                var file = currentRecord["file"];
                if (file == null)
                    return null;
                // For example, /a/b/img.jpg yields img.jpg.
                return Path.GetFileName((string)file);
            }
            
            return base.GetValue(i);
        }

        public override string GetString(int i)
        {
            // Binary columns are returned as Base64 text of the bytes from GetValue.
            if (FieldsInfo[i].DbType == DbType.Binary)
            {
                byte[] bytes = (byte[])GetValue(i);
                return Convert.ToBase64String(bytes);
            }
            
            if (string.Equals(FieldsInfo[i].Name, "File", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(FieldsInfo[i].Name, "ImageType", StringComparison.OrdinalIgnoreCase))
                return GetValue(i) as string;

            return base.GetString(i);   
        }

        private byte[] DownloadByUrl(string url)
        {
            // A repeated request for the same URL reuses the cached bytes. A failed download
            // clears lastUrl, so the next call tries again.
            if (lastUrl == url)
                return lastContent;

            try
            {
                using (var client = new WebClient())
                {
                    client.Headers.Add(HttpRequestHeader.UserAgent, "Devart");
                    lastContent = client.DownloadData(url);
                    lastImageType = client.ResponseHeaders["Content-Type"];
                    lastUrl = url;
                    return lastContent;
                }
            }
            catch
            {
                // Any failure, network or otherwise, is swallowed and shows up as null content and
                // null type.
                lastContent = null;
                lastImageType = null;
                lastUrl = null;
                return null;
            }
        }
    }
}
