/*
 * Shows one titan's with-pilot stats in assembler stat lines, each with a difference, plus the
 * power and level in their own widgets. Init stores the titan and resets the lines, and then
 * SetStats fills them. Both value sets are read from the same withPilotStats, power and level
 * fields, and each pair goes into a line's value and difference.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitaDetailnStatsTable : MonoBehaviour {
    public TitanAssemblerStatsLine[] lines;
    Titan titan;

    public TitanAssemblerPowerStat powerLine;
    public TitanAssemblerPowerStat levelLine;
    
    public void Init(Titan t) {
        titan = t;

        foreach (TitanAssemblerStatsLine l in lines) {
            l.Init();
        }

        SetStats();
    }

    public void SetStats() {
        uint rd1 = titan.withPilotStats.rangeDamage;
        uint md1 = titan.withPilotStats.meleeDamage;
        uint a1 = titan.withPilotStats.armor;
        uint m1 = titan.withPilotStats.movementSpeed;
        float eRes1 = titan.withPilotStats.energyResistance;
        float bRes1 = titan.withPilotStats.balisticResistance;

        // The second set is read from the same withPilotStats fields as the first.
        uint rd2 = titan.withPilotStats.rangeDamage;
        uint md2 = titan.withPilotStats.meleeDamage;
        uint a2 = titan.withPilotStats.armor;
        uint m2 = titan.withPilotStats.movementSpeed;
        float eRes2 = titan.withPilotStats.energyResistance;
        float bRes2 = titan.withPilotStats.balisticResistance;

        uint p2 = titan.withPilotPower;
        uint lvl2 = titan.level;

        foreach (TitanAssemblerStatsLine l in lines) {
            uint v1 = 0;
            uint v2 = 0;

            float v1f;
            float v2f = 0;

            switch (l.titanStat) {
                case TitanStatsType.ARMOR:
                    v1 = a1;
                    v2 = a2;

                    // The subtraction is done in uint and then cast to int, unchecked. So 5 - 7
                    // wraps to 4294967294 and reads back as -2.
                    l.SetValue(v1, (int)(v1 - v2));
                    break;

                case TitanStatsType.BALISTIC_RESISTANCE:
                    v1f = bRes1;
                    v2f = bRes2;

                    // Resistances pass their float difference; the line then rounds it.
                    l.SetValue(v1f, v1f - v2f, true);
                    break;

                case TitanStatsType.ENERGY_RESISTANCE:
                    v1f = eRes1;
                    v2f = eRes2;

                    l.SetValue(v1f, v1f - v2f, true);
                    break;

                case TitanStatsType.MELEE_DAMAGE:
                    v1 = md1;
                    v2 = md2;

                    l.SetValue(v1, (int)(v1 - v2));
                    break;

                case TitanStatsType.MOVEMENT_SPEED:
                    v1 = m1;
                    v2 = m2;

                    l.SetValue(v1, (int)(v1 - v2));
                    break;

                case TitanStatsType.RANGE_DAMAGE:
                    v1 = rd1;
                    v2 = rd2;

                    l.SetValue(v1, (int)(v1 - v2));
                    break;
            }
        }

        // Power and level use the same uint-then-int difference as the stat lines.
        powerLine.SetValue(titan.withPilotPower, (int)(titan.withPilotPower - p2));
        levelLine.SetValue(titan.level, (int)(titan.level - lvl2));
    }
}
