/*
 * Plain data holder for one rating row: position, id, name, country id, points and pumpkins.
 */
using UnityEngine;

public class Rating  {
	public int pos;
    public int id;
    public string name;
    public int country_id;
    public int points;
    public int pumpkins;
}
