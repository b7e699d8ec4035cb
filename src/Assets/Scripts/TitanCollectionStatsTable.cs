/*
 * Fills each comparison line with the matching stat from two titans. Init stores the titans and
 * resets every line to "---", then SetStats picks each line's pair of values by its titanStat. The
 * resistance lines use the float path with percent signs, and the other known stats use whole
 * numbers. Lines whose stat is not handled by the switch keep "---". The power line shows both
 * powers, and the level line is set to a fixed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanCollectionStatsTable : MonoBehaviour {
    public TitanCollectionStatLine[] lines;
    public Titan titan1;
    public Titan titan2;

    public Text powerLine;
    public Text levelLine;

    /// <summary>
    /// SetStats reads titan1 and titan2, so these must be set, either here or in the inspector,
    /// before SetStats is called on its own.
    /// </summary>
    public void Init(Titan t1, Titan t2) {
        titan1 = t1;
        titan2 = t2;

        foreach (TitanCollectionStatLine l in lines) {
            l.Init();
        }

        SetStats();
    }

    public void SetStats() {
        uint rd1 = titan1.stats.rangeDamage;
        uint md1 = titan1.stats.meleeDamage;
        uint a1 = titan1.stats.armor;
        uint m1 = titan1.stats.movementSpeed;
        float eRes1 = titan1.stats.energyResistance;
        float bRes1 = titan1.stats.balisticResistance;

        uint rd2 = titan2.stats.rangeDamage;
        uint md2 = titan2.stats.meleeDamage;
        uint a2 = titan2.stats.armor;
        uint m2 = titan2.stats.movementSpeed;
        float eRes2 = titan2.stats.energyResistance;
        float bRes2 = titan2.stats.balisticResistance;

        uint p2 = titan2.withPilotPower;
        uint lvl2 = titan2.level;

        foreach (TitanCollectionStatLine l in lines) {
            uint v1 = 0;
            uint v2 = 0;

            float v1f;
            float v2f = 0;

            // Only these six stat types are filled in; a line with any other type is left
            // unchanged.
            switch (l.titanStat) {
                case TitanStatsType.ARMOR:
                    v1 = a1;
                    v2 = a2;

                    l.SetValue(v1, v2);
                    break;

                case TitanStatsType.BALISTIC_RESISTANCE:
                    v1f = bRes1;
                    v2f = bRes2;

                    l.SetValue(v1f, v2f, true);
                    break;

                case TitanStatsType.ENERGY_RESISTANCE:
                    v1f = eRes1;
                    v2f = eRes2;

                    l.SetValue(v1f, v2f, true);
                    break;

                case TitanStatsType.MELEE_DAMAGE:
                    v1 = md1;
                    v2 = md2;

                    l.SetValue(v1, v2);
                    break;

                case TitanStatsType.MOVEMENT_SPEED:
                    v1 = m1;
                    v2 = m2;

                    l.SetValue(v1, v2);
                    break;

                case TitanStatsType.RANGE_DAMAGE:
                    v1 = rd1;
                    v2 = rd2;

                    l.SetValue(v1, v2);
                    break;
            }
        }

        // The power line shows the two with-pilot powers, for example "1500 / 1320".
        powerLine.text = string.Format("{0} / {1}", titan1.withPilotPower, titan2.withPilotPower);
        levelLine.text = "30";
    }
}
