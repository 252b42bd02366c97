/*
 * Defines the exceptions this client throws for failed HTTP responses and for a few non-HTTP
 * failures. HttpResponseException captures the status code, reason phrase and body text of a
 * response. Its six subclasses add no members and exist so that callers can catch a particular
 * kind of response by type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace ZalriTra.ClientCommon.Exceptions
{
    public class HttpResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public string ReasonPhrase { get; }
        public string ResponseBody { get; }

        /// <summary>
        /// The message is the status enum name followed by the reason phrase, for example "NotFound
        /// Not Found".
        /// </summary>
        public HttpResponseException(HttpResponseMessage response) : base($"{response.StatusCode} {response.ReasonPhrase}")
        {
            StatusCode = response.StatusCode;
            ReasonPhrase = response.ReasonPhrase;

            try
            {
                // The body is read synchronously by running the async read on a task and blocking
                // on its Result. If anything fails during the read, the exception falls through to
                // the catch and the body becomes empty.
                ResponseBody = System.Threading.Tasks.Task.Run(async () =>
                {
                    return await response.Content.ReadAsStringAsync();
                }).Result;
            }
            catch (Exception)
            {
                ResponseBody = "";
            }
        }

        public override string ToString()
        {
            // The body is appended directly after the base text, with no separator.
            return base.ToString() + ResponseBody;
        }
    }
    /// <summary>
    /// Each subclass only forwards the response to the base constructor.
    /// </summary>
    public class NotFoundException : HttpResponseException
    {
        public NotFoundException(HttpResponseMessage response) : base(response)
        {
        }
    }
    public class UnauthorizedException : HttpResponseException
    {
        public UnauthorizedException(HttpResponseMessage response) : base(response)
        {
        }
    }
    public class BadRequestException : HttpResponseException
    {
        public BadRequestException(HttpResponseMessage response) : base(response)
        {
        }
    }
    public class ForbiddenException : HttpResponseException
    {
        public ForbiddenException(HttpResponseMessage response) : base(response)
        {
        }
    }
    public class ConflictException : HttpResponseException
    {
        public ConflictException(HttpResponseMessage response) : base(response)
        {
        }
    }
    public class InternalServerErrorException : HttpResponseException
    {
        public InternalServerErrorException(HttpResponseMessage response) : base(response)
        {
        }
    }
    public class NoScheduleException : Exception
    {
        public NoScheduleException() : base("No schdule present")
        {
        }
    }
    public class KzdUploadFailedException : Exception
    {
        public string Details { get; }

        public KzdUploadFailedException(IEnumerable<string> details) : base("Failed to upload Kzd data")
        {
            // The details are joined with CRLF, so an empty sequence gives an empty string.
            Details = string.Join("\r\n", details);
        }
    }
    public class NoValidLicenseException : Exception
    {
        public NoValidLicenseException(Exception innerException) : base("No valid license", innerException)
        {
        }
    }
}
