/*
 * Reads the daily interval count from the interval_per_day field of a JSON object.
 */
using SimpleJSON;

public class GoalsConst
{
    public int numIntervals;
    public GoalsConst(JSONClass obj)
    {
        numIntervals = obj["interval_per_day"].AsInt;
    }
}
