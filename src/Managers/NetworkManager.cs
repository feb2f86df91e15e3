using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// Posts each request as JSON to the game server at ServerUrl + the request's class name, and calls back on the main thread.
    /// The server answers the result's fields, or {"error": NAME} when it refuses.
    /// </summary>
    public class NetworkManager : TMonoSingleton<NetworkManager>
    {
        public const string DefaultServerUrl = "http://127.0.0.1:7780/";

        /// <summary>The game server's URL: the GAME_SERVER_URL environment variable, else a loopback default.</summary>
        public static string ServerUrl
        {
            get { return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? DefaultServerUrl; }
        }

        /// <summary>The signed-in player's uid, sent with every request (0 before login).</summary>
        public ulong SessionUid { get; set; }

        public void RequestMessage<TReq>(TReq request, Action onSuccess, Action<RequestErrorType> onError)
        {
            RequestMessage<TReq, JObject>(request, (result) => onSuccess(), (error) =>
            {
                RequestErrorType errorType;
                onError(Enum.TryParse(error, out errorType) ? errorType : RequestErrorType.kServerError);
            });
        }

        /// <summary>The form that hands back the response. onError gets the server's error name, or kNetworkError.</summary>
        public void RequestMessage<TReq, TRes>(TReq request, Action<TRes> onSuccess, Action<string> onError)
        {
            StartCoroutine(send(request, onSuccess, onError));
        }

        private IEnumerator send<TReq, TRes>(TReq request, Action<TRes> onSuccess, Action<string> onError)
        {
            var headers = new Dictionary<string, string> { { "Content-Type", "application/json" }, { "X-Uid", SessionUid.ToString() } };
            var www = new WWW(ServerUrl + typeof(TReq).Name, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)), headers);
            yield return www;

            if (www.error != null)
            {
                Debug.LogWarning(string.Format("{0} failed: {1}", typeof(TReq).Name, www.error));
                onError(RequestErrorType.kNetworkError.ToString());
                yield break;
            }

            JObject reply = JObject.Parse(www.text);
            string error = (string)reply["error"];
            if (string.IsNullOrEmpty(error))
                onSuccess(reply.ToObject<TRes>());
            else
                onError(error);
        }
    }
}
