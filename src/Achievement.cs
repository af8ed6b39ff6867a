/// <summary>
/// GetCount returns the count of the first entry in Menu.I.achievements with that id, or 0 if there
/// is none.
/// </summary>
[System.Serializable]
public class Achievement
{
	public AchivType id;
	public bool status;
	public int count;
	//
	public static int GetCount (AchivType id)
	{
		foreach (Achievement a in Menu.I.achievements)
		{
			if (a.id == id)
				return a.count;
		}
		return 0;
	}
}
