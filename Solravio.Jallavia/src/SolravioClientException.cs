/*
 * Carries camera API failures as a coded exception under CodedMessage.SolravioError. The response
 * constructor turns a reply into text through GetBodyError. Its own snake_case options are enough,
 * since ErrorBody holds only strings.
 */
using System.Net.Http;
using System.Text.Json;
using Jallavia.Breeze.Api.ErrorHandling;
using Solravio.Jallavia.Json;
using Solravio.Jallavia.Models;

namespace Solravio.Jallavia
{
    public class SolravioClientException : CodedException
    {
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNamingPolicy = new JsonSnakeCaseNamingPolicy(),
            PropertyNameCaseInsensitive = true
        };

        public SolravioClientException(string message) : base(CodedMessage.SolravioError, message)
        {
        }

        public SolravioClientException(HttpResponseMessage response) : this(GetBodyError(response))
        {
        }

        /// <summary>
        /// Builds text such as "StatusCode: BadRequest (400) - Message: busy" from
        /// {"message":{"message":"busy"}}. A null body gives "No content". Non-JSON or a missing
        /// inner message throws here and leaves the status-only text.
        /// </summary>
        private static string GetBodyError(HttpResponseMessage response)
        {
            try
            {
                var responseBody = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var errBody = JsonSerializer.Deserialize<ErrorBody>(responseBody, JsonOptions);
                return $"StatusCode: {response.StatusCode} ({(int)response.StatusCode}) - " +
                       $"Message: {errBody?.Message.Message ?? "No content"}";
            }
            catch
            {
               return $"StatusCode: {response.StatusCode} ({(int)response.StatusCode})";
            }
        }
    }
}
