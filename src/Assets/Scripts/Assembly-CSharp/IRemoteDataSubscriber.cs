/*
 * WebSocket event subscriber for open, close with code and message, messages, unhandled messages
 * and errors; each callback returns a bool to its caller.
 */
using System;
using BestHTTP.WebSocket;

public interface IRemoteDataSubscriber
{
	bool OnOpen(WebSocket ws);

	bool OnClosed(WebSocket ws, ushort code, string message);

	bool OnMessage(WebSocket ws, string message);

	bool OnMessageNotHandled(WebSocket ws, string message);

	bool OnError(WebSocket ws, Exception ex);
}
