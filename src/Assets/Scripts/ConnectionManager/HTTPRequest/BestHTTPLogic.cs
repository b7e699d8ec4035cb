/*
 * Builds a single BestHTTP request at construction and sends it on Send or Update. The URL carries
 * the query only for GET, a "Signature" header is added when the salt is non-empty, and POST or
 * PUT get a form wrapper. Update stores the payload, lets OnInit fill the form and sends. When the
 * request finishes, OnResult gets either an error string or the response text, together with that
 * stored payload.
 */
using System;
using System.Collections;
using UnityEngine;

public class BestHTTPLogic<T>:BaseHTTPLogic<T> where T:struct
{
    private readonly BestHTTP.HTTPRequest _request;

    public BestHTTPLogic(string salt, string url, string endpoint, string query, Func<IEnumerator, Coroutine> startCoroutine, Action<IFormWrapper, T> onInit, Action<string, string, T> onResult, EHTTPMethod method) : base(url, startCoroutine, onInit, onResult, method)
    {
        _request = new BestHTTP.HTTPRequest(new Uri(url + endpoint + ((method == EHTTPMethod.Get) ? query : string.Empty)), ConnectionUtils.ToHTTPMethods(method), OnRequestFinished);
        Debug.Log(_request.Uri.AbsoluteUri);
        _request.UseAlternateSSL = true;
        if (!string.IsNullOrEmpty(salt))
        {
            // The signature is computed here, before OnInit adds any fields, so it is given an
            // empty body.
            string signature = Utils.GenerateRequestSignature(salt, method.ToString().ToUpper(), endpoint, query, string.Empty, false);
            _request.AddHeader("Signature", signature);
        }

        if (_isPostOrPut)
        {
            _postData = new BestHTTPFromWrapper(_request);
        }
    }

    private void OnRequestFinished(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        DebugUtils.Log("text =" + (resp != null ? resp.DataAsText : string.Empty), Color.magenta);

        string errorStr = string.Empty;
        string dataResult = string.Empty;
        // A missing response counts as an error, as do an Error state and a status of 500 or
        // above; exactly one of errorStr and dataResult ends up non-empty.
        if (req.State == BestHTTP.HTTPRequestStates.Error || resp == null || resp.StatusCode >= ErrorFromStatusCode)
        {
            errorStr = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : (resp != null && resp.Message != null ? resp.Message : "No Exception"));
            Debug.LogError(string.Format("HTTPRequest failed: {0} {1}", _url, errorStr));
        }
        else
        {
            dataResult = resp != null ? resp.DataAsText : string.Empty;
        }
        // _tempData echoes the payload from the most recent Update call, which lets the caller
        // tell which data the result belongs to.
        OnResult(errorStr, dataResult, _tempData);
    }

    public void Update(T data)
    {
        // The payload is stored before sending so OnRequestFinished can return it with the result.
        _tempData = data;
        OnInit(_postData, data);
        _request.Send();
    }

    public override void Send(T data)
    {
        Update(data);
    }
}
