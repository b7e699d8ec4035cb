// The alliances' war running now: which war (its steps' lengths in days are in the alliances data), the day it is on, and its step (1 joining, 2 flags, 3 the wonder).
public class AllianceWar
{
	public int war;
	public int day;
	public int step;
}
