/*
 * A shop entry for one store product id, with the text that shows its price.
 */
using UnityEngine;

public class DonateItem : MonoBehaviour
{
	public string id;
	public TextMesh price;
}
