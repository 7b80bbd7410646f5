// Stand-in for the encrypted PlayerPrefs plug-in: the same GetInt/SetInt, kept in PlayerPrefs (no encryption).
using UnityEngine;

public class EncryptedPlayerPrefs
{
	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
}
