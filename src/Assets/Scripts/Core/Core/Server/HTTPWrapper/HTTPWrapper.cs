/*
 * Front end for one configured HTTP request: the constructor builds a BestHTTPLogic with every
 * setting, and AddField and Send forward to it. T is the per-send value given to Send, and both
 * the onInit and onResult callbacks take a T alongside their form or response strings.
 */
using System;
using System.Collections;
using UnityEngine;

public class HTTPWrapper<T> where T : struct
{
    private BaseHTTPLogic<T> _httpLogic;
    private const bool IsBestHTTP = true;

    public HTTPWrapper(
        string salt,
        string url,
        string endpoint,
        string query,
        Func<IEnumerator, Coroutine> startCoroutine,
        Action<IFormWrapper, T> onInit,
        Action<string, string, T> onResult,
        EHTTPMethod method = EHTTPMethod.Get
    )
    {
        _httpLogic = new BestHTTPLogic<T>(salt, url, endpoint, query, startCoroutine, onInit, onResult, method);
    }

    public void AddField(string fieldName, string value)
    {
        _httpLogic.AddField(fieldName, value);
    }

    public void Send(T data)
    {
        _httpLogic.Send(data);
    }
}
