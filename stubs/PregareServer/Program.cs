// Stand-in for the Pregare scheduling server (REST API v2), which cannot be had here. It serves the
// endpoints PregareClient calls, with in-memory state seeded from pregare.json beside this program.
// Start: dotnet PregareServer.dll <port>    (listens on 127.0.0.1 only)
using System.Text.Json;

var seed = JsonSerializer.Deserialize<Seed>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "pregare.json")), new JsonSerializerOptions(JsonSerializerDefaults.Web));
var tokens = new BearerTokens<string>();
var nextScheduleId = seed.Projects.Concat(seed.MultiProjects).SelectMany(p => p.Schedules).Max(s => s.Id) + 1;

var app = WebApplication.CreateBuilder().Build();

Project ProjectOf(int id) => seed.Projects.FirstOrDefault(p => p.Id == id);

/// <summary>
/// A 409 while another user holds the project's check-out, else null.
/// </summary>
IResult HeldByOther(Project project, string user) => project.CheckedOutBy != null && project.CheckedOutBy != user
    ? Results.Conflict(new { message = "The project is checked out by another user." })
    : null;

IEnumerable<Project> InDisplaySet(List<Project> projects, int conditionId) =>
    conditionId == 0 ? projects : projects.Where(p => seed.DisplaySets.Any(d => d.Id == conditionId && d.Members.Contains(p.Id)));

IResult Latest(Project project)
{
    if (project == null)
    {
        return Results.NotFound();
    }
    var schedule = project.Schedules.LastOrDefault(s => !s.Deleted);
    return schedule == null
        ? Results.BadRequest(new { message = "The project has no schedule." })
        : Results.Bytes(schedule.Content, "application/octet-stream");
}

async Task<IResult> Upload(HttpContext ctx, Project project)
{
    if (project == null)
    {
        return Results.NotFound();
    }
    if (HeldByOther(project, tokens.UserOf(ctx)) is { } conflict)
    {
        return conflict;
    }
    var form = await ctx.Request.ReadFormAsync();
    using var data = new MemoryStream();
    await form.Files["kzd"].CopyToAsync(data);
    project.Schedules.Add(new Schedule { Id = nextScheduleId++, Content = data.ToArray(), Version = form["version"], Remarks = form["remarks"] });
    return Results.Json(new { message = "Schedule stored" });
}

tokens.RequireOn(app, "/api/v2/authenticate");

app.MapPost("/api/v2/authenticate", async (HttpContext ctx) =>
{
    var body = await ctx.Request.ReadFromJsonAsync<Dictionary<string, string>>();
    if (!seed.Users.Any(u => u.Username == body["username"] && u.Password == body["password"]))
    {
        return Results.Json(new { message = "Invalid user name or password" }, statusCode: 401);
    }
    return Results.Json(new { token = tokens.Issue(body["username"]) });
});

app.MapGet("/api/v2/display-sets", (string objectName) =>
    seed.DisplaySets.Where(d => d.ObjectName == objectName).Select(d => new { id = d.Id, name = d.Name, name2 = d.Name2, name3 = d.Name3 }));

app.MapGet("/api/v2/schedule-templates", () =>
    seed.ScheduleTemplates.Select(t => new { id = t.Id, name = t.Name, version = t.Version, remarks = t.Remarks }));

app.MapGet("/api/v2/projects", (int conditionId) =>
    InDisplaySet(seed.Projects, conditionId).Select(p => new { id = p.Id, code = p.Code, name = p.Name, checkedOut = p.CheckedOutBy != null }));

app.MapGet("/api/v2/multi-projects", (int conditionId) =>
    InDisplaySet(seed.MultiProjects, conditionId).Select(p => new { id = p.Id, code = p.Code, name = p.Name }));

app.MapGet("/api/v2/projects/{id:int}", (int id) =>
    ProjectOf(id) is { } p
        ? Results.Json(new { id = p.Id, code = p.Code, name = p.Name, checkedOut = p.CheckedOutBy != null })
        : Results.NotFound());

app.MapGet("/api/v2/projects/{id:int}/schedules", (int id) =>
    ProjectOf(id) is { } p
        ? Results.Json(p.Schedules.Select(s => new { id = s.Id, deleted = s.Deleted }))
        : Results.NotFound());

app.MapPost("/api/v2/projects/{id:int}/schedules/check-out", async (HttpContext ctx, int id) =>
{
    var user = tokens.UserOf(ctx);
    var project = ProjectOf(id);
    if (project == null)
    {
        return Results.NotFound();
    }
    if (!project.Editors.Contains(user))
    {
        return Results.Json(new { message = "You may not edit this project." }, statusCode: 403);
    }
    if (HeldByOther(project, user) is { } conflict)
    {
        return conflict;
    }
    var body = await ctx.Request.ReadFromJsonAsync<Dictionary<string, JsonElement>>();
    if (body.TryGetValue("templateId", out var templateId) && !project.Schedules.Any(s => !s.Deleted))
    {
        var template = seed.ScheduleTemplates.FirstOrDefault(t => t.Id == templateId.GetInt32());
        if (template == null)
        {
            return Results.NotFound();
        }
        project.Schedules.Add(new Schedule { Id = nextScheduleId++, Content = template.Content, Version = template.Version });
    }
    if (project.Schedules.Any(s => !s.Deleted))
    {
        project.CheckedOutBy = user;
    }
    return Latest(project);
});

app.MapPost("/api/v2/projects/{id:int}/schedules/cancel-check-out", (HttpContext ctx, int id) =>
{
    var project = ProjectOf(id);
    if (project == null)
    {
        return Results.NotFound();
    }
    if (HeldByOther(project, tokens.UserOf(ctx)) is { } conflict)
    {
        return conflict;
    }
    project.CheckedOutBy = null;
    return Results.Json(new { message = "Check-out cancelled" });
});

app.MapGet("/api/v2/projects/{id:int}/schedules/latest", (int id) => Latest(ProjectOf(id)));

app.MapGet("/api/v2/multi-projects/{id:int}/schedules/latest", (int id) => Latest(seed.MultiProjects.FirstOrDefault(p => p.Id == id)));

app.MapPost("/api/v2/projects/{id:int}/schedules", (HttpContext ctx, int id) => Upload(ctx, ProjectOf(id)));

app.MapPost("/api/v2/multi-projects/{id:int}/schedules", (HttpContext ctx, int id) => Upload(ctx, seed.MultiProjects.FirstOrDefault(p => p.Id == id)));

app.Run("http://127.0.0.1:" + args[0]);

class Seed
{
    public List<User> Users { get; set; }
    public List<DisplaySet> DisplaySets { get; set; }
    public List<Template> ScheduleTemplates { get; set; }
    public List<Project> Projects { get; set; }
    public List<Project> MultiProjects { get; set; }
}

class User
{
    public string Username { get; set; }
    public string Password { get; set; }
}

class DisplaySet
{
    public int Id { get; set; }
    public string ObjectName { get; set; }
    public string Name { get; set; }
    public string Name2 { get; set; }
    public string Name3 { get; set; }
    public List<int> Members { get; set; }
}

class Template
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Version { get; set; }
    public string Remarks { get; set; }
    [System.Text.Json.Serialization.JsonConverter(typeof(TextBytes))]
    public byte[] Content { get; set; }
}

/// <summary>
/// A project or multi-project; multi-projects have no editors and are never checked out.
/// </summary>
class Project
{
    public int Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public List<string> Editors { get; set; } = new();
    public List<Schedule> Schedules { get; set; }
    public string CheckedOutBy { get; set; }
}

class Schedule
{
    public int Id { get; set; }
    public bool Deleted { get; set; }
    public string Version { get; set; }
    public string Remarks { get; set; }
    [System.Text.Json.Serialization.JsonConverter(typeof(TextBytes))]
    public byte[] Content { get; set; }
}
