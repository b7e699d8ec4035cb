/*
 * Models one titan built from four part slots (body, legs, left arm, right arm), from its server
 * JSON, from a class alone, or, for alliance and PvE opponents, from minimum-stat parts plus the
 * server's final numbers. Derived values flow in a fixed order: XP gives level and rank, parts
 * give the base stats, then level and pilot bonuses are added, then power, then the assembler cost
 * row. State is shared through the PlayerManager and GameDataManager singletons: the player's
 * titans, pilots and defender id lists, and the game tables that price power, repairs, fusing and
 * levelling. Repair, assembly, fusing and rank-up change this object or the stored titan with the
 * same uid, and most of them save player data or send a command.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Titan {

	/// <summary>
	/// Selects the class base stats and, for the class-only factories, the collection entry.
	/// </summary>
	public TitanClass titanClass;
	public PlayerTitanPart body;
	public PlayerTitanPart legs;
	public PlayerTitanPart arm_left;
	public PlayerTitanPart arm_right;
	/// <summary>
	/// Set by CalculatePower. Each part slot counts its rarity constant plus the category constant,
	/// and the total is scaled by level.
	/// </summary>
	public uint power;
	/// <summary>
	/// Assembly completion timestamp. -1 means no assembly is pending.
	/// </summary>
	public int collect = -1;
	public int team = -1;
	/// <summary>
	/// Set when JSON has no "collect" key, or by ClaimAssembled. While false and all four parts are
	/// present, the titan counts as assembling.
	/// </summary>
	public bool collected;
	/// <summary>
	/// Only ever set to true, and only when CalculatePilotBonus finds a pilot.
	/// </summary>
	public bool pilotBonusCalculated;
	public uint _level;
	/// <summary>
	/// Row of the assembler cost table chosen by power. StartAssembling adds index 3 to the current
	/// timestamp.
	/// </summary>
	public int[] cost;
	/// <summary>
	/// Current armor. The armor property clamps it to stats.armor, which is the maximum.
	/// </summary>
	private uint _armor;
	/// <summary>
	/// 0 means not repairing. -1 comes from an empty "end" value. Any other value is the repair end
	/// timestamp.
	/// </summary>
	public int endRepairTs;
	public bool enemy;
	public EnemyPlayer enemyPlayer;

	public uint maxLevel;
	public int rank = 1;
	/// <summary>
	/// Two totals that Fuse accumulates from the "t" and "u" fields of each material's table entry.
	/// A fresh titan starts them at zero.
	/// </summary>
	public int[] fuseCost = new int[2];

	public uint _xp = 1;
	public bool _defenderAlliance;
	bool _defender;

	public StatsByClass baseStatsByClass;

	public string uid;
	/// <summary>
	/// Set by CreateForPve to the collection id plus 1000. The pilot property matches cloned battle
	/// pilots against it.
	/// </summary>
	public string uidSpecific;
	public TitanStats stats;

	public Titan() {}

	/// <summary>
	/// uid is still unset here, so GetPower returns 0 and CalculateCost keeps the zero row unless a
	/// table row has threshold 0. Callers that set uid later must recompute power themselves.
	/// </summary>
	public Titan(TitanClass tc) {
		this.titanClass = tc;
		this.baseStatsByClass = GameDataManager.Instance.statsByClass[tc];
		this.xp = 0;
		SetLevelForXP();
		this.stats = new TitanStats();
		CalculatePower();
	}

	/// <summary>
	/// Builds a stored titan from its JSON. The calls after the part lookup depend on order: stats
	/// need baseStatsByClass and a level, power and cost need stats, and SetRepairingState uses
	/// stats.armor as full armor.
	/// </summary>
	public Titan(string aUid, JSONClass objTitan) {

		TitanCollectionData tcd = GameDataManager.Instance.titanTypes[Int32.Parse(aUid)];
		this.titanClass = tcd.titanClass;
		this.uid = aUid;
		this.stats = new TitanStats();
		string id;

		id = objTitan["arml"].Value;
		// enemy is still false in this constructor, so part ids are looked up in the local
		// player's parts.
		ObmelorDictionary<string, PlayerTitanPart> playerTitanParts = enemy ? enemyPlayer.GetTitanParts() : PlayerManager.Instance.player.GetTitanParts();
		if (!string.IsNullOrEmpty(id)) {
			this.arm_left = playerTitanParts[id];
		}
		
		id = objTitan["armr"].Value;
		if (!string.IsNullOrEmpty(id)) {
			this.arm_right = playerTitanParts[id];
		}
		
		id = objTitan["body"].Value;
		if (!string.IsNullOrEmpty(id)) {
			this.body = playerTitanParts[id];
		}
		
		id = objTitan["legs"].Value;
		if (!string.IsNullOrEmpty(id)) {
			this.legs = playerTitanParts[id];
		}

		this.xp = objTitan["xp"].AsUInt;
		SetLevelForXP();
		this.baseStatsByClass = GameDataManager.Instance.statsByClass[this.titanClass];
		CalculateStats();
		// Each call rebuilds stats from the parts before adding bonuses, so a second call does not
		// stack the bonuses.
		CalculateStats();
		CalculatePower();
		CalculateCost();
		SetRepairingState(objTitan);
		SetCollectionState(objTitan);
	}

	/// <summary>
	/// Same as the two-argument constructor, but enemy is set first, so part ids resolve against
	/// the enemy player's parts.
	/// </summary>
	public Titan(string aUid, JSONClass objTitan, bool isEnemy, EnemyPlayer enemyPayerObj) {

		this.enemy = isEnemy;
		this.enemyPlayer = enemyPayerObj;
		TitanCollectionData tcd = GameDataManager.Instance.titanTypes[Int32.Parse(aUid)];
		this.titanClass = tcd.titanClass;
		this.uid = aUid;
		this.stats = new TitanStats();
		string id;

		id = objTitan["arml"].Value;
		ObmelorDictionary<string, PlayerTitanPart> playerTitanParts = enemy ? enemyPlayer.GetTitanParts() : PlayerManager.Instance.player.GetTitanParts();
		if (!string.IsNullOrEmpty(id)) {
			this.arm_left = playerTitanParts[id];
		}
		
		id = objTitan["armr"].Value;
		if (!string.IsNullOrEmpty(id)) {
			this.arm_right = playerTitanParts[id];
		}
		
		id = objTitan["body"].Value;
		if (!string.IsNullOrEmpty(id)) {
			this.body = playerTitanParts[id];
		}
		
		id = objTitan["legs"].Value;
		if (!string.IsNullOrEmpty(id)) {
			this.legs = playerTitanParts[id];
		}

		this.xp = objTitan["xp"].AsUInt;
		SetLevelForXP();
		this.baseStatsByClass = GameDataManager.Instance.statsByClass[this.titanClass];
		CalculateStats();
		CalculateStats();
		CalculatePower();
		CalculateCost();
		SetRepairingState(objTitan);
		SetCollectionState(objTitan);
	}

	/// <summary>
	/// Parses uid as an integer on every access, so any code that reaches this needs a numeric uid
	/// that exists in titanTypes.
	/// </summary>
	public TitanCollectionData titanData { get { return GameDataManager.Instance.titanTypes[Int32.Parse(this.uid)]; } }

	/// <summary>
	/// Power and stats already carry the pilot bonus that CalculatePilotBonus adds.
	/// </summary>
	public uint withPilotPower { get { return this.power; } }
	public TitanStats withPilotStats { get { return this.stats; } }
	/// <summary>
	/// Differs from assembling only in also requiring that no completion timestamp is pending.
	/// </summary>
	public bool isReadyToBeAssembled { get { return HasAllPieces() && !this.collected && this.collect == -1; } }
	public bool assembling { get { return HasAllPieces() && !this.collected; } }

	public uint level {
		get { return _level; }
		set { _level = value; }
	}

	public uint xp {
		get { return _xp; }
		set { _xp = value; }
	}

	/// <summary>
	/// Finds this object by reference in the player's titans and adds or removes its key in the
	/// alliance defender list. No server command is sent. For an object not stored in titans, such
	/// as a clone, only the flag changes.
	/// </summary>
	public bool defenderAlliance {
		get { return _defenderAlliance; }
		set {
			if (value) {
				foreach (KeyValuePair<string, Titan> item in PlayerManager.Instance.player.titans) {//scan titan from my player titans
					if (item.Value == this) {
						if (!PlayerManager.Instance.player.titansDefendersAlliance.Contains(item.Key)) {
							PlayerManager.Instance.player.titansDefendersAlliance.Add(item.Key);
						}
						break;
					}
				}
			}
			else {
				foreach (KeyValuePair<string, Titan> item in PlayerManager.Instance.player.titans) {//scan titan from my player titans
					if (item.Value == this) {
						PlayerManager.Instance.player.titansDefendersAlliance.Remove(item.Key);
						break;
					}
				}
			}
			_defenderAlliance = value;
		}
	}

	/// <summary>
	/// Reads as true whenever the titan is an alliance defender, whatever _defender holds.
	/// </summary>
	public bool defender {
		get { if (this.defenderAlliance) { return true; }return  this._defender; }
		set {
			// Enemy titans only record the flag. For a local titan, the defender id list is
			// changed and sent only if it actually changed. Each key is parsed as an int, so every
			// key in the list must be numeric.
			if (!enemy) {
				bool shouldSendToServer = false;
				Player player = PlayerManager.Instance.player;
				ObmelorDictionary<string, Titan> titans = player.titans;
				List<string> defenders = player.titansDefenders;
				if (value) {
					foreach (KeyValuePair<string, Titan> item in titans) {//scan titan from my player titans
						if (item.Value == this) {
							if (!defenders.Contains(item.Key)) {//check if not exists
								shouldSendToServer = true;
								defenders.Add(item.Key);//add uuid
							}
							break;
						}
					}
				}
				else {
					foreach (KeyValuePair<string, Titan> item in titans) {//scan titan from my player titans
						if (item.Value == this) {
							if (defenders.Contains(item.Key)) {//check if exists
								shouldSendToServer = true;
								defenders.Remove(item.Key);//remove uuid
							}
							break;
						}
					}
				}
				if (shouldSendToServer) {
					List<int> list = new List<int>();
					foreach (string titanId in defenders) {
						list.Add(Int32.Parse(titanId));
					}
					CommandManager.Instance.SendTitansDefendingCommand(list);
				}
			}
			this._defender = value;
		}
	}

	/// <summary>
	/// Returns the stored titan with the same uid, which can be this object itself or null for an
	/// unstored titan.
	/// </summary>
	public Titan originalTitan {
		get {
			if ((!string.IsNullOrEmpty(uid)) && PlayerManager.Instance.player.titans.ContainsKey(uid)) {
				return PlayerManager.Instance.player.titans[uid];
			}
			return null;
		}
	}

	public PlayerPilot pilot {
		get {
			// During a battle, cloned pilots are matched by uidSpecific first. Otherwise the
			// owner's pilot is looked up by the pilot name from the collection data.
			if (MegaManagerBattle.instance != null && MegaManagerBattle.pilotsCloned != null)
			{
				foreach (PlayerPilot pilot in MegaManagerBattle.pilotsCloned)
				{
					if (pilot.titan.uidSpecific == uidSpecific)
					{
						return pilot;
					}
				}
			}
			string name = titanData.pilotName;
			if (enemy) {
				return (enemyPlayer.pilots.ContainsKey (name)) ? enemyPlayer.pilots [name] : null;
			}
			return (PlayerManager.Instance.player.pilots.ContainsKey(name))?PlayerManager.Instance.player.pilots[name]:null;
		}
	}

	/// <summary>
	/// Returns [titan cost, other cost, duration], or null when armor is full. Costs scale with
	/// missing armor. For example, 30 of 120 armor gives damage 0.75, and with t_min 10 and t_max
	/// 50 that gives tc = 40. A repair already in progress zeroes both costs but keeps the time.
	/// </summary>
	public int[] repairCost {
		get {
			RepairCost rt = GetRepairCost();
			if (rt == null) {
				return null;
			}
			int tc = Mathf.RoundToInt(Mathf.Lerp(rt.t_min, rt.t_max, 1f - ((float)this.armor / (float)this.stats.armor)));
			int hc = Mathf.RoundToInt(Mathf.Lerp(rt.u_min, rt.u_max, 1f - ((float)this.armor / (float)this.stats.armor)));
			int time = rt.time;
			if (endRepairTs > 0) {
				tc = 0;
				hc = 0;
			}
			return new int[] { tc, hc, time };
		}
	}

	public uint armor {
		get {
			// The getter writes back the clamp, so a maximum lowered by recalculated stats also
			// lowers current armor.
			if (_armor > stats.armor) {
				_armor = stats.armor;
			}
			return _armor;
		}
		set { _armor = value; }
	}

	/// <summary>
	/// True only when exactly one of the four slots is empty.
	/// </summary>
	public bool HasOneMissingPart() {
		if (this.body == null && this.arm_left != null && this.arm_right != null && this.legs != null) {
			return true;
		}
		if (this.body != null && this.arm_left == null && this.arm_right != null && this.legs != null) {
			return true;
		}
		if (this.body != null && this.arm_left != null && this.arm_right == null && this.legs != null) {
			return true;
		}
		if (this.body != null && this.arm_left != null && this.arm_right != null && this.legs == null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Part objects are shared by reference, not copied. Armor, repair and assembly timestamps,
	/// uidSpecific and enemy stay at their defaults. Setting defender on the clone finds no stored
	/// entry, so the player's defender lists are left as they are.
	/// </summary>
	public Titan Clone() {
		Titan titan = new Titan(this.titanClass);
		titan.uid = this.uid;
		titan.body = this.body;
		titan.legs = this.legs;
		titan.arm_left = this.arm_left;
		titan.arm_right = this.arm_right;
		titan.defender = this.defender;
		titan.defenderAlliance = this.defenderAlliance;
		titan.xp = this.xp;
		SetLevelForXP();
		titan.CalculateStats();
		titan.CalculateStats();
		titan.CalculatePower();
		titan.CalculateCost();
		titan.collected = this.collected;
		return titan;
	}

	/// <summary>
	/// Must run after stats are computed, because full armor means stats.armor. A legacy "armor"
	/// value is clamped and taken as current armor. Otherwise, an "end" in the future means the
	/// titan is repairing with zero armor, a past "end" means the repair is done with full armor,
	/// and an empty "end" gives -1 with zero armor.
	/// </summary>
	public void SetRepairingState(JSONClass objTitan) {
		if (objTitan.ContainsKey("armor")) {//old format
			this.armor = objTitan["armor"].AsUInt;
			if (this.armor > this.stats.armor) {
				this.armor = this.stats.armor;
			}
			this.endRepairTs = 0;
		} else {
			if (objTitan.ContainsKey("end")) {
				if (string.IsNullOrEmpty(objTitan["end"])) {
					this.endRepairTs = -1;
					this.armor = 0;
				} else {
					if (objTitan["end"].AsInt >= Utils.GetTimestamp()) {
						this.endRepairTs = objTitan["end"].AsInt;
						this.armor = 0;
					} else {
						this.endRepairTs = 0;
						this.armor = this.stats.armor;
					}
				}
			} else {
				this.endRepairTs = 0;
				this.armor = this.stats.armor;
			}
		}
	}

	/// <summary>
	/// A missing key means the titan is already collected. An empty value means nothing is pending.
	/// Otherwise the value is the completion timestamp, and collected stays false.
	/// </summary>
	public void SetCollectionState(JSONClass obj) {
		if (!obj.ContainsKey("collect")) {
			this.collected = true;
		} else if (obj["collect"] == null || string.IsNullOrEmpty(obj["collect"].Value)) {
			this.collect = -1;
		} else {
			this.collect = obj["collect"].AsInt;
		}
	}

	/// <summary>
	/// Builds an opponent titan from summary JSON. Enum names are matched in lower case, and any
	/// unmatched string leaves the COUNT value. Stats are then taken from the JSON instead of being
	/// computed from the parts.
	/// </summary>
	public static Titan CreateForAlliance(JSONClass objTitan) {//used to create titan used by enemy alliance

		//class
		string temp = objTitan["class"].Value;
		TitanClass titanClass = TitanClass.COUNT;
		if (temp == TitanClass.RANGED.ToString().ToLower())
			titanClass = TitanClass.RANGED;
		else if (temp == TitanClass.SUPPORT.ToString().ToLower())
			titanClass = TitanClass.SUPPORT;
		else if (temp == TitanClass.TANK.ToString().ToLower())
			titanClass = TitanClass.TANK;
		else if (temp == TitanClass.HEALER.ToString().ToLower())
			titanClass = TitanClass.HEALER;
		//body
		//mod
		TitanPartModification mod_body = TitanPartModification.COUNT;
		// Each part's mod and cat come from its own sub-object. A missing sub-object leaves the
		// COUNT defaults.
		temp = objTitan["body"].AsObject["mod"].Value;
		if (temp == TitanPartModification.X.ToString().ToLower())
			mod_body = TitanPartModification.X;
		else if (temp == TitanPartModification.Y.ToString().ToLower())
			mod_body = TitanPartModification.Y;
		else if (temp == TitanPartModification.Z.ToString().ToLower())
			mod_body = TitanPartModification.Z;
		//cat
		TitanCategory cat_body = TitanCategory.COUNT;
		temp = objTitan["body"].AsObject["cat"].Value;
		if (temp == TitanCategory.BASIC.ToString().ToLower())
			cat_body = TitanCategory.BASIC;
		else if (temp == TitanCategory.PRO.ToString().ToLower())
			cat_body = TitanCategory.PRO;
		else if (temp == TitanCategory.ELITE.ToString().ToLower())
			cat_body = TitanCategory.ELITE;

		//legs
		//mod
		TitanPartModification mod_legs = TitanPartModification.COUNT;
		temp = objTitan["legs"].AsObject["mod"].Value;
		if (temp == TitanPartModification.X.ToString().ToLower())
			mod_legs = TitanPartModification.X;
		else if (temp == TitanPartModification.Y.ToString().ToLower())
			mod_legs = TitanPartModification.Y;
		else if (temp == TitanPartModification.Z.ToString().ToLower())
			mod_legs = TitanPartModification.Z;
		//cat
		TitanCategory cat_legs = TitanCategory.COUNT;
		temp = objTitan["legs"].AsObject["cat"].Value;
		if (temp == TitanCategory.BASIC.ToString().ToLower())
			cat_legs = TitanCategory.BASIC;
		else if (temp == TitanCategory.PRO.ToString().ToLower())
			cat_legs = TitanCategory.PRO;
		else if (temp == TitanCategory.ELITE.ToString().ToLower())
			cat_legs = TitanCategory.ELITE;

		//arml
		//mod
		TitanPartModification mod_arml = TitanPartModification.COUNT;
		temp = objTitan["arml"].AsObject["mod"].Value;
		if (temp == TitanPartModification.X.ToString().ToLower())
			mod_arml = TitanPartModification.X;
		else if (temp == TitanPartModification.Y.ToString().ToLower())
			mod_arml = TitanPartModification.Y;
		else if (temp == TitanPartModification.Z.ToString().ToLower())
			mod_arml = TitanPartModification.Z;
		//cat
		TitanCategory cat_arml = TitanCategory.COUNT;
		temp = objTitan["arml"].AsObject["cat"].Value;
		if (temp == TitanCategory.BASIC.ToString().ToLower())
			cat_arml = TitanCategory.BASIC;
		else if (temp == TitanCategory.PRO.ToString().ToLower())
			cat_arml = TitanCategory.PRO;
		else if (temp == TitanCategory.ELITE.ToString().ToLower())
			cat_arml = TitanCategory.ELITE;

		//armr
		//mod
		TitanPartModification mod_armr = TitanPartModification.COUNT;
		temp = objTitan["armr"].AsObject["mod"].Value;
		if (temp == TitanPartModification.X.ToString().ToLower())
			mod_armr = TitanPartModification.X;
		else if (temp == TitanPartModification.Y.ToString().ToLower())
			mod_armr = TitanPartModification.Y;
		else if (temp == TitanPartModification.Z.ToString().ToLower())
			mod_armr = TitanPartModification.Z;
		//cat
		TitanCategory cat_armr = TitanCategory.COUNT;
		temp = objTitan["armr"].AsObject["cat"].Value;
		if (temp == TitanCategory.BASIC.ToString().ToLower())
			cat_armr = TitanCategory.BASIC;
		else if (temp == TitanCategory.PRO.ToString().ToLower())
			cat_armr = TitanCategory.PRO;
		else if (temp == TitanCategory.ELITE.ToString().ToLower())
			cat_armr = TitanCategory.ELITE;

		Titan titan = new Titan(titanClass);
		titan.uid = "99999";//set a fake uid that dont exist, to avoid use real titan
		titan.stats = new TitanStats();

		//parts
		PlayerTitanPart part_body = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.BODY, titanClass, mod_body, cat_body, AttackType.RANGED.ToString().ToLower());
		PlayerTitanPart part_legs = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.LEGS, titanClass, mod_legs, cat_legs, AttackType.RANGED.ToString().ToLower());
		PlayerTitanPart part_arml = new PlayerTitanPart();
		PlayerTitanPart part_armr = new PlayerTitanPart();

		//melee damage has prio over ranged damage in the titan model
		//damage		range	melee
		//range			true	false	-- equip ranged weapons
		//range&melee	true	true	-- equip ranged weapon + melee
		//melee			false	true	-- equip melee weapon
		bool damageRange = objTitan["dmgr"].AsInt > 0;
		bool damageMelee = objTitan["dmgm"].AsInt > 0;

		if (damageRange && (!damageMelee)) {
			part_armr = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod_armr, cat_armr, AttackType.RANGED.ToString().ToLower());
			part_arml = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod_arml, cat_arml, AttackType.RANGED.ToString().ToLower());
		} else if (damageRange && damageMelee) {
			part_armr = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod_armr, cat_armr, AttackType.RANGED.ToString().ToLower());
			part_arml = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod_arml, cat_arml, AttackType.MELEE.ToString().ToLower());
		} else if ((!damageRange) && damageMelee) {
			part_armr = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod_armr, cat_armr, AttackType.MELEE.ToString().ToLower());
			part_arml = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod_arml, cat_arml, AttackType.MELEE.ToString().ToLower());
		}
		
		//assign parts
		titan.body = part_body;
		titan.legs = part_legs;
		titan.arm_left = part_arml;
		titan.arm_right = part_armr;
		
		//titan uuid is 1..20
		titan.uid = GameDataManager.Instance.GetTitanCollectionData(titanClass, titan.body.titanPart.titanCategory, titan.arm_right.titanPart.attackType, titan.body.titanPart.partModification).id.ToString();
		titan.baseStatsByClass = GameDataManager.Instance.statsByClass[titanClass];
		// These direct assignments overwrite the part-based stats. They match the keys that
		// GetStatsJson writes.
		titan.stats.armor = objTitan["armor"].AsUInt;
		titan.stats.meleeDamage = objTitan["dmgm"].AsUInt;
		titan.stats.rangeDamage = objTitan["dmgr"].AsUInt;
		// Starts the opponent at full armor.
		titan.armor = titan.stats.armor;
		titan.CalculateMovementSpeed();
		
		return titan;
	}

	/// <summary>
	/// PvE variant of CreateForAlliance. A single top-level mod and cat is applied to all four
	/// parts.
	/// </summary>
	public static Titan CreateForPve(JSONClass objTitan) {//used to create titan used by enemy alliance

		//class
		string temp = objTitan["class"].Value;
		TitanClass titanClass = TitanClass.COUNT;
		if (temp == TitanClass.RANGED.ToString().ToLower())
			titanClass = TitanClass.RANGED;
		else if (temp == TitanClass.SUPPORT.ToString().ToLower())
			titanClass = TitanClass.SUPPORT;
		else if (temp == TitanClass.TANK.ToString().ToLower())
			titanClass = TitanClass.TANK;
		else if (temp == TitanClass.HEALER.ToString().ToLower())
			titanClass = TitanClass.HEALER;
		//body/legs
		//mod
		TitanPartModification mod = TitanPartModification.COUNT;
		temp = objTitan["mod"].Value;
		if (temp == TitanPartModification.X.ToString().ToLower())
			mod = TitanPartModification.X;
		else if (temp == TitanPartModification.Y.ToString().ToLower())
			mod = TitanPartModification.Y;
		else if (temp == TitanPartModification.Z.ToString().ToLower())
			mod = TitanPartModification.Z;
		//cat
		TitanCategory cat = TitanCategory.COUNT;
		temp = objTitan["cat"].Value;
		if (temp == TitanCategory.BASIC.ToString().ToLower())
			cat = TitanCategory.BASIC;
		else if (temp == TitanCategory.PRO.ToString().ToLower())
			cat = TitanCategory.PRO;
		else if (temp == TitanCategory.ELITE.ToString().ToLower())
			cat = TitanCategory.ELITE;

		Titan titan = new Titan(titanClass);
		titan.stats = new TitanStats();

		//parts
		PlayerTitanPart part_body = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.BODY, titanClass, mod, cat, AttackType.RANGED.ToString().ToLower());
		PlayerTitanPart part_legs = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.LEGS, titanClass, mod, cat, AttackType.RANGED.ToString().ToLower());
		PlayerTitanPart part_arml = new PlayerTitanPart();
		PlayerTitanPart part_armr = new PlayerTitanPart();

		//melee damage has prio over ranged damage in the titan model
		//damage		range	melee
		//range			true	false	-- equip ranged weapons
		//range&melee	true	true	-- equip ranged weapon + melee
		//melee			false	true	-- equip melee weapon
		bool damageRange = objTitan["dmgr"].AsInt > 0;
		bool damageMelee = objTitan["dmgm"].AsInt > 0;

		if (damageRange && (!damageMelee)) {
			part_armr = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod, cat, AttackType.RANGED.ToString().ToLower());
			part_arml = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod, cat, AttackType.RANGED.ToString().ToLower());
		} else if (damageRange && damageMelee) {
			part_armr = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod, cat, AttackType.RANGED.ToString().ToLower());
			part_arml = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod, cat, AttackType.MELEE.ToString().ToLower());
		} else if ((!damageRange) && damageMelee) {
			part_armr = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod, cat, AttackType.MELEE.ToString().ToLower());
			part_arml = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanClass, mod, cat, AttackType.MELEE.ToString().ToLower());
		}
		
		//assign parts
		titan.body = part_body;
		titan.legs = part_legs;
		titan.arm_left = part_arml;
		titan.arm_right = part_armr;
		
		titan.uid = GameDataManager.Instance.GetTitanCollectionData(titanClass, titan.body.titanPart.titanCategory, titan.arm_right.titanPart.attackType, titan.body.titanPart.partModification).id.ToString();	// titan del 1 al 20
		// The offset of 1000 gives each PvE titan a uidSpecific distinct from the plain collection
		// id. The pilot property matches cloned battle pilots on it.
		titan.uidSpecific = (GameDataManager.Instance.GetTitanCollectionData(titanClass, titan.body.titanPart.titanCategory, titan.arm_right.titanPart.attackType, titan.body.titanPart.partModification).id + 1000).ToString();	// titan del 1001 al 1020
		titan.baseStatsByClass = GameDataManager.Instance.statsByClass[titanClass];
		titan.stats.armor = objTitan["armor"].AsUInt;
		titan.stats.meleeDamage = objTitan["dmgm"].AsUInt;
		titan.stats.rangeDamage = objTitan["dmgr"].AsUInt;
		titan.armor = titan.stats.armor;
		titan.CalculateMovementSpeed();
		
		return titan;
	}

	/// <summary>
	/// Order matters. Level must be known before the level bonus. Part sums reset armor, damage,
	/// speed and resistances, so the bonuses added afterwards apply once per call. Power is then
	/// computed, and the cost row is chosen from that power.
	/// </summary>
	public void CalculateStats() {
		SetLevelForXP();
		CalculateRangeDamage();
		CalculateMeleeDamage();
		CalculateArmor();
		CalculateMovementSpeed();
		CalculateEnergyResistance();
		CalculateBalistincResistance();
		CalculateLevelBonus();
		CalculatePilotBonus();
		CalculatePower();
		CalculateCost();

	}

	/// <summary>
	/// Reads the multipliers for the body's "category_mod" key, so body must be set when level is
	/// above 1. Armor and damage compound once per level above 1. For example, armor 100 with bonus
	/// 0.1 at level 3 becomes 110 and then 121. Resistances grow linearly.
	/// </summary>
	public void CalculateLevelBonus() {
		if (level <= 1) {
			return;
		}
		TitanPart tp = this.body.titanPart;

		string category = tp.titanCategory.ToString().ToLower();
		string mod = tp.partModification.ToString().ToLower();
		JSONClass fuseCosts = GameDataManager.Instance.objFuse;
		JSONClass xpByRarity = fuseCosts["levelup"].AsObject[category + "_" + mod].AsObject;
		float armorBonus = xpByRarity["armor"].AsFloat;
		float dmgBonus = xpByRarity["dmg"].AsFloat;
		// Resistance bonuses are scaled by 100 before being added, while the armor and damage
		// factors are used as fractions.
		float resiE = xpByRarity["rese"].AsFloat * 100f;
		float resiB = xpByRarity["resb"].AsFloat * 100f;
		
		for (uint i = 1; i < level; i++) {
			stats.armor += (uint)Mathf.RoundToInt((float)stats.armor * armorBonus);
			stats.meleeDamage += (uint)Mathf.RoundToInt((float)stats.meleeDamage * dmgBonus);
			stats.rangeDamage += (uint)Mathf.RoundToInt((float)stats.rangeDamage * dmgBonus);
			stats.energyResistance += resiE;
			stats.balisticResistance += resiB;
		}
	}

	public void CalculatePilotBonus() {
		// Damage bonus goes to melee if the titan has melee damage, otherwise to ranged damage,
		// never to both.
		if (this.pilot != null) {//get the titan pilot object in case is not null
			pilotBonusCalculated = true;
			// Taken before the armor bonus. A titan at full armor is raised to the new maximum,
			// while a damaged one keeps its absolute armor.
			bool fullArmorIgnore = armor == stats.armor;
			if (stats.meleeDamage != 0) {//melee titan
				stats.meleeDamage += (uint)this.pilot.GetDamageStat();
			} else if (stats.rangeDamage != 0) {//ranged titan
				stats.rangeDamage += (uint)this.pilot.GetDamageStat();
			}
			stats.armor += (uint)this.pilot.GetArmorStat();
			if (fullArmorIgnore) {//in case the titan has full armor; retain it
				armor = stats.armor;
			}
		
			stats.movementSpeed += (uint)this.pilot.GetSpeedStat();
		}
		// Applies with or without a pilot, so current armor never exceeds the maximum just
		// computed.
		if (armor > stats.armor) {
			armor = stats.armor;
		}
	}

	/// <summary>
	/// Sums only the arms whose attack type is ranged. An empty slot contributes nothing.
	/// </summary>
	public void CalculateRangeDamage() {
		uint rangeDamage = 0;
		if ((this.arm_left != null) && (this.arm_left.titanPart.attackType == AttackType.RANGED)) {
			rangeDamage = rangeDamage + this.arm_left.damage;
		}
		
		if ((this.arm_right != null) && (this.arm_right.titanPart.attackType == AttackType.RANGED)) {
			rangeDamage = rangeDamage + this.arm_right.damage;
		}
		stats.rangeDamage = rangeDamage;
	}

	public void CalculateMeleeDamage() {
		uint meleeDamage = 0;
		if ((this.arm_left != null) && (this.arm_left.titanPart.attackType == AttackType.MELEE)) {
			meleeDamage = meleeDamage + this.arm_left.damage;
		}
		
		if ((this.arm_right != null) && (this.arm_right.titanPart.attackType == AttackType.MELEE)) {
			meleeDamage = meleeDamage + this.arm_right.damage;
		}
		stats.meleeDamage = meleeDamage;
	}

	public void CalculateArmor() {
		uint armor = 0;
		armor += ((this.arm_left != null) ? this.arm_left.armor : 0);
		armor += ((this.arm_right != null) ? this.arm_right.armor : 0);
		armor += ((this.body != null) ? this.body.armor : 0);
		armor += ((this.legs != null) ? this.legs.armor : 0);
		
		stats.armor = armor;
	}

	/// <summary>
	/// Speed comes only from the class base stats. Bonuses are added later.
	/// </summary>
	public void CalculateMovementSpeed() {
		stats.movementSpeed = baseStatsByClass.speed;
	}
	
	public void CalculateEnergyResistance() {
		float energyResistance = 0;
		energyResistance += ((this.arm_left != null) ? this.arm_left.rese : 0);
		energyResistance += ((this.arm_right != null) ? this.arm_right.rese : 0);
		energyResistance += ((this.body != null) ? this.body.rese : 0);
		energyResistance += ((this.legs != null) ? this.legs.rese : 0);
		
		stats.energyResistance = energyResistance;
	}

	public void CalculateBalistincResistance() {
		float balisticResistance = 0;
		balisticResistance += ((this.arm_left != null) ? this.arm_left.resb : 0);
		balisticResistance += ((this.arm_right != null) ? this.arm_right.resb : 0);
		balisticResistance += ((this.body != null) ? this.body.resb : 0);
		balisticResistance += ((this.legs != null) ? this.legs.resb : 0);
		
		stats.balisticResistance = balisticResistance;
	}

	/// <summary>
	/// Empty slots are written as empty strings, which the JSON constructor treats as no part.
	/// Because "armor" is always written, reading this back takes the legacy armor branch in
	/// SetRepairingState.
	/// </summary>
	public JSONClass CreateJSONData() {

		JSONClass temp = new JSONClass();
		
		temp ["uid"] = this.uid;
		
		temp ["arml"] = this.arm_left != null ? this.arm_left.uid : String.Empty;
		temp ["armr"] = this.arm_right != null ? this.arm_right.uid : String.Empty;
		temp ["legs"] = this.legs != null ? this.legs.uid : String.Empty;
		temp ["body"] = this.body != null ? this.body.uid : String.Empty;
		temp ["class"] = this.titanClass.ToString().ToLower();
		temp ["end"] = new JSONData (this.endRepairTs);
		temp ["armor"] = new JSONData (this.armor);
		temp ["team"] = new JSONData (this.team);
		return temp;
	}

	public bool HasAnyPiece() {
		return (this.arm_left != null || this.arm_right != null || this.legs != null || this.body != null);
	}

	public bool HasAllPieces() {
		return (this.arm_left != null && this.arm_right != null && this.legs != null && this.body != null);
	}

	//battle, alliances
	public void CalculatePower() {
		power = GetPower();
		CalculateCost();
	}

	/// <summary>
	/// An empty uid gives 0. Empty slots still count, using the POOR rarity constant. For example,
	/// pieces worth 5, constPow 10, multPow 0.2 and level 5 give 4 × 15 = 60, lvlPow = 2.0, and
	/// power 120.
	/// </summary>
	public uint GetPower() {
		if (string.IsNullOrEmpty(uid)) {
			return 0;
		}
		GameDataManager gdm = GameDataManager.Instance;
		TitanCategory cat = titanData.category;
		TitanPartModification mod = titanData.modification;
		uint constPow = gdm.titanCategoryConst[cat][mod];
		float multPow = gdm.titanCategoryMultiplier[cat][mod];
		float lvlPow = 1f + (multPow * (float)_level);
		// Rounds the multiplier to three decimals before CeilToInt, so tiny float errors cannot
		// push the result up by one.
		lvlPow = Mathf.Round(lvlPow * 1000f) / 1000f;//remove extra decimals

		uint pow = 0;
		pow += GetPiecePower(arm_left) + constPow;
		pow += GetPiecePower(arm_right) + constPow;
		pow += GetPiecePower(body) + constPow;
		pow += GetPiecePower(legs) + constPow;
		
		return (uint)Mathf.CeilToInt(pow * lvlPow);
	}

	private uint GetPiecePower(PlayerTitanPart piece) {
		if (piece == null) {
			return GameDataManager.Instance.titanPartsRarityConst[TitanSubCategory.POOR];
		}
		return GameDataManager.Instance.titanPartsRarityConst[piece.rarity];
	}

	/// <summary>
	/// Keeps the last row whose threshold (index 0) is at or below power and stops at the first
	/// higher threshold, so rows are read in stored order. With thresholds 0, 100 and 500 and power
	/// 250, the row for 100 is used. If power is below every threshold, the cost is all zeros.
	/// </summary>
	public void CalculateCost() {
		int[] actualCost = new int[4];
		foreach (int[] levelCost in GameDataManager.Instance.assemblerCosts) {
			if (power < levelCost[0]) {
				break;
			}
			actualCost = levelCost;
		}
		cost = actualCost;
	}

	public bool AllFreePieces() {
		// Requires all four slots filled. It is true when none of the parts is attached to a
		// titan.
		return (this.arm_left.titan == null && this.arm_right.titan == null && this.legs.titan == null && this.body.titan == null);
	}

	public void setId() {
		this.uid = PlayerManager.Instance.player.GetNextTitanID();
	}

	/// <summary>
	/// Returns null when armor is full. Otherwise it sorts the table keys and takes the entry with
	/// the largest key at or below power, falling back to the smallest key. With keys 0, 200 and
	/// 800 and power 350, key 200 is used.
	/// </summary>
	public RepairCost GetRepairCost() {
		if (armor >= stats.armor) {
			return null;
		}
		List<int> list = new List<int>();
		foreach (int key in GameDataManager.Instance.repairCost.Keys) {
			list.Add(key);
		}
		list.Sort();
		RepairCost prev = GameDataManager.Instance.repairCost[list[0]];
		foreach (int level in list) {
			RepairCost rt = GameDataManager.Instance.repairCost[level];
			if (power < level) {
				break;
			}
			prev = rt;
		}
		return prev;
	}

	public void ImmediateRepair() {
		this.armor = stats.armor;
		CommandManager.Instance.SendTitanRepairCommand(this);
		PlayerManager.Instance.player.SaveData();
	}

	/// <summary>
	/// Zero armor starts a timed repair and returns false. Partial damage is repaired immediately.
	/// Full armor does nothing, and both of these last cases return true.
	/// </summary>
	public bool Repair() {
		if (this.armor == 0) {
			StartRepairing();
			return false;
		}
		if (this.armor != stats.armor) {
			ImmediateRepair();
		}
		return true;
	}

	public void StartRepairing() {
		// Index 2 of repairCost is the duration. Unlike ImmediateRepair, armor is left unchanged
		// until FinishRepaired or SpeedupRepair.
		endRepairTs = Utils.GetTimestamp() + repairCost[2];
		CommandManager.Instance.SendTitanStartRepairCommand(this);
		PlayerManager.Instance.player.SaveData();
	}

	/// <summary>
	/// Completes a repair locally and saves. No command is sent here.
	/// </summary>
	public void FinishRepaired() {
		armor = stats.armor;
		endRepairTs = 0;
		PlayerManager.Instance.player.SaveData();
	}

	public void SpeedupRepair() {
		armor = stats.armor;
		endRepairTs = 0;
		PlayerManager.Instance.player.SaveData();
	}

	/// <summary>
	/// Each present part adds its category ordinal plus 1, and missing parts add 0. Two points make
	/// a full star and an odd leftover point makes a half star. For example, 7 points give 3 full
	/// stars and 1 half star.
	/// </summary>
	public void CategoryStars(out int fullStars, out int halfStars) {
		int tempCat = body != null ? (int)body.titanPart.titanCategory + 1 : 0;
		tempCat += legs != null ? (int)legs.titanPart.titanCategory + 1 : 0;
		tempCat += arm_right != null ? (int)arm_right.titanPart.titanCategory + 1 : 0;
		tempCat += arm_left != null ? (int)arm_left.titanPart.titanCategory + 1 : 0;
		fullStars = Mathf.FloorToInt((float)tempCat / 2f);
		halfStars = tempCat % 2;
	}
	
	public int ComparePilotsName (PlayerPilot a, PlayerPilot b) {
		return a.name.CompareTo (b.name);
	}
	
	/// <summary>
	/// Sorting by name makes the choice deterministic. The first unassigned pilot whose titanId
	/// equals this uid is bound to this titan.
	/// </summary>
	public void CheckFreePilot () {
		List<PlayerPilot> pilots = new List<PlayerPilot> ();
		foreach (PlayerPilot pp in PlayerManager.Instance.player.pilots.Values) {
			pilots.Add (pp);
		}
		pilots.Sort (ComparePilotsName);
		int titanId = Int32.Parse (uid);
		
		foreach (PlayerPilot pilot in pilots) {
			if (pilot.pilotData.titanId == titanId && pilot.titan == null) {
				pilot.titan = this;
				break;
			}
		}
	}

	/// <summary>
	/// A hero titan has all four parts sharing the body's modification.
	/// </summary>
	public bool IsHero() {
		if (!HasAllPieces()) {
			return false;
		}
		return body.titanPart.partModification == legs.titanPart.partModification
			&& body.titanPart.partModification == arm_right.titanPart.partModification
			&& body.titanPart.partModification == arm_left.titanPart.partModification;
	}

	/// <summary>
	/// Preview only. It clones the titan that basePtp belongs to and puts newPtp into the first
	/// slot (left arm, right arm, legs, body) whose part uid matches. The clone needs all four
	/// slots filled.
	/// </summary>
	public Titan FusedTitan(PlayerTitanPart basePtp, PlayerTitanPart newPtp) {
		Titan temp = basePtp.titan.Clone();
		if (temp.arm_left.uid == newPtp.uid) {
			temp.arm_left = newPtp;
		} else if (temp.arm_right.uid == newPtp.uid) {
			temp.arm_right = newPtp;
		} else if (temp.legs.uid == newPtp.uid) {
			temp.legs = newPtp;
		} else if (temp.body.uid == newPtp.uid) {
			temp.body = newPtp;
		}
		temp.CalculateStats();
		temp.CalculateStats();
		temp.CalculatePower();
		temp.CalculateCost();

		return temp;
	}

	/// <summary>
	/// If a titan with this uid is already stored, this object is an edit copy. The stored titan's
	/// old parts are detached, it receives this object's parts, and it gets the new completion
	/// time. Otherwise this object schedules itself and null is returned.
	/// </summary>
	public Titan StartAssembling() {//returns the current titan if changed
		if (this.originalTitan != null) {
			this.originalTitan.legs.titan = null;
			this.originalTitan.arm_left.titan = null;
			this.originalTitan.arm_right.titan = null;
			this.originalTitan.body.titan = null;

			Titan currentTitan = PlayerManager.Instance.player.titans[uid];
			this.legs.titan = currentTitan;
			this.arm_left.titan = currentTitan;
			this.arm_right.titan = currentTitan;
			this.body.titan = currentTitan;

			currentTitan.legs = this.legs;
			currentTitan.arm_left = this.arm_left;
			currentTitan.arm_right = this.arm_right;
			currentTitan.body = this.body;

			// Uses this object's cost, not the stored titan's, so the duration comes from the
			// edited configuration.
			currentTitan.collect = Utils.GetTimestamp() + this.cost[3];
			currentTitan.collected = false;
			currentTitan.CalculateStats();
			return currentTitan;
		}
		this.collect = Utils.GetTimestamp() + this.cost[3];
		this.collected = false;
		return null;
	}

	public void SpeedupAssembler() {
		// Puts the completion time cost[3] seconds in the past, so the assembly already reads as
		// finished.
		this.collect = Utils.GetTimestamp()-this.cost[3];//finish now
	}

	/// <summary>
	/// Finalises assembly. The titan is reset to full armor with no pending timers, replaces or
	/// adds itself under uid, and creates the pilot named by its collection data and binds it.
	/// Stats must be current, because full armor is read from them.
	/// </summary>
	public void ClaimAssembled() {
		this.endRepairTs = 0;
		this.collect = -1;
		this.collected = true;
		this.armor = this.stats.armor;
		if (PlayerManager.Instance.player.titans.ContainsKey(uid)) {//remove original titan if exists
			PlayerManager.Instance.player.titans[uid] = this;
		} else
			PlayerManager.Instance.player.titans.Add(uid, this);
		//create pilot
		string pilotName = titanData.pilotName;
		PilotData pd = GameDataManager.Instance.pilots[pilotName];
		PlayerManager.Instance.player.AddPilot(pd);
		PlayerManager.Instance.player.pilots[pilotName].titan = this;

		PlayerManager.Instance.player.goals.TitanAssembled(this);
		PlayerManager.Instance.player.CheckForOffer(this);
	}

	public void SetLevelForXP() {
		JSONClass Const = GameDataManager.Instance.objFuse["const"].AsObject;
		int xp_min = Const["xp_min"].AsInt;
		int xp_max = Const["xp_max"].AsInt;
		int xp_last = Const["xp_last"].AsInt;
		int level_max = Const["level_max"].AsInt;
		// The level comes from the fuse table constants through Utils.GetLevel. Rank and its level
		// cap are always refreshed right after.
		level = (uint)Utils.GetLevel(level_max, xp_min, xp_max, xp_last, (int)xp);
		SetRank();
	}

	public void SetRank() {
		// At the absolute maximum level, rank is forced to rank_max. Otherwise rank and maxLevel
		// come from Tools.
		if (level == GameDataManager.Instance.objFuse["const"].AsObject["level_max"].AsInt) {
			rank = GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
			maxLevel = level;
		} else {
			rank = Tools.GetRank((int)level);
			maxLevel = (uint)Tools.GetMaxLevel((int)level);
		}
	}

	/// <summary>
	/// Works on a clone of the stored titan. The save flag decides whether the result is only a
	/// preview or is applied to the stored titan. With save set, the materials are also removed
	/// from the player's parts.
	/// </summary>
	public Titan Fuse(List<PlayerTitanPart> materials, bool save = false) {
		uint xpFinal = 0;
		Titan original = PlayerManager.Instance.player.titans[this.uid];
		Titan temp = original.Clone();
		TitanCollectionData tcd = original.titanData;
		JSONClass fuseCosts = GameDataManager.Instance.objFuse;
		JSONClass xp2titans = fuseCosts["xp2titan"].AsObject;
		JSONClass xpByRarity = fuseCosts["xp_rarity"].AsObject;
		
		string typeKeyBase = tcd.category.ToString().ToLower() + "_" + tcd.modification.ToString().ToLower() + "_";
		string titanTag = "t";
		string humanTag = "u";
		string xpTag = "xp";
		
		uint xpMultBase = fuseCosts["const"].AsObject["xp"].AsUInt;
		
		foreach (PlayerTitanPart ptp in materials) {
			if (ptp == null) {
				continue;
			}
			TitanPart tp = ptp.titanPart; //TitanPart constains the attack type so in this way we now if a titan is melee or ranged
			// The key combines the titan's and the material's category and modification, such as
			// pro_x_basic_y for a PRO/X titan and a BASIC/Y part.
			string typeKey = typeKeyBase + tp.titanCategory.ToString().ToLower() + "_" + tp.partModification.ToString().ToLower();
			string rarity = ptp.rarity.ToString().ToLower();
			
			JSONClass suppCosts = xp2titans[typeKey].AsObject;
			temp.fuseCost[0] += suppCosts[titanTag].AsInt;
			temp.fuseCost[1] += suppCosts[humanTag].AsInt;
			// The base XP of each material is scaled by its rarity multiplier and rounded before
			// being added.
			xpFinal += (uint)Mathf.RoundToInt(suppCosts[xpTag].AsInt * xpByRarity[rarity].AsFloat);
		}
		temp.xp = this.xp + xpFinal;
		JSONClass consts = GameDataManager.Instance.objFuse["const"].AsObject;
		// XP is capped at the Utils.GetValue result for the current rank's "rank_N_max" level.
		// Fusing therefore cannot level past the current rank.
		int xp_max = consts["rank_" + this.rank + "_max"].AsInt;
		JSONClass Const = GameDataManager.Instance.objFuse["const"].AsObject;
		float xp_min = Const["xp_min"].AsFloat;
		float xp_max2 = Const["xp_max"].AsFloat;
		float xp_last = Const["xp_last"].AsFloat;
		int level_max = Const["level_max"].AsInt;
		uint finalXP = (uint)Mathf.FloorToInt(Utils.GetValue(xp_max, level_max, xp_min, xp_max2, xp_last));
		if (temp.xp > finalXP) {
			temp.xp = finalXP;
		}
		//recalcualte stats, for display only
		temp.SetLevelForXP();
		temp.CalculateStats();
		if (save) {
			// Taken before stats change, so a titan at full armor stays at full armor under its
			// new maximum.
			bool fullArmor = original.armor == original.stats.armor;
			original.xp = temp.xp;
			original.SetLevelForXP();
			original.CalculateStats();
			if (fullArmor)//for titans with full armor -> full armor when stats change
				original.armor = original.stats.armor;
			foreach (PlayerTitanPart ptp in materials) {//remove all materials
				PlayerManager.Instance.player.RemoveTitanPart(ptp.uid);
			}
			return original;
		}
		return temp;
	}

	/// <summary>
	/// Sets XP to one more than Utils.GetValue returns for the current level. With save unset, only
	/// a recalculated clone is returned. With save set, the same XP is applied to the stored titan.
	/// </summary>
	public Titan RankUp(bool save) {
		Titan original = PlayerManager.Instance.player.titans[uid];
		Titan temp = original.Clone();
		JSONClass Const = GameDataManager.Instance.objFuse["const"].AsObject;
		float xp_min = Const["xp_min"].AsFloat;
		float xp_max2 = Const["xp_max"].AsFloat;
		float xp_last = Const["xp_last"].AsFloat;
		int level_max = Const["level_max"].AsInt;
		temp.xp = (uint)(Mathf.RoundToInt(Utils.GetValue((int)level, level_max, xp_min, xp_max2, xp_last)) + 1);
		//recalcualte stats, for display only
		temp.SetLevelForXP();
		temp.CalculateStats();
		if (save) {
			bool fullArmor = original.armor == original.stats.armor;
			original.xp = temp.xp;
			original.SetLevelForXP();
			original.CalculateStats();
			if (fullArmor)//for titans with full armor -> full armor when stats change
				original.armor = original.stats.armor;
			return original;
		}
		return temp;
	}

	/// <summary>
	/// Writes the derived stats under the same keys that CreateForAlliance and CreateForPve read
	/// for armor and damage.
	/// </summary>
	public JSONClass GetStatsJson() {
		return new JSONClass() 
		{ 
			{ "armor", new JSONData(this.stats.armor) },
			{ "dmgm", new JSONData(this.stats.meleeDamage) },
			{ "dmgr", new JSONData(this.stats.rangeDamage) },
			{ "power", new JSONData(this.power) },
			{ "resb", new JSONData(this.stats.balisticResistance) },
			{ "rese", new JSONData(this.stats.energyResistance) },
			{ "speed", new JSONData(this.stats.movementSpeed) }
		};
	}
}
