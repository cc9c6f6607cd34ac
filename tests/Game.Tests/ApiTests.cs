/*
 * Checks how APIConnector and APIScoreCtrl send requests and read replies, using a local
 * HttpListener that answers a single request. Each test starts the listener on a free port and
 * registers one asynchronous handler. It then resets Player and makes the connector. After that it
 * advances frames with short sleeps until the callback sets a done flag. Test parallelization is
 * disabled for the assembly, so tests that share static state such as Player and PersistentData
 * run one at a time.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Api;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class ApiTests
    {
        /// <summary>Posts a score through APIConnector to a listener that answers with the given body, running frames until the reply.</summary>
        static (APIErrorMessageModel error, APIScoreModel model) PostScore(string reply)
        {
            int port = GameServer.Server.FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // BeginGetContext serves exactly one request. The handler writes the reply as UTF-8
            // and closes the response without setting a status, so only the body varies between
            // the cases in ScoreReplyIsParsedIntoErrorOrModel.
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);

            Player.Reset();
            APIConnector api = new GameObject("api").AddComponent<APIConnector>();
            api.baseUrl = "http://127.0.0.1:" + port + "/";
            APIErrorMessageModel error = null;
            APIScoreModel model = null;
            bool done = false;
            // The callback stores both arguments before it sets done, so when the loop stops both
            // fields already hold this reply's result.
            new APIScoreCtrl(api).GetScoreInfoReq(new APIScoreReq { scoreUser = 5, cityName = "Bogotá" }, (e, m) => { error = e; model = m; done = true; });
            // The loop runs at most 200 times with 10 ms each, roughly two seconds. The sleep
            // gives the listener thread time to answer, and Player.Frame advances the connector so
            // its callback can run.
            for (int i = 0; i < 200 && !done; i++)
            {
                Thread.Sleep(10);
                Player.Frame();
            }
            // This fails here if no callback came within the loop, so callers never get an
            // unfinished result.
            Assert.True(done);
            return (error, model);
        }

        [Fact]
        public void GetIsSentAsAGet()
        {
            int port = GameServer.Server.FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string method = null;
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                // This is recorded before the response is closed, so by the time the connector's
                // callback sets done the verb is already in method.
                method = context.Request.HttpMethod;
                context.Response.Close();
            }, null);

            Player.Reset();
            APIConnector api = new GameObject("api").AddComponent<APIConnector>();
            bool done = false;
            // The first lambda passes the body straight on with a null error, and the last one
            // only sets done. The listener sends no body.
            api.GET<string, string>("http://127.0.0.1:" + port + "/", (top, text) => top(text, null), (text, unused) => done = true);
            for (int i = 0; i < 200 && !done; i++)
            {
                Thread.Sleep(10);
                Player.Frame();
            }
            Assert.True(done);
            Assert.Equal("GET", method);
        }

        [Fact]
        public void ScoreReplyIsParsedIntoErrorOrModel()
        {
            // A body that is not JSON comes back as a "networkErr" error that carries the raw
            // text, and no model.
            var notJson = PostScore("Bad Gateway");
            Assert.Equal("networkErr", notJson.error.status);
            Assert.Equal("Bad Gateway", notJson.error.message);
            Assert.Null(notJson.model);

            // A JSON reply with status "error" becomes an error that carries the server's message,
            // and no model.
            var refused = PostScore("{\"status\":\"error\",\"message\":\"Unknown city\"}");
            Assert.Equal("Unknown city", refused.error.message);
            Assert.Null(refused.model);

            // A reply with status true gives a model and no error.
            var accepted = PostScore("{\"status\":true}");
            Assert.Null(accepted.error);
            Assert.True(accepted.model.status);
        }
    }
}
