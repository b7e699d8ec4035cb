// Stand-in for the scene file DefenseEditorAndroid: the player's base map (grid, slots, door), the camera on it, the editor's bottom bar of defenses and titans.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class DefenseEditorAndroid
	{
		const string Bar = "Canvas/DefenseEditor/bottomPanel";

		// The turrets the bar offers: the models BattleEditor builds (turrets/models/<name>).
		static IEnumerable<string> Turrets => BattleEditor.Prefabs.Keys.Where(k => k.StartsWith("turrets/models/")).Select(k => k.Substring(15));

		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource", "CameraControl" },
			new[] { "Managers", "GridControl", "ObjectCreationManager", "SetStatsManager", "EffectsManager" },
			new[] { "Canvas", "UIManager", "UIAndCreationControl" },
		}).Concat(Turrets.Select(t => new[] { Bar + "/defenses/" + t, "UnityEngine.UI.Button", "DefenseIconControl" })).Concat(new[]
		{
			new[] { Bar + "/titan", "UnityEngine.UI.Button", "DefenseIconControl" },
			new[] { Bar, "DefensesBottomPanel" },
			new[] { "Canvas/DefenseEditor/newOptionsPopup/close", "UnityEngine.UI.Button" },
			new[] { "Canvas/DefenseEditor/newOptionsPopup", "NewOptionsDefensePopup" },
			new[] { "Canvas/DefenseEditor/canvas3D", "UnityEngine.Canvas" },
		}).Concat(BattleEditor.SelectTeam.Skip(1).Select(o => o.Select((x, i) => i == 0 ? "Canvas/DefenseEditor/canvas3D/" + x : x).ToArray())).Concat(new[] // the titan button's popup: a titan to deploy
		{
			new[] { "Canvas/DefenseEditor", "DefenseController", "DefenseEditorManager", "MegaManagerDefense" },
		}).ToArray();

		// The battle's slot, door and turrets (BattleEditor's builders); a slot holds the point its "turrets left" label follows,
		// the door the colliders the editor turns off.
		static readonly Dictionary<string, string> Extra = new Dictionary<string, string> { ["BattleEditor/slot"] = "slot/SlotTurretsTarget", ["BattleEditor/door"] = "door/AddtitionalColliders" };
		public static readonly Dictionary<string, string[][]> Prefabs = BattleEditor.Prefabs.ToDictionary(p => p.Key, p => Extra.ContainsKey(p.Key) ? p.Value.Prepend(new[] { Extra[p.Key] }).ToArray() : p.Value);

		public static void PrefabSetup(string path, List<Component> made)
		{
			BattleEditor.PrefabSetup(path, made);
			if (path == "BattleEditor/slot") Scenes.Get<SlotControl>(made).transform.Find("SlotTurretsTarget").localPosition = new Vector3(7, 0, 2.5f); // over the slot's middle
		}

		static GameObject Label(string name, string script) => Scenes.Prefab(new[] { new[] { name, "UnityEngine.RectTransform" }, new[] { name + "/Text", "UnityEngine.UI.Text" }, new[] { name, script } });

		internal static GameObject TurretsPerSlot, Bubble;

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			var grid = Scenes.Get<GridControl>(made);
			grid.isDefenseEditor = true;
			grid.backSlotPrefab = Scenes.Get<UIAndCreationControl>(made).slotPrefab = Resources.Load<GameObject>("BattleEditor/slot");
			Scenes.Get<UIAndCreationControl>(made).unwalkablePrefab = Resources.Load<GameObject>("BattleEditor/unwalkable");
			grid.slot01Mesh.name = "Slot_1"; grid.slot02Mesh.name = "Slot_2"; grid.slot03Mesh.name = "Slot_3";
			var objects = Scenes.Get<ObjectCreationManager>(made);
			objects.groundTexturesHolder = Enumerable.Range(0, 7).Select(i => new TextureHolder { path = "Ground/ground_" + i }).ToArray();
			objects.groundTexturesNormalHolder = Enumerable.Range(0, 7).Select(i => new TextureHolder { path = "Ground/ground_normal_" + i }).ToArray();
			objects.objects = new GameObject[8];
			objects.objects[7] = Resources.Load<GameObject>("BattleEditor/door");
			objects.doors = Enumerable.Repeat(objects.objects[7], 4).ToArray();
			Scenes.Get<EffectsManager>(made).slotFlash = Resources.Load<GameObject>("BattleEditor/slotFlash");
			Scenes.Get<UIManager>(made).invalidDestinationPrefab = PlayerLoop.Asset(() => Label("invalidDestination", "UIInvalidDestinationPanelControl"));
			Scenes.Get<UIManager>(made).skillsPanelTitans = Resources.Load<GameObject>("BattleEditor/skillsPanelTitans"); // over a deployed titan
			// the editor's labels (the alliance's editor sets its own from these)
			TurretsPerSlot = PlayerLoop.Asset(() => Label("turretsPerSlot", "UISlotTurretsControl"));
			Bubble = PlayerLoop.Asset(() => Label("bubble", "UIBubbleDefenseControl"));
			var editor = made.OfType<DefenseEditorManager>().FirstOrDefault();
			if (editor != null) { editor.turretsPerSlotPrefab = TurretsPerSlot; editor.bubblePrefab = Bubble; }
			var popup = Scenes.Get<NewOptionsDefensePopup>(made);
			popup.gameObject.SetActive(false);
			Scenes.OnClick(popup.transform.Find("close").gameObject, popup.ClosePressed);
			var bar = Scenes.Get<DefensesBottomPanel>(made);
			bar.deployTitanTextObj.SetActive(false);
			foreach (var icon in made.OfType<DefenseIconControl>())
			{
				icon.defenseName = icon.name == "titan" ? null : icon.name;
				icon.selectedObj.SetActive(false);
				if (icon.name != "titan") Scenes.OnClick(icon.gameObject, icon.OnClick);
				else if (editor != null) Scenes.OnClick(icon.gameObject, editor.TestTitanPressed);
			}
			bar.titanButtonControl = bar.transform.Find("titan").GetComponent<DefenseIconControl>();
			bar.defenseIcons = made.OfType<DefenseIconControl>().Where(i => i.defenseName != null).ToList();
			// The titans' popup waits closed; it deploys the one titan picked (its attack button is the deploy button), seen by the scene's camera.
			var team = Scenes.Get<SelectTeamPopupControl_NEW>(made);
			team.deployTitan = true;
			team.transform.parent.GetComponent<Canvas>().worldCamera = Scenes.Get<Camera>(made);
			BattleEditor.SelectTeamSetup(made);
			team.gameObject.SetActive(false);
			// The top bar's back button (the bar is the login scene's, kept): here it calls the editor's home, which saves the map.
			var top = GameObject.Find("ConnectionManager/topCanvas/TopBar");
			if (top.transform.Find("btnBack") == null)
			{
				var back = new GameObject("btnBack", typeof(RectTransform));
				back.transform.SetParent(top.transform, false);
				Scenes.OnClick(back, top.GetComponent<TopBarController>().BackPressedForUI);
			}
		}
	}
}
