// The stand-in Solrivik server: serves the endpoints QuadaRio's ClientContextController calls and keeps users (from the
// users file), sessions, mails, files, keys and access descriptors in memory. All encryption is done by the client.
// Usage: SolrivikServer.exe --port 8642 --users users.txt [--saml-user ADDRESS] [--secupass-policy REGEX] [--no-pip]
// Users file, one line per user: "address password [options]", options (space or comma separated): disclaimer, verify,
// tfa=CODE, submitbox, tfanew (new recipients need TFA entries), dldisclaimer (download disclaimer). '#' starts a comment.
// Test hooks: POST test/users with "address password [options]" adds a user; POST test/version with "4.40.0" sets the
// version api/2/info reports; POST test/secupass-policy with a regex (or nothing) sets the SecuPass policy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace SolrivikServer
{
    class User
    {
        public string Email, Password, TfaCode, Code, Salt, PublicKey, PrivateKey, LockedBy;
        public HashSet<string> Options = new HashSet<string>();
        public bool Verified, DisclaimerAccepted, Disabled;
        public int WrongCodes;
        public Dictionary<string, object> Submitbox;
        public HashSet<string> AcceptedMails = new HashSet<string>();
        public bool Has(string option) => Options.Contains(option);
    }

    class Session { public string Id, Csrf, LastDisclaimerMail; public User User; public bool Pending; }

    class Mail
    {
        public Dictionary<string, object> Data;
        public User Owner;
        public HashSet<string> Readers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public bool Sent;
        public string Uuid => (string)Data["uuid"];
    }

    class StoredFile { public string Uuid, Name, Folder; public byte[][] Segments; public long Size; public bool Committed; }

    class Descriptor { public string Email, Uuid, AccessKey, PendingKey; public bool Clone; }

    class ApiError : Exception
    {
        public int Status; public string Type; public string[] Codes;
        public ApiError(int status, string type, string message, params string[] codes) : base(message) { Status = status; Type = type; Codes = codes; }
    }

    static class Program
    {
        static string Version = "4.45.0";
        const string LoginDisclaimer = "By signing in you accept the terms of use of this Solrivik server.";
        const string DownloadDisclaimer = "The files of this delivery may only be used for the purpose they were sent for.";
        static readonly object sync = new object();
        static readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        static readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        static readonly Dictionary<string, Mail> mails = new Dictionary<string, Mail>(), folders = new Dictionary<string, Mail>();
        static readonly Dictionary<string, KeyValuePair<Mail, string>> deliveries = new Dictionary<string, KeyValuePair<Mail, string>>();
        static readonly Dictionary<string, StoredFile> files = new Dictionary<string, StoredFile>();
        static readonly Dictionary<string, string> samlTickets = new Dictionary<string, string>(), tickets = new Dictionary<string, string>();
        static readonly List<Descriptor> descriptors = new List<Descriptor>();
        static readonly List<KeyValuePair<Mail, User>> tfaEntries = new List<KeyValuePair<Mail, User>>();
        static readonly List<object> amplitudeEvents = new List<object>();
        static int port;
        static string samlUser, policy;
        static bool pip = true;
        static Dictionary<string, object> config;

        static void Main(string[] args)
        {
            string usersFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--users": usersFile = args[++i]; break;
                    case "--saml-user": samlUser = args[++i]; break;
                    case "--secupass-policy": policy = args[++i]; break;
                    case "--no-pip": pip = false; break;
                    default: Console.Error.WriteLine("Unknown argument " + args[i]); return;
                }
            }
            if (port <= 0 || usersFile == null)
            {
                Console.Error.WriteLine("Usage: SolrivikServer --port PORT --users FILE [--saml-user ADDRESS] [--secupass-policy REGEX] [--no-pip]");
                return;
            }
            foreach (string line in File.ReadAllLines(usersFile))
            {
                string[] t = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length < 2 || t[0].StartsWith("#"))
                {
                    continue;
                }
                User u = new User { Email = t[0], Password = t[1] };
                foreach (string option in t.Skip(2).SelectMany(o => o.Split(',')).Where(o => o.Length > 0))
                {
                    string[] kv = option.Split(new[] { '=' }, 2);
                    u.Options.Add(kv[0].ToLowerInvariant());
                    if (kv[0] == "tfa" && kv.Length > 1) u.TfaCode = kv[1];
                }
                users[u.Email] = u;
            }
            const long day = 86400000L;
            config = D("securityLevel1", true, "securityLevel2", true, "securityLevel3", true, "securityLevel4", true, "secuPassEnabled", true,
                "expirationMin", day, "expirationMax", 90 * day, "enableExpirationDate", true, "cleanupEnabled", true, "deliveryTextBodyMaxSize", 1000000L,
                "csscolorTheme", "#1d5b8f", "secuPassPolicyRegex", policy, "submitboxDisabledGlobal", false, "submitboxRandomizeUrl", false);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Solrivik stand-in server on http://127.0.0.1:" + port + "/ with " + users.Count + " users");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            HttpListenerResponse rs = ctx.Response;
            object result;
            int status = 200;
            string contentType = "application/json";
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                lock (sync)
                {
                    result = Route(ctx.Request, rs, body);
                }
                status = rs.StatusCode == 302 ? 302 : result == null ? 204 : 200;
            }
            catch (Exception e)
            {
                ApiError error = e as ApiError ?? new ApiError(e is FormatException || e is InvalidCastException || e is NullReferenceException ? 400 : 500, "ValidationException", e.Message);
                status = error.Status;
                if (status == 401)
                {
                    if (error.Codes.Length > 0)
                    {
                        rs.Headers.Add("Authorization-Error", error.Codes[0]);
                        rs.Headers.Add("Authorization-Errors", string.Join(",", error.Codes));
                    }
                    result = "<html><body><h1>Login</h1><span id=\"errorType\">" + HttpUtility.HtmlEncode(error.Type) + "</span><span id=\"errorMessage\">" + HttpUtility.HtmlEncode(error.Message) + "</span></body></html>";
                }
                else
                {
                    result = D("error", D("uuid", Guid.NewGuid().ToString(), "errorType", error.Type, "cause", error.Message, "message", error.Message,
                        "requestUri", ctx.Request.Url.ToString(), "metadata", new Dictionary<string, string>()));
                }
            }
            byte[] bytes = result as byte[];
            if (bytes != null)
            {
                contentType = "application/octet-stream";
            }
            else if (result is string text)
            {
                contentType = "text/html; charset=utf-8";
                bytes = Encoding.UTF8.GetBytes(text);
            }
            else
            {
                bytes = result == null ? new byte[0] : Encoding.UTF8.GetBytes(json.Serialize(result));
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + status);
            try
            {
                rs.StatusCode = status;
                rs.ContentType = contentType;
                rs.ContentLength64 = bytes.Length;
                rs.OutputStream.Write(bytes, 0, bytes.Length);
                rs.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Reply failed: " + e.Message);
            }
        }

        static object Route(HttpListenerRequest rq, HttpListenerResponse rs, byte[] body)
        {
            string key = rq.HttpMethod + " " + rq.Url.AbsolutePath.Trim('/');
            string[] g = null;
            bool R(string pattern)
            {
                Match m = Regex.Match(key, "^" + pattern + "$");
                g = m.Groups.Cast<Group>().Skip(1).Select(x => x.Value).ToArray();
                return m.Success;
            }
            NameValueCollection q = rq.QueryString;

            // Without a session
            if (R("POST j_security_check")) return Login(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)), rs);
            if (R("GET saml/login"))
            {
                if (samlUser == null) throw new ApiError(404, "NotFoundException", "SAML login is not configured.");
                rs.Redirect("http://localhost:" + port + "/idp/login");
                return "";
            }
            if (R("GET idp/login"))
            {
                // The identity provider here asks for no credentials and issues a ticket for the
                // configured --saml-user at once, while a real SAML identity provider
                // authenticates the user before asserting an identity.
                string ticket = NewId();
                samlTickets[ticket] = samlUser;
                rs.Redirect("http://127.0.0.1:" + port + "/saml/acs?ticket=" + ticket);
                return "";
            }
            if (R("GET saml/acs"))
            {
                string ticket = q["ticket"] ?? "";
                User samlAccount = samlTickets.TryGetValue(ticket, out string address) ? FindUser(address) : null;
                if (samlAccount == null) throw new ApiError(401, "AuthorizationRefused", "Unknown SAML ticket.");
                samlTickets.Remove(ticket);
                NewSession(rs, samlAccount, false);
                return "<html><body>Signed in as " + HttpUtility.HtmlEncode(samlAccount.Email) + ".</body></html>";
            }
            if (R("POST amplitude"))
            {
                // Amplitude's HTTP API rejects a missing or invalid api_key and reports
                // payload_size_bytes and server_upload_time as well. This endpoint accepts any
                // JSON object without checking a key, keeps it for GET amplitude/events and
                // answers with only code and events_ingested.
                object ev = json.DeserializeObject(Encoding.UTF8.GetString(body));
                amplitudeEvents.Add(ev);
                return D("code", 200, "events_ingested", Arr(((Dictionary<string, object>)ev)["events"]).Count());
            }
            if (R("GET amplitude/events")) return amplitudeEvents;
            // Tests switch boolean client-config flags (security levels, SecuPass) at run time; new sessions get them.
            if (R("POST test/client-config"))
            {
                foreach (var kv in Obj(body).Where(kv => kv.Value is bool && config.ContainsKey(kv.Key)).ToList()) config[kv.Key] = kv.Value;
                return config;
            }
            if (R("GET test/last-code")) return FindUser(q["user"])?.Code ?? throw new ApiError(404, "NotFoundException", "No code was sent to " + q["user"]);
            if (R("POST test/users"))
            {
                string[] t = Encoding.UTF8.GetString(body).Split(' ');
                users[t[0]] = new User { Email = t[0], Password = t[1], Options = new HashSet<string>(t.Skip(2)) };
                return null;
            }
            if (R("POST test/version")) return Version = Encoding.UTF8.GetString(body);
            if (R("POST test/secupass-policy")) return config["secuPassPolicyRegex"] = policy = body.Length == 0 ? null : Encoding.UTF8.GetString(body);
            if (R("GET api/2/info")) return D("version", Version);
            if (R("GET api/2/profile")) return D("profile", D("samlLoginUrl", samlUser == null ? null : "saml/login"));
            if (R("POST api/2/account-verification"))
            {
                Dictionary<string, object> o = Obj(body);
                User account = FindUser(Str(o, "username"));
                return D("verified", account != null && CheckCode(account, Str(o, "code")));
            }

            Match cookie = Regex.Match(rq.Headers["Cookie"] ?? "", "JSESSIONID=([^;,\\s]+)");
            if (!cookie.Success || !sessions.TryGetValue(cookie.Groups[1].Value, out Session s)) throw new ApiError(401, "AuthorizationRefused", "No valid session; please log in.");
            if (rq.HttpMethod != "GET" && rq.Headers["X-Anti-CSRF-Token"] != s.Csrf) throw new ApiError(403, "AccessDeniedException", "Missing or wrong anti-CSRF token.");
            User u = s.User;
            if (R("GET api/2/user/login-disclaimer")) return D("disclaimer", D("disclaimerText", LoginDisclaimer, "disclaimerHash", Hash(LoginDisclaimer)));
            if (R("POST api/2/user/login-disclaimer"))
            {
                bool accepted = Str(Obj(body), "disclaimerHash") == Hash(LoginDisclaimer);
                if (accepted) u.DisclaimerAccepted = !(s.Pending = false);
                return D("accepted", accepted);
            }
            if (s.Pending) throw new ApiError(401, "AuthorizationRefused", "The login disclaimer has to be accepted first.", "9");
            if (R("POST api/2/logout"))
            {
                sessions.Remove(s.Id);
                return null;
            }
            if (R("GET api/2/user")) return D("user", UserJson(u));
            if (R("GET api/2/client-config")) return D("config", config);
            if (R("GET api/2/template/secupass-policy-hint")) return D("template", D("content", policy == null ? "Any SecuPass of 1 to 100 characters." : "The SecuPass has to match " + policy + "."));

            // Keys and access descriptors
            if (R("GET api/2/user/keys"))
            {
                if (u.PublicKey == null) throw NoSecuPass(u);
                return D("publicKey", u.PublicKey, "encryptedPrivateKey", u.PrivateKey, "secuPassGenerationSalt", u.Salt);
            }
            if (R("PUT api/2/user/keys"))
            {
                Dictionary<string, object> o = Obj(body);
                if (new[] { "publicKey", "encryptedPrivateKey", "secuPassGenerationSalt" }.Any(k => string.IsNullOrWhiteSpace(Str(o, k)))) throw new ApiError(400, "ValidationException", "The key pair is incomplete.");
                if (u.PublicKey != null)
                {
                    if (!Bool(o, "replace") || u.LockedBy != s.Id) throw new ApiError(409, "CannotChangeKeyPairException", "A key pair is already registered; it can only be replaced while locked.");
                    List<Descriptor> clones = descriptors.Where(d => Is(d.Email, u) && d.Clone).ToList();
                    descriptors.RemoveAll(d => Is(d.Email, u) && !d.Clone && d.AccessKey != null && clones.Any(c => c.Uuid == d.Uuid));
                    clones.ForEach(c => c.Clone = false);
                }
                u.PublicKey = Str(o, "publicKey");
                u.PrivateKey = Str(o, "encryptedPrivateKey");
                u.Salt = Str(o, "secuPassGenerationSalt");
                return D("user", UserJson(u));
            }
            if (R("POST api/2/user/keys/lock"))
            {
                if (u.PublicKey == null) throw NoSecuPass(u);
                if (u.LockedBy != null && u.LockedBy != s.Id && sessions.ContainsKey(u.LockedBy)) throw new ApiError(409, "CannotChangeKeyPairException", "The public key is locked by another session.");
                u.LockedBy = s.Id;
                return null;
            }
            if (R("DELETE api/2/user/keys/lock"))
            {
                u.LockedBy = null;
                return null;
            }
            if (R("GET api/2/users/public-keys"))
            {
                return D("users", (q.GetValues("email") ?? new string[0]).Select(e => FindUser(e)).Where(x => x != null)
                    .Select(x => D("email", x.Email, "publicKey", x.LockedBy == null ? x.PublicKey : null)).ToList());
            }
            if (R("GET api/2/access-descriptor/([^/]+)"))
            {
                Descriptor own = Own(u).FirstOrDefault(d => d.Uuid == g[0]) ?? throw new ApiError(404, "NotFoundException", "No access descriptor for " + g[0]);
                return D("accessDescriptor", DJ(own));
            }
            if (R("POST api/2/access-descriptors"))
            {
                foreach (Dictionary<string, object> o in Arr(json.DeserializeObject(Encoding.UTF8.GetString(body))))
                {
                    Descriptor d = new Descriptor { Email = Str(o, "email"), Uuid = Str(o, "accessibleUuid"), AccessKey = Str(o, "accessKey"), PendingKey = Str(o, "pendingKey") };
                    Mail m = mails.TryGetValue(d.Uuid ?? "", out Mail mail) ? mail : files.TryGetValue(d.Uuid ?? "", out StoredFile f) ? folders[f.Folder] : throw new ApiError(404, "NotFoundException", "Nothing to grant access to: " + d.Uuid);
                    if (m.Owner != u && !Own(u).Any(x => x.Uuid == d.Uuid)) throw new ApiError(403, "AccessDeniedException", "No right to grant access to " + d.Uuid);
                    if (d.Email == null || (d.AccessKey ?? d.PendingKey) == null) throw new ApiError(400, "ValidationException", "An access descriptor needs an email and a key.");
                    descriptors.RemoveAll(x => x.Uuid == d.Uuid && !x.Clone && string.Equals(x.Email, d.Email, StringComparison.OrdinalIgnoreCase));
                    descriptors.Add(d);
                }
                return null;
            }
            if (R("GET api/2/access-descriptors"))
            {
                int offset = int.Parse(q["offset"] ?? "0"), limit = int.Parse(q["limit"] ?? "500");
                return D("accessDescriptors", Own(u).Skip(offset).Take(limit).Select(DJ).ToList());
            }
            if (R("POST api/2/access-descriptors/clones"))
            {
                foreach (Dictionary<string, object> o in Arr(json.DeserializeObject(Encoding.UTF8.GetString(body))))
                {
                    string uuid = Str(o, "accessibleUuid");
                    if (!Own(u).Any(d => d.Uuid == uuid)) throw new ApiError(404, "NotFoundException", "No access descriptor to clone for " + uuid);
                    descriptors.RemoveAll(d => d.Clone && d.Uuid == uuid && Is(d.Email, u));
                    descriptors.Add(new Descriptor { Email = u.Email, Uuid = uuid, AccessKey = Str(o, "accessKey"), Clone = true });
                }
                return null;
            }
            if (R("DELETE api/2/access-descriptors/clones"))
            {
                descriptors.RemoveAll(d => d.Clone && Is(d.Email, u));
                return null;
            }
            if (R("GET api/2/access-descriptors/pending")) return D("accessDescriptors", Pending(u).Select(d => D("accessibleUuid", d.Uuid, "pendingKey", d.PendingKey)).ToList());
            if (R("POST api/2/access-descriptors/pending/release"))
            {
                Dictionary<string, object> o = Obj(body);
                if (u.Salt == null) throw NoSecuPass(u);
                if (Str(o, "secuPassGenerationSalt") != u.Salt) throw new ApiError(400, "SecuPassException", "The SecuPass does not match the registered one.");
                List<object> released = new List<object>();
                foreach (Dictionary<string, object> a in Arr(o.TryGetValue("accessDescriptors", out object list) ? list : null))
                {
                    Descriptor p = Pending(u).FirstOrDefault(d => d.Uuid == Str(a, "accessibleUuid"));
                    if (p != null && Str(a, "accessKey") != null)
                    {
                        p.PendingKey = null;
                        p.AccessKey = Str(a, "accessKey");
                        released.Add(DJ(p));
                    }
                }
                return D("accessDescriptors", released);
            }

            // Mails
            if (R("POST api/2/mail"))
            {
                Dictionary<string, object> o = Obj(body);
                int level = (int)Long(o, "securityLevel");
                if (level % 10 != 0 || level < 0 || level > 30) throw new ApiError(400, "ValidationException", "Unknown security level " + level);
                if ((Str(o, "body") ?? "").Length > (long)config["deliveryTextBodyMaxSize"]) throw new ApiError(400, "ValidationException", "The mail body is too long.");
                Mail m = new Mail { Owner = u };
                m.Data = D("uuid", NewId(), "folderUuid", NewId(), "ownerDeliveryUuid", NewId(), "securityLevel", level, "subject", Str(o, "subject"), "body", Str(o, "body"),
                    "from", u.Email, "bccRecipients", Strs(o, "bccRecipients"), "expirationPeriod", Long(o, "expirationPeriod"), "createdDate", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                m.Readers.Add(u.Email);
                mails[m.Uuid] = m;
                folders[(string)m.Data["folderUuid"]] = m;
                deliveries[(string)m.Data["ownerDeliveryUuid"]] = new KeyValuePair<Mail, string>(m, u.Email);
                return D("mail", MailJson(m, u, s));
            }
            if (R("GET api/2/mail/([^/]+)")) return D("mail", MailJson(Readable(g[0], u), u, s));
            if (R("GET api/2/delivery/([^/]+)/mail")) return D("mail", MailJson(ByDelivery(g[0], u), u, s));
            if (R("POST api/2/mail/([^/]+)/send"))
            {
                Mail m = Owned(Readable(g[0], u), u);
                if (!m.Sent)
                {
                    m.Sent = true;
                    foreach (string r in (string[])m.Data["bccRecipients"]) AddRecipient(m, r);
                }
                return D("mail", MailJson(m, u, s));
            }
            if (R("POST api/2/(mail|delivery)/([^/]+)/forward"))
            {
                string[] recipients = Strs(Obj(body), "recipients");
                // Anyone may have a level-1 mail forwarded to himself; other forwards need a reader.
                Mail m = g[0] == "delivery" ? ByDelivery(g[1], u) : mails.TryGetValue(g[1], out Mail open) && (int)open.Data["securityLevel"] == 0
                    && recipients.Length > 0 && recipients.All(r => Is(r, u)) ? open : Readable(g[1], u);
                if (!m.Sent) throw new ApiError(409, "ValidationException", "Only a sent mail can be forwarded.");
                if (recipients.Length == 0) throw new ApiError(400, "EmailValidationException", "No recipients to forward to.");
                m.Data["bccRecipients"] = ((string[])m.Data["bccRecipients"]).Union(recipients, StringComparer.OrdinalIgnoreCase).ToArray();
                foreach (string r in recipients) AddRecipient(m, r);
                return D("mail", MailJson(m, u, s));
            }
            if (R("GET api/2/user/tfa-recipients")) return D("users", tfaEntries.Where(t => t.Key.Owner == u).Select(t => UserJson(t.Value)).ToList());
            if (R("GET api/2/mail/([^/]+)/tfa-recipients"))
            {
                Mail m = Owned(Readable(g[0], u), u);
                return D("users", tfaEntries.Where(t => t.Key == m).Select(t => UserJson(t.Value)).ToList());
            }
            if (R("PUT api/2/user/tfa-recipients"))
            {
                string[] confirmed = Arr(Obj(body).TryGetValue("users", out object list) ? list : null).Select(x => Str(x, "email")).ToArray();
                tfaEntries.RemoveAll(t => t.Key.Owner == u && confirmed.Any(e => Is(e, t.Value)));
                return null;
            }
            if (R("GET api/2/user/download-disclaimer")) return D("disclaimer", s.LastDisclaimerMail == null ? null : D("disclaimerText", DownloadDisclaimer, "disclaimerHash", Hash(DownloadDisclaimer), "mailUuid", s.LastDisclaimerMail));
            if (R("POST api/2/user/download-disclaimer"))
            {
                Dictionary<string, object> o = Obj(body);
                Mail m = Readable(Str(o, "mailUuid") ?? "", u);
                bool accepted = Str(o, "disclaimerHash") == Hash(DownloadDisclaimer);
                if (accepted) u.AcceptedMails.Add(m.Uuid);
                return D("accepted", accepted);
            }

            // Folders and files
            if (R("GET api/2/folder/([^/]+)/children"))
            {
                Mail m = Readable(FolderMail(g[0]).Uuid, u);
                return D("folderChildren", D("files", files.Values.Where(f => f.Folder == g[0] && f.Committed).Select(FileJson).ToList(), "folders", new object[0]));
            }
            if (R("GET api/2/file/([^/]+)/download/(\\d+)"))
            {
                StoredFile f = FileOf(g[0]);
                Mail m = Readable(folders[f.Folder].Uuid, u);
                if (DisclaimerRequired(m, u)) throw new ApiError(412, "DisclaimerNotAcceptedException", "The download disclaimer of this mail has to be accepted first.");
                int index = int.Parse(g[1]);
                if (!f.Committed || index >= f.Segments.Length) throw new ApiError(404, "NotFoundException", "No segment " + index + " of " + f.Uuid);
                return f.Segments[index];
            }
            if (R("POST api/2/folder/([^/]+)/file"))
            {
                Owned(FolderMail(g[0]), u);
                Dictionary<string, object> o = Obj(body);
                StoredFile f = new StoredFile { Uuid = NewId(), Name = Str(o, "name"), Folder = g[0], Size = Long(o, "size"), Segments = new byte[Long(o, "totalSegments")][] };
                if (string.IsNullOrWhiteSpace(f.Name)) throw new ApiError(400, "ValidationException", "A file needs a name.");
                files[f.Uuid] = f;
                return D("file", FileJson(f));
            }
            if (R("PUT api/2/file/([^/]+)/upload/(\\d+)"))
            {
                StoredFile f = FileOf(g[0]);
                Owned(folders[f.Folder], u);
                int index = int.Parse(g[1]);
                if (f.Committed || index >= f.Segments.Length) throw new ApiError(400, "ValidationException", "Segment " + index + " can't be stored for " + f.Uuid);
                f.Segments[index] = body;
                return null;
            }
            if (R("POST api/2/file/([^/]+)/upload/commit"))
            {
                StoredFile f = FileOf(g[0]);
                Owned(folders[f.Folder], u);
                if (f.Segments.Any(x => x == null)) throw new ApiError(400, "ValidationException", "Not every segment of " + f.Name + " was uploaded.");
                f.Committed = true;
                return D("file", FileJson(f));
            }

            // Submit box, PIP
            if (R("GET api/2/user/submitbox")) return D("submitbox", Box(u));
            if (R("PUT api/2/user/submitbox"))
            {
                if (!u.Has("submitbox")) throw new ApiError(403, "AccessDeniedException", u.Email + " may not have a submit box.");
                Dictionary<string, object> o = Obj(body), box = Box(u);
                box["name"] = Str(o, "name") ?? box["name"];
                box["enabled"] = Bool(o, "enabled");
                return D("submitbox", box);
            }
            if (R("POST api/2/submit-ticket-process"))
            {
                if (!u.Has("submitbox")) throw new ApiError(403, "AccessDeniedException", u.Email + " may not have a submit box.");
                Dictionary<string, object> o = Obj(body);
                string recipient = Str(o, "recipientEmail");
                if (string.IsNullOrWhiteSpace(recipient) || !recipient.Contains("@")) throw new ApiError(400, "EmailValidationException", "Invalid recipient " + recipient);
                if (Bool(o, "createUser") && FindUser(recipient) == null) users[recipient] = new User { Email = recipient };
                string uuid = NewId();
                tickets[uuid] = u.Email + " " + recipient;
                return D("submitTicketProcess", D("uuid", uuid));
            }
            if (R("POST graphql"))
            {
                Dictionary<string, object> o = Obj(body);
                if (!(Str(o, "query") ?? "").Contains("fetchPipConfiguration")) return D("errors", new[] { D("message", "Unknown query") });
                bool groups = o.TryGetValue("variables", out object v) && v is Dictionary<string, object> vars && vars.Values.OfType<bool>().FirstOrDefault();
                return D("data", D("fetchPipConfiguration", D("pipEnabled", pip, "amplitudeApiKey", "solrivik-standin-" + port, "amplitudeUrl", "http://127.0.0.1:" + port + "/amplitude",
                    "amplitudeEnvironment", "standin", "groupProperties", groups ? new[] { D("name", "customer_id", "value", u.Email.Substring(u.Email.IndexOf('@') + 1)) } : null)));
            }
            throw new ApiError(404, "NotFoundException", "No such endpoint: " + key);
        }

        static object Login(NameValueCollection form, HttpListenerResponse rs)
        {
            User u = FindUser(form["j_username"]);
            if (u == null || u.Password == null || u.Password != form["j_password"]) throw new ApiError(401, "AuthorizationRefused", "Wrong username or password.");
            if (u.Disabled) throw new ApiError(401, "AuthorizationRefused", "The user is disabled after too many wrong verification codes.", "8");
            string code = form["j_auth_app_code"];
            if (u.TfaCode != null && code != u.TfaCode) throw new ApiError(401, "AuthorizationRefused", "The authenticator app code is missing or wrong.", "4");
            if (u.Has("verify") && !u.Verified)
            {
                if (string.IsNullOrEmpty(code))
                {
                    u.Code = new Random().Next(1000000).ToString("D6");
                    Console.WriteLine("Verification code for " + u.Email + ": " + u.Code);
                    throw new ApiError(401, "AuthorizationRefused", "A verification code was sent to " + u.Email + ".", "6");
                }
                if (!CheckCode(u, code)) throw new ApiError(401, "AuthorizationRefused", "Wrong verification code.", u.Disabled ? "8" : "7");
            }
            if (u.Has("disclaimer") && !u.DisclaimerAccepted && "true".Equals(form["j_login_disclaimer_accepted"], StringComparison.OrdinalIgnoreCase)) u.DisclaimerAccepted = true;
            bool pending = u.Has("disclaimer") && !u.DisclaimerAccepted;
            NewSession(rs, u, pending);
            if (pending) throw new ApiError(401, "AuthorizationRefused", "The login disclaimer has to be accepted.", "9");
            return D("username", u.Email);
        }

        static bool CheckCode(User u, string code)
        {
            if (!u.Disabled && u.Code != null && code == u.Code)
            {
                u.Code = null;
                return u.Verified = true;
            }
            u.Disabled |= ++u.WrongCodes >= 3;
            return false;
        }

        static void NewSession(HttpListenerResponse rs, User u, bool pending)
        {
            Session s = new Session { Id = NewId(), Csrf = NewId(), User = u, Pending = pending };
            sessions[s.Id] = s;
            rs.Headers.Add("Set-Cookie", "JSESSIONID=" + s.Id + "; Path=/; HttpOnly");
            rs.Headers.Add("Set-Cookie", "anticsrfattr=" + s.Csrf + "; Path=/");
        }

        static Mail Readable(string uuid, User u)
        {
            Mail m = mails.TryGetValue(uuid, out Mail found) ? found : throw new ApiError(404, "NotFoundException", "No mail " + uuid);
            if (m.Owner != u && !(m.Sent && m.Readers.Contains(u.Email))) throw new ApiError(403, "MailAccessDeniedException", u.Email + " may not read mail " + uuid);
            return m;
        }

        static Mail ByDelivery(string uuid, User u)
        {
            KeyValuePair<Mail, string> d = deliveries.TryGetValue(uuid, out var found) ? found : throw new ApiError(404, "NotFoundException", "No delivery " + uuid);
            if (d.Key.Owner != u && !Is(d.Value, u)) throw new ApiError(403, "MailAccessDeniedException", u.Email + " may not read delivery " + uuid);
            return d.Key;
        }

        static Mail Owned(Mail m, User u) => m.Owner == u ? m : throw new ApiError(403, "AccessDeniedException", "Only the sender may change mail " + m.Uuid);

        static Mail FolderMail(string uuid) => folders.TryGetValue(uuid, out Mail m) ? m : throw new ApiError(404, "NotFoundException", "No folder " + uuid);

        static StoredFile FileOf(string uuid) => files.TryGetValue(uuid, out StoredFile f) ? f : throw new ApiError(404, "NotFoundException", "No file " + uuid);

        static void AddRecipient(Mail m, string address)
        {
            if (FindUser(address) == null)
            {
                users[address] = new User { Email = address };
                if (m.Owner.Has("tfanew")) tfaEntries.Add(new KeyValuePair<Mail, User>(m, users[address]));
            }
            m.Readers.Add(address);
            deliveries[NewId()] = new KeyValuePair<Mail, string>(m, address);
        }

        static bool DisclaimerRequired(Mail m, User u) => m.Owner != u && u.Has("dldisclaimer") && !u.AcceptedMails.Contains(m.Uuid);

        static Dictionary<string, object> MailJson(Mail m, User u, Session s)
        {
            Dictionary<string, object> d = new Dictionary<string, object>(m.Data);
            d["totalSize"] = files.Values.Where(f => f.Committed && folders[f.Folder] == m).Sum(f => f.Size);
            d["isDisclaimerAcceptanceRequired"] = DisclaimerRequired(m, u);
            if (DisclaimerRequired(m, u)) s.LastDisclaimerMail = m.Uuid;
            return d;
        }

        static Dictionary<string, object> FileJson(StoredFile f) => D("uuid", f.Uuid, "name", f.Name, "totalSegments", f.Segments.Length,
            "transferLength", f.Committed ? f.Segments.Sum(x => (long)x.Length) : (long?)null);

        static Dictionary<string, object> UserJson(User u) => D("username", u.Email, "email", u.Email, "secuPassGenerationSalt", u.Salt,
            "tfaRequiredForNewUsers", u.Has("tfanew"), "roles", u.Has("submitbox") ? new[] { "USER", "SUBMITBOX" } : new[] { "USER" });

        static Dictionary<string, object> Box(User u) => u.Submitbox ?? (u.Submitbox = D("name", u.Email.Split('@')[0], "enabled", false, "randomUrlPart", NewId().Substring(0, 8)));

        static Dictionary<string, object> DJ(Descriptor d) => D("accessibleUuid", d.Uuid, "accessKey", d.AccessKey);

        static IEnumerable<Descriptor> Own(User u) => descriptors.Where(d => Is(d.Email, u) && !d.Clone && d.AccessKey != null);

        static IEnumerable<Descriptor> Pending(User u) => descriptors.Where(d => Is(d.Email, u) && d.PendingKey != null);

        static ApiError NoSecuPass(User u) => new ApiError(404, "NoSecuPassDefinedException", "No SecuPass is registered for " + u.Email);

        static User FindUser(string address) => address != null && users.TryGetValue(address.Trim(), out User u) ? u : null;

        static bool Is(string address, User u) => string.Equals(address, u.Email, StringComparison.OrdinalIgnoreCase);

        static string NewId() => Guid.NewGuid().ToString();

        static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        static Dictionary<string, object> D(params object[] kv)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return d;
        }

        static Dictionary<string, object> Obj(byte[] body) => json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(body)) ?? new Dictionary<string, object>();

        static IEnumerable<Dictionary<string, object>> Arr(object o) => ((o as IEnumerable) ?? new object[0]).Cast<Dictionary<string, object>>();

        static string Str(Dictionary<string, object> o, string k) => o.TryGetValue(k, out object v) && v != null ? v.ToString() : null;

        static string[] Strs(Dictionary<string, object> o, string k) => ((o.TryGetValue(k, out object v) ? v is string one ? new[] { one } : v as IEnumerable : null) ?? new object[0]).Cast<object>().Select(x => x.ToString()).ToArray();

        static long Long(Dictionary<string, object> o, string k) => o.TryGetValue(k, out object v) && v != null ? Convert.ToInt64(v) : 0;

        static bool Bool(Dictionary<string, object> o, string k) => o.TryGetValue(k, out object v) && v is bool b && b;
    }
}
