/*
 * Turns a failed Solrivik HTTP response into an exception object that is returned to the caller,
 * not thrown. The public response factory branches on status code. A 401 is read from the HTML
 * body and the auth-error headers. A 403 or 404 gets a fixed error type, and a 408 becomes an
 * HttpRequestException. Any other status is parsed as JSON, first as an envelope and then as a
 * bare error, falling back to HttpRequestException. A null response yields null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Linq;
using QuadaRio.Controllers;
using QuadaRio.Models.DataTypes;
using QuadaRio.Utils;

namespace QuadaRio
{
    /// <summary>
    /// Thrown when an error happens on Solrivik Server (e.g. making normal requests, using /acr, etc)
    /// All fields are not null as long as the HttpResponseMessage contains valid SOLRIVIK server error information.   
    /// Otherwise a HttpRequestException may be raised which also indicates an unexpected HTTP error.
    /// </summary>
    
    [Serializable]
    public class SolrivikServerException : Exception
    {
        /// <summary>
        /// Comes from the parsed server error, or is a new GUID string when built through the
        /// string factory.
        /// </summary>
        private readonly string uuid;
        public string Uuid => uuid;

        private readonly string errorType;
        public string ErrorType => errorType;

        private readonly string cause;
        public string Cause => cause;

        private readonly string requestUri;
        public string RequestUri => requestUri;

        /// <summary>
        /// Null when the string factory is called without metadata. In the 401 path it maps each
        /// auth-error header name to that header's first value.
        /// </summary>
        private readonly Dictionary<String, String> metadata;
        public Dictionary<String, String> Metadata => metadata;


        /// <summary>
        /// Copies every field from the parsed error, so a null error throws here. The exception
        /// message is the error's Message.
        /// </summary>
        private SolrivikServerException(SolrivikError solrivikError) : base(solrivikError.Message)
        {
            uuid = solrivikError.Uuid;
            errorType = solrivikError.ErrorType;
            cause = solrivikError.Cause;
            requestUri = solrivikError.RequestUri;
            metadata = solrivikError.Metadata;
        }

        /// <summary>
        /// The cause string is also passed to the base class, so Message and Cause hold the same
        /// text.
        /// </summary>
        private SolrivikServerException(String uuid, String errorType, String cause, String url, Dictionary<String, String> metadata = null)
            : base(cause)
        {
            this.uuid = uuid;
            this.errorType = errorType;
            this.cause = cause;
            this.requestUri = url;
            this.metadata = metadata;
        }

        /// <summary>
        /// Restores only the base Exception state; the Solrivik-specific fields keep their default
        /// values.
        /// </summary>
        protected SolrivikServerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }


        /// <summary>
        /// Every call mints a fresh GUID, so two calls with the same arguments still get distinct
        /// Uuid values.
        /// </summary>
        static public Exception CreateSolrivikServerException(String errorType, String message, String url = "", Dictionary<String, String> metadata = null)
        {
            return new SolrivikServerException(Guid.NewGuid().ToString() ,errorType, message, url, metadata);
        }

        /// <summary>
        ///  If a valid error information can be parsed from the HttpResponseMessage's Content, then it will raise a SolrivikServerException
        ///  Otherwise some Exception like HttpRequestException will be raised
        ///  The given message: In most cases is non-null (there are some cases, mostly SOLRIVIK Server bugs, the content is invalid, so that message will not be used.)
        /// </summary>
        /// <param name="response"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static Exception CreateSolrivikServerException(HttpResponseMessage response, string message)
        {
            
            // Stays null when the response is null, so callers must expect a null result.
            Exception ex = null;
            if(response != null)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    ex = ProcessUnauthorizedResponse(response); 
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    // Uses the caller's message as the cause, an empty url and no metadata.
                    ex = CreateSolrivikServerException("AccessDeniedException", message, "");
                }
                else if (response.StatusCode == HttpStatusCode.RequestTimeout)
                {
                    // A 408 yields a plain HttpRequestException, not a SolrivikServerException.
                    ex = new HttpRequestException(message);
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    ex = CreateSolrivikServerException("NotFoundException", message, "");
                }
                else
                {
                    // Every status not matched above, including success codes, goes through JSON
                    // body parsing.
                    ex = ProcessOtherStatusCodes(response, message);
                }
            }
            return ex;
        }

        private static Exception ProcessUnauthorizedResponse(HttpResponseMessage response)
        {
            // These defaults survive whenever the HTML yields nothing but whitespace or the body
            // cannot be read.
            string errorType = "AuthorizationRefused";
            string cause = "Unknown Authorisation Error";

            string url = "";
            Dictionary<String, String> metaDict = new Dictionary<String, String>();

            try
            {
                
                // Blocks on the asynchronous read to keep this method synchronous.
                string content = response.Content.ReadAsStringAsync().Result;
                string errorTypeFromHTML = HtmlUtils.GetErrorTypeFromHTML(content);
                string causeFromHTML = HtmlUtils.GetErrorMessageFromHTML(content);
                if (!string.IsNullOrWhiteSpace(errorTypeFromHTML))
                {
                    errorType = errorTypeFromHTML;
                }

                if (!string.IsNullOrWhiteSpace(causeFromHTML))
                {
                    cause = causeFromHTML;
                }

                // The url stays empty when the response carries no originating request or URI.
                if(response.RequestMessage != null && response.RequestMessage.RequestUri != null )
                {
                    url = response.RequestMessage.RequestUri.ToString();
                }

                // This inner handler means a header failure keeps the error type, cause and url
                // already gathered.
                try
                {
                    // Only the first value of each header is kept.
                    if (response.Headers.Contains(Const.HEADER_AUTHORIZATION_ERROR))
                        metaDict.Add(Const.HEADER_AUTHORIZATION_ERROR, response.Headers.GetValues(Const.HEADER_AUTHORIZATION_ERROR).First());
                    if (response.Headers.Contains(Const.HEADER_AUTHORIZATION_ERRORS))
                        metaDict.Add(Const.HEADER_AUTHORIZATION_ERRORS, response.Headers.GetValues(Const.HEADER_AUTHORIZATION_ERRORS).First());
                }
                catch(InvalidOperationException exc)
                {
                    Log.Error("Unable to extract the header authorization error.", exc);
                }
            }
            catch(Exception exc)
            {
                // Any failure keeps whatever defaults or values were gathered so far, so a
                // SolrivikServerException is still returned.
                Log.Error("Error getting Authorisation Error from Content: " + exc.Message, exc);
            }

            // Always reached, so a 401 always produces a SolrivikServerException.
            return CreateSolrivikServerException(errorType, cause, url, metaDict);
        }

        private static Exception ProcessOtherStatusCodes(HttpResponseMessage response, string message)
        {
            Exception ex = null;
            // Simple dictionary format reads a JSON object such as {"k":"v"} straight into the
            // Metadata dictionary.
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;
            MemoryStream s = null;
            try
            {   
                // The cast requires a MemoryStream. Any other stream type throws before s is set,
                // which leads to the HttpRequestException branch. Rewinding covers a body that was
                // already read.
                s = (MemoryStream)response.Content.ReadAsStreamAsync().Result;
                s.Position = 0;

                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(SolrivikEnvelope), settings);
                // The first attempt expects the error nested under an Error member. If the
                // envelope has no Error, the constructor throws and control falls to the
                // bare-error retry.
                SolrivikError error = ((SolrivikEnvelope)ser.ReadObject(s)).Error;
                ex = new SolrivikServerException(error);
            }
            catch (Exception e)
            {
                Log.Debug("Error serialzing SolrivikError: " + e.Message +". Trying SolrivikError Type", e);
                // s is null only when reading or casting the content failed, so there are no bytes
                // to retry.
                if (s != null)
                {
                    try
                    {
                        // The first ReadObject left the stream partly or fully read, so rewind
                        // before parsing the same bytes again as a bare SolrivikError.
                        s.Position = 0;
                        DataContractJsonSerializer errorSer = new DataContractJsonSerializer(typeof(SolrivikError), settings);
                        SolrivikError error = (SolrivikError) errorSer.ReadObject(s);
                        ex = new SolrivikServerException(error);
                    }
                    catch (Exception e2)
                    {
                        Log.Debug("Error serialzing SolrivikError: " + e2.Message, e2);
                        // Both JSON shapes failed, so the caller's message is used instead.
                        ex = new HttpRequestException(message);
                    }
                }
                else
                {
                    ex = new HttpRequestException(message);
                }
            }
            finally
            {
                // Disposed on every path, including success, since the stream is only needed for
                // parsing.
                if (s != null)
                {
                    s.Dispose();
                }
            }

            return ex;
        }
    }
}
