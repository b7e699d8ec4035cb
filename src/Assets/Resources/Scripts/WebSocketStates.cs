/*
 * Holds the reconnect settings for a websocket connection. These are the coroutine start and stop
 * delegates supplied by the owner, plus a reconnect-on-server-error flag, a timeout and an attempt
 * count, each of which can be read and replaced through a getter and setter pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class WebsocketReconnectData
{
    /// <summary>
    /// These delegates let a caller without its own MonoBehaviour run coroutines on a host
    /// component. They default to null, and nothing here checks them.
    /// </summary>
    public  Func<IEnumerator, Coroutine> StartCoroutine = null;
    public Action<IEnumerator> StopCoroutine = null;
    private bool _reconnectIfServerError = false;
    private float _timeOut = 0.0f;
    private int _attempts = 0;

    /// <summary>
    /// All parameters are optional. The defaults mean no reconnect, a zero timeout and zero
    /// attempts.
    /// </summary>
    public WebsocketReconnectData(Func<IEnumerator, Coroutine> startCoroutine = null, Action<IEnumerator> stopCoroutine = null, bool reconnectIfServerError = false, float timeOut = 0.0f, int attempts = 0)
    {
        StartCoroutine = startCoroutine;
        StopCoroutine = stopCoroutine;
        _reconnectIfServerError = reconnectIfServerError;
        _timeOut = timeOut;
        _attempts = attempts;
    }

    public bool ShouldReconnect()
    {
        return _reconnectIfServerError;
    }

    public void SetShouldReconnect(bool shouldReconnect)
    {
        _reconnectIfServerError = shouldReconnect;
    }

    public float GetTimeout()
    {
        return _timeOut;
    }

    public void SetTimeout(float timeout)
    {
        _timeOut = timeout;
    }

    public int GetAttempts()
    {
        return _attempts;
    }

    public void SetAttempts(int attempts)
    {
        _attempts = attempts;
    }
}
