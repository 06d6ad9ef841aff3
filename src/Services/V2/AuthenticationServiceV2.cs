/*
 * Authenticates against the v2 endpoint by posting the customer token in a header and blocking on
 * the result, then returns the raw response body as the token string.
 */
using CreateLearnerExample.Models;
using System.Net.Http;
using System;
using System.Net.Http.Headers;

namespace CreateLearnerExample.Services.V2
{
  public class AuthenticationServiceV2
  {
    private readonly HttpClient _client;
  
    public AuthenticationServiceV2(HttpClient httpClient)
    {
      _client = httpClient;
    }

    public string Authenticate(Guid customerToken)
    {
      _client.DefaultRequestHeaders.Add("X-CustomerToken", customerToken.ToString());

      var response = _client.PostAsync($"{Program.HOST}/api/v2/Authentication", null).Result;
      var result = response.Content.ReadAsStringAsync().Result;
      if (response.IsSuccessStatusCode == true)
        return result;

      // Any non-success status throws, with the status name in the message.
      throw new Exception($"Unable to authenticate - {response.StatusCode}");
    }
  }
}
