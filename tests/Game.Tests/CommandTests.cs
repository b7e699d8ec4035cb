/*
 * Checks the commands path end to end. A command packed by CommandManager waits in its private
 * queue and goes out over the WebSocket, and the server's ack then empties both the send and sent
 * queues. A message outside the command format raises the command error popup instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using Xunit;

namespace Game.Tests
{
	// The commands path: CommandManager packs a command, WebsocketsManager sends it, the server stand-in acks it.
	public class CommandTests
	{
		/// <summary>
		/// Reads by reflection the count of a private List&lt;JSONClass&gt; on the CommandManager
		/// singleton; a wrong field name gives null and throws.
		/// </summary>
		static int Pending(string field) => ((List<JSONClass>)typeof(CommandManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CommandManager.Instance)).Count;

		static bool ServerGot(Game game, string text)
		{
			return game.Received().Any(r => r.StartsWith("ws ") && r.Contains(text));
		}

		[Fact]
		public void ACommandReachesTheServerAndItsAckClearsThePacket()
		{
			using (var game = new Game("veteran.json"))
			{
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && CommandManager.IsOnline));
				CommandManager.Instance.SendCheckPointCommand(7);
				// The packet is queued at once, before any frame runs.
				Assert.Equal(1, Pending("_packetsToSend"));
				Assert.True(Game.RunUntil(() => ServerGot(game, "\"cmd\":\"checkpoint\"") && Pending("_packetsToSend") == 0 && Pending("_sentPackets") == 0));
				Assert.False(ConnectionManager.Instance.commandErrorPanel.activeSelf);
			}
		}

		[Fact]
		public void AnUnexpectedMessageShowsTheCommandErrorPopup()
		{
			using (var game = new Game("veteran.json"))
			{
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && CommandManager.IsOnline));
				WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), "{\"channel\":\"nothing\"}");
				Assert.True(Game.RunUntil(() => ConnectionManager.Instance.commandErrorPanel.activeSelf));
				Assert.Equal("AN ERROR HAS OCCURRED", ConnectionManager.Instance.commandErrorPanel.GetComponent<PopupAlert>().lblTitle.text.ToUpperInvariant());
			}
		}
	}
}
