/*
 * Exceptions raised by the REST clients for failed calls. The abstract base carries the HTTP
 * status code, which keeps its default value when a constructor without a status is used. The JSON
 * subclass adds the parsed error body, which is an object or an array, or null when the service
 * sent none or it did not parse.
 */
#region USING

using System;
using System.Net;
using Newtonsoft.Json.Linq;

#endregion

namespace Devart.Data.Rest
{
    internal abstract class RestServiceException : Exception
    {
        internal RestServiceException(string message)
            : base(message)
        { }

        internal RestServiceException(string message, Exception inner)
            :base(message, inner)
        { }

        internal RestServiceException(string message, Exception inner, HttpStatusCode statusCode)
            : base(message, inner)
        { 
            this.StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; set; }
    }

    internal sealed class JsonRestServiceException: RestServiceException
    {
        public JsonRestServiceException(string message)
            : base(message)
        { }

        public JsonRestServiceException(string message, Exception inner)
            : base(message, inner)
        { }

        public JsonRestServiceException(string message, Exception inner, HttpStatusCode statusCode, JContainer error)
            : base(message, inner, statusCode)
        {
            this.Error = error;
        }

        public JContainer Error { get; set; }
    }
}
