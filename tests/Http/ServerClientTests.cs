/*
 * Drives the HTTP client singletons end to end against an ASP.NET Core server that
 * StandInServer.StartAsync builds from a JSON seed. The areas covered are sign-in and tokens,
 * registration by callback id, SMS password change, catalogue and teacher data, file download with
 * MD5 check and cache, score upload, online error logs and help search. InitializeAsync and
 * DisposeAsync start and stop the server around each test. The returned Store lets tests read or
 * change server state directly. Client state lives in static defaults, so each test begins by
 * resetting the token and the upload path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BaseExtensions;
using Microsoft.AspNetCore.Builder;
using Music.Exceptions;
using Music.Http2;
using Music.HttpClient2;
using Music.HttpClient2.Answer;
using Music.HttpClient2.Classroom;
using Music.HttpClient2.File;
using Music.HttpClient2.Oauth;
using Music.HttpClient2.Sms;
using Music.HttpClient2.User;
using Music.Logger2;
using Music.MusicXml.Model;
using Server;
using Xunit;

namespace Tests.Http
{
    /// <summary>
    /// The 012 clients against the stand-in server, which each test starts on a free loopback port.
    /// One class, so the shared ServiceUrls.Default and TokenBox.Default are never used by two tests at once.
    /// </summary>
    public class ServerClientTests : IAsyncLifetime
    {
        /// <summary>
        /// One user to sign in with, and a three-level catalogue chain v1, g1, b1 whose book holds
        /// content file f1. Two creating entries differ in grade. Three help entries follow, two of
        /// which share a file name and sit in the opposite order to their sort values.
        /// </summary>
        private const string Seed = @"{
  ""users"": [ { ""username"": ""teacher1"", ""password"": ""pw1"", ""phoneNum"": ""13800000001"", ""company"": ""一小"" } ],
  ""catalogues"": [
    { ""id"": ""v1"", ""name"": ""人音版"", ""level"": 1 },
    { ""id"": ""g1"", ""name"": ""一年级"", ""level"": 2, ""parentId"": ""v1"" },
    { ""id"": ""b1"", ""name"": ""一年级上册"", ""level"": 3, ""parentId"": ""g1"", ""child"": { ""ContentFiles"": [ ""f1"" ] } }
  ],
  ""creating"": [
    { ""createType"": ""节奏"", ""grade"": ""一年级"", ""volume"": ""上册"", ""unit"": ""第一单元"", ""name"": ""拍手歌"", ""fileId"": ""c1"", ""ext"": ""mp3"" },
    { ""createType"": ""节奏"", ""grade"": ""二年级"", ""volume"": ""上册"", ""unit"": ""第一单元"", ""name"": ""小鼓"", ""fileId"": ""c2"", ""ext"": ""mp3"" }
  ],
  ""helpResources"": [
    { ""id"": ""h1"", ""sort"": 2, ""title"": ""second"", ""fileName"": ""help-a"", ""fileType"": ""mp4"" },
    { ""id"": ""h2"", ""sort"": 1, ""title"": ""first"", ""fileName"": ""help-a"", ""fileType"": ""mp4"" },
    { ""id"": ""h3"", ""sort"": 1, ""title"": ""other"", ""fileName"": ""help-b"", ""fileType"": ""mp4"" }
  ]
}";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own directory, which
        /// DisposeAsync deletes.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "http-tests-" + Guid.NewGuid().ToString("N"));
        private WebApplication _app;
        private Store _store;

        /// <summary>
        /// Runs before each test; the token and upload URL are reset because TokenBox.Default and
        /// FileClient.Default keep whatever the previous test left.
        /// </summary>
        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(_dir);
            var seedFile = Path.Combine(_dir, "seed.json");
            File.WriteAllText(seedFile, Seed);
            await StartServer(seedFile);
            TokenBox.Default.Token = null;
            FileClient.Default.UploadUrl = "/assist/file/upload";
        }

        /// <summary>Starts the server (again) with the given seed and points the clients at it.</summary>
        private async Task StartServer(string seedFile)
        {
            // A restart with another seed disposes the running server first, so only one is alive
            // and DisposeAsync stops the last one.
            if (_app != null) await _app.DisposeAsync();
            (_app, _store) = await StandInServer.StartAsync("http://127.0.0.1:0", seedFile);
            // Port 0 lets the system pick a free port; the real one is read back from the started
            // app's first URL and given to ServiceUrls.Default so the clients reach this server.
            var port = new Uri(_app.Urls.First()).Port;
            ServiceUrls.Default.ServerIpOrName = "127.0.0.1";
            ServiceUrls.Default.ServerHttpPort = port;
        }

        /// <summary>The shipped example seed, stubs/Server/seed.json, found from the test output upwards.</summary>
        private static string ShippedSeed()
        {
            // Climbs the parent directories of the test output until one holds the seed file.
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "seed.json"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "Server", "seed.json");
        }

        /// <summary>
        /// Reads a file named in the seed, relative to the seed's directory, so a download can be
        /// compared byte for byte.
        /// </summary>
        private static byte[] SeededBytes(string seedFile, string path) =>
            File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(seedFile), path));

        public async Task DisposeAsync()
        {
            await _app.DisposeAsync();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Stores the token in TokenBox.Default, so later client calls are made as this user, and
        /// also returns it.
        /// </summary>
        private static string Login(string user = "teacher1", string password = "pw1") =>
            TokenBox.Default.Token = LoginClient.Default.Login(user, password, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET");

        private string WriteFile(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void LoginThenReadCurrentUser()
        {
            Assert.StartsWith("Bearer ", Login());
            var user = UserClient.Default.GetCurrentUserDetail();
            Assert.Equal("teacher1", user.UserName);
            Assert.Equal("13800000001", user.PhoneNum);
        }

        [Fact]
        public void SignInRefusalsCarryTheServerMessage()
        {
            // The server's refusal text reaches the caller as the exception's Message, both for a
            // wrong password and for an unknown user.
            Assert.Equal("用户名或密码错误.", Assert.Throws<FriendlyMessageException>(() => Login(password: "wrong")).Message);
            Assert.Equal("用户不存在,请核实用户名.", Assert.Throws<FriendlyMessageException>(() => Login("nobody")).Message);
            // A second sign-in ends the first token, with the text that sends the shell back to the login view.
            var first = Login();
            Login();
            TokenBox.Default.Token = first;
            Assert.Equal("用户登入已失效,可能是用户已在其它设备登入,请重新登入.",
                Assert.Throws<FriendlyMessageException>(() => UserClient.Default.GetCurrentUserDetail()).Message);
        }

        [Fact]
        public void QuadenoUserIsRegisteredOnFirstLogin()
        {
            // Login by id is refused until Register has created the user; Register answers true
            // for a new id and false for one already taken, and the token from the later Login
            // belongs to the registered user.
            Assert.Equal("用户不存在,请核实用户名.", Assert.Throws<FriendlyMessageException>(() => QuadenoClient.Default.Login("q-1")).Message);
            Assert.True(QuadenoClient.Default.Register("q-1", "张三", "abc", "一小"));
            Assert.False(QuadenoClient.Default.Register("q-1", "张三", "abc", "一小"));
            TokenBox.Default.Token = QuadenoClient.Default.Login("q-1");
            Assert.Equal("张三", UserClient.Default.GetCurrentUserDetail().UserName);
        }

        [Fact]
        public void QuadenoRegistrationKeepsQuotesInTheCompanyName()
        {
            // The quotes must survive the request encoding and come back unchanged in the user's
            // details.
            Assert.True(QuadenoClient.Default.Register("q-2", "张三", "abc", "\"红星\"小学"));
            TokenBox.Default.Token = QuadenoClient.Default.Login("q-2");
            Assert.Equal("\"红星\"小学", UserClient.Default.GetCurrentUserDetail().Company);
        }

        [Fact]
        public void ChangePasswordWithSmsCode()
        {
            Assert.True(SmsClient.Default.AskVerificationCode("13800000001"));
            Assert.Equal("验证码错误.", Assert.Throws<FriendlyMessageException>(() => UserClient.Default.ChangePassword("13800000001", "x", "new")).Message);
            // The valid code is read straight from the server's store; after the change, signing
            // in with the new password must succeed.
            Assert.True(UserClient.Default.ChangePassword("13800000001", _store.SmsCodes["13800000001"], "new"));
            Assert.StartsWith("Bearer ", Login(password: "new"));
        }

        [Fact]
        public void ReadCatalogueAndCreatingResources()
        {
            // Only v1 has no parent; asking for g1 gives its one child b1, whose seeded
            // ContentFiles are read back as ContentFileIds.
            Assert.Equal(new[] { "v1" }, CatalogClient.Default.GetRootCatalog().Select(c => c.Id));
            var books = CatalogClient.Default.GetCatalog("g1");
            Assert.Equal("一年级上册", books.Single().Name);
            Assert.Equal("f1", books.Single().Child.ContentFileIds.Single());
            // The basic info keeps the seed's order, and the grade filter leaves only c1.
            Assert.Equal(new[] { "一年级", "二年级" }, CreatingClient.Default.GetCreatingBasicInfoList().Select(b => b.Grade));
            Assert.Equal("c1", CreatingClient.Default.GetCreatingFileInfoList(grade: "一年级").Single().FileId);
        }

        [Fact]
        public void TeacherInfoIsUnpaidUntilSet()
        {
            Login();
            var teacher = CatalogClient.Default.GetTeacherInfo();
            // Before any membership the level is an empty string, the key is null and the grade
            // list is empty.
            Assert.Equal("", teacher.MembershipLevel);
            Assert.Null(teacher.AesKey);
            Assert.Empty(teacher.Grades);

            // Binding version v1 and setting a membership in the store make g1, the grade under
            // v1, appear together with the level and key.
            Assert.True(QuadenoClient.Default.BindBook("v1"));
            _store.SetMembership("teacher1", "RT1", "key");
            teacher = CatalogClient.Default.GetTeacherInfo();
            Assert.Equal(("RT1", "key"), (teacher.MembershipLevel, teacher.AesKey));
            Assert.Equal("g1", teacher.Grades.Single().CatalogueId);
        }

        [Fact]
        public void StoredFileDownloadsWithMd5Check()
        {
            // The file is put straight into the server's store inside Locked, whose result is the
            // new file's id.
            var id = _store.Locked(() => _store.AddFile("song.xml", "application/xml", Encoding.UTF8.GetBytes("<score-partwise/>")).Id);
            var save = Path.Combine(_dir, "save");

            var local = FileClient.Default.DownloadWithCacheByFileId(id, save);
            // The download is saved inside the save directory under the stored file name.
            Assert.Equal(Path.Combine(save, "song.xml"), local);
            Assert.Equal("<score-partwise/>", File.ReadAllText(local));

            var url = FileClient.Default.GetFileInfo(id).Url;
            // A checksum other than the file's raises FileNotFoundException; an unknown id in the
            // URL raises FriendlyMessageException whose LogMessage carries the NotFound status.
            Assert.Throws<FileNotFoundException>(() => HttpFileDownloader.HttpDownload(save, "bad.xml", url, "00000000000000000000000000000000"));
            var missing = Assert.Throws<FriendlyMessageException>(() => HttpFileDownloader.HttpDownload(save, "x.xml", url.Replace(id, "nope")));
            Assert.Contains("NotFound", missing.LogMessage);
        }

        [Fact]
        public async Task CacheAnswersWithoutTheServer()
        {
            Login();
            var path = WriteFile("a.txt", "hello");
            // Uploading needs the token from Login; the MD5 of the local file is what the cached
            // copy is checked against.
            var url = FileClient.Default.UploadFile(path);
            var md5 = Md5.GetMd5(new System.IO.FileInfo(path));
            var save = Path.Combine(_dir, "cache");
            var first = HttpFileDownloader.HttpDownloadWithCache(save, "a.txt", url, md5);

            // With the server stopped, the same name, URL and MD5 still return the same path, so
            // that answer comes from the cache.
            await _app.StopAsync();
            Assert.Equal(first, HttpFileDownloader.HttpDownloadWithCache(save, "a.txt", url, md5));
            // Without the cache, the missing server is a failed download, and an API call is a WebException.
            Assert.Throws<FriendlyMessageException>(() => HttpFileDownloader.HttpDownload(save, "b.txt", url));
            Assert.Throws<WebException>(() => CatalogClient.Default.GetRootCatalog());
        }

        [Fact]
        public void ScoreUploadsBothFilesAndReadsTheResult()
        {
            Login();
            var xml = WriteFile("s.xml", "<score-partwise><note><pitch/></note><note><rest/></note><note><pitch/></note></score-partwise>");
            var wav = WriteFile("r.wav", "RIFF");
            // The XML has three notes, one of them a rest, and the expected count is 2; the speed
            // comes back as the value sent.
            var result = ScoreClient.Default.GetScoreResultDetailByFile(xml, wav, "90");
            Assert.Equal((2, 90), (result.NoteCount, result.SampleSpeed));
        }

        [Fact]
        public void ErrorLogIsSentToTheServer()
        {
            // No sign-in is needed; the store keeps the posted entry, whose type is the
            // exception's full type name and whose content is Base64 text containing the message.
            Assert.True(OnlineLogger.Default.TryAddErrorLog(new InvalidOperationException("boom"), "MimeNo"));
            var log = Assert.Single(_store.Logs);
            Assert.Equal("System.InvalidOperationException", (string)log["type"]);
            Assert.Contains("boom", ((string)log["content"]).DecodeBase64());
        }

        [Fact]
        public void SearchHelpResources()
        {
            Login();
            // help-a matches h1 and h2 but not h3, and the items come in sort order, so "first"
            // (sort 1) precedes "second" (sort 2).
            var found = SupportClient.Default.GetHelpResourceAndCount("help-a");
            Assert.Equal(2, found.Total);
            Assert.Equal(new[] { "first", "second" }, found.Items.Select(i => i.Title));
        }

        [Fact]
        public async Task ShippedSeedElementDownloadsItsFiles()
        {
            var seed = ShippedSeed();
            // Restarts the server with the shipped seed instead of the one in Seed.
            await StartServer(seed);
            // As 025 does from the chapter on: its teach types, the elements of one, the element's content files.
            var teachType = CatalogClient.Default.GetCatalog("c1").Single(t => t.Name == "知识与技能");
            // Single throws unless exactly one entry has the name, both here and for the teach
            // type above.
            var element = CatalogClient.Default.GetCatalog(teachType.Id).Single(e => e.Name == "快乐识谱");
            var save = Path.Combine(_dir, "内容");
            var files = element.Child.ContentFileIds.Select(id => FileClient.Default.DownloadWithCacheByFileId(id, save)).ToList();

            // The layout that the staff-reading screen reads: the pitch list, "0" single-tone audio, a "1" tone group.
            Assert.Equal(new[] { "tones.txt", "0C.wav", "1a.drum", "1a.xml", "1a.wav" }, files.Select(Path.GetFileName));
            // The fourth file is the score XML: it must equal the seed's files/song.xml byte for
            // byte and parse into two bars.
            Assert.Equal(SeededBytes(seed, "files/song.xml"), File.ReadAllBytes(files[3]));
            Assert.Equal(2, Score.FromXmlFile(files[3], "", true).MasterBars.Count);
        }

        [Fact]
        public async Task ShippedSeedHelpAnswersBeforeSignIn()
        {
            var seed = ShippedSeed();
            await StartServer(seed);
            // No token: help is asked for from the login and password views.
            var help = SupportClient.Default.GetHelpResourceAndCount("LOGIN").Items.Single();
            // The help item's URL and MD5 feed the cached download, which must give the bytes of
            // the seed's files/blank.png.
            var local = HttpFileDownloader.HttpDownloadWithCache(Path.Combine(_dir, "help"), "login.png", help.FileUrl, help.Md5);
            Assert.Equal(SeededBytes(seed, "files/blank.png"), File.ReadAllBytes(local));
        }
    }
}
