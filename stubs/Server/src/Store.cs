// Stand-in for the program's server: the in-memory data behind the stand-in endpoints.
// Users come from the seed file or from the server's own register call; files come from uploads or from the seed
// file's list (read from paths relative to the seed file); nothing is written to disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

namespace Server
{
    public class UserRecord
    {
        public string Id { get; set; } = Guid.NewGuid().ToString("N");
        public string Username { get; set; }
        public string Password { get; set; }
        public string SpecialVersion { get; set; } = "";
        public string IdNum { get; set; }
        public string PhoneNum { get; set; }
        public string Role { get; set; } = "TEACHER";
        public string Company { get; set; }
        public string Degree { get; set; }
        public int Sex { get; set; }
        public string Image { get; set; }
        public string QuadenoUserId { get; set; }
        public string PhoneMd5 { get; set; }
        /// <summary>The textbook version bound through bind_book; its children are the teacher's grades.</summary>
        public string BookId { get; set; }
        /// <summary>Unpaid (empty) and no key unless a test's own call sets them through Store.SetMembership.</summary>
        internal string MembershipLevel { get; set; } = "";
        internal string AesKey { get; set; }
    }

    public class StoredFile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public byte[] Bytes { get; set; }
        public string Md5 { get; set; }
    }

    /// <summary>A file that the seed names by id: its name, and its path relative to the seed file.</summary>
    public class SeededFile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }

    public class Seed
    {
        public List<UserRecord> Users { get; set; } = new();
        public List<JsonObject> Catalogues { get; set; } = new();
        public List<JsonObject> Creating { get; set; } = new();
        public List<JsonObject> HelpResources { get; set; } = new();
        public List<SeededFile> Files { get; set; } = new();
    }

    public class Store
    {
        private readonly object _lock = new();
        private readonly Seed _data;
        private readonly Dictionary<string, string> _tokens = new();
        private readonly Dictionary<string, StoredFile> _files = new();
        private readonly List<JsonObject> _logs = new();

        /// <summary>Codes the stand-in SMS gateway "sent", by phone number.</summary>
        public Dictionary<string, string> SmsCodes { get; } = new();

        public Store(string seedFile)
        {
            _data = string.IsNullOrEmpty(seedFile)
                ? new Seed()
                : JsonSerializer.Deserialize<Seed>(System.IO.File.ReadAllText(seedFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            // Seeded files are kept under the ids that the seed names, beside uploaded ones.
            foreach (var file in _data.Files)
            {
                var path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(seedFile)), file.Path);
                AddFile(file.Name, ContentType(file.Name), System.IO.File.ReadAllBytes(path), file.Id);
            }
        }

        public static string ContentType(string name) =>
            new FileExtensionContentTypeProvider().TryGetContentType(name, out var type) ? type : "application/octet-stream";

        public T Locked<T>(Func<T> func)
        {
            lock (_lock) return func();
        }

        public IEnumerable<UserRecord> Users => _data.Users;
        public IEnumerable<JsonObject> Catalogues => _data.Catalogues;
        public IEnumerable<JsonObject> Creating => _data.Creating;
        public IEnumerable<JsonObject> HelpResources => _data.HelpResources;
        public List<JsonObject> Logs => _logs;

        public void AddUser(UserRecord user) => _data.Users.Add(user);

        /// <summary>Issues a new token; the user's older tokens stop working (signed in on another device).</summary>
        public string IssueToken(UserRecord user)
        {
            foreach (var old in _tokens.Where(t => t.Value == user.Id).Select(t => t.Key).ToList()) _tokens.Remove(old);
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = user.Id;
            return token;
        }

        public UserRecord UserByToken(string token) =>
            token != null && _tokens.TryGetValue(token, out var id) ? _data.Users.FirstOrDefault(u => u.Id == id) : null;

        /// <summary>Keeps a file under the given id, or under a new one.</summary>
        public StoredFile AddFile(string name, string contentType, byte[] bytes, string id = null)
        {
            var file = new StoredFile
            {
                Id = id ?? Guid.NewGuid().ToString("N"), Name = name, ContentType = contentType, Bytes = bytes,
                Md5 = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant()
            };
            _files[file.Id] = file;
            return file;
        }

        public StoredFile File(string id) => id != null && _files.TryGetValue(id, out var f) ? f : null;

        /// <summary>For a test's own call only: no endpoint sets the membership level or the content key.</summary>
        public void SetMembership(string username, string level, string aesKey)
        {
            lock (_lock)
            {
                var user = _data.Users.First(u => u.Username == username);
                user.MembershipLevel = level;
                user.AesKey = aesKey;
            }
        }
    }
}
