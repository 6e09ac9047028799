// Stand-in for Ucss.HTTPProtocol (the UCSS web-service asset): hands each request to UnityEngine.HttpStandIn (no socket) and calls back on a later frame.
using System;
using System.Collections;
using UnityEngine;

namespace Ucss
{
    public delegate void EventHandlerHTTPString(string text, string transactionId);

    public delegate void EventHandlerHTTPTexture(Texture2D texture, string transactionId);

    public delegate void EventHandlerServiceError(string error, string transactionId);

    public delegate void EventHandlerServiceTimeOut(string transactionId);

    public class HTTPProtocol
    {
        private int _lastTransactionId;

        // A GET: a post without a form.
        public string GetString(string url, EventHandlerHTTPString onComplete, EventHandlerServiceError onError = null, EventHandlerServiceTimeOut onTimeOut = null, int timeOut = 0)
        {
            return PostForm(url, null, onComplete, onError, onTimeOut, timeOut);
        }

        // The stand-in's pages are text, never an image, so a page that answers is reported as an error.
        public string GetTexture(string url, EventHandlerHTTPTexture onComplete, EventHandlerServiceError onError = null, EventHandlerServiceTimeOut onTimeOut = null, int timeOut = 0)
        {
            string id = NextTransactionId();
            Send(url, null, id, delegate (string text)
            {
                if (onError != null)
                {
                    onError("The answer is not an image.", id);
                }
            }, onError);
            return id;
        }

        // Returns the transaction id that the callbacks receive. The stand-in always answers in
        // time, so onTimeOut is never called.
        public string PostForm(string url, WWWForm form, EventHandlerHTTPString onComplete, EventHandlerServiceError onError = null, EventHandlerServiceTimeOut onTimeOut = null, int timeOut = 0)
        {
            string id = NextTransactionId();
            Send(url, form, id, delegate (string text)
            {
                if (onComplete != null)
                {
                    onComplete(text, id);
                }
            }, onError);
            return id;
        }

        private string NextTransactionId()
        {
            _lastTransactionId++;
            return _lastTransactionId.ToString();
        }

        private static void Send(string url, WWWForm form, string id, Action<string> onText, EventHandlerServiceError onError)
        {
            UcssRequestRunner.Instance.StartCoroutine(Answer(url, form, id, onText, onError));
        }

        private static IEnumerator Answer(string url, WWWForm form, string id, Action<string> onText, EventHandlerServiceError onError)
        {
            yield return null;
            string text;
            string error;
            if (HttpStandIn.TryGet(url, form, out text, out error))
            {
                onText(text);
            }
            else if (onError != null)
            {
                onError(error, id);
            }
        }
    }
}
