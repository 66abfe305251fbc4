/*
 * Backs the login form. login posts the username, password and a remember flag to link through
 * GameDirector.GetAsync, then shows the reply. goToURL just opens link in the browser.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class GoToLink : MonoBehaviour
{

    public string link = "";

    public InputField username;
    public InputField password;
    public InputField profileName;
    public Text output;

    void Awake()
    {
        if (username)
        {
            username.ActivateInputField();
        }
    }

    public void goToURL()
    {

        Application.OpenURL(link);
    }

    public void login()
    {
        WWWForm form = new WWWForm();
        form.AddField("loginUsername", username.text);
        form.AddField("loginPassword", password.text);
        // The profile name is taken from the username field, not from profileName.
        GameDirector.gameDirector.profileName = username.text;
        form.AddField("loginRemember", Translations._translate.getTranslation("SETTINGS_ON"));
        // output is emptied before the request so that checkForError waits for this login's
        // answer, not an earlier one.
        GameDirector.gameDirector.output = string.Empty;
        StartCoroutine("checkForError");
        GameDirector.gameDirector.GetAsync(link, form);
    }

    public IEnumerator checkForError()
    {
        // It waits for the login thread to set output: its reply, or the web error.
        while (GameDirector.gameDirector.output == string.Empty)
        {
            yield return null;
        }
        output.text = GameDirector.gameDirector.output;
    }
}
