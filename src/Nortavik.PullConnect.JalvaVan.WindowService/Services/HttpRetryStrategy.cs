/*
 * Decides whether a failed HTTP call is worth retrying. An exception qualifies when it is a
 * TimeoutException, or when it or an inner exception is a WebException whose status is a transient
 * network failure, or a protocol error carrying a retryable HTTP status. Status codes are checked
 * against a fixed set of timeout, throttling and server-side errors. Subclasses can extend both
 * sets and override both RetryFor methods.
 */
using System.Collections;
using System.Diagnostics;
using System.Net;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services;

public class HttpRetryStrategy
{
    protected HashSet<WebExceptionStatus> RetryableWebExceptionStatusCodes { get; } = new()
    {
        WebExceptionStatus.NameResolutionFailure,
        WebExceptionStatus.ConnectFailure,
        WebExceptionStatus.SendFailure,
        WebExceptionStatus.RequestCanceled,
        WebExceptionStatus.ConnectionClosed,
        WebExceptionStatus.Timeout,
        WebExceptionStatus.ProxyNameResolutionFailure
    };

    protected HashSet<int> RetryableHttpErrorStatusCodes { get; } = new()
    {
        (int) HttpStatusCode.RequestTimeout,
        (int) HttpStatusCode.TooManyRequests,
        (int) HttpStatusCode.InternalServerError,
        (int) HttpStatusCode.BadGateway,
        (int) HttpStatusCode.ServiceUnavailable,
        (int) HttpStatusCode.GatewayTimeout
    };

    public virtual bool RetryFor(Exception? capturedException)
    {
        // The loop unwraps AggregateException through its first inner exception only: an
        // AggregateException around a TimeoutException returns true, and one with no inner
        // exception reaches the null case and returns false.
        while (true)
        {
            switch (capturedException)
            {
                case TimeoutException:
                    return true;
                case null:
                    return false;
                case AggregateException aggregate:
                    capturedException = aggregate.InnerException;
                    continue;
            }

            try
            {
                // The search covers the exception itself and then its whole InnerException chain,
                // so a WebException wrapped in another exception is still found.
                if (TryFindException<WebException>(capturedException, out var webException))
                {
                    if (RetryableWebExceptionStatusCodes.Contains(webException.Status))
                    {
                        return true;
                    }

                    // A protocol error means the server answered, so its HTTP status decides: 503
                    // retries, 404 does not.
                    if (webException.Status == WebExceptionStatus.ProtocolError && webException.Response is HttpWebResponse response)
                    {
                        return RetryFor(response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while inspecting is logged as a warning and treated as not retryable
                // instead of being thrown.
                Trace.TraceWarning($"Exception in http retry strategy for captured exception of type '{capturedException.GetType()}': {ex}");
            }

            return false;
        }
    }

    public virtual bool RetryFor(HttpStatusCode httpErrorStatus)
        => RetryableHttpErrorStatusCodes.Contains((int) httpErrorStatus);

    /// <summary>
    /// Returns the first match, starting with ex itself and then following InnerException links;
    /// the out value is null when nothing matches.
    /// </summary>
    private static bool TryFindException<T>(Exception? ex, out T exception) where T : Exception
    {
        if (ex is T inner)
        {
            exception = inner;
            return true;
        }

        exception = GetInnerExceptions(ex).OfType<T>().FirstOrDefault()!;

        return exception is not null;
    }

    /// <summary>
    /// Lazily yields each nested InnerException from outermost to innermost, not including ex
    /// itself.
    /// </summary>
    private static IEnumerable<Exception> GetInnerExceptions(Exception ex)
    {
        while (ex.InnerException is not null)
        {
            yield return ex.InnerException;
            ex = ex.InnerException;
        }
    }
}
