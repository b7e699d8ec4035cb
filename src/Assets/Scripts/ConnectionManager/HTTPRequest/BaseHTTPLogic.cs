/*
 * Base for a typed HTTP request wrapper. It keeps the URL, the method, a coroutine starter and two
 * callbacks: OnInit fills the form from a payload of type T, and OnResult receives error text,
 * response text and that payload. BestHTTPFromWrapper adapts a BestHTTP request to IFormWrapper so
 * OnInit can add fields to it.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class BaseHTTPLogic<T> where T:struct
{
	protected const int ErrorFromStatusCode = 500;
    protected readonly Func<IEnumerator, Coroutine> StartCoroutine;
    protected IFormWrapper _postData = null;
    protected readonly Action<IFormWrapper, T> OnInit;
    protected readonly Action<string, string, T> OnResult;
    protected readonly string _url;
    protected T _tempData;
    protected bool _isPostOrPut;
    protected EHTTPMethod _method;

    public abstract void Send(T data);

    public BaseHTTPLogic(string url, Func<IEnumerator, Coroutine> startCoroutine, Action<IFormWrapper, T> onInit, Action<string, string, T> onResult, EHTTPMethod method)
	{
		StartCoroutine = startCoroutine;
        OnInit = onInit;
        OnResult = onResult;
        // Only POST and PUT take form fields; every other method ignores AddField.
        _isPostOrPut = method == EHTTPMethod.Post || method == EHTTPMethod.Put;
        _url = url;
        _method = method;
    }

    /// <summary>
    /// Fields go to _postData, which stays null until a subclass creates it. A POST or PUT subclass
    /// must set it before this is called.
    /// </summary>
    public void AddField(string fieldName, string value)
    {
        if (_isPostOrPut)
        {
            _postData.AddField(fieldName, value);
        }
    }
}

public class BestHTTPFromWrapper:IFormWrapper
{
    private BestHTTP.HTTPRequest _request;

    public BestHTTPFromWrapper(BestHTTP.HTTPRequest request)
    {
        _request = request;
    }

    public void AddField(string fieldName, string value)
    {
        _request.AddField(fieldName, value);
    }
}
