/*
 * Builds Polly retry policies for HTTP calls with jittered exponential backoff. Only exceptions
 * accepted by the strategy's RetryFor predicate trigger a retry. Returned responses are never
 * inspected, so a non-success status alone is not retried.
 */
using System.Net.Http.Json;

using Polly;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services; 

public class RetryPolicyFactory
{
    public TimeSpan MinimumInterval { get; } = TimeSpan.FromSeconds(5);
    public TimeSpan MaximumInterval { get; } = TimeSpan.FromSeconds(120);
    public TimeSpan DeltaBackOff { get; } = TimeSpan.FromSeconds(15);

    private readonly HttpRetryStrategy _retryStrategy = new HttpRetryStrategy();

    private static readonly Random Randomizer = Random.Shared;
    
    public IAsyncPolicy<HttpResponseMessage> CreateRetryAsync(int retryCount)
    {
        return Policy<HttpResponseMessage>
            .Handle<Exception>(_retryStrategy.RetryFor)
            .WaitAndRetryAsync(retryCount, GetExponentialBackoffDuration);
    }

    internal TimeSpan GetExponentialBackoffDuration(int retryAttempt)
    {
        if (retryAttempt <= 0)
            throw new ArgumentOutOfRangeException(nameof(retryAttempt));
            
        // The delay is 5000 + (2^(n-1) − 1) × random[12000, 18000) ms. For example, attempt 1
        // waits 5000 ms, and attempt 3 waits 5000 + 3 × [12000, 18000) = 41000 to 59000 ms.
        var milliseconds = MinimumInterval.TotalMilliseconds + (Math.Pow(2, retryAttempt - 1) - 1) * Randomizer.Next(
            (int)(DeltaBackOff.TotalMilliseconds * 0.8),
            (int)(DeltaBackOff.TotalMilliseconds * 1.2));

        // Attempt 5 would need at least 185000 ms, so from there on the delay is capped at 120000
        // ms.
        milliseconds = Math.Min(milliseconds, MaximumInterval.TotalMilliseconds);

        return TimeSpan.FromMilliseconds(milliseconds);
    }

}
