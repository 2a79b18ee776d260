using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{

    public class ServiceException : Exception
    {   
        #region Constructors

        /// <summary>
        /// The base message combines both parts. For example, category "auth" with msg "expired"
        /// gives "Service error: auth - expired".
        /// </summary>
        public ServiceException(
            string category,
            string msg,
            Dictionary<string, string> responseHeaders = null
        ) : base("Service error: " + category + " - " + msg)
        {
            ServiceMessage = msg;
            ErrorCategory = category;
            // The dictionary is stored by reference and may be null when no headers are supplied.
            ResponseHeaders = responseHeaders;
        }

        #endregion //Constructors

        #region Public Properties

        /// <summary>
        /// The server-specified error message associated with the error, or
        /// <c>null</c>.
        /// </summary>
        public string ServiceMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// The server-specified error category associated with the error, or
        /// <c>null</c>.
        /// </summary>
        public string ErrorCategory
        {
            get;
            private set;
        }

        /// <summary>
        /// The HTTP response headers for the failed request.
        /// </summary>
        public Dictionary<string, string> ResponseHeaders
        {
            get;
            private set;
        }

        #endregion //Public Properties
    }
}
