/// <summary>
/// GrandTotalPoints adds up every level's best_points and gives 0 when there are no levels.
/// </summary>
[System.Serializable]
public class Level
{
	public static Level[] levels = new Level[0];
	public int best_points;
	//
	public static int GrandTotalPoints (bool is_best)
	{
		int total = 0;
		foreach (Level l in levels)
			total += l.best_points;
		return total;
	}
}
