/*
 * Exchanges a customer token for a session Guid by posting to the v1 authentication endpoint with
 * the token in a header, then parsing the response body as a Guid.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CreateLearnerExample.Models;

namespace CreateLearnerExample.Services.V1
{
    public class AuthenticationService
    {
        private static readonly string baseApiUrl = Program.HOST;

        private HttpClient _client;

        public AuthenticationService(HttpClient client)
        {
            _client = client;
        }

        public async Task<Guid> Authenticate(Guid customerToken)
        {
            // Headers belong to the shared client, so clearing first drops any token or session
            // header an earlier call left behind.
            _client.DefaultRequestHeaders.Clear();
            _client.DefaultRequestHeaders.Add("X-CustomerToken", customerToken.ToString());
            _client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

            var response = await _client.PostAsync(string.Format("{0}/api/v1/Authentication/Authenticate", baseApiUrl), null);

            if (response.IsSuccessStatusCode)
            {
                string responseMessage = await response.Content.ReadAsStringAsync();
                responseMessage = responseMessage.Replace("\"", ""); //remove the quote from the Guid
                Guid sessionId;
                if (Guid.TryParse(responseMessage, out sessionId))
                {
                    return sessionId;
                }
            }

            // Both a non-success status and a body that is not a Guid end here, so callers cannot
            // tell them apart.
            throw new UnauthorizedAccessException("Invalid customer token");
        }
    }
}
