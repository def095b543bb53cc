/*
 * Sends an SMS request as one signed, pipe-delimited text body over HTTP POST and turns the
 * plain-text reply into an SmsResult. SendAsync builds the body through BuildPayload, which
 * sanitizes each request field, adds a timestamp and a random nonce, and appends an HMAC-SHA256
 * signature made by Sign with the key from BuildKey. ParseResponse sorts the trimmed reply by its
 * prefix into a success, a service error with code and message, or an unrecognized reply.
 * Exceptions raised inside the send are returned as failed results rather than thrown. Every
 * instance shares one HttpClient.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

internal sealed class SmsSender : IDisposable
{
    /// <summary>
    /// Static, so every SmsSender reuses one client and its connections; Dispose leaves it
    /// untouched.
    /// </summary>
    private static readonly HttpClient Client = new HttpClient();

    // Signing key placeholder, split in four parts.
    private static readonly byte[] KeyPart1 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    private static readonly byte[] KeyPart2 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    private static readonly byte[] KeyPart3 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    private static readonly byte[] KeyPart4 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    /// <summary>
    /// The body is parsed whatever the HTTP status code, so success or failure is judged only from
    /// the body text.
    /// </summary>
    internal async Task<SmsResult> SendAsync(SmsRequest request)
    {
        try
        {
            string payload = BuildPayload(request);

            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, StringLookup.GetString(-766119034));
            message.Content = new StringContent(payload, Encoding.UTF8, StringLookup.GetString(-766118978));

            HttpResponseMessage response = await Client.SendAsync(message);
            string body = await response.Content.ReadAsStringAsync();

            return ParseResponse(body);
        }
        catch (HttpRequestException ex)
        {
            SmsResult result = new SmsResult();
            result.SetSuccess(false);
            result.SetErrorCode(StringLookup.GetString(-766118833));
            result.SetErrorMessage(string.Concat(StringLookup.GetString(-766118829), ex.Message));
            return result;
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports timeouts as TaskCanceledException, so this branch covers timeouts
            // as well as explicit cancellation.
            SmsResult result = new SmsResult();
            result.SetSuccess(false);
            result.SetErrorCode(StringLookup.GetString(-766118787));
            result.SetErrorMessage(StringLookup.GetString(-766118901));
            return result;
        }
        catch (Exception ex)
        {
            // Catches everything else, including failures inside BuildPayload or ParseResponse,
            // such as those from a null request.
            SmsResult result = new SmsResult();
            result.SetSuccess(false);
            result.SetErrorCode(StringLookup.GetString(-766118880));
            result.SetErrorMessage(ex.Message);
            return result;
        }
    }

    private string BuildPayload(SmsRequest request)
    {
        // Unix seconds and the nonce make each payload differ even for identical requests, so
        // repeated sends carry different signatures.
        long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string nonce = CreateNonce(8);

        StringBuilder sb = new StringBuilder(256);
        // Fields are joined by '|' in a fixed order: format number 1, timestamp, nonce, sender,
        // recipient, message, API key, device id, region, template id, so the receiver must read
        // them by position.
        sb.Append(1);
        sb.Append('|');
        sb.Append(timestamp);
        sb.Append('|');
        sb.Append(nonce);
        sb.Append('|');
        sb.Append(Sanitize(request.GetSender()));
        sb.Append('|');
        sb.Append(Sanitize(request.GetRecipient()));
        sb.Append('|');
        sb.Append(Sanitize(request.GetMessage()));
        sb.Append('|');
        sb.Append(Sanitize(request.GetApiKey()));
        sb.Append('|');
        sb.Append(Sanitize(request.GetDeviceId()));
        sb.Append('|');
        sb.Append(Sanitize(request.GetRegion()));
        sb.Append('|');
        sb.Append(Sanitize(request.GetTemplateId()));

        // The raw callback is tested, so a callback that sanitizes to empty still adds a separator
        // and an empty trailing field.
        if (!string.IsNullOrEmpty(request.GetCallback()))
        {
            sb.Append('|');
            sb.Append(Sanitize(request.GetCallback()));
        }

        string payload = sb.ToString();
        string signature = Sign(payload);
        // The signature covers only the joined fields; Sanitize strips this same looked-up
        // separator from every field, so no field can contain it.
        return payload + StringLookup.GetString(-766118860) + signature;
    }

    private static string Sanitize(string value)
    {
        // Null and empty both become empty strings, so a missing field still keeps its position.
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        return value
            .Replace(StringLookup.GetString(-766118860), string.Empty)
            .Replace(StringLookup.GetString(-766035404), string.Empty)
            .Replace(StringLookup.GetString(-766035259), string.Empty);
    }

    private static string CreateNonce(int length)
    {
        byte[] bytes = new byte[length];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        // BitConverter.ToString writes each byte as two uppercase hex digits with hyphens between
        // them; a looked-up string is then removed and the result lowercased.
        return BitConverter.ToString(bytes).Replace(StringLookup.GetString(-765988582), string.Empty).ToLowerInvariant();
    }

    private string Sign(string payload)
    {
        byte[] key = BuildKey();
        byte[] data = Encoding.UTF8.GetBytes(payload);

        using (HMACSHA256 hmac = new HMACSHA256(key))
        {
            byte[] hash = hmac.ComputeHash(data);
            // HMAC-SHA256 yields 32 bytes; only the first 16 are kept, and Base64 of 16 bytes is
            // 24 characters ending in two padding characters.
            byte[] truncated = new byte[16];
            Array.Copy(hash, truncated, 16);
            return Convert.ToBase64String(truncated);
        }
    }

    private static byte[] BuildKey()
    {
        // Copies the four 8-byte parts to offsets 0, 8, 16 and 24 of a new 32-byte array on each
        // call.
        byte[] key = new byte[32];
        Buffer.BlockCopy(KeyPart1, 0, key, 0, 8);
        Buffer.BlockCopy(KeyPart2, 0, key, 8, 8);
        Buffer.BlockCopy(KeyPart3, 0, key, 16, 8);
        Buffer.BlockCopy(KeyPart4, 0, key, 24, 8);
        return key;
    }

    private static SmsResult ParseResponse(string response)
    {
        // An empty or whitespace-only body gets its own failure code before any prefix test.
        if (string.IsNullOrWhiteSpace(response))
        {
            SmsResult empty = new SmsResult();
            empty.SetSuccess(false);
            empty.SetErrorCode(StringLookup.GetString(-766118708));
            empty.SetErrorMessage(StringLookup.GetString(-766118703));
            return empty;
        }

        response = response.Trim();

        if (response.StartsWith(StringLookup.GetString(-766118666), StringComparison.OrdinalIgnoreCase))
        {
            SmsResult ok = new SmsResult();
            ok.SetSuccess(true);
            // Drops the first three characters and trims; what remains is the status.
            ok.SetStatus(response.Substring(3).Trim());
            return ok;
        }

        if (response.StartsWith(StringLookup.GetString(-766118784), StringComparison.OrdinalIgnoreCase))
        {
            string rest = response.Substring(4);
            // Splits the text after the first four characters at its first colon: for rest
            // "E12:Bad number" the code is "E12" and the message "Bad number"; with no colon, or
            // one at index 0, all of rest is the code and a looked-up message is used.
            int colon = rest.IndexOf(':');
            SmsResult error = new SmsResult();
            error.SetSuccess(false);
            error.SetErrorCode(colon > 0 ? rest.Substring(0, colon) : rest);
            error.SetErrorMessage(colon > 0 ? rest.Substring(colon + 1) : StringLookup.GetString(-766009605));
            return error;
        }

        SmsResult unknown = new SmsResult();
        unknown.SetSuccess(false);
        unknown.SetErrorCode(StringLookup.GetString(-766118757));
        // Any other reply fails with at most its first 50 characters appended, so long bodies are
        // cut short.
        unknown.SetErrorMessage(StringLookup.GetString(-766118750) + response.Substring(0, Math.Min(50, response.Length)));
        return unknown;
    }

    /// <summary>
    /// Nothing to release, because the HttpClient is static and shared.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Holds the request fields without validating them; BuildPayload sanitizes each one as it uses
    /// it.
    /// </summary>
    internal sealed class SmsRequest
    {
        private string sender;
        private string recipient;
        private string message;
        private string apiKey;
        private string callback;
        private string deviceId;
        private string region;
        private string templateId;

        public string GetSender()
        {
            return sender;
        }

        public void SetSender(string value)
        {
            sender = value;
        }

        public string GetRecipient()
        {
            return recipient;
        }

        public void SetRecipient(string value)
        {
            recipient = value;
        }

        public string GetMessage()
        {
            return message;
        }

        public void SetMessage(string value)
        {
            message = value;
        }

        public string GetApiKey()
        {
            return apiKey;
        }

        public void SetApiKey(string value)
        {
            apiKey = value;
        }

        public string GetCallback()
        {
            return callback;
        }

        public void SetCallback(string value)
        {
            callback = value;
        }

        public string GetDeviceId()
        {
            return deviceId;
        }

        public void SetDeviceId(string value)
        {
            deviceId = value;
        }

        public string GetRegion()
        {
            return region;
        }

        public void SetRegion(string value)
        {
            region = value;
        }

        public string GetTemplateId()
        {
            return templateId;
        }

        public void SetTemplateId(string value)
        {
            templateId = value;
        }
    }

    /// <summary>
    /// A success result sets only the status, and a failure sets only the error code and message,
    /// so the fields that were not set stay null.
    /// </summary>
    internal sealed class SmsResult
    {
        private bool success;
        private string status;
        private string errorCode;
        private string errorMessage;

        public bool GetSuccess()
        {
            return success;
        }

        public void SetSuccess(bool value)
        {
            success = value;
        }

        public string GetStatus()
        {
            return status;
        }

        public void SetStatus(string value)
        {
            status = value;
        }

        public string GetErrorCode()
        {
            return errorCode;
        }

        public void SetErrorCode(string value)
        {
            errorCode = value;
        }

        public string GetErrorMessage()
        {
            return errorMessage;
        }

        public void SetErrorMessage(string value)
        {
            errorMessage = value;
        }
    }
}
