/*
 * Represents one titan part the player owns: a catalogue TitanPart from GameDataManager.partInfo
 * plus a rarity, with damage for arms or armor for any other part type taken from
 * GameDataManager.pieceStats. Parts come from save JSON, fuse JSON, titan JSON or the min and max
 * factories, each building a partInfo id from class, category, modification and part. SetStats
 * keys pieceStats by class, then by a part, category and rarity string, then by modification.
 * CreateJSONData writes the part back, and the owning titan is linked afterwards through a
 * SetTitan overload using titanUid.
 */
using SimpleJSON;

public class PlayerTitanPart
{   
    /// <summary>
    /// The stat lookups fill only one of armor and damage: damage for ARM parts, armor otherwise.
    /// </summary>
    public uint armor;
    public uint damage;
    public string uid;
    public float resb;
    public float rese;
    public TitanPart titanPart;
    /// <summary>
    /// Uid of the owning titan as read from JSON; SetTitan turns it into the titan reference.
    /// </summary>
    public string titanUid;
    public Titan titan;
    public int[] fuseCost;
    public TitanSubCategory rarity;

    public PlayerTitanPart(){}

    public PlayerTitanPart(TitanPart aTitanPart, TitanSubCategory aRarity, string aUID, bool generateUID, bool minRandomStats=false, bool fromFuse=false)
    {
        rarity = aRarity;
        titanPart = aTitanPart;
        uid = aUID;
        // A new uid is drawn only when generateUID is true and aUID is empty. fromFuse skips
        // SetStats, leaving armor and damage at 0.
        if (generateUID && string.IsNullOrEmpty(aUID))
        {
            uid = PlayerManager.Instance.player.GetNextPieceID();
        }
        if (!fromFuse)
        {
            SetStats();
        }
    }

    public PlayerTitanPart(string aUid, JSONClass obj)
    {
        // A missing rarity defaults to poor. The text is upper-cased to match the enum names, and
        // Enum.Parse throws on an unknown value.
        string rarityAux = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        rarity = (TitanSubCategory)System.Enum.Parse(typeof(TitanSubCategory), rarityAux.ToUpper());

        // The ref form is rearranged into a partInfo id and written into obj["id"], which changes
        // the caller's JSON object. With class k, ref "x_y_z" gives "k_y_z_x" and ref "w_x_y_z"
        // gives "k_y_z_x_w"; refs with one or two parts throw on the index lookups.
        if (obj.ContainsKey("ref"))
        {
            string[] auxRef = obj["ref"].Value.Split('_');
            if (auxRef.Length == 3)
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, auxRef[1], auxRef[2], auxRef[0]);
            }
            else
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, auxRef[2], auxRef[3], auxRef[1] + "_" + auxRef[0]);
            }
            string titanPartId = obj["id"].Value;
            // This branch does no stat lookup, so armor and damage keep their defaults.
            this.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        }
        else
        {
            TitanClass titanClass = Utils.GetClassByString(obj["class"].Value);
            TitanPartType titanPartType;
            AttackType attackType;
            Utils.GetBodyPartByString(obj["part"].Value, out titanPartType, out attackType);

            TitanCategory category = Utils.GetCategoryByString(obj["cat"].Value);
            TitanPartModification modification = Utils.GetModificationByString(obj["mod"].Value);

            // Arm ids end in the attack followed by arm. For example, class k, category c,
            // modification m and attack a give "k_c_m_a_arm" after the final ToLower; other parts
            // end in the part name.
            string attack = titanPartType == TitanPartType.ARM ? string.Format("{0}_{1}", attackType.ToString(), titanPartType.ToString()) : titanPartType.ToString();

            string titanPartId = string.Format("{0}_{1}_{2}_{3}", titanClass.ToString(), category.ToString(), modification.ToString(), attack).ToLower();
            this.titanPart = GameDataManager.Instance.partInfo[titanPartId];

            // pieceStats keys put the part first instead, such as "arm_a_c_r" for an arm with
            // attack a, category c and rarity r; the inner dictionary is then indexed by
            // modification.
            string auxType = this.titanPart.partType == TitanPartType.ARM ? string.Format("arm_{0}", this.titanPart.attackType.ToString().ToLower()) : this.titanPart.partType.ToString().ToLower();

            string auxId = string.Format("{0}_{1}_{2}", auxType, this.titanPart.titanCategory.ToString().ToLower(), rarity.ToString().ToLower());

            ObmelorDictionary<TitanPartModification, uint> auxPair = GameDataManager.Instance.pieceStats[this.titanPart.titanClass][auxId];

            if (this.titanPart.partType == TitanPartType.ARM)
            {
                this.damage = auxPair[titanPart.partModification];
            }
            else
            {
                armor = auxPair[titanPart.partModification];
            }
        }
        
        bool auxTitanUid = obj["titan"] != null;
        // titanUid is empty when obj has no titan entry.
        titanUid = auxTitanUid ? obj["titan"].Value : string.Empty;

        // A given uid is kept; an empty or null one draws the player's next piece id.
        this.uid = (!string.IsNullOrEmpty(aUid)) ? aUid : PlayerManager.Instance.player.GetNextPieceID();
    }

    /// <summary>
    /// Used for the Titan Fuse process
    /// </summary>
    /// <param name="obj">Object.</param>
    public PlayerTitanPart(JSONClass obj)
    {
        // Unlike the save constructor, this one ends in SetStats for both branches and always
        // takes a new piece id.
        string rarityAux = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        rarity = (TitanSubCategory)System.Enum.Parse(typeof(TitanSubCategory), rarityAux.ToUpper());

        if (obj.ContainsKey("ref"))
        {
            string[] auxRef = obj["ref"].Value.Split('_');
            if (auxRef.Length == 3)
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, auxRef[1], auxRef[2], auxRef[0]);
            }
            else
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, auxRef[2], auxRef[3], auxRef[1] + "_" + auxRef[0]);
            }
            string titanPartId = obj["id"].Value;
            this.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        }
        else
        {
            TitanClass titanClass = Utils.GetClassByString(obj["class"].Value);
            TitanPartType titanPartType;
            AttackType attackType;
            Utils.GetBodyPartByString(obj["part"].Value, out titanPartType, out attackType);

            TitanCategory category = Utils.GetCategoryByString(obj["cat"].Value);
            TitanPartModification modification = Utils.GetModificationByString(obj["mod"].Value);

            string attack = titanPartType == TitanPartType.ARM ? string.Format("{0}_{1}", attackType.ToString().ToLower(), titanPartType.ToString().ToLower()) : titanPartType.ToString().ToLower();

            string titanPartId = string.Format("{0}_{1}_{2}_{3}", titanClass.ToString(), category.ToString(), modification.ToString(), attack).ToLower();

            this.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        }

        bool auxTitanUid = obj["titan"] != null;
        titanUid = auxTitanUid ? obj["titan"].Value : string.Empty;
        this.SetStats();
        this.uid = PlayerManager.Instance.player.GetNextPieceID();

    }

    public void SetStats()
    {
        // Needs titanPart and rarity already set. An arm with attack a, category c and rarity r
        // reads pieceStats[class]["arm_a_c_r"][modification] into damage.
        string auxType = this.titanPart.partType == TitanPartType.ARM ? string.Format("arm_{0}", this.titanPart.attackType.ToString().ToLower()) : this.titanPart.partType.ToString().ToLower();

        string auxId = string.Format("{0}_{1}_{2}", auxType, this.titanPart.titanCategory.ToString().ToLower(), rarity.ToString().ToLower());

        ObmelorDictionary<TitanPartModification, uint> auxPair = GameDataManager.Instance.pieceStats[this.titanPart.titanClass][auxId];

        if (this.titanPart.partType == TitanPartType.ARM)
        {
            damage = auxPair[titanPart.partModification];
        }
        else
        {
            armor = auxPair[titanPart.partModification];
        }
    }

    public void SetMaxStats()
    {
        string auxType = this.titanPart.partType == TitanPartType.ARM ? string.Format("arm_{0}", this.titanPart.attackType.ToString().ToLower()) : this.titanPart.partType.ToString().ToLower();

        // Rarity is forced to LEGENDARY before the key is built, so the stats come from the
        // legendary row and the part's rarity stays changed.
        rarity = TitanSubCategory.LEGENDARY;

        string auxId = string.Format("{0}_{1}_{2}", auxType, this.titanPart.titanCategory.ToString().ToLower(), rarity.ToString().ToLower());

        Tools.GetMaxArmor(this, false);

        ObmelorDictionary<TitanPartModification, uint> auxPair = GameDataManager.Instance.pieceStats[this.titanPart.titanClass][auxId];

        if (this.titanPart.partType == TitanPartType.ARM)
        {
            damage = auxPair[titanPart.partModification];
        }
        else
        {
            armor = auxPair[titanPart.partModification];
        }
    }

    public static PlayerTitanPart CreateFromTitanJSON(JSONClass obj, bool setId = false)
    {
        PlayerTitanPart aux = new PlayerTitanPart();

        // Create JSON part
        int titanJSON = obj["titan"].AsInt;
        // obj["titan"] here is an index into titanTypes, not a titan uid. Class, category,
        // modification and attack come from that entry, and uid stays null unless setId is true.
        TitanCollectionData titanData = GameDataManager.Instance.titanTypes[titanJSON];
        TitanPartType titanPartType = Utils.GetBodyPartByString(obj["part"].Value);

        string rarityAux = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        aux.rarity = (TitanSubCategory)System.Enum.Parse(typeof(TitanSubCategory), rarityAux.ToUpper());

        string attack = titanPartType == TitanPartType.ARM ? string.Format("{0}_{1}", titanData.attackType.ToString().ToLower(), titanPartType.ToString().ToLower()) : titanPartType.ToString().ToLower();

        string titanPartId = string.Format("{0}_{1}_{2}_{3}", titanData.titanClass.ToString(), titanData.category.ToString(), titanData.modification.ToString(), attack).ToLower();

        aux.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        aux.SetStats();
        if (setId)
        {
            aux.uid = PlayerManager.Instance.player.GetNextPieceID();
        }

        return aux;
    }

    public static PlayerTitanPart CreateUselessTitanPart(JSONClass obj)
    {
        PlayerTitanPart aux = new PlayerTitanPart();
        string rarityAux = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        aux.rarity = (TitanSubCategory)System.Enum.Parse(typeof(TitanSubCategory), rarityAux.ToUpper());

        if (obj.ContainsKey("ref"))
        {
            string[] auxRef = obj["ref"].Value.Split('_');
            if (auxRef.Length == 3)
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, auxRef[1], auxRef[2], auxRef[0]);
            }
            else
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, auxRef[2], auxRef[3], auxRef[1] + "_" + auxRef[0]);
            }
            string titanPartId = obj["id"].Value;
            aux.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        }
        else
        {
            TitanClass titanClass = Utils.GetClassByString(obj["class"].Value);
            TitanPartType titanPartType;
            AttackType attackType;
            Utils.GetBodyPartByString(obj["part"].Value, out titanPartType, out attackType);

            TitanCategory category = Utils.GetCategoryByString(obj["cat"].Value);
            TitanPartModification modification = Utils.GetModificationByString(obj["mod"].Value);

            string attack = titanPartType == TitanPartType.ARM ? string.Format("{0}_{1}", attackType.ToString().ToLower(), titanPartType.ToString().ToLower()) : titanPartType.ToString().ToLower();

            string titanPartId = string.Format("{0}_{1}_{2}_{3}", titanClass.ToString(), category.ToString(), modification.ToString(), attack).ToLower();

            aux.titanPart = GameDataManager.Instance.partInfo[titanPartId];

            string auxType = aux.titanPart.partType == TitanPartType.ARM ? string.Format("arm_{0}", aux.titanPart.attackType.ToString().ToLower()) : aux.titanPart.partType.ToString().ToLower();

            string auxId = string.Format("{0}_{1}_{2}", auxType, aux.titanPart.titanCategory.ToString().ToLower(), aux.rarity.ToString().ToLower());

            ObmelorDictionary<TitanPartModification, uint> auxPair = GameDataManager.Instance.pieceStats[aux.titanPart.titanClass][auxId];

            if (aux.titanPart.partType == TitanPartType.ARM)
            {
                aux.damage = auxPair[aux.titanPart.partModification];
            }
            else
            {
                aux.armor = auxPair[aux.titanPart.partModification];
            }
        }

        // SetStats runs after both branches, so parts built from ref also get their stats; no uid
        // is assigned.
        aux.SetStats();

        return aux;
    }

    public static PlayerTitanPart CreateTitanPieceMinStats(TitanPartType tpt, TitanClass tc, TitanPartModification tpm, TitanCategory tcat, string attackType)
    {
        PlayerTitanPart aux = new PlayerTitanPart();
        string titanPartId = string.Empty;

        if (tpt == TitanPartType.ARM)
        {
            // attackType is used as given, without lower-casing, so it must already be in the
            // lower-case id form. Rarity stays at the enum's default value, and that value selects
            // the pieceStats row.
            titanPartId = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), attackType + "_" + tpt.ToString().ToLower());
        }
        else
        {
            titanPartId = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), tpt.ToString().ToLower());
        }

        aux.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        aux.SetStats();

        return aux;
    }

    public static PlayerTitanPart CreateTitanPieceMaxStats(TitanPartType tpt, TitanClass tc, TitanPartModification tpm, TitanCategory tcat, string attackType)
    {
        PlayerTitanPart aux = new PlayerTitanPart();
        string titanPartId = string.Empty;

        if (tpt == TitanPartType.ARM)
        {
            titanPartId = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), attackType + "_" + tpt.ToString().ToLower());
        }
        else
        {
            titanPartId = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), tpt.ToString().ToLower());
        }

        aux.titanPart = GameDataManager.Instance.partInfo[titanPartId];
        // The part returned by Tools.GetMaxArmor replaces aux.
        aux = Tools.GetMaxArmor(aux, false);

        return aux;
    }

    public PlayerTitanPart Clone(bool newId)
    {
        // Copies the stats, catalogue part and rarity, but not titanUid or titan; without newId
        // the clone shares the source's uid.
        PlayerTitanPart cloned_playerTitanPart = new PlayerTitanPart();
        cloned_playerTitanPart.armor = armor;
        cloned_playerTitanPart.damage = damage;
        cloned_playerTitanPart.uid = uid;
        cloned_playerTitanPart.resb = resb;
        cloned_playerTitanPart.rese = rese;
        cloned_playerTitanPart.titanPart = titanPart;
        cloned_playerTitanPart.rarity = rarity;

        if (newId)
        {
            cloned_playerTitanPart.uid = PlayerManager.Instance.player.GetNextPieceID();
        }

        return cloned_playerTitanPart;
    }

    public JSONClass CreateJSONData()
    {
        JSONClass obj = new JSONClass();

        // Both armor and damage are written. Arms store "arm_<attack>" in part, and res is always
        // 0. uid, titan and ref are not included.
        obj["armor"] = new JSONData(armor);
        obj["cat"] = titanPart.titanCategory.ToString().ToLower();
        obj["class"] = titanPart.titanClass.ToString().ToLower();
        obj["dmg"] = new JSONData(damage);
        obj["mod"] = titanPart.partModification.ToString().ToLower();
        string titanPartType = titanPart.partType == TitanPartType.ARM ? string.Format("{0}_{1}", titanPart.partType.ToString().ToLower(), titanPart.attackType.ToString().ToLower()) : titanPart.partType.ToString().ToLower();
        obj["part"] = titanPartType;
        obj["rarity"] = new JSONData(rarity.ToString().ToLower());
        obj["res"] = new JSONData(0);
        obj["resb"] = new JSONData(resb);
        obj["rese"] = new JSONData(rese);

        return obj;
    }

    public void SetTitan()
    {
        // An empty titanUid or the text "null" means no titan, so the link is left as it was.
        if (!string.IsNullOrEmpty(titanUid) && titanUid != "null")
        {
            SetTitan(titanUid);
        }
    }

    public void SetTitan(EnemyPlayer enemyPlayer)
    {
        if (!string.IsNullOrEmpty(titanUid) && titanUid != "null")
        {
            SetTitan(titanUid, enemyPlayer);
        }
    }

    public void SetTitan(string aTitanUID)
    {
        // Looks up the player's titans; the overload taking an EnemyPlayer uses that enemy's
        // titans instead.
        titan = PlayerManager.Instance.player.titans[aTitanUID];
    }

    public void SetTitan(string aTitanUID, EnemyPlayer enemyPlayer)
    {
        titan = enemyPlayer.titans[aTitanUID];
    }

    public void SetTitan(string aTitanUID, HangarBuilding ab, ObmelorDictionary<string, Titan> titans, bool setAssembling)
    {
        // A uid of "0" leaves titan unchanged; any other uid is looked up in the passed
        // dictionary.
        if ("0" != aTitanUID)
        {
            titan = titans[aTitanUID];
        }
    }

    public void SetTitan(Titan aTitan)
    {
        titan = aTitan;
    }

    public string getIdForMinMax()
    {
        // Builds the same pieceStats key that SetStats uses, such as "arm_a_c_r" for an arm.
        string auxType = this.titanPart.partType == TitanPartType.ARM ? string.Format("arm_{0}", this.titanPart.attackType.ToString().ToLower()) : this.titanPart.partType.ToString().ToLower();

        string auxId = string.Format("{0}_{1}_{2}", auxType, this.titanPart.titanCategory.ToString().ToLower(), rarity.ToString().ToLower());

        return auxId;

    }
}
