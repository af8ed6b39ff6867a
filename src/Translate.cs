/*
 * Looks up display text by key in a fixed table. A key that is missing comes back unchanged, so an
 * untranslated key shows as itself.
 */
using System.Collections.Generic;

public class Translate
{
	public static Translate I = new Translate();
	private Dictionary<string, string> texts = new Dictionary<string, string>
	{
		{ "NOTIF_1", "The zombies are back! Come and ride them down." },
		{ "NOTIF_2", "Your cars miss you. A week without a race is too long!" },
		{ "RANDOM_LVL_RESPAWN", "A new random level is waiting for you." }
	};
	//
	public string DoTranslate (string key)
	{
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}
}
