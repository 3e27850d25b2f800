/*
 * Holds an API error's numeric code, its message and the related field names, and lets them pass
 * through .NET runtime serialization. GetObjectData writes the three values under the keys "code",
 * "message" and "fields". The serialization constructor reads them back under the same keys, so
 * renaming a key on one side alone breaks deserialization. ToString returns only the message.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
namespace Devart.Data.Salesforce
{
    [Serializable]
    internal class ApiErrorInfo : System.Runtime.Serialization.ISerializable
    {
        private int code;

        private string message;

        private string[] fields;
        internal ApiErrorInfo(int code, string message, string[] fields)
        {
            this.SetCode(code);
            this.SetMessage(message);
            this.SetFields(fields);
        }
        internal ApiErrorInfo(SerializationInfo info, StreamingContext context)
        {
            this.SetCode(info.GetInt32("code"));
            this.SetMessage(info.GetString("message"));
            this.SetFields((string[])info.GetValue("fields", typeof(string[])));
        }
        public int GetCode()
        {
            return this.code;
        }
        private void SetCode(int value)
        {
            this.code = value;
        }
        public string GetMessage()
        {
            return this.message;
        }
        private void SetMessage(string value)
        {
            this.message = value;
        }
        /// <summary>
        /// Returns the stored array itself, so a caller that changes its elements also changes this
        /// object and what it later serializes.
        /// </summary>
        public string[] GetFields()
        {
            return this.fields;
        }
        private void SetFields(string[] value)
        {
            this.fields = value;
        }
        public override string ToString()
        {
            return this.GetMessage();
        }
        void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("code", GetCode(), typeof(int));
            info.AddValue("message", GetMessage(), typeof(string));
            info.AddValue("fields", GetFields(), typeof(string[]));
        }
    }
}
