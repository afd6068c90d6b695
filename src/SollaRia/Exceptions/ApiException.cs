/*
 * An exception that carries an HTTP status code, a name and the response content.
 */
using System;
using System.Net;

namespace SollaRia.Exceptions
{
    public class ApiException : Exception
    {
        public HttpStatusCode StatusCode { get; }

        public string Name { get; }

        public string Content { get; }

        public ApiException(){}

        /// <summary>
        /// Neither constructor passes a message to Exception, so Message is always the base default
        /// text; the details live only in these three properties.
        /// </summary>
        public ApiException(HttpStatusCode statusCode, string name, string content)
        {
            StatusCode = statusCode;
            Name = name;
            Content = content;
        }
    }
}
