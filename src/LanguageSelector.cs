/*
 * Stores the lowercased language code, clears the buffered levels and saves PlayerPrefs.
 */
using TMPro;
using UnityEngine;


public class LanguageSelector : MonoBehaviour
{
	public void ValueChanged(string languageCode) {	
		WwwManager.LANGUAGE =  languageCode.ToLower();
		WwwManager.Instance.levelBuffer.Clear ();
		PlayerPrefs.Save ();
	}
}
