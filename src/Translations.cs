/*
 * Loads key and text pairs from a binary resource for one language and applies them to every UI
 * Text whose object name matches a key. A single instance is kept across scene loads through the
 * static _translate field.
 */
using UnityEngine;



using System.Collections.Generic;


using Network;



public class Translations : MonoBehaviour {

	public static Translations _translate;
	public byte[] translation_file;
	private Dictionary<string, string> translations;



	/// <summary>
	/// A duplicate created by a later scene destroys its own GameObject, leaving the first instance
	/// in place.
	/// </summary>
	private void Awake() {
	   	translations = new Dictionary<string, string>();
	  	if(_translate == null) {
	   		DontDestroyOnLoad(gameObject);
	   		_translate = this;
	   	} else if (_translate != this) {
	   		Destroy(gameObject);
	   	}
	}



	/// <summary>
	/// Without reload, new pairs are merged into the existing dictionary. Only the first occurrence
	/// of a key is added, so earlier values win.
	/// </summary>
	public void loadTranslations(string type, bool reload = false) {

		if (reload && translations != null) {

			translations.Clear ();

		}



		if (type == null) {

			type = "en";

		}

		TextAsset translationAsset = Resources.Load<TextAsset>("Translations/" + type);

		translation_file = translationAsset != null ? translationAsset.bytes : null;

		// A missing or empty language resource falls back to the en resource.
		if(translation_file == null || translation_file.Length == 0) {

			translation_file = Resources.Load<TextAsset>("Translations/" + "en").bytes;

		}

		MessageStruct bufferData = new MessageStruct(translation_file);

		// Key and text strings are read in pairs until 4 or fewer bytes remain.
		while(bufferData.getBytesLeft() > 4) {
			string key = bufferData.getString();
			string translation = bufferData.getString();

			if(!translations.ContainsKey(key)) {
				translations.Add(key, translation);
			}

		}

		

		translateObjects();
	}


	public string getTranslation(string key) {
    	string translation = "TRANSLATION_MISSING";
		// TryGetValue sets translation to null when the key is absent, so a missing key returns
		// the key itself.
		translations.TryGetValue(key, out translation);
		if (translation == null) { translation = key; }
    	return translation;
  	}

	private string getTranslationInternal (string key) {
		string translation = "TRANSLATION_MISSING";
		translations.TryGetValue(key, out translation);

		return translation;
	}



 	public void parseScene() {
 		translateObjects();
 	}



 	public void translateObjects() {

		// FindObjectsOfTypeAll also returns inactive objects, so hidden texts are translated too.
		// A text whose name has no key keeps its current text.
		UnityEngine.UI.Text[] texts = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text[];
		foreach(UnityEngine.UI.Text it in texts)
		{
			string translation = getTranslationInternal(it.name);
			if(translation != null)
			{
				it.text = translation;
			}
		}
	}

}
