// Shared by the two stand-in servers, stubs/PlanowServer and stubs/PregareServer, and linked into
// each: the bearer tokens handed out at sign-in, and the seed's reading of file contents.
using System.Text;
using System.Text.Json;

/// <summary>
/// Tokens handed out at sign-in, each naming its user; every other request must carry one.
/// </summary>
class BearerTokens<TUser> where TUser : class
{
    private readonly Dictionary<string, TUser> users = new();

    /// <summary>
    /// Answers 401 to every request but the sign-in that carries no known token.
    /// </summary>
    public void RequireOn(WebApplication app, string signInPath)
    {
        app.Use(async (ctx, next) =>
        {
            if (ctx.Request.Path != signInPath && UserOf(ctx) == null)
            {
                ctx.Response.StatusCode = 401;
                return;
            }
            await next();
        });
    }

    public string Issue(TUser user)
    {
        var token = Guid.NewGuid().ToString("N");
        users[token] = user;
        return token;
    }

    public TUser UserOf(HttpContext ctx)
    {
        var header = ctx.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") && users.TryGetValue(header.Substring(7), out var user) ? user : null;
    }
}

/// <summary>
/// Reads a file's initial contents from the seed as plain text.
/// </summary>
class TextBytes : System.Text.Json.Serialization.JsonConverter<byte[]>
{
    public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        Encoding.UTF8.GetBytes(reader.GetString());

    public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options) =>
        writer.WriteStringValue(Encoding.UTF8.GetString(value));
}
