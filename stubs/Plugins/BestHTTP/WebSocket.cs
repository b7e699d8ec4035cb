// Stand-in for the BestHTTP plug-in's WebSocket: traffic through System.Net.WebSockets, events come on the frame loop.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

	public class WebSocket
	{
		public Uri Uri { get; }
		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketBinaryDelegate OnBinary;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;
		public OnWebSocketErrorDescriptionDelegate OnErrorDesc;
		public bool StartPingThread;
		public int PingFrequency = 1000;
		public bool IsOpen { get; private set; }
		ClientWebSocket ws;
		Task sending = Task.CompletedTask;
		bool closing;
		readonly Action<Action> post = PlayerLoop.Poster();

		public WebSocket(Uri uri) { Uri = uri; }

		public void Open()
		{
			if (ws != null) return;
			ws = new ClientWebSocket();
			var uri = HostRedirect.Rewrite(Uri, out string orig);
			if (orig != null) ws.Options.SetRequestHeader(HostRedirect.Header, orig);
			if (StartPingThread) ws.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
			Run(ws, uri);
		}

		async void Run(ClientWebSocket s, Uri uri)
		{
			try
			{
				await s.ConnectAsync(uri, CancellationToken.None);
				post(() => { if (closing) return; IsOpen = true; OnOpen?.Invoke(this); });
				var buf = new byte[8192];
				var ms = new MemoryStream();
				while (true)
				{
					var r = await s.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close)
					{
						if (s.State == WebSocketState.CloseReceived) await s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						Closed((ushort)(s.CloseStatus ?? WebSocketCloseStatus.NormalClosure), s.CloseStatusDescription ?? "");
						return;
					}
					ms.Write(buf, 0, r.Count);
					if (!r.EndOfMessage) continue;
					byte[] data = ms.ToArray();
					ms.SetLength(0);
					if (r.MessageType == WebSocketMessageType.Text) post(() => OnMessage?.Invoke(this, Encoding.UTF8.GetString(data)));
					else post(() => OnBinary?.Invoke(this, data));
				}
			}
			catch (Exception e)
			{
				if (closing) { Closed(1000, "Bye!"); return; }
				post(() => { IsOpen = false; OnError?.Invoke(this, e); OnErrorDesc?.Invoke(this, e.Message); });
			}
			finally { s.Dispose(); }
		}

		void Closed(ushort code, string msg) => post(() => { IsOpen = false; OnClosed?.Invoke(this, code, msg); });

		public void Send(string message) => Queue(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);
		public void Send(byte[] data) => Queue(data, WebSocketMessageType.Binary);

		void Queue(byte[] data, WebSocketMessageType type)
		{
			if (!IsOpen) return;
			var s = ws;
			lock (this) sending = sending.ContinueWith(_ => s.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None)).Unwrap();
		}

		public void Close() => Close(1000, "Bye!");

		public void Close(ushort code, string message)
		{
			if (ws == null || closing) return;
			closing = true;
			var s = ws;
			if (!IsOpen) { s.Abort(); return; }
			IsOpen = false;
			lock (this) sending = sending.ContinueWith(_ => s.CloseOutputAsync((WebSocketCloseStatus)code, message, CancellationToken.None)).Unwrap();
		}
	}
}
