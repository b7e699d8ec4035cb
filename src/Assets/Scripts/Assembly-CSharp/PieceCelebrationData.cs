/// <summary>
/// Carries a piece celebration's type, the part and an earlier value, and keeps the part's titan as
/// it was at construction.
/// </summary>
public class PieceCelebrationData
{
    public PieceCelebrationType celebrationType;
	public Titan titan;
    public uint oldValue;
    public PlayerTitanPart ptp;
    public PieceCelebrationData(PieceCelebrationType aCelebrationType, uint aOldValue, PlayerTitanPart aPtp)
    {
        celebrationType = aCelebrationType;
        oldValue = aOldValue;
        ptp = aPtp;
        titan = aPtp.titan;
    }
}
