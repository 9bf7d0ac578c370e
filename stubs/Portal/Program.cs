// Stand-in for the Trace Cargas portal's web API: the calls the app makes, on data held in memory and
// loaded at start from seed.json (made-up sample data). Each change it stores is printed as one line.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

Portal.Build(args, out _).Run();

public static class Portal
{
    public static WebApplication Build(string[] args, out JsonObject data)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var store = data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();

        JsonArray List(string name) => store[name].AsArray();
        IEnumerable<JsonObject> Where(string name, string field, string value) =>
            List(name).OfType<JsonObject>().Where(o => o[field]?.ToString() == value);
        var print = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        IResult Json(JsonNode node) => node == null ? Results.NotFound() : Results.Text(node.ToJsonString(), "application/json");

        var api = app.MapGroup("/api");
        api.MapGet("motoristas", (string email) => Json(Where("motoristas", "email", email).FirstOrDefault()));
        api.MapGet("pedidos/{id}", (string id) => Json(Where("pedidos", "id", id).FirstOrDefault()));
        api.MapGet("routelocations", (int idPedido) =>
            Json(new JsonArray(Where("routelocations", "idPedido", idPedido.ToString()).Select(o => o.DeepClone()).ToArray())));
        api.MapPut("motoristas/{id}", async (string id, HttpRequest request) =>
        {
            var motorista = Where("motoristas", "id", id).FirstOrDefault();
            if (motorista == null) return Results.NotFound();
            var body = await JsonNode.ParseAsync(request.Body);
            lock (store) List("motoristas")[List("motoristas").IndexOf(motorista)] = body;
            Console.WriteLine($"motorista {id} saved: {body.ToJsonString(print)}");
            return Results.NoContent();
        });
        api.MapPost("motoristalocations", async (HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body);
            lock (store)
            {
                body["id"] = List("motoristalocations").Count + 1;
                List("motoristalocations").Add(body);
            }
            Console.WriteLine($"motoristalocation stored: {body.ToJsonString(print)}");
            return Results.Created($"/api/motoristalocations/{body["id"]}", body);
        });
        return app;
    }
}
