// Stand-in for the game's PHP server: an ASP.NET Core minimal API answering under /api/<name>.php
// with state kept in memory (Store) and seeded from seed.json. Every answer is HTTP 200 with a
// JSON body holding success, message_en and message_id.
//   dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:PORT
// Tests call GameServerHost.Start(url) instead and get a fresh state per call.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

GameServerHost.Build(args).Run();

public static class GameServerHost
{
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>Builds the app with every endpoint and a new store seeded from seed.json.</summary>
    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        WebApplication app = builder.Build();

        var store = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var posts = new Dictionary<string, Func<Fields, Dictionary<string, object>>>
        {
            ["register"] = store.Register,
            ["login"] = store.Login,
            ["get_profile"] = store.GetProfile,
            ["update_profile"] = store.UpdateProfile,
            ["update_rewards"] = store.UpdateRewards,
            ["get_inventory"] = store.GetInventory,
            ["equip_item"] = store.EquipItem,
            ["get_claim_status"] = store.GetClaimStatus,
            ["claim_daily_reward"] = store.ClaimDailyReward,
            ["change_password"] = store.ChangePassword,
            ["get_referral"] = store.GetReferral,
            ["purchase_item"] = store.PurchaseItem,
        };
        foreach (KeyValuePair<string, Func<Fields, Dictionary<string, object>>> route in posts)
            app.MapPost($"/api/{route.Key}.php", ctx => Answer(ctx, store, route.Value));
        app.MapGet("/api/get_all_shop_items.php", ctx => Answer(ctx, store, store.GetShopItems));
        return app;
    }

    /// <summary>Builds the app, starts it listening on url (e.g. http://127.0.0.1:5123) and returns it.</summary>
    public static WebApplication Start(string url)
    {
        WebApplication app = Build(new string[0]);
        app.Urls.Clear();
        app.Urls.Add(url);
        app.Start();
        return app;
    }

    private static async Task Answer(HttpContext ctx, Store store, Func<Fields, Dictionary<string, object>> handler)
    {
        Dictionary<string, object> reply;
        try
        {
            Fields fields = await ReadFields(ctx.Request);
            lock (store)
            {
                reply = handler(fields);
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidDataException || e is BadHttpRequestException)
        {
            reply = Store.Reply(false, "Invalid request.", "Permintaan tidak valid.");
        }
        catch (Exception)
        {
            reply = Store.Reply(false, "Server error.", "Terjadi kesalahan pada server.");
        }
        ctx.Response.StatusCode = 200;
        await ctx.Response.WriteAsJsonAsync(reply, JsonOptions);
    }

    /// <summary>Reads a url-encoded form, or else a JSON object body (numbers and bools kept as text).</summary>
    private static async Task<Fields> ReadFields(HttpRequest request)
    {
        var values = new Dictionary<string, string>();
        if (request.HasFormContentType)
        {
            IFormCollection form = await request.ReadFormAsync();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in form)
                values[field.Key] = field.Value.ToString();
            return new Fields(values);
        }

        string body;
        using (var reader = new StreamReader(request.Body))
            body = await reader.ReadToEndAsync();
        if (body.Trim().Length == 0)
            return new Fields(values);
        using (JsonDocument doc = JsonDocument.Parse(body))
        {
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
                throw new InvalidDataException("The body is not a JSON object.");
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                switch (p.Value.ValueKind)
                {
                    case JsonValueKind.String: values[p.Name] = p.Value.GetString(); break;
                    case JsonValueKind.True: values[p.Name] = "true"; break;
                    case JsonValueKind.False: values[p.Name] = "false"; break;
                    case JsonValueKind.Null: break;
                    default: values[p.Name] = p.Value.GetRawText(); break;
                }
            }
        }
        return new Fields(values);
    }
}
