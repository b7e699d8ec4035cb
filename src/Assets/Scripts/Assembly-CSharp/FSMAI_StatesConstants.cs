/*
 * Integer ids for finite-state-machine AI states, numbered 0 through 6; each id must stay distinct
 * so that the states can be told apart.
 */
namespace FSMAI
{
	public static class StatesConstants
	{
		public const int IdleStateId = 0;
		public const int RandomMoveStateId = 1;
		public const int ChaseStateId = 2;
		public const int AttackStateId = 3;
		public const int OffensiveStateId = 4;
		public const int DefensiveStateId = 5;
		public const int PatrloSlotStateId = 6;
	}
}
