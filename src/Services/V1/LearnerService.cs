/*
 * Calls the v1 learner endpoints to fetch one learner, list an organisation's learners or create a
 * learner, each authorised by a session Guid. Each method rejects an empty session and resets the
 * client's default headers to carry only X-SessionID. It then calls the endpoint and turns the
 * JSON body into User objects or an integer id. A non-success status becomes an
 * UnauthorizedAccessException. The HttpClient is shared, so headers set by one call remain on it
 * for later requests.
 */
using CreateLearnerExample.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CreateLearnerExample.Services.V1
{
    public class LearnerService
    {
        private static readonly string baseApiUrl = Program.HOST;

        HttpClient _client;
        public LearnerService(HttpClient client)
        {
            _client = client;
        }

        public async Task<User> GetLearner(Guid sessionId, int learnerId)
        {
            // Guid.Empty is the only session value refused, and the message text is passed as the
            // parameter-name argument.
            if (sessionId == Guid.Empty)
            {
                throw new ArgumentNullException("sessionId Cannot be null");
            }

            // Without the clear, Add would append a second X-SessionID value to the client's
            // defaults on each later call.
            _client.DefaultRequestHeaders.Clear();
            _client.DefaultRequestHeaders.Add("X-SessionID", sessionId.ToString());

            var response = await _client.GetAsync($"{baseApiUrl}/api/v1/Learner/GetLearner/{learnerId}");

            if (response.IsSuccessStatusCode == true)
            {
                var responseMessage = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<User>(responseMessage);
            }

            throw new UnauthorizedAccessException("Unable to retrieve learners");
        }

        public async Task<List<User>> GetLearners(Guid sessionId, int organisationId)
        {
            if (sessionId == Guid.Empty)
            {
                throw new ArgumentNullException("sessionId Cannot be null");
            }

            _client.DefaultRequestHeaders.Clear();
            _client.DefaultRequestHeaders.Add("X-SessionID", sessionId.ToString());

            var response = await _client.GetAsync($"{baseApiUrl}/api/v1/Learner/GetAllLearners/{organisationId}");

            if (response.IsSuccessStatusCode == true)
            {
                var responseMessage = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<User>>(responseMessage);
            }

            throw new UnauthorizedAccessException("Unable to retrieve learners");
        }

        public async Task<int> CreateLearner(Guid sessionId, User learner)
        {
            if (sessionId == Guid.Empty)
            {
                throw new ArgumentNullException("sessionId Cannot be null");
            }

            _client.DefaultRequestHeaders.Clear();
            _client.DefaultRequestHeaders.Add("X-SessionID", sessionId.ToString());


            // The whole learner is sent as the body, and its OrganisationID is also placed in the
            // URL path.
            var learnerJsonValue = JsonConvert.SerializeObject(learner);

            var response = _client.PostAsync($"{baseApiUrl}/api/v1/Learner/CreateLearner/{learner.OrganisationID}", new StringContent(learnerJsonValue, Encoding.UTF8, "application/json")).Result;

            var responseMessage = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode == true)
            {
                // A body such as 42 yields 42, but a body that is not a plain integer leaves
                // newUserId at 0, and 0 is returned.
                int.TryParse(responseMessage, out int newUserId);
                return newUserId;
            }

            // The status name, such as BadRequest, goes into the message, but the exception type
            // is the same one used for the other failures.
            throw new UnauthorizedAccessException($"Unable to create a learner - StatusCode ({response.StatusCode})");
        }
    }
}
