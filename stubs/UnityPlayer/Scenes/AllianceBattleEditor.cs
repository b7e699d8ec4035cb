// Stand-in for the scene file AllianceBattleEditor: the attack on the wonder, BattleEditor's battle on the wonder's map;
// the pause popup's retreat leaves it by the battle's Quit, that sends the armor its defenses have left to the server.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class AllianceBattleEditor
	{
		const string Retreat = "BattleCanvas/pausePopupRectTransform/retreat";

		public static readonly string[][] Objects = BattleEditor.Objects.Select(o => o[0] == Retreat ? new[] { Retreat, "UnityEngine.UI.Button" } : o).ToArray();
		public static readonly Dictionary<string, string[][]> Prefabs = BattleEditor.Prefabs;

		public static void PrefabSetup(string path, List<Component> made) => BattleEditor.PrefabSetup(path, made);

		public static void Setup(List<Component> made)
		{
			BattleEditor.Setup(made);
			var battle = Scenes.Get<MegaManagerBattle>(made);
			Scenes.OnClick(made.OfType<UnityEngine.UI.Button>().First(b => b.name == "retreat").gameObject, () => { Time.timeScale = 1; battle.Quit(); }); // out of the pause
		}
	}
}
