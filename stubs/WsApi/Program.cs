// Stand-in for the remote learner-management web service, for local runs and tests: it accepts only
// the customer token given with --CustomerToken and keeps sessions, tokens and users in memory.
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
var customerToken = app.Configuration["CustomerToken"];
var gate = new object();
var sessions = new HashSet<string>();
var tokens = new HashSet<string>();
var users = new List<JsonObject>();

bool Given(HttpRequest request) =>
    string.Equals(request.Headers["X-CustomerToken"].ToString(), customerToken, StringComparison.OrdinalIgnoreCase);

string Issue(HashSet<string> issued)
{
    var id = Guid.NewGuid().ToString();
    lock (gate) issued.Add(id);
    return id;
}

bool Holds(HttpRequest request, string header, HashSet<string> issued)
{
    lock (gate) return issued.Contains(request.Headers[header].ToString());
}

bool Named(JsonObject user) =>
    !string.IsNullOrEmpty((string?)user["FirstName"]) && !string.IsNullOrEmpty((string?)user["LastName"]);

int Store(JsonObject user)
{
    lock (gate)
    {
        user["ID"] = users.Count + 1;
        users.Add(user);
        return users.Count;
    }
}

app.MapPost("/api/v1/Authentication/Authenticate", (HttpRequest request) =>
    Given(request) ? Results.Json(Issue(sessions)) : Results.Unauthorized());

app.MapPost("/api/v2/Authentication", (HttpRequest request) =>
    Given(request) ? Results.Text(Issue(tokens)) : Results.Unauthorized());

app.MapGet("/api/v1/Learner/GetAllLearners/{organisationId}", (HttpRequest request, int organisationId) =>
{
    if (!Holds(request, "X-SessionID", sessions)) return Results.Unauthorized();
    lock (gate) return Results.Json(users.Where(u => (int?)u["OrganisationID"] == organisationId && (int?)u["Role"] == 1).ToList());
});

app.MapGet("/api/v1/Learner/GetLearner/{learnerId}", (HttpRequest request, int learnerId) =>
{
    if (!Holds(request, "X-SessionID", sessions)) return Results.Unauthorized();
    lock (gate) return learnerId >= 1 && learnerId <= users.Count ? Results.Json(users[learnerId - 1]) : Results.NotFound();
});

app.MapPost("/api/v1/Learner/CreateLearner/{organisationId}", (HttpRequest request, int organisationId, JsonObject learner) =>
{
    if (!Holds(request, "X-SessionID", sessions)) return Results.Unauthorized();
    if (!Named(learner)) return Results.BadRequest();
    learner["OrganisationID"] = organisationId;
    learner["Role"] = 1;
    return Results.Text(Store(learner).ToString());
});

app.MapPost("/api/v2/User", (HttpRequest request, JsonObject user) =>
{
    if (!Holds(request, "x-TokenID", tokens)) return Results.Unauthorized();
    if (!Named(user)) return Results.BadRequest();
    Store(user);
    return Results.Json(user);
});

app.Run();
