/*
 * Plays one-shot sounds through the instance set in Awake. A call does nothing when there is no
 * instance or when Menu.is_sound is off.
 */
using UnityEngine;

public class SoundScript : MonoBehaviour
{
	public static SoundScript I;
	// Blank placeholders for the game's sound art.
	public static AudioClip WoodCrack = new AudioClip { name = "WoodCrack" };
	public static AudioClip Explosion = new AudioClip { name = "Explosion" };
	public static AudioClip Buy = new AudioClip { name = "Buy" };
	//
	void Awake ()
	{
		I = this;
	}
	//
	public static void PlaySound (AudioClip clip)
	{
		if (I != null && Menu.is_sound)
			I.GetComponent<AudioSource>().PlayOneShot(clip);
	}
}
