/// <summary>
/// Clase de Datos para los puntos de exploracion
/// </summary>

using UnityEngine;
using SimpleJSON;

/// <summary>
/// Holds the four values given to the constructor as they are, with no checks or derived values.
/// </summary>
public class ScoutsPointData
{
    public int maxPoints;
    public int time2point;
    public int point2c;
    public int point2cNum;
    
    public ScoutsPointData(int aMaxPoints, int aTime2point, int aPoint2c, int aPoint2cNum)
    {
        maxPoints = aMaxPoints;
        time2point = aTime2point;
        point2c = aPoint2c;
        point2cNum = aPoint2cNum;
    }
}

/// <summary>
/// Same shape as ScoutsPointData but a separate type, so one set of settings cannot be passed where
/// the other is expected.
/// </summary>
public class SkillPointsData
{
    public int maxPoints;
    public int time2point;
    public int point2c;
    public int point2cNum;

    public SkillPointsData(int aMaxPoints, int aTime2point, int aPoint2c, int aPoint2cNum)
    {
        maxPoints = aMaxPoints;
        time2point = aTime2point;
        point2c = aPoint2c;
        point2cNum = aPoint2cNum;
    }
}
