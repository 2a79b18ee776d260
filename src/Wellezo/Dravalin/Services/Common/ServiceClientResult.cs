using Wellezo.Core.Net;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Represents the outcome of an <see cref="IServiceClient"/> operation.  In
    /// the case of success, the <see cref="ResponseValue"/> property contains the
    /// response value.  In the case of an error, the <see cref="ResponseError"/>
    /// property contains error information (see
    /// <see cref="WebErrorInfo{TError}"/>), and may also include the original request
    /// and response via the <see cref="Request"/> and <see cref="Response"/>
    /// properties, if they were supplied (which may not always be the case, e.g.
    /// if the error happened in the processing pipeline).
    /// </summary>
    /// <typeparam name="T">The type of the operation's response value.</typeparam>
    public class ServiceClientResult<T> : Result<WebErrorInfo<TransportError>>
    {
        #region Constructors

        /// <summary>
        /// Create an instance for a successful response.
        /// </summary>
        /// <param name="responseValue">The response value.</param>
        /// <param name="request">The original request.</param>
        /// <param name="response">The response.</param>
        public ServiceClientResult(T responseValue, IWebRequest request, IWebResponse response)
        {
            // No error is passed to the base in this case, so success is the absence of error
            // info.
            this.ResponseValue = responseValue;
            Request = request;
            Response = response;
            // A successful result is never marked retryable.
            IsRetryable = false;
        }

        /// <summary>
        /// Create an instance based on a transport error.
        /// </summary>
        /// <param name="error">The transport error code.</param>
        /// <param name="request">The original request.</param>
        /// <param name="response">The response.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="innerError">The inner error.</param>
        /// <param name="isRetryable">Whether the operation may be immediately retried.</param>
        public ServiceClientResult(TransportError error, IWebRequest request, IWebResponse response, string errorMessage = null, ErrorInfo innerError = null, bool isRetryable = false)
            : base(new ErrorInfo<WebErrorInfo<TransportError>>(
                                        new WebErrorInfo<TransportError>(error, request, response),
                        errorMessage, innerError))
        {
            // The request and response may be null when the error happened before or outside the
            // transport.
            Request = request;
            Response = response;
            IsRetryable = isRetryable;
        }

        /// <summary>
        /// Create an instance based on error information.
        /// </summary>
        /// <param name="error">The error information.</param>
        /// <param name="request">The original request.</param>
        /// <param name="response">The response.</param>
        /// <param name="isRetryable">Whether the operation may be immediately retried.</param>
        public ServiceClientResult(ErrorInfo<WebErrorInfo<TransportError>> error, IWebRequest request, IWebResponse response, bool isRetryable = false)
            : base(error)
        {
            Request = request;
            Response = response;
            IsRetryable = isRetryable;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// In case of success, holds the response value.
        /// </summary>
        public T ResponseValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the original request, if available.
        /// </summary>
        public IWebRequest Request
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the response, if available.
        /// </summary>
        public IWebResponse Response
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the flag describing whether the request may be immediately retried.
        /// </summary>
        public bool IsRetryable
        {
            get;
            private set;
        }

        #endregion //Public Members

        #region Public Methods

        public override string ToString()
        {
            // Success is checked first, because ResponseValue holds only its default value on the
            // error paths.
            if (PeekSuccessful())
            {
                return string.Format("Success: ResponseValue={0}, Request={1}, Response={2}, IsRetryable={3}", ResponseValue, Request, Response, IsRetryable);
            }
            else
            {
                return string.Format("Error: Info={0}, Request={1}, Response={2}, IsRetryable={3}", error, Request, Response, IsRetryable);
            }
        }

        #endregion // Public Methods
    }   // end of class ServiceClientResult<T>

}   // end of namespace Wellezo.Dravalin.Services.Common
