/*
 * Asks the server for gzip-compressed replies by adding an Accept-Encoding header to each outgoing
 * HTTP request that passes through this WCF client message inspector. Only BeforeSendRequest does
 * any work; the other endpoint-behavior and inspector members are empty. HandleError returns
 * false.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Devart.Data.Salesforce;

namespace Devart.Data.Salesforce
{
    internal sealed class GzipEncodingBehavior : IEndpointBehavior, IErrorHandler, IClientMessageInspector
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// Returning false leaves the error unhandled, so WCF goes on with its default error
        /// processing.
        /// </summary>
        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            object propertyValue = null;
            // Acts only when the message already carries an HTTP request property; otherwise the
            // request passes through untouched.
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out propertyValue) && propertyValue is HttpRequestMessageProperty)
            {
                // The message is buffered and a fresh copy replaces the request; Int32.MaxValue
                // puts no practical cap on the buffered size.
                MessageBuffer buffer = request.CreateBufferedCopy(Int32.MaxValue);
                Message copy = buffer.CreateMessage();

                HttpRequestMessageProperty requestsProperty = (HttpRequestMessageProperty)propertyValue;
                requestsProperty.Headers.Add("Accept-Encoding", "gzip");

                request = copy;
                // The same property object, now holding the Accept-Encoding header, is attached to
                // the copy.
                request.Properties[HttpRequestMessageProperty.Name] = requestsProperty;
            }
            // No correlation state is needed because AfterReceiveReply does nothing.
            return null;
        }
    }
}
