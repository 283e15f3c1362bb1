// Stand-in for the program's server: an ASP.NET Core app on 127.0.0.1 that serves only the endpoints
// which the 012_MusicHttpClient2 clients call, answering from what it keeps in memory.
// Sign-in is a plain stand-in (seeded or registered users, random tokens); scoring has no engine behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public class ApiError : Exception
    {
        public int Status { get; }
        public ApiError(int status, string message) : base(message) => Status = status;
    }

    public static class StandInServer
    {
        public const string TokenExpired = "用户登入已失效,可能是用户已在其它设备登入,请重新登入.";

        /// <summary>
        /// Starts the server on the given loopback URL (port 0 picks a free port) and returns it started;
        /// app.Urls then holds the address it listens on.
        /// </summary>
        public static async Task<(WebApplication App, Store Store)> StartAsync(string url, string seedFile = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var store = new Store(seedFile);
            Map(app, store);
            await app.StartAsync();
            return (app, store);
        }

        private static IResult Ok(object data) => Results.Json(new { code = "200", msg = "success", data });

        private static void Map(WebApplication app, Store store)
        {
            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (ApiError e)
                {
                    context.Response.StatusCode = e.Status;
                    await context.Response.WriteAsJsonAsync(new { code = e.Status.ToString(), msg = e.Message, data = (object)null });
                }
            });

            UserRecord Auth(HttpRequest request) =>
                store.UserByToken(Bearer(request)) ?? throw new ApiError(401, TokenExpired);

            // ---- sign-in and users
            app.MapPost("/assist/oauth/login", async (HttpRequest request) =>
            {
                var form = await ClientForm(request);
                return store.Locked(() =>
                {
                    var user = store.Users.FirstOrDefault(u => u.Username == form["username"])
                               ?? throw new ApiError(404, "用户不存在,请核实用户名.");
                    if (user.Password != form["password"]) throw new ApiError(400, "用户名或密码错误.");
                    return Ok(store.IssueToken(user));
                });
            });
            app.MapPost("/assist/quadeno/login", async (HttpRequest request) =>
            {
                var form = await ClientForm(request);
                return store.Locked(() =>
                {
                    var user = store.Users.FirstOrDefault(u => u.QuadenoUserId != null && u.QuadenoUserId == form["userId"])
                               ?? throw new ApiError(404, "用户不存在,请核实用户名.");
                    return Ok(store.IssueToken(user));
                });
            });
            app.MapPost("/assist/user/quadeno/register", async (HttpRequest request) =>
            {
                var body = await JsonBody(request);
                return store.Locked(() =>
                {
                    var userId = (string)body["userId"];
                    if (string.IsNullOrWhiteSpace(userId) || store.Users.Any(u => u.QuadenoUserId == userId)) return Ok(false);
                    store.AddUser(new UserRecord
                    {
                        QuadenoUserId = userId, Username = (string)body["username"], PhoneMd5 = (string)body["phoneMd5"], Company = (string)body["company"]
                    });
                    return Ok(true);
                });
            });
            app.MapPost("/assist/user/quadeno/bind_book", (HttpRequest request) => store.Locked(() =>
            {
                var user = Auth(request);
                var versionId = (string)request.Query["versionId"];
                if (!store.Catalogues.Any(c => (string)c["id"] == versionId)) throw new ApiError(404, "教材不存在.");
                user.BookId = versionId;
                return Ok(true);
            }));
            app.MapGet("/assist/user/detail", (HttpRequest request) => store.Locked(() =>
            {
                var u = Auth(request);
                return Ok(new
                {
                    username = u.Username, id = u.Id, specialVersion = u.SpecialVersion, idNum = u.IdNum, phoneNum = u.PhoneNum,
                    role = u.Role, company = u.Company, degree = u.Degree, sex = u.Sex, image = u.Image
                });
            }));
            app.MapGet("/assist/sms/code", (HttpRequest request) => store.Locked(() =>
            {
                var phone = (string)request.Query["phoneNum"];
                if (string.IsNullOrWhiteSpace(phone) || !store.Users.Any(u => u.PhoneNum == phone)) return Ok(false);
                var code = Random.Shared.Next(100000, 1000000).ToString();
                store.SmsCodes[phone] = code;
                // The stand-in SMS gateway: the code goes to the server's console instead of a phone.
                Console.WriteLine($"[stand-in SMS] {phone}: {code}");
                return Ok(true);
            }));
            app.MapPut("/assist/user/password", async (HttpRequest request) =>
            {
                var body = await JsonBody(request);
                return store.Locked(() =>
                {
                    var phone = (string)body["phoneNum"];
                    if (phone == null || !store.SmsCodes.TryGetValue(phone, out var code) || code != (string)body["checkCode"])
                        throw new ApiError(400, "验证码错误.");
                    var user = store.Users.First(u => u.PhoneNum == phone);
                    user.Password = (string)body["password"];
                    store.SmsCodes.Remove(phone);
                    return Ok(true);
                });
            });

            // ---- catalogue and creating resources
            app.MapGet("/assist/classroom/catalogue/first", () => store.Locked(() =>
                Ok(store.Catalogues.Where(c => string.IsNullOrEmpty((string)c["parentId"])).ToList())));
            app.MapGet("/assist/classroom/catalogue/{id}", (string id) => store.Locked(() =>
                Ok(store.Catalogues.Where(c => (string)c["parentId"] == id).ToList())));
            app.MapGet("/assist/classroom/teacher", (HttpRequest request) => store.Locked(() =>
            {
                var user = Auth(request);
                var grades = store.Catalogues.Where(c => user.BookId != null && (string)c["parentId"] == user.BookId)
                    .Select(c => new { catalogueId = (string)c["id"], name = (string)c["name"] }).ToList();
                return Ok(new { aesKey = user.AesKey, grades, membershipLevel = user.MembershipLevel });
            }));
            app.MapGet("/assist/classroom/creating/basic", () => store.Locked(() =>
                Ok(store.Creating.GroupBy(c => (string)c["grade"]).Select(g => new
                {
                    grade = g.Key,
                    volumes = g.GroupBy(c => (string)c["volume"]).Select(v => new
                    {
                        volume = v.Key, units = v.Select(c => (string)c["unit"]).Distinct().ToList()
                    }).ToList()
                }).ToList())));
            app.MapGet("/assist/classroom/creating", (HttpRequest request) => store.Locked(() =>
            {
                bool Match(JsonObject c, string key) =>
                    !request.Query.ContainsKey(key) || (string)c[key] == request.Query[key];
                var name = (string)request.Query["fileName"];
                return Ok(store.Creating
                    .Where(c => Match(c, "createType") && Match(c, "grade") && Match(c, "unit") && Match(c, "volume"))
                    .Where(c => name == null || ((string)c["name"] ?? "").Contains(name))
                    .Select(c => new { ext = (string)c["ext"], fileId = (string)c["fileId"], name = (string)c["name"] }).ToList());
            }));

            // ---- files
            app.MapPost("/assist/file/upload", async (HttpRequest request) =>
            {
                store.Locked(() => Auth(request));
                var file = await Upload(request, store);
                return Ok(FileUrl(request, file));
            });
            app.MapGet("/assist/file/{id}", (HttpRequest request, string id) => store.Locked(() =>
            {
                var file = store.File(id) ?? throw new ApiError(404, "文件不存在.");
                return Ok(new { ext = Path.GetExtension(file.Name).TrimStart('.'), originName = file.Name, url = FileUrl(request, file), sha = file.Md5 });
            }));
            app.MapGet("/assist/file/download/{id}/{name}", (string id) => store.Locked(() =>
            {
                var file = store.File(id);
                return file == null ? Results.NotFound() : Results.Bytes(file.Bytes, file.ContentType);
            }));

            // ---- scoring: no engine here; the result holds what can be read from the request itself
            app.MapPost("/assist/answer/mc", async (HttpRequest request) =>
            {
                var body = await JsonBody(request);
                return store.Locked(() =>
                {
                    Auth(request);
                    var standard = FileOfUrl(store, (string)body["standardFile"]);
                    FileOfUrl(store, (string)body["answerFile"]);
                    var xml = Encoding.UTF8.GetString(standard.Bytes);
                    var notes = Regex.Matches(xml, @"<note\b.*?</note>", RegexOptions.Singleline).Count(m => !m.Value.Contains("<rest"));
                    int.TryParse((string)body["tempo"], out var tempo);
                    var result = new JsonObject
                    {
                        ["NoteCount"] = notes, ["SampleSpeed"] = tempo, ["VoiceSpeed"] = 0,
                        ["RhythmAccuracy"] = 0, ["PitchAccuracy"] = 0, ["Accuracy"] = 0
                    };
                    var file = store.AddFile("result.json", "application/json", Encoding.UTF8.GetBytes(result.ToJsonString()));
                    return Ok(FileUrl(request, file));
                });
            });

            // ---- help resources: asked for before sign-in too (the login and password views), so no token is needed;
            // an entry's seeded fileId gives its fileUrl and mdCode
            app.MapPost("/assist/support/search", (HttpRequest request) => store.Locked(() =>
            {
                var name = (string)request.Query["fileName"];
                var size = int.TryParse(request.Query["pageSize"], out var n) ? n : 10;
                var items = store.HelpResources.Where(h => (string)h["fileName"] == name)
                    .OrderBy(h => (int?)h["sort"] ?? 0).Select(h =>
                    {
                        var item = (JsonObject)h.DeepClone();
                        var file = store.File((string)h["fileId"]);
                        if (file != null)
                        {
                            item["fileUrl"] = FileUrl(request, file);
                            item["mdCode"] = file.Md5;
                        }
                        return item;
                    }).ToList();
                return Ok(new { total = items.Count, items = items.Take(size).ToList() });
            }));

            // ---- error logs
            app.MapPost("/user/log/error/create", async (HttpRequest request) =>
            {
                var log = await JsonBody(request);
                return store.Locked(() =>
                {
                    log["id"] = Guid.NewGuid().ToString("N");
                    log["createTime"] = DateTime.Now.ToString("s");
                    store.Logs.Add(log);
                    return Ok(true);
                });
            });
        }

        private static string Bearer(HttpRequest request)
        {
            var header = (string)request.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        /// <summary>The sign-in forms come with the client's Basic credentials.</summary>
        private static async Task<IFormCollection> ClientForm(HttpRequest request)
        {
            if (!((string)request.Headers.Authorization ?? "").StartsWith("Basic ")) throw new ApiError(401, "客户端认证失败.");
            return await request.ReadFormAsync();
        }

        private static async Task<JsonObject> JsonBody(HttpRequest request)
        {
            return await JsonNode.ParseAsync(request.Body) as JsonObject ?? throw new ApiError(400, "请求格式错误.");
        }

        private static async Task<StoredFile> Upload(HttpRequest request, Store store)
        {
            var form = await request.ReadFormAsync();
            var part = form.Files.FirstOrDefault() ?? throw new ApiError(400, "没有上传文件.");
            using var memory = new MemoryStream();
            await part.CopyToAsync(memory);
            var name = string.IsNullOrWhiteSpace(request.Query["attachName"]) ? part.FileName : (string)request.Query["attachName"];
            return store.Locked(() => store.AddFile(name, Store.ContentType(name), memory.ToArray()));
        }

        private static string FileUrl(HttpRequest request, StoredFile file) =>
            $"{request.Scheme}://{request.Host}/assist/file/download/{file.Id}/{Uri.EscapeDataString(file.Name)}";

        private static StoredFile FileOfUrl(Store store, string url)
        {
            var match = url == null ? null : Regex.Match(url, "/assist/file/download/([0-9a-f]+)/");
            return store.File(match?.Success == true ? match.Groups[1].Value : null) ?? throw new ApiError(404, "文件不存在.");
        }
    }
}
