/*
 * Reveals a TextMeshPro label, either UI or 3D, a few characters at a time. Init takes whichever
 * component exists, moves any starting text into textToWrite and blanks the label. FixedUpdate
 * starts a reveal when none has started and there is new label text or pending textToWrite.
 * writeWords sets every character transparent with colour tags and takes two tags off per fixed
 * step. It then fades out the audio, writes the plain text and calls the callback. startedWriting
 * stays true afterwards, so another reveal needs Reset.
 */
using UnityEngine;
using System.Collections;
using CompleteProject;
using TMPro;
using System;

public class TextMeshProWriter : MonoBehaviour {



	public TextMeshProUGUI Text;
	public TextMeshPro RegularText;
	public float Delay;
	public float time=0.01f;

	private string currentText;
	private Color textColor;
	private bool startedWriting;
	private string textToWrite;
	private Action callback;
	public bool loop = false;
	private float startVolume = 1f;
	private Coroutine writing;

	private void Start () {
		
		AudioSource source = GetComponent<AudioSource> ();
		if (source != null) {
			// The volume is captured here so Reset can undo FadeOutSound.
			startVolume = source.volume;
		}
		Init ();
	}


	public void Init() {
		Text = GetComponent<TextMeshProUGUI> ();
		if (Text == null) {
			RegularText = GetComponent<TextMeshPro> ();
		}
		if (!string.IsNullOrEmpty (TextMeshText)) {
			textToWrite = TextMeshText;
			TextMeshText = string.Empty;
		}

		if (Text != null) {
			textColor = Text.color;
		} else {
			textColor = RegularText.color;
		}

		currentText = string.Empty;
	}

	public string TextMeshText {
		get {
			string text = string.Empty;
			if (Text != null) {
				text = Text.text;
			} else {
				text = RegularText.text;
			}

			return text;
		}
		set {
			if (Text != null) {
				Text.text = value;
			} else {
				RegularText.text = value;
			}
		}
	}


	public void SetCallback(Action callback) {
		this.callback = callback;
	}

	/// <summary>
	/// Stops a reveal still running and forgets its text, so the next reveal writes the label's new
	/// text alone.
	/// </summary>
	public void Reset() {
		
		if (writing != null) {
			StopCoroutine (writing);
		}
		loop = false;
		textToWrite = string.Empty;
		currentText = string.Empty;
		startedWriting = false;
		AudioSource source = GetComponent<AudioSource> ();
		if (source != null) {
			source.volume = startVolume;
		}
	}

	private void FixedUpdate () {
		if (Text != null) {
			// The colour is re-read every step, so a reveal uses the label's current colour.
			textColor = Text.color;
		} else {
			textColor = RegularText.color;
		}
		if (!startedWriting) {
			if (!TextMeshText.Equals (currentText) && !string.IsNullOrEmpty (TextMeshText)) {

				startedWriting = true;
				startWritingWords();
			} else {
				if (!string.IsNullOrEmpty (textToWrite)) {
					startedWriting = true;
					startWritingWords();
				}
			}
		}

	}

	private void startWritingWords() {
		// Pending text takes priority over what the label shows.
		if (string.IsNullOrEmpty (textToWrite)) {
			textToWrite = TextMeshText;
		}
		TextMeshText = string.Empty;
		if (Text != null) {
			Text.color = textColor;
		} else {
			RegularText.color = textColor;
		}
		writing = StartCoroutine (writeWords ());
	}

	IEnumerator writeWords() {
		
		loop = true;

		char[] wordsArray = textToWrite.ToCharArray();
		string displayText = string.Empty;
		int r = (int) (textColor.r * 255f);
		int g = (int) (textColor.g * 255f);
		int b = (int) (textColor.b * 255f);

		// White gives FFFFFF, which with the 00 alpha added below makes the tag
		// "<color=#FFFFFF00>".
		string hex = string.Format("{0:X2}{1:X2}{2:X2}", r ,g ,b);

		// write transparent text
		foreach (char c in wordsArray) {
			// The text "ab" becomes "<color=#FFFFFF00>a</color><color=#FFFFFF00>b</color>".
			displayText = displayText + "<color=#"+hex+"00>" +c+"</color>";
			TextMeshText = displayText;
		}

		while (loop) {
			// Removing the first opening and closing tags uncovers the next character, and doing
			// it twice reveals two per step. A 10-character text takes 5 steps, and 1 character
			// takes one.
			TextMeshText = replaceFirst(TextMeshText,"<color=#"+hex+"00>","");
			TextMeshText = replaceFirst(TextMeshText,"</color>","");
			TextMeshText = replaceFirst(TextMeshText,"<color=#"+hex+"00>","");
			TextMeshText = replaceFirst(TextMeshText,"</color>","");
			if (!TextMeshText.Contains ("<color=#" + hex + "00>")) {
				loop = false;
			}

			yield return Yielders.FixedUpdate;

		}

		FadeOutSound ();
		yield return null;
		// This also shows the full text at once when CompleteWriting ended the loop early.
		TextMeshText = textToWrite;

		if (callback != null) {
			
			callback ();
		}
	}

	private void FadeOutSound() {
		
		AudioSource source = GetComponent<AudioSource> ();
		if (source != null) {
			// The volume fades to 0 over 0.1 s and the source then stops.
			LeanTween.value (source.volume, 0f, 0.1f).setOnUpdate ((float val) => {
				source.volume = val;
				
			}).setOnComplete(()=> {
				source.Stop();
			});
		
		}

	}

	public void CompleteWriting() {
		loop = false;
	}

	/// <summary>
	/// When search is absent, the text comes back unchanged.
	/// </summary>
	private string replaceFirst(string text, string search, string replace) {
		int pos = text.IndexOf(search);
		if (pos < 0) {
			return text;
		}
		return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
	}
}
