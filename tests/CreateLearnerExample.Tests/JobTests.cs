using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CreateLearnerExample.Models;
using CreateLearnerExample.Models.Enums;
using CreateLearnerExample.Services.V1;
using CreateLearnerExample.Services.V2;
using Xunit;

namespace CreateLearnerExample.Tests
{
    /// <summary>
    /// One collection, so the tests that share Program's client and Console never run in parallel.
    /// Each test joins the services as Program does, on one HttpClient of its own.
    /// </summary>
    [Collection("WsApi")]
    public class JobTests
    {
        private readonly WsApiFixture _wsApi;
        private readonly HttpClient _client = new HttpClient();

        public JobTests(WsApiFixture wsApi)
        {
            _wsApi = wsApi;
        }

        // V1Endpoints and V2Endpoints are async void, so their result is polled for a bounded time.
        private static async Task Until(Func<Task<bool>> done)
        {
            // Polls every 50 ms; after 20 seconds the next false result fails the test through
            // Assert.True instead of looping on.
            var waited = Stopwatch.StartNew();
            while (!await done())
            {
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                await Task.Delay(50);
            }
        }

        [Fact]
        public async Task V2EndpointsCreatesTheSampleUser()
        {
            Program.V2Endpoints(_wsApi.CustomerToken);

            var sessionId = await new AuthenticationService(_client).Authenticate(_wsApi.CustomerToken);
            var learnerService = new LearnerService(_client);
            await Until(async () => (await learnerService.GetLearners(sessionId, 0))
                .Any(u => u.FirstName == "firstname" && u.LastName == "lastname" && (string)u.Email == "test@mail.example"));
        }

        [Fact]
        public async Task V1EndpointsPrintsTheCountAndTheNewLearner()
        {
            var output = new StringWriter();
            // V1Endpoints keeps running after it returns, so it may write from another thread
            // while the test reads.
            Console.SetOut(TextWriter.Synchronized(output));

            Program.V1Endpoints(_wsApi.CustomerToken);

            await Until(() => Task.FromResult(output.ToString().Contains("New LearnerID - ")));
            // Anchored at both ends, so nothing else may reach Console; the ID must be positive
            // with no leading zero.
            Assert.Matches(@"^Number of learners retrieved: \d+\r?\nNew LearnerID - [1-9]\d*\r?\n$", output.ToString());
        }

        [Fact]
        public async Task AuthenticateGivesASessionAndRefusesAWrongToken()
        {
            var authService = new AuthenticationService(_client);

            Assert.NotEqual(Guid.Empty, await authService.Authenticate(_wsApi.CustomerToken));
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => authService.Authenticate(Guid.NewGuid()));
        }

        [Fact]
        public async Task LearnerServiceCreatesListsAndGetsLearners()
        {
            var sessionId = await new AuthenticationService(_client).Authenticate(_wsApi.CustomerToken);
            var learnerService = new LearnerService(_client);

            var first = await learnerService.CreateLearner(sessionId, new User { FirstName = "Ada", LastName = "One", OrganisationID = 7 });
            var second = await learnerService.CreateLearner(sessionId, new User { FirstName = "Bea", LastName = "Two", OrganisationID = 7 });

            // The comparison is exact, so it holds only while no other stored user has
            // organisation 7 and role 1; learners come back in creation order.
            Assert.Equal(new[] { first, second }, (await learnerService.GetLearners(sessionId, 7)).Select(u => u.ID));
            var learner = await learnerService.GetLearner(sessionId, second);
            Assert.Equal(("Bea", "Two", AccountRoles.Learner), (learner.FirstName, learner.LastName, learner.Role));

            var error = await Assert.ThrowsAsync<UnauthorizedAccessException>(
                () => learnerService.CreateLearner(sessionId, new User { FirstName = "Cy", OrganisationID = 7 }));
            Assert.Equal("Unable to create a learner - StatusCode (BadRequest)", error.Message);

            // A request would fail with UnauthorizedAccessException; this one is refused before it is sent.
            await Assert.ThrowsAsync<ArgumentNullException>(() => learnerService.GetLearners(Guid.Empty, 7));
        }

        [Fact]
        public async Task V2SignInCreatesAUserAndRefusesAWrongToken()
        {
            // Called without await; a refused token throws synchronously.
            var authToken = new AuthenticationServiceV2(_client).Authenticate(_wsApi.CustomerToken);
            var user = await new UserServiceV2(_client).CreateUser(authToken, new User
            {
                FirstName = "Dee",
                LastName = "Four",
                OrganisationID = 8,
                Role = AccountRoles.Assessor
            });

            Assert.True(user.ID > 0);
            Assert.Equal(("Dee", 8, AccountRoles.Assessor), (user.FirstName, user.OrganisationID, user.Role));

            // Xunit's Throws and ThrowsAsync match only the exact type Exception, not subclasses.
            var refused = await Assert.ThrowsAsync<Exception>(
                () => new UserServiceV2(_client).CreateUser(authToken, new User { FirstName = "Eve", OrganisationID = 8 }));
            Assert.Equal("Unable to create a user - BadRequest", refused.Message);

            var error = Assert.Throws<Exception>(() => new AuthenticationServiceV2(_client).Authenticate(Guid.NewGuid()));
            Assert.Equal("Unable to authenticate - Unauthorized", error.Message);
        }
    }
}
