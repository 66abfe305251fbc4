// Stand-in for the Facebook sign-in script, not its code: nobody signs in here. Only a test's own
// call signs in, which then hands the player's fields to the page as the real one would.
using UnityEngine;

public class FbLoginScript : MonoBehaviour
{
    public static FbLoginScript instance;

    public string FbAccessToken;
    public string PlayerID;
    public string PlayerEmail;
    public string PlayerFirstName;
    public string PlayerLastName;
    public string PlayerTimeZone;
    public string PlayerDeviceLanguage;

    void Awake()
    {
        instance = this;
    }

    public void FbLogginBtnClicked()
    {
        Debug.Log("Facebook login: no sign-in service here");
    }

    // For a test alone: the sign-in succeeds with these fields.
    public void SignInForTest(string playerId, string accessToken, string email, string firstName, string lastName, string timeZone, string language)
    {
        PlayerID = playerId;
        FbAccessToken = accessToken;
        PlayerEmail = email;
        PlayerFirstName = firstName;
        PlayerLastName = lastName;
        PlayerTimeZone = timeZone;
        PlayerDeviceLanguage = language;
        obraNo_Site_Loader.instance.loginFacebook();
    }
}
