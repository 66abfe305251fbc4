/*
 * A chat line's text component. On non-handheld devices, Update raises font sizes below 20 to 20
 * and darkens the text. applyCountDown shows the parent, waits 5 seconds and starts Fade. Fade
 * waits 2 more seconds and about ten frames, then moves objects named with CHAT_BASE back under
 * the pool's CHAT_BASES.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessage : MonoBehaviour
{

    public Transform chat_bases;
    public Text chat_manager;
    private Text chatText;


    public bool shouldFade;

    private void Awake()
    {
        chatText = GetComponent<Text>();
        chat_bases = GameObject.Find("OBJECT_POOL").transform.Find("CHAT_BASES").transform;
        Transform manager = this.transform.Find("CHAT_MANAGER");
        if (manager)
        {
            chat_manager = this.transform.Find("CHAT_MANAGER").GetComponent<Text>();
        }
    }

    public IEnumerator applyCountDown()
    {
        RenderActive.ShowUpdate(this.gameObject.transform.parent.gameObject);
        yield return new WaitForSeconds(5);
        // Fade is started by its name string, so the method name and this string must stay the
        // same.
        StartCoroutine("Fade");
    }

    public void Update()
    {
        if (!GameDirector.gameDirector.isHandheld && chatText.fontSize < 20)
        {
            chatText.fontSize = 20;
            chatText.color = (new Color(0.2f, 0.2f, 0.2f));
            if (chat_manager)
            {
                chat_manager.fontSize = 20;
            }
        }
    }

    IEnumerator Fade()
    {
        yield return new WaitForSeconds(2);
        float interval = 1;
        while (interval >= 0)
        {
            yield return null;
            interval -= 0.1f;
        }
        if (this.gameObject.name.Contains("CHAT_BASE"))
        {
            this.gameObject.transform.SetParent(chat_bases);
        }
    }
}
