/*
 * Rebuilds the saved-login list whenever the game director raises its update flag, clearing the
 * flag first so the rebuild runs once. Rows under the container are destroyed, except any named
 * Content, and one LOGIN_ROW prefab is created per stored login. Clicking a row starts the
 * director's race loading for that login's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour {
    private int shownLength = 0;
    public Transform container;
    
    private void Update () {
	    if (GameDirector.gameDirector.updatedLogins) {
            GameDirector.gameDirector.updatedLogins = false;
            // GetComponentsInChildren also returns the container's own transform, so only objects
            // named Content survive.
            foreach (Transform child in container.GetComponentsInChildren<Transform>()) {
                if (child.gameObject.name == "Content") continue;
                if (child != null) Destroy(child.gameObject);
            }
            int i = 0;
            foreach (GameDirector.LoginStore login in GameDirector.gameDirector.storedLogins) {
                GameObject loginRowObject = (GameObject)Instantiate(Resources.Load("LOGIN_ROW"));
                loginRowObject.name = login.profileName;
                Text profileNameText = loginRowObject.transform.Find("CONTAINER/PROFILENAME").GetComponent<Text>();
                profileNameText.text = login.profileName;
                Button buttonClick = loginRowObject.transform.Find("CONTAINER").GetComponent<Button>();
                // Copied per pass so each listener captures its own index rather than the final
                // value of i.
                int rowIndex = i;
                buttonClick.onClick.AddListener(() => { ClickedLogin(rowIndex); });
                loginRowObject.transform.SetParent(container);
                i++;
            }
        }
	}	
    public void ClickedLogin(int index) {
        StartCoroutine(GameDirector.gameDirector.loadRace(index));
    }
}
