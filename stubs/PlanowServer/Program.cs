// Stand-in for the Planow scheduling server (REST API v3), which cannot be had here. It serves the
// endpoints PlanowClient calls, with in-memory state seeded from planow.json beside this program.
// Start: dotnet PlanowServer.dll <port>    (listens on 127.0.0.1 only)
using System.Text.Json;

var seed = JsonSerializer.Deserialize<Seed>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "planow.json")), new JsonSerializerOptions(JsonSerializerDefaults.Web));
var tokens = new BearerTokens<User>();
var locks = new List<EditLock>();
var batches = new Dictionary<int, Batch>();
var nextId = 1;

var app = WebApplication.CreateBuilder().Build();

Project ProjectOf(string id) => seed.Projects.FirstOrDefault(p => p.Id.ToString() == id);

ProjectVersion VersionOf(string projectId, string versionId) =>
    ProjectOf(projectId)?.Versions.FirstOrDefault(v => v.Id.ToString() == versionId);

async Task<Dictionary<string, string>> Body(HttpContext ctx) =>
    await ctx.Request.ReadFromJsonAsync<Dictionary<string, string>>();

tokens.RequireOn(app, "/api/v3/authenticate");

app.MapPost("/api/v3/authenticate", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    var user = seed.Users.FirstOrDefault(u => u.UserId == body["userId"] && u.Password == body["password"]);
    if (user == null)
    {
        return Results.Json(new { message = "Invalid user id or password" }, statusCode: 401);
    }
    if (!user.Licensed)
    {
        return Results.Json(new { message = "No license assigned to this user" }, statusCode: 403);
    }
    return Results.Json(new { id = user.UserId, token = tokens.Issue(user) });
});

app.MapGet("/api/v3/displaysets", () => seed.DisplaySets);

app.MapGet("/api/v3/user-displayset", (HttpContext ctx) =>
    seed.DisplaySets.First(d => d.DisplaySetSeq == tokens.UserOf(ctx).DisplaySetSeq));

app.MapGet("/api/v3/projects", (string sortKey, int displaySetId) =>
    seed.Projects.Where(p => p.DisplaySets.Contains(displaySetId))
        .OrderBy(p => sortKey == "projectName" ? p.ProjectName : p.Id.ToString("D9"), StringComparer.Ordinal)
        .Select(p => new { id = p.Id, projectName = p.ProjectName }));

app.MapGet("/api/v3/versions", (string projectId) =>
    ProjectOf(projectId) is { } project
        ? Results.Json(project.Versions.Select(v => new { id = v.Id, name = v.Name, summary = v.Summary, viewable = v.Viewable, editable = v.Editable }))
        : Results.NotFound());

app.MapGet("/api/v3/plansets", (string projectId, string versionId) =>
    VersionOf(projectId, versionId) is { } version ? Results.Json(version.PlanSets) : Results.NotFound());

app.MapPost("/api/v3/kzd", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    var version = VersionOf(body["projectId"], body["versionId"]);
    return version == null ? Results.NotFound() : Results.Bytes(version.Content, "application/octet-stream");
});

app.MapPost("/api/v3/exclusive-edit", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    var user = tokens.UserOf(ctx);
    var version = VersionOf(body["projectId"], body["versionId"]);
    if (version == null)
    {
        return Results.NotFound();
    }
    var planSetId = int.Parse(body["plansetId"]);
    // A whole-version lock (plan set -1) overlaps every plan set of that version.
    if (locks.Any(l => l.Version == version && l.UserId != user.UserId && (l.PlanSetId == -1 || planSetId == -1 || l.PlanSetId == planSetId)))
    {
        return Results.Conflict(new { message = "Some groups are not editable. Please download reference file." });
    }
    var editLock = new EditLock(nextId++, Guid.NewGuid().ToString(), user.UserId, version, planSetId);
    locks.Add(editLock);
    return Results.Json(new { mode = int.Parse(body["mode"]), editingId = editLock.EditingId, uuid = editLock.Uuid });
});

app.MapPost("/api/v3/exclusive-edit-download", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    var editLock = locks.FirstOrDefault(l => l.EditingId.ToString() == body["editingId"] && l.Uuid == body["uuid"]);
    return editLock == null ? Results.NotFound() : Results.Bytes(editLock.Version.Content, "application/octet-stream");
});

app.MapPost("/api/v3/edit/cancel", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    var removed = locks.RemoveAll(l => l.EditingId.ToString() == body["editingId"] && l.UserId == tokens.UserOf(ctx).UserId);
    return removed == 0 ? Results.NotFound() : Results.Json(new { message = "Editing cancelled" });
});

app.MapPost("/api/v3/kzd-version-upload", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    var version = seed.Projects.SelectMany(p => p.Versions).FirstOrDefault(v => v.Id.ToString() == form["versionId"]);
    var file = form.Files["file"];
    if (version == null || file == null)
    {
        return Results.BadRequest(new { message = "versionId and file are required" });
    }
    using var data = new MemoryStream();
    await file.CopyToAsync(data);
    var batch = new Batch(nextId++, version, data.ToArray());
    batches[batch.Id] = batch;
    return Results.Json(new { batchId = batch.Id, batchType = 1 });
});

app.MapPost("/api/v3/batch-status", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    if (!batches.TryGetValue(int.Parse(body["batchId"]), out var batch))
    {
        return Results.NotFound();
    }
    // The first poll finds the batch executing; the next one finishes it, storing a non-empty file.
    batch.Polls++;
    var status = batch.Polls == 1 ? "executing" : batch.Content.Length == 0 ? "failed" : "completed";
    var messages = status == "failed" ? new[] { "The uploaded file is empty." } : new string[0];
    if (status == "completed" && batch.Polls == 2)
    {
        batch.Version.Content = batch.Content;
    }
    return Results.Json(new { batchId = batch.Id, status, result = new { messages } });
});

app.Run("http://127.0.0.1:" + args[0]);

class Seed
{
    public List<User> Users { get; set; }
    public List<DisplaySet> DisplaySets { get; set; }
    public List<Project> Projects { get; set; }
}

class User
{
    public string UserId { get; set; }
    public string Password { get; set; }
    public bool Licensed { get; set; }
    public int DisplaySetSeq { get; set; }
}

class DisplaySet
{
    public int DisplaySetSeq { get; set; }
    public string Name { get; set; }
}

class Project
{
    public int Id { get; set; }
    public string ProjectName { get; set; }
    public List<int> DisplaySets { get; set; }
    public List<ProjectVersion> Versions { get; set; }
}

class ProjectVersion
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Summary { get; set; }
    public bool Viewable { get; set; }
    public bool Editable { get; set; }
    public List<PlanSet> PlanSets { get; set; } = new();
    [System.Text.Json.Serialization.JsonConverter(typeof(TextBytes))]
    public byte[] Content { get; set; }
}

class PlanSet
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Viewable { get; set; }
    public bool Editable { get; set; }
}

record EditLock(int EditingId, string Uuid, string UserId, ProjectVersion Version, int PlanSetId);

record Batch(int Id, ProjectVersion Version, byte[] Content)
{
    public int Polls { get; set; }
}
