// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity), written from the game's
// callers in src/ (ShareScript.cs), not from the SDK's source. Only the members the game calls.
// Sign-in and share answer at once as a user who accepts; what would be posted is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isGameShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { POST }

    public interface IResult
    {
        string Error { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IShareResult : IResult
    {
        bool Cancelled { get; }
        string PostId { get; }
    }

    public interface IGraphResult : IResult
    {
        string RawResult { get; }
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }

        internal static void SignIn(IEnumerable<string> permissions)
        {
            CurrentAccessToken = new AccessToken { UserId = FB.LocalId("user", 15), Permissions = new List<string>(permissions) };
        }
    }

    class Result : ILoginResult, IShareResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string PostId { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        static int posts;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Init completes at once and ignores onHideUnity and authResponse, whereas the Facebook
        /// SDK initialises asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
        {
            IsInitialized = true;
            Debug.Log("FB.Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        public static void LogInWithReadPermissions(List<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn("read", permissions, callback);
        }

        public static void LogInWithPublishPermissions(List<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn("publish", permissions, callback);
        }

        /// <summary>
        /// Each sign-in succeeds at once with every asked permission and no dialog, unlike the SDK,
        /// where the user may cancel or decline.
        /// </summary>
        static void LogIn(string kind, List<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            AccessToken.SignIn(permissions);
            Debug.Log("FB: signed in with " + kind + " permissions: " + string.Join(", ", permissions));
            if (callback != null) callback(new Result());
        }

        /// <summary>
        /// Nothing is shared and no dialog opens; the callback just gets a new post id.
        /// </summary>
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("FB.FeedShare would post: to '" + toId + "', link " + link + ", name '" + linkName + "', caption '" + linkCaption
                + "', description '" + linkDescription + "', picture " + picture + ", media '" + mediaSource + "'");
            if (callback != null) callback(new Result { PostId = NextPostId() });
        }

        /// <summary>
        /// No Graph request is sent; RawResult is built here from a new post id.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Debug.Log("FB.API would send: " + method + " " + query + (formData != null ? " with a form" + string.Concat(formData.Files.Select(Describe)) : string.Empty));
            string id = NextPostId();
            if (callback != null) callback(new Result { RawResult = "{\"id\":\"" + id.Substring(id.IndexOf('_') + 1) + "\",\"post_id\":\"" + id + "\"}" });
        }

        /// <summary>A file of a form: its field, name and size, and an image's width and height from its header.</summary>
        static string Describe((string name, byte[] data, string file, string type) part)
        {
            var image = new Texture2D(1, 1);
            string size = image.LoadImage(part.data) ? ", an image of " + image.width + "x" + image.height : string.Empty;
            return "; " + part.name + ": " + part.file + " (" + part.data.Length + " bytes" + size + ")";
        }

        static string NextPostId()
        {
            posts++;
            string user = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : LocalId("user", 15);
            return user + "_" + posts;
        }

        /// <summary>A stable number string made on this machine (digits of a SHA-256 hash).</summary>
        internal static string LocalId(string salt, int length)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + salt));
            var digits = new StringBuilder();
            for (int i = 0; digits.Length < length; i++)
                digits.Append(hash[i % hash.Length] % 10);
            if (digits[0] == '0') digits[0] = '1';
            return digits.ToString();
        }
    }
}
