/*
 * Posts JSON payloads to two endpoints under one base URL and reports every outcome as an
 * EcuIdentity rather than an exception, unless the caller's token is cancelled during a request.
 * RunAsync and LookupAsync build the payload and pass it to PostWithRetryAsync. PostWithRetryAsync
 * repeats PostJsonAsync while the result carries one of the two Result values that PostJsonAsync
 * itself assigns to exceptions and timeouts.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class ApiClient : IDisposable
{
    /// <summary>
    /// Three pauses allow at most four attempts, with 3 + 8 + 18 = 29 seconds of waiting between
    /// them.
    /// </summary>
    private static readonly int[] RetryDelaysSeconds = { 3, 8, 18 };

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
    };

    private readonly HttpClient httpClient;
    /// <summary>
    /// Set only when the constructor created the client, so Dispose leaves a caller's client for
    /// the caller to dispose.
    /// </summary>
    private readonly bool ownsHttpClient;
    private readonly string baseUrl;
    private readonly string runEndpoint;
    private readonly string lookupEndpoint;

    public ApiClient(string baseUrl, string apiKey, HttpClient httpClient = null)
    {
        this.httpClient = httpClient ?? new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        ownsHttpClient = httpClient == null;
        // Removing the header before adding it keeps a single value when one HttpClient is shared
        // by several instances.
        this.httpClient.DefaultRequestHeaders.Remove(StringLookup.GetString(-766295640));
        this.httpClient.DefaultRequestHeaders.Add(StringLookup.GetString(-766295640), apiKey);
        this.baseUrl = baseUrl.TrimEnd('/');
        runEndpoint = this.baseUrl + StringLookup.GetString(-766295624);
        lookupEndpoint = this.baseUrl + StringLookup.GetString(-766295488);
    }

    public Task<EcuIdentity> RunAsync(
        string serialNumber,
        string hardwareId,
        string testerId,
        string firmwareVersion,
        IEnumerable<string> pcbs,
        CancellationToken cancellationToken)
    {
        DeviceInfo device = new DeviceInfo
        {
            SerialNumber = serialNumber,
            HardwareId = hardwareId,
            TesterId = testerId,
            FirmwareVersion = firmwareVersion,
            Pcbs = pcbs != null ? new List<string>(pcbs) : null,
        };
        return PostWithRetryAsync(runEndpoint, device, cancellationToken);
    }

    public Task<EcuIdentity> LookupAsync(string machineName, CancellationToken cancellationToken)
    {
        MachineInfo machine = new MachineInfo
        {
            MachineName = string.IsNullOrWhiteSpace(machineName) ? null : machineName.Trim(),
        };
        return PostWithRetryAsync(lookupEndpoint, machine, cancellationToken);
    }

    private async Task<EcuIdentity> PostWithRetryAsync(
        string endpoint,
        object payload,
        CancellationToken cancellationToken)
    {
        EcuIdentity result = null;
        for (int attempt = 0; attempt <= RetryDelaysSeconds.Length; attempt++)
        {
            result = await PostJsonAsync(endpoint, payload, cancellationToken).ConfigureAwait(false);
            // Any other Result is final and is returned at once, including the fallback for an
            // unreadable body.
            if (result.Result != StringLookup.GetString(-766118833) && result.Result != StringLookup.GetString(-766118787))
            {
                return result;
            }

            if (attempt >= RetryDelaysSeconds.Length)
            {
                break;
            }

            try
            {
                // Cancellation during a pause ends retrying and returns the latest failed result
                // instead of throwing.
                await Task.Delay(TimeSpan.FromSeconds(RetryDelaysSeconds[attempt]), cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return result;
            }
        }

        return result;
    }

    private async Task<EcuIdentity> PostJsonAsync(
        string endpoint,
        object payload,
        CancellationToken cancellationToken)
    {
        try
        {
            // The payload is serialized by its runtime type, so the DeviceInfo or MachineInfo
            // properties are written.
            string json = JsonSerializer.Serialize(payload, payload.GetType(), JsonOptions);
            using StringContent content = new StringContent(json, Encoding.UTF8, StringLookup.GetString(-766295592));
            using HttpResponseMessage response = await httpClient.PostAsync(endpoint, content, cancellationToken).ConfigureAwait(false);
            // The body is read whatever the status code, so an error response that carries an
            // EcuIdentity is returned as one.
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            EcuIdentity identity = null;
            // An empty or malformed body leaves identity null instead of throwing, which selects
            // the fallback below.
            try
            {
                if (!string.IsNullOrWhiteSpace(body))
                {
                    identity = JsonSerializer.Deserialize<EcuIdentity>(body, JsonOptions);
                }
            }
            catch
            {
            }

            if (identity == null)
            {
                // The message places the numeric status, for example 502, between two fixed
                // strings.
                EcuIdentity fallback = new EcuIdentity { Result = StringLookup.GetString(-766296053) };
                fallback.Message = string.Concat(StringLookup.GetString(-766295569), ((int)response.StatusCode).ToString(), StringLookup.GetString(-766295557));
                fallback.SetStatusCode((int)response.StatusCode);
                return fallback;
            }

            identity.SetStatusCode((int)response.StatusCode);
            return identity;
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            return new EcuIdentity { Result = StringLookup.GetString(-766118787), Message = StringLookup.GetString(-766295680) };
        }
        catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
        {
            return new EcuIdentity { Result = StringLookup.GetString(-766118833), Message = ex.Message };
        }
    }

    public void Dispose()
    {
        if (ownsHttpClient)
        {
            httpClient.Dispose();
        }
    }
}
