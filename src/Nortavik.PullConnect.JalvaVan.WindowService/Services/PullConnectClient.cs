/*
 * Client for the PullConnect HTTP API that fetches the poll schedule and the upload configuration
 * and reports a batch's per-context outcomes. Every request first passes through
 * SetDefaultHeaders, which awaits a token from the token service and adds the bearer, accept,
 * correlation, timestamp and version headers. Paths are relative, so they resolve against the base
 * address that the constructor copies from the settings endpoint. The GET calls map 404 to null
 * and throw on any other non-success status, while SetComplete throws on any non-success status.
 */
using System.Net.Http.Headers;
using System.Text;
using Nortavik.PullConnect.JalvaVan.WindowService.Models;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Nortavik.PullConnect.Shared.Models;
using Nortavik.Vastgoeddata.Identity.Shared.Services;
using IdentityModel.Client;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services; 

public class PullConnectClient
{
    private readonly HttpClient _httpClient;
    private readonly VastgoeddataTokenService _tokenService;

    private const string DefaultContentType = "application/json";
    private static readonly Version AppVersion = typeof(PullConnectClient).Assembly.GetName().Version;

    public PullConnectClient(HttpClient httpClient, IOptions<PullConnectSettings> settingsOptions, VastgoeddataTokenService tokenService)
    {
        if (httpClient == null) throw new ArgumentNullException(nameof(httpClient));
        if (settingsOptions == null) throw new ArgumentNullException(nameof(settingsOptions));

        _httpClient = httpClient;
        // Relative paths such as "api/v1/schedule" are combined with this address, so an endpoint
        // without a trailing slash loses its last path segment. HttpClient also refuses a
        // BaseAddress change once it has sent a request, so the injected client must still be
        // unused.
        _httpClient.BaseAddress = settingsOptions.Value.Endpoint;            

        _tokenService = tokenService;
    }

    public virtual async Task<ScheduleResponse> TryGetSchedule(string correlationId, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/schedule");
        await SetDefaultHeaders(request, correlationId);
        
        using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        
        // A 404 means nothing is available and yields null, so callers must check for null rather
        // than catch an exception.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();
        
        var contentString = await response.Content.ReadAsStringAsync(cancellationToken);

        // A body of JSON null also deserializes to null, so null does not prove the status was
        // 404.
        return JsonConvert.DeserializeObject<ScheduleResponse>(contentString);            
    }

    public virtual async Task<JalvaVanConfigurationResponse> TryGetUploadConfiguration(string correlationId, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/jalvavan/configuration");
        await SetDefaultHeaders(request, correlationId);
        
        using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            return null;

        response.EnsureSuccessStatusCode();

        var contentString = await response.Content.ReadAsStringAsync(cancellationToken);

        return JsonConvert.DeserializeObject<JalvaVanConfigurationResponse>(contentString);            
    }

    /// <summary>
    /// Sends one PUT that reports every state in the list, successful or not, for the given batch.
    /// </summary>
    public virtual async Task SetComplete(string batchId, IList<UploadState> states, string correlationId,
        CancellationToken cancellationToken)
    {
        var completeRequest = CreateJalvaVanCompleteRequest(batchId, states);
  
        using var request = new HttpRequestMessage(HttpMethod.Put, "api/v1/jalvavan/complete");
        await SetDefaultHeaders(request, correlationId);
           
        var content = JsonConvert.SerializeObject(completeRequest);
        request.Content = new StringContent(content, new UTF8Encoding(false),
            DefaultContentType);

        using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // The response body is ignored, and a non-success status raises HttpRequestException.
        response.EnsureSuccessStatusCode();
    }

    private static JalvaVanCompleteRequest CreateJalvaVanCompleteRequest(string batchId,
        IList<UploadState> uploadStates)
    {
        var result = new JalvaVanCompleteRequest
        {
            BatchId = batchId
        };
        
        // Each state lands in exactly one list: completed states carry their timestamp and drop
        // any error message, and other states carry only the error message.
        foreach (var uploadState in uploadStates)
        {
            if (uploadState.IsCompleted)
            {
                var successState = new JalvaVanSuccessState()
                {
                    Context = uploadState.Context,
                    SynchronizationTimestamp = uploadState.SynchronizationTimestamp
                }; 
                result.Succeeded.Add(successState);
            }
            else
            {
                var failedState = new JalvaVanFailedState()
                {
                    Context = uploadState.Context,
                    ErrorMessage = uploadState.ErrorMessage
                }; 
                result.Failed.Add(failedState);
            }
        }

        return result;
    }

    /// <summary>
    /// Must run before the request is sent, because it adds the auth and tracing headers that every
    /// call relies on.
    /// </summary>
    private async Task SetDefaultHeaders(HttpRequestMessage request, string correlationId)
    {
        // A token is awaited for every request, so any reuse of tokens is left to the token
        // service.
        var identityServerToken = await _tokenService.GetIdentityServerToken();
        
        request.SetBearerToken(identityServerToken.AccessToken);
        request.Headers.Accept.ParseAdd(DefaultContentType);
        request.Headers.Add("X-Correlation-ID", correlationId);
        // Local time with its offset, in the round-trip "O" format.
        request.Headers.Add("X-Client-Timestamp", DateTimeOffset.Now.ToString("O"));
        request.Headers.Add("X-Client-Version", AppVersion.ToString());
    }

}
