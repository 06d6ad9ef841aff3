/*
 * Creates a user through the v2 endpoint. It sends an auth token in an x-TokenID header and the
 * user as a JSON body, then returns the server's JSON reply mapped to a User.
 */
using CreateLearnerExample.Models;
using System.Net.Http;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace CreateLearnerExample.Services.V2
{
  public class UserServiceV2
  {
    private HttpClient _client;
    public UserServiceV2(HttpClient client)
    {
      _client = client;

    }

    public async Task<User> CreateUser(string authToken, User user)
    {
      // Clearing first leaves only this token among the shared client's default headers.
      _client.DefaultRequestHeaders.Clear();
      _client.DefaultRequestHeaders.Add("x-TokenID", authToken);
      // The response is disposed once its body has been read and, on success, mapped back to a User.
      using (var response = _client.PostAsync($"{Program.HOST}/api/v2/User", new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json")).Result)
      {
        var responseMessage = await response.Content.ReadAsStringAsync();
        if (response.IsSuccessStatusCode == true)
          return JsonConvert.DeserializeObject<User>(responseMessage);

        // A non-success status throws a plain Exception that names the status.
        throw new Exception($"Unable to create a user - {response.StatusCode}");
      }
    }
  }
}
