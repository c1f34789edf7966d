// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service with the Graph API: a login
// signs in as the player in stubs/facebook.json, the scores query is answered with that file's
// "friends" and "global" lists, and a "<id>/picture" query with a blank texture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    class GraphResult : IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken;
        public string UserId;
    }

    public static class FB
    {
        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Ignores the permissions, shows no dialog and always succeeds, calling back before it
        /// returns; the SDK asks the user, answers later and can fail or be cancelled.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            var player = (Dictionary<string, object>)Data()["player"];
            AccessToken.CurrentAccessToken = new AccessToken { UserId = player["id"].ToString() };
            callback(new GraphResult { ResultDictionary = player });
        }

        /// <summary>
        /// The method is ignored and the query is matched by substring, then answered at once from
        /// the file.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new GraphResult();
            if (query.Contains("/picture"))
            {
                result.Texture = new Texture2D(100, 100);
            }
            else if (query.Contains("scores"))
            {
                Dictionary<string, object> data = Data();
                result.ResultDictionary = new Dictionary<string, object> { { "friends", data["friends"] }, { "global", data["global"] } };
            }
            else
            {
                result.Error = "unknown query: " + query;
                result.RawResult = "{}";
            }
            callback(result);
        }

        static Dictionary<string, object> Data()
        {
            string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "facebook.json"));
            return (Dictionary<string, object>)Read(JsonDocument.Parse(json).RootElement);
        }

        // JSON as the SDK hands it on: maps, lists, longs and strings.
        static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var map = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        map[property.Name] = Read(property.Value);
                    }
                    return map;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.Number:
                    return element.GetInt64();
                default:
                    return element.GetString();
            }
        }
    }
}
