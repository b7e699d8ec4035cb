/*
 * Sends a request through Unity's WWW class inside a coroutine. Send starts Update, which lets
 * OnInit fill the form, issues the request, and reports the error and text to OnResult with the
 * same data value.
 */
using System;
using System.Collections;
using UnityEngine;

public class WWWLogic<T> : BaseHTTPLogic<T> where T : struct
{
    private readonly WWWForm _form;

    public WWWLogic(
        string url,
        Func<IEnumerator, Coroutine> startCoroutine,
        Action<IFormWrapper, T> onInit,
        Action<string, string, T> onResult,
        EHTTPMethod method
    ) : base(url, startCoroutine, onInit, onResult, method)
    {
        // A form exists only when the base marks the method as POST or PUT, and _form stays null
        // otherwise.
        if (_isPostOrPut)
        {
            _form = new WWWForm();
            _postData = new WWWFormWrapper(_form);
        }
    }

    public override void Send(T data)
    {
        StartCoroutine(Update(data));
    }

    public IEnumerator Update(T data)
    {
        OnInit.Invoke(_postData, data);
        // Without a form, a plain request is built from the URL alone.
        var wwwD = _isPostOrPut ? new WWW(_url, _form) : new WWW(_url);
        // Yielding the WWW object suspends the coroutine until the request finishes, so error and
        // text are read only after that point.
        yield return wwwD;
        OnResult(wwwD.error, wwwD.text, data);
        yield return null;
    }
}
