/// <summary>
/// Repair cost ranges in t and u, plus a time, stored exactly as passed.
/// </summary>
public class RepairCost
{
	public int t_min;

	public int t_max;

	public int u_min;

	public int u_max;

	public int time;

	public RepairCost(int a_t_min, int a_t_max, int a_u_min, int a_u_max, int a_time)
	{
		this.t_min = a_t_min;
		this.t_max = a_t_max;
		this.u_min = a_u_min;
		this.u_max = a_u_max;
		this.time = a_time;
	}
}
