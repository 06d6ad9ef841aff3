using System;
using System.Net.Http;
using Newtonsoft.Json;
using CreateLearnerExample.Services.V1;
using CreateLearnerExample.Services.V2;
using CreateLearnerExample.Models;
using CreateLearnerExample.Models.Enums;

namespace CreateLearnerExample
{
    public class Program
    {
        /// <summary>
        /// Beta and live hosts are both kept here; HOST holds the one the services call: the
        /// WSAPI_HOST environment variable when it is set, else the beta address.
        /// </summary>
        private const string BETAHOST = "https://wsapibeta.portal.example";
        public const string LIVEHOST = "https://wsapi.portal.example";
        public static readonly string HOST = Environment.GetEnvironmentVariable("WSAPI_HOST") ?? BETAHOST;
        private const string APITOKEN = "00000000-0000-0000-0000-000000000000";
        private const int ORGANISATIONID = 0;

        private static HttpClient client = new HttpClient();

        public static void Main(string[] args)
        {

            // The token must parse as a Guid before any request is made; a bad value stops the
            // program here with an exception.
            if (!Guid.TryParse(APITOKEN, out Guid customerToken))
            {
                throw new ArgumentException("Invalid APITOKEN! Please check the value and amend as required");
            }

            V2Endpoints(customerToken);

            // V2Endpoints is async void and returns at its first await, so this key wait is what
            // keeps the process alive until the request finishes.
            System.Console.ReadKey();

            // The shared client is disposed only after the key press, so pressing a key before the
            // request completes can cut it off.
            client.Dispose();
        }

        /// <summary>
        /// Not called from Main; kept to show the session-based sign-in.
        /// </summary>
        public static async void V1Endpoints(Guid customerToken)
        {
            //1. Authenticate to retrieve a Session ID to be used on all requests.
            var authService = new AuthenticationService(client);
            var sessionId = await authService.Authenticate(customerToken);

            //2. Get Learners
            var learnerService = new LearnerService(client);
            var learners = await learnerService.GetLearners(sessionId, ORGANISATIONID);
            Console.WriteLine("Number of learners retrieved: " + learners.Count.ToString());

            //3. Create a learner
            var learnerData = new User
            {
                //Provide required fields to create a learner
                FirstName = "Learner",
                LastName = "Test",
                OrganisationID = ORGANISATIONID
            };

            // The learner is created with the same ORGANISATIONID that the learners were listed
            // for.
            var newLearnerId = await learnerService.CreateLearner(sessionId, learnerData);
            Console.WriteLine("New LearnerID - " + newLearnerId.ToString());
        }

        public static async void V2Endpoints(Guid customerToken)
        {
            //1. Authenticate to retrieve an Authentication Token to be used on all requests.
            var authServiceV2 = new AuthenticationServiceV2(client);
            // Authenticate here is called without await, so it is the one step that runs
            // synchronously.
            string authToken = authServiceV2.Authenticate(customerToken);

            var userServiceV2 = new UserServiceV2(client);
            await userServiceV2.CreateUser(authToken, new User
            {
                OrganisationID = ORGANISATIONID,
                PlacementID = 1,
                DefaultAssessorID = 2,
                ClassroomID = 1,
                Email = "test@mail.example",
                FirstName = "firstname",
                LastName = "lastname",
                Role = AccountRoles.Learner
            });
        }
    }
}
