/// <summary>
/// WK observer message. With custom events etc.
/// </summary>
public enum EObserverMessageWK {

	/// <summary>
	/// None is zero; the skill messages take values 4 through 7.
	/// </summary>
	None = 0,

	EndBattleScreenBegins,
	EndBattleScreenEnds,
	EnemySpotted,

	// SKILLS
	MissileRainWasShot,
	MissileRainWasNotShot,
	LaserBeamWasShot,
	LaserBeamWasNotShot
}
