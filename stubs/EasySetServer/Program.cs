// Plain stand-in for the maker's EasySet web server: an ASP.NET Core minimal API on 127.0.0.1 that signs in the seeded
// accounts and keeps in memory what the app sends: the devices, their settings groups, active tabs and /rest/dev_* rows.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace EasySetServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8000;
            var seedPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json");
            await EasySetServerHost.Build(port, seedPath).RunAsync();
        }
    }

    public static class EasySetServerHost
    {
        public static WebApplication Build(int port, string seedPath)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = new[] { "--hostBuilder:reloadConfigOnChange=false" },
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            var app = builder.Build();
            var store = new ServerStore(seedPath);

            app.MapPost("/rest-auth/login/", async Task<IResult> (HttpContext ctx) => store.Login(await ReadJson(ctx.Request)));
            app.MapGet("/rest/devices/", (HttpContext ctx) => store.GetDevices(ctx));
            app.MapPut("/rest/devices/{deviceId:int}/", async (HttpContext ctx, int deviceId) => store.PutDevice(ctx, deviceId, await ReadJson(ctx.Request)));
            app.MapGet("/rest/apn/", (HttpContext ctx) => store.GetApn(ctx));
            app.MapGet("/rest/settings/{group}/", (HttpContext ctx, string group) => store.GetSettings(ctx, group));
            app.MapPost("/rest/settings/{group}/", async (HttpContext ctx, string group) => store.PostSettings(ctx, group, await ReadJson(ctx.Request)));
            app.MapGet("/rest/active_tabs/", (HttpContext ctx) => store.GetActiveTabs(ctx));
            app.MapPost("/rest/active_tabs/", async Task<IResult> (HttpContext ctx) => store.PostActiveTabs(ctx, await ReadJson(ctx.Request)));
            app.MapGet("/rest/{table}/", (HttpContext ctx, string table) => store.GetRows(ctx, table));
            app.MapPut("/rest/{table}/", async (HttpContext ctx, string table) => store.PutRows(ctx, table, await ReadJson(ctx.Request)));
            app.MapPut("/rest/{table}/{rowId:int}/", async (HttpContext ctx, string table, int rowId) => store.PutRow(ctx, table, rowId, await ReadJson(ctx.Request)));

            return app;
        }

        private static async Task<RequestBody> ReadJson(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
            {
                return new RequestBody(null, true);
            }
            try
            {
                return new RequestBody(JsonNode.Parse(text), true);
            }
            catch (JsonException)
            {
                return new RequestBody(null, false);
            }
        }
    }

    internal sealed record RequestBody(JsonNode? Json, bool Valid);

    internal sealed record Account(string Username, string Password, HashSet<int> Devices);

    internal sealed class ServerStore
    {
        private static readonly string[] _tableNames =
        {
            "dev_admin", "dev_users", "dev_pin1", "dev_pin2", "dev_pin_temp", "dev_pin", "dev_video_pin", "dev_timer", "dev_intercom_lcd"
        };

        // dev_pin is the extended-firmware view of the temporary codes, so its rows are kept with dev_pin_temp.
        private static readonly string[] _storedTables =
        {
            "dev_admin", "dev_users", "dev_pin1", "dev_pin2", "dev_pin_temp", "dev_video_pin", "dev_timer", "dev_intercom_lcd"
        };

        private const int AdminsPerDevice = 5;
        private const int TimersPerDevice = 2;
        private const int TimerSlotsPerDay = 4;

        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly object _lock = new object();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly SortedDictionary<int, JsonObject> _devices = new SortedDictionary<int, JsonObject>();
        private readonly Dictionary<int, Dictionary<string, Dictionary<string, string>>> _settings =
            new Dictionary<int, Dictionary<string, Dictionary<string, string>>>();
        private readonly Dictionary<int, string> _activeTabs = new Dictionary<int, string>();
        private readonly Dictionary<string, List<JsonObject>> _tables = new Dictionary<string, List<JsonObject>>();
        private readonly JsonArray _apn;
        private int _nextRowId = 1;

        public ServerStore(string seedPath)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var root = JsonNode.Parse(File.ReadAllText(seedPath), documentOptions: options)!.AsObject();

            foreach (var node in root["accounts"]!.AsArray())
            {
                var ids = node!["devices"]?.AsArray().Select(x => (int)x!).ToHashSet() ?? new HashSet<int>();
                _accounts.Add(new Account((string)node["username"]!, (string)node["password"]!, ids));
            }
            _apn = root["apn"]?.DeepClone().AsArray() ?? new JsonArray();

            foreach (var table in _storedTables)
            {
                _tables[table] = new List<JsonObject>();
            }

            var seededRows = new Dictionary<int, JsonObject>();
            foreach (var node in root["devices"]!.AsArray())
            {
                var device = node!.DeepClone().AsObject();
                var id = (int)device["id"]!;

                _activeTabs[id] = (string?)device["active_tabs"] ?? "";
                var groups = new Dictionary<string, Dictionary<string, string>>();
                if (device["settings"] is JsonObject settings)
                {
                    foreach (var group in settings)
                    {
                        groups[group.Key] = group.Value!.AsObject().ToDictionary(x => x.Key, x => ValueText(x.Value));
                    }
                }
                _settings[id] = groups;
                if (device["rows"] is JsonObject rows)
                {
                    seededRows[id] = rows;
                    foreach (var row in rows.SelectMany(x => x.Value!.AsArray()))
                    {
                        _nextRowId = Math.Max(_nextRowId, ((int?)row!["id"] ?? 0) + 1);
                    }
                }

                device.Remove("active_tabs");
                device.Remove("settings");
                device.Remove("rows");
                _devices[id] = device;
            }

            foreach (var (id, device) in _devices)
            {
                seededRows.TryGetValue(id, out var rows);
                foreach (var table in _storedTables)
                {
                    var given = rows?[table] ?? (table == "dev_pin_temp" ? rows?["dev_pin"] : null);
                    var templates = given != null
                        ? given.AsArray().Select(x => x!.AsObject()).ToList()
                        : EmptyRows(table, device).ToList();
                    for (var i = 0; i < templates.Count; i++)
                    {
                        var row = new JsonObject
                        {
                            ["id"] = (int?)templates[i]["id"] ?? _nextRowId++,
                            ["device"] = id,
                            ["position"] = (int?)templates[i]["position"] ?? i + 1
                        };
                        foreach (var field in templates[i].Where(x => x.Key != "id" && x.Key != "device" && x.Key != "position"))
                        {
                            row[field.Key] = field.Value?.DeepClone();
                        }
                        _tables[table].Add(row);
                    }
                }
            }
        }

        public IResult Login(RequestBody body)
        {
            if (!body.Valid)
            {
                return ParseError();
            }
            var username = Text(body.Json, "username")?.Trim();
            var password = Text(body.Json, "password");
            var errors = new JsonObject();
            if (string.IsNullOrEmpty(username))
            {
                errors["username"] = new JsonArray(username == null ? "This field is required." : "This field may not be blank.");
            }
            if (string.IsNullOrEmpty(password))
            {
                errors["password"] = new JsonArray(password == null ? "This field is required." : "This field may not be blank.");
            }
            if (errors.Count > 0)
            {
                return Json(errors, 400);
            }

            lock (_lock)
            {
                var account = _accounts.FirstOrDefault(x => x.Username == username && x.Password == password);
                if (account == null)
                {
                    return Json(new JsonObject { ["non_field_errors"] = new JsonArray("Unable to log in with provided credentials.") }, 400);
                }
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
                _tokens[token] = account;
                return Json(new JsonObject { ["key"] = token });
            }
        }

        public IResult GetDevices(HttpContext ctx)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                var list = new JsonArray();
                foreach (var device in _devices.Where(x => account.Devices.Contains(x.Key)))
                {
                    list.Add(device.Value.DeepClone());
                }
                return Json(list);
            }
        }

        // An own device's fields as the app sends them (phone number, name, type, APN, IMEI, description).
        public IResult PutDevice(HttpContext ctx, int deviceId, RequestBody body)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!account.Devices.Contains(deviceId) || !_devices.TryGetValue(deviceId, out var device))
                {
                    return NotFound();
                }
                if (!body.Valid)
                {
                    return ParseError();
                }
                if (body.Json is not JsonObject values)
                {
                    return NotADictionary();
                }
                Merge(device, values);
                return Json(device.DeepClone());
            }
        }

        public IResult GetApn(HttpContext ctx)
        {
            lock (_lock)
            {
                return Authorize(ctx, out _, out var error) ? Json(_apn) : error;
            }
        }

        public IResult GetSettings(HttpContext ctx, string group)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!OwnDevice(ctx, account, out var deviceId))
                {
                    return NotFound();
                }
                return Json(GroupJson(_settings[deviceId].GetValueOrDefault(group)));
            }
        }

        public IResult PostSettings(HttpContext ctx, string group, RequestBody body)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!OwnDevice(ctx, account, out var deviceId))
                {
                    return NotFound();
                }
                if (!body.Valid)
                {
                    return ParseError();
                }
                if (body.Json is not JsonObject values)
                {
                    return NotADictionary();
                }

                var groups = _settings[deviceId];
                if (!groups.TryGetValue(group, out var stored))
                {
                    stored = groups[group] = new Dictionary<string, string>();
                }
                foreach (var value in values)
                {
                    stored[value.Key] = ValueText(value.Value);
                }
                return Json(GroupJson(stored));
            }
        }

        public IResult GetActiveTabs(HttpContext ctx)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!OwnDevice(ctx, account, out var deviceId))
                {
                    return NotFound();
                }
                return Json(JsonValue.Create(_activeTabs[deviceId]));
            }
        }

        public IResult PostActiveTabs(HttpContext ctx, RequestBody body)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!OwnDevice(ctx, account, out var deviceId))
                {
                    return NotFound();
                }
                if (!body.Valid)
                {
                    return ParseError();
                }
                var tabs = Text(body.Json, "active_tabs");
                if (tabs == null)
                {
                    return Json(new JsonObject { ["active_tabs"] = new JsonArray("This field is required.") }, 400);
                }
                _activeTabs[deviceId] = tabs;
                return Json(new JsonObject());
            }
        }

        public IResult GetRows(HttpContext ctx, string table)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!_tableNames.Contains(table))
                {
                    return NotFound();
                }
                IEnumerable<JsonObject> rows = Rows(table).Where(x => account.Devices.Contains((int)x["device"]!));
                if (ctx.Request.Query.ContainsKey("device"))
                {
                    if (!OwnDevice(ctx, account, out var deviceId))
                    {
                        return NotFound();
                    }
                    rows = rows.Where(x => (int)x["device"]! == deviceId);
                }
                var list = new JsonArray();
                foreach (var row in rows.OrderBy(x => (int)x["device"]!).ThenBy(x => (int)x["position"]!).ThenBy(x => (int)x["id"]!))
                {
                    list.Add(row.DeepClone());
                }
                return Json(list);
            }
        }

        public IResult PutRow(HttpContext ctx, string table, int rowId, RequestBody body)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!_tableNames.Contains(table))
                {
                    return NotFound();
                }
                var deviceId = 0;
                if (ctx.Request.Query.ContainsKey("device") && !OwnDevice(ctx, account, out deviceId))
                {
                    return NotFound();
                }
                var row = FindRow(table, rowId, account);
                if (row == null || (deviceId != 0 && (int)row["device"]! != deviceId))
                {
                    return NotFound();
                }
                if (!body.Valid)
                {
                    return ParseError();
                }
                if (body.Json is not JsonObject values)
                {
                    return NotADictionary();
                }
                Merge(row, values);
                return Json(row.DeepClone());
            }
        }

        public IResult PutRows(HttpContext ctx, string table, RequestBody body)
        {
            lock (_lock)
            {
                if (!Authorize(ctx, out var account, out var error))
                {
                    return error;
                }
                if (!_tableNames.Contains(table))
                {
                    return NotFound();
                }
                if (!body.Valid)
                {
                    return ParseError();
                }
                if (body.Json is not JsonArray items)
                {
                    return Json(new JsonObject { ["non_field_errors"] = new JsonArray("Expected a list of items.") }, 400);
                }

                var updates = new List<(JsonObject Row, JsonObject Values)>();
                foreach (var item in items)
                {
                    if (item is not JsonObject values)
                    {
                        return NotADictionary();
                    }
                    var row = FindRow(table, (int?)values["id"] ?? 0, account);
                    if (row == null)
                    {
                        return NotFound();
                    }
                    updates.Add((row, values));
                }

                var list = new JsonArray();
                foreach (var (row, values) in updates)
                {
                    Merge(row, values);
                    list.Add(row.DeepClone());
                }
                return Json(list);
            }
        }

        private bool Authorize(HttpContext ctx, out Account account, out IResult error)
        {
            account = null!;
            error = null!;
            var header = ctx.Request.Headers.Authorization.ToString();
            var parts = header.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !parts[0].Equals("Token", StringComparison.OrdinalIgnoreCase))
            {
                error = Unauthorized(ctx, "Authentication credentials were not provided.");
                return false;
            }
            if (parts.Length != 2 || !_tokens.TryGetValue(parts[1], out var found))
            {
                error = Unauthorized(ctx, "Invalid token.");
                return false;
            }
            account = found;
            return true;
        }

        private static bool OwnDevice(HttpContext ctx, Account account, out int deviceId)
        {
            return int.TryParse(ctx.Request.Query["device"].ToString(), out deviceId) && account.Devices.Contains(deviceId);
        }

        private IEnumerable<JsonObject> Rows(string table)
        {
            if (table == "dev_pin")
            {
                return _tables["dev_pin_temp"].Where(x => HasExtendedCodes(_devices[(int)x["device"]!]));
            }
            return _tables[table];
        }

        private JsonObject? FindRow(string table, int rowId, Account account)
        {
            return Rows(table).FirstOrDefault(x => (int)x["id"]! == rowId && account.Devices.Contains((int)x["device"]!));
        }

        // The app never creates or moves slots, so a row keeps its id, device and position.
        private static void Merge(JsonObject row, JsonObject values)
        {
            foreach (var value in values.Where(x => x.Key != "id" && x.Key != "device" && x.Key != "position"))
            {
                row[value.Key] = value.Value?.DeepClone();
            }
        }

        // Extended codes: firmware 4.0.0 or later on Solo (5), Solo KP (6, 7), 5.0.0 or later on the others.
        private static bool HasExtendedCodes(JsonObject device)
        {
            var type = (int?)device["type"] ?? 0;
            var reference = type == 5 || type == 6 || type == 7 ? new Version(4, 0, 0) : new Version(5, 0, 0);
            var match = Regex.Match((string?)device["psw_fw"] ?? "", @"\d+(?:\.\d+)+");
            return match.Success && Version.TryParse(match.Value, out var firmware) && firmware >= reference;
        }

        private static IEnumerable<JsonObject> EmptyRows(string table, JsonObject device)
        {
            switch (table)
            {
                case "dev_admin":
                    return Slots(AdminsPerDevice, () => new JsonObject
                    {
                        ["phone_number"] = "", ["user_name"] = "", ["input1"] = false, ["input2"] = false, ["input3"] = false,
                        ["input4"] = false, ["mainpower_down"] = false, ["low_bat"] = false, ["tamper"] = false, ["sysarm_notf"] = false,
                        ["control"] = "", ["periodic_test"] = false, ["low_credit_alert"] = false, ["unauthorised_call"] = false,
                        ["log_full"] = false, ["notify"] = false, ["temperature"] = false
                    });
                case "dev_users":
                    return Slots(Count(device, "hw_users"), () => new JsonObject
                    {
                        ["phone_number"] = "", ["user_name"] = "", ["outputs"] = "0", ["notify"] = false, ["sms_control"] = false, ["enabled"] = false
                    });
                case "dev_pin1":
                case "dev_pin2":
                    return Slots(Count(device, "hw_pin_codes"), () => new JsonObject
                    {
                        ["pin"] = "", ["name"] = "", ["notify"] = false, ["outputs"] = "0", ["enabled"] = false
                    });
                case "dev_pin_temp":
                    return Slots(Count(device, "hw_temp_pin_codes"), () => new JsonObject
                    {
                        ["counter"] = 0, ["timer_mode"] = 0, ["pin"] = "", ["name"] = "", ["notify"] = false, ["enabled"] = false,
                        ["counter_limit"] = false, ["timer_limit"] = false, ["rules_weekend"] = false, ["outputs"] = "0",
                        ["timer_start"] = null, ["timer_end"] = null, ["start_time"] = null, ["end_time"] = null, ["start_date"] = null,
                        ["end_date"] = null, ["selected_days"] = null, ["username"] = "", ["antipass"] = false, ["latch"] = false,
                        ["master_code"] = false
                    });
                case "dev_video_pin":
                    return Slots(Count(device, "hw_video_pin"), () => new JsonObject
                    {
                        ["counter"] = 0, ["timer_mode"] = 0, ["pin"] = "", ["name"] = "", ["notify"] = false, ["enabled"] = false,
                        ["outputs"] = "0", ["counter_limit"] = false, ["timer_limit"] = false, ["rules_weekend"] = false,
                        ["timer_start"] = null, ["timer_end"] = null, ["start_time"] = null, ["end_time"] = null, ["start_date"] = null,
                        ["end_date"] = null, ["selected_days"] = null, ["username"] = "", ["antipass"] = false, ["latch"] = false
                    });
                case "dev_timer":
                    // Each timer has slots for every day of the week (day_id 0..6, Monday first, as ParamsConstants.DaysOptions).
                    if (!((bool?)device["hw_timer"] ?? false))
                    {
                        return Enumerable.Empty<JsonObject>();
                    }
                    return Enumerable.Range(1, TimersPerDevice)
                        .SelectMany(timer => Enumerable.Range(0, 7).SelectMany(day => Enumerable.Range(0, TimerSlotsPerDay)
                            .Select(_ => new JsonObject { ["timer"] = timer, ["day_id"] = day, ["time_from"] = null, ["time_to"] = null })));
                case "dev_intercom_lcd":
                    return Slots(Count(device, "hw_intercoms"), () => new JsonObject
                    {
                        ["apartment_number"] = null, ["phone_number1"] = "", ["phone_number2"] = "", ["phone_number3"] = "",
                        ["user_name"] = "", ["drive_output"] = 0, ["delay_between_calls"] = 0
                    });
                default:
                    return Enumerable.Empty<JsonObject>();
            }
        }

        private static IEnumerable<JsonObject> Slots(int count, Func<JsonObject> create)
        {
            return Enumerable.Range(0, count).Select(_ => create());
        }

        private static int Count(JsonObject device, string name)
        {
            return (int?)device[name] ?? 0;
        }

        private static string? Text(JsonNode? body, string name)
        {
            return body is JsonObject obj && obj[name] is JsonValue value && value.TryGetValue<string>(out var text) ? text : null;
        }

        private static string ValueText(JsonNode? value)
        {
            if (value == null)
            {
                return "";
            }
            return value is JsonValue v && v.TryGetValue<string>(out var text) ? text : value.ToJsonString();
        }

        private static JsonObject GroupJson(Dictionary<string, string>? group)
        {
            var result = new JsonObject();
            foreach (var setting in group ?? new Dictionary<string, string>())
            {
                result[setting.Key] = setting.Value;
            }
            return result;
        }

        private static IResult Json(JsonNode? node, int status = 200)
        {
            return Results.Text(node?.ToJsonString(_jsonOptions) ?? "null", "application/json", Encoding.UTF8, status);
        }

        private static IResult NotFound()
        {
            return Json(new JsonObject { ["detail"] = "Not found." }, 404);
        }

        private static IResult NotADictionary()
        {
            return Json(new JsonObject { ["non_field_errors"] = new JsonArray("Invalid data. Expected a dictionary.") }, 400);
        }

        private static IResult ParseError()
        {
            return Json(new JsonObject { ["detail"] = "JSON parse error." }, 400);
        }

        private static IResult Unauthorized(HttpContext ctx, string detail)
        {
            ctx.Response.Headers.WWWAuthenticate = "Token";
            return Json(new JsonObject { ["detail"] = detail }, 401);
        }
    }
}
