// Stands in for the Facebook SDK for Unity 7.x: sign-in of the user named by GAME_FACEBOOK_USER (unset: login cancelled), a Graph API over that user
// and the friends named in GAME_FACEBOOK_FRIENDS (comma list, none by default), app requests kept in <data folder>/facebook_requests.json;
// a login is kept for the next run of the same user in <data folder>/facebook_session.txt.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using D = System.Collections.Generic.Dictionary<string, object>;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }
    }

    class Result : IGraphResult, ILoginResult, IAccessTokenRefreshResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }

        internal static Result Of(D values)
        {
            return new Result { RawResult = JsonConvert.SerializeObject(values), ResultDictionary = values };
        }

        internal static Result Failed(string message)
        {
            Result r = Of(new D { ["error"] = new D { ["message"] = message, ["type"] = "OAuthException" } });
            r.Error = message;
            return r;
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    public static class FB
    {
        class AppRequestRecord
        {
            public string Id, FromId, FromName, ToId, Message, Data, Title;
        }

        static string user;

        static string SessionFile { get { return Application.persistentDataPath + "/facebook_session.txt"; } }
        static string RequestsFile { get { return Application.persistentDataPath + "/facebook_requests.json"; } }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return user != null; } }
        /// <summary>The app's client token is not configured in this build.</summary>
        public static string ClientToken { get { return string.Empty; } }

        /// <summary>Restores the session kept by an earlier run of the same configured user, as the SDK does.</summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            // onHideUnity is ignored here, while the SDK calls it when its own dialogs cover or
            // uncover the game.
            IsInitialized = true;
            string configured = FacebookUsers.Configured;
            if (configured != null && File.Exists(SessionFile) && File.ReadAllText(SessionFile) == configured)
                SignIn(configured);
            if (onInitComplete != null) onInitComplete();
        }

        static void SignIn(string name)
        {
            user = name;
            AccessToken.CurrentAccessToken = new AccessToken(FacebookUsers.TokenOf(name), FacebookUsers.IdOf(name));
            File.WriteAllText(SessionFile, name);
        }

        static Result TokenResult()
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            Result r = Result.Of(new D { ["access_token"] = token.TokenString, ["user_id"] = token.UserId });
            r.AccessToken = token;
            return r;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result r;
            if (FacebookUsers.Configured == null)
                r = new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new D { ["cancelled"] = true } };
            else
            {
                // The requested permissions are ignored and no login dialog appears: the
                // configured user is signed in at once, where the SDK asks the user to grant them.
                SignIn(FacebookUsers.Configured);
                r = TokenResult();
            }
            if (callback != null) callback(r);
        }

        public static void LogOut()
        {
            user = null;
            AccessToken.CurrentAccessToken = null;
            File.Delete(SessionFile);
        }

        /// <summary>
        /// This method does nothing here, while the SDK logs an app activation event for Facebook's
        /// app analytics.
        /// </summary>
        public static void ActivateApp() { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result r = Graph(query, method);
            if (callback != null) callback(r);
        }

        /// <summary>
        /// Queries are answered from local data instead of being sent to the Graph API. Only "me",
        /// "me/apprequests", a configured friend's id and a DELETE of a request the user received
        /// are served. Any other query fails as unsupported.
        /// </summary>
        static Result Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn) return Result.Failed("An active access token must be used to query information about the current user.");
            int q = query.IndexOf('?');
            string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
            string fields = "id,name";
            if (q >= 0)
                foreach (string pair in query.Substring(q + 1).Split('&'))
                    if (pair.StartsWith("fields=")) fields = pair.Substring(7);
            string me = FacebookUsers.IdOf(user);
            List<AppRequestRecord> requests = LoadRequests();
            if (method == HttpMethod.DELETE)
            {
                if (requests.RemoveAll(r => r.Id == path && r.ToId == me) == 0) return Result.Failed("Unsupported delete request.");
                SaveRequests(requests);
                return Result.Of(new D { ["success"] = true });
            }
            if (path == "me/apprequests")
            {
                var data = new List<object>();
                foreach (AppRequestRecord r in requests)
                    if (r.ToId == me)
                        data.Add(new D { ["id"] = r.Id, ["message"] = r.Message, ["data"] = r.Data, ["from"] = new D { ["id"] = r.FromId, ["name"] = r.FromName } });
                return Result.Of(new D { ["data"] = data });
            }
            if (path == "me") path = me;
            string name = path == me ? user : FacebookUsers.Friends().Find(f => FacebookUsers.IdOf(f) == path);
            if (name == null) return Result.Failed("Unsupported get request.");
            return Result.Of(Person(name, fields, path == me));
        }

        /// <summary>The requested fields of a person, e.g. "id,first_name,friends.limit(10).fields(id,picture.width(128))".</summary>
        static D Person(string name, string fields, bool withFriends)
        {
            var p = new D();
            string id = FacebookUsers.IdOf(name);
            int space = name.IndexOf(' ');
            foreach (string f in SplitFields(fields))
            {
                int dot = f.IndexOf('.');
                string key = dot < 0 ? f : f.Substring(0, dot);
                // Only id, name, first_name, last_name, picture and friends are filled in. Any
                // other field the Graph API can return, such as email, is left out of the answer
                // without an error.
                if (key == "id") p[key] = id;
                else if (key == "name") p[key] = name;
                else if (key == "first_name") p[key] = space < 0 ? name : name.Substring(0, space);
                else if (key == "last_name") p[key] = space < 0 ? string.Empty : name.Substring(space + 1);
                else if (key == "picture")
                {
                    string w = Arg(f, "width") ?? "50", h = Arg(f, "height") ?? w;
                    p[key] = new D { ["data"] = new D { ["url"] = "https://graph.facebook.com/" + id + "/picture?width=" + w + "&height=" + h, ["is_silhouette"] = false } };
                }
                else if (key == "friends" && withFriends)
                {
                    int limit;
                    if (!int.TryParse(Arg(f, "limit"), out limit)) limit = 25;
                    List<string> friends = FacebookUsers.Friends();
                    var data = new List<object>();
                    for (int i = 0; i < friends.Count && i < limit; i++) data.Add(Person(friends[i], Arg(f, "fields") ?? "id,name", false));
                    p[key] = new D { ["data"] = data, ["summary"] = new D { ["total_count"] = (long)friends.Count } };
                }
            }
            return p;
        }

        static List<string> SplitFields(string s)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && depth == 0))
                {
                    if (i > start) list.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
                else if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
            }
            return list;
        }

        /// <summary>The text inside ".name(...)" of a field, or null.</summary>
        static string Arg(string field, string name)
        {
            int i = field.IndexOf("." + name + "(");
            if (i < 0) return null;
            i += name.Length + 2;
            int depth = 1, j = i;
            for (; j < field.Length && depth > 0; j++)
            {
                if (field[j] == '(') depth++;
                else if (field[j] == ')') depth--;
            }
            return field.Substring(i, j - i - 1);
        }

        static List<AppRequestRecord> LoadRequests()
        {
            return File.Exists(RequestsFile) ? JsonConvert.DeserializeObject<List<AppRequestRecord>>(File.ReadAllText(RequestsFile)) : new List<AppRequestRecord>();
        }

        static void SaveRequests(List<AppRequestRecord> requests)
        {
            File.WriteAllText(RequestsFile, JsonConvert.SerializeObject(requests));
        }

        /// <summary>Keeps one request per recipient, with the Graph id "request_recipient", and prints each.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // filters, excludeIds and maxRecipients are ignored and no dialog is shown. With no
            // recipients, the SDK's dialog lets the user choose friends, but here the request
            // counts as cancelled.
            var ids = to == null ? new List<string>() : new List<string>(to);
            Result r;
            if (!IsLoggedIn) r = Result.Failed("An active access token must be used to send app requests.");
            else if (ids.Count == 0) r = new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new D { ["cancelled"] = true } };
            else
            {
                List<AppRequestRecord> requests = LoadRequests();
                long next = 1000;
                foreach (AppRequestRecord q in requests) next = Math.Max(next, long.Parse(q.Id.Split('_')[0]) + 1);
                string requestId = next.ToString();
                foreach (string id in ids)
                {
                    requests.Add(new AppRequestRecord { Id = requestId + "_" + id, FromId = FacebookUsers.IdOf(user), FromName = user, ToId = id, Message = message, Data = data, Title = title });
                    ConsoleEngine.Print("Facebook request " + requestId + "_" + id + ": \"" + message + "\" to " + (FacebookUsers.Friends().Find(f => FacebookUsers.IdOf(f) == id) ?? id));
                }
                SaveRequests(requests);
                r = Result.Of(new D { ["request"] = requestId, ["to"] = string.Join(",", ids) });
            }
            if (callback != null) callback(r);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                // This hands back the current token unchanged, where the SDK asks Facebook to
                // renew it.
                Result r = IsLoggedIn ? TokenResult() : Result.Failed("No current access token");
                if (callback != null) callback(r);
            }

            public static void AppInvite(Uri appLinkUrl)
            {
                // This prints the link instead of opening the SDK's invite dialog.
                ConsoleEngine.Print("Facebook invite: " + appLinkUrl.OriginalString);
            }
        }
    }
}
