/*
 * Shows one line of race commentary in a UI Text that slides in and out, and plays a random
 * announcement clip when a message arrives. pushCommentary sets the text, colour and style,
 * records a priority and an expiry time, and asks for deployment. Once the message expires, Update
 * retracts the panel and clears the text on a later frame, after the retraction has settled. It
 * also advances deployedRatio toward 0 or 1 and switches rendering with RenderActive when the
 * RectTransform width changes, using a 150-unit threshold.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class CommentaryPanel : MonoBehaviour {

	List<string> commentary = new List<string>();
	private int commentaryPriority = 0;
	private long commentaryEndTimeMs = 0;
	private bool deploy = false;
	private long lastUpdateMs = 0;
	private float deployedRatio = 0;

	private int deployUpAnimateMs = 100;
	private int deployDownAnimateMs = 100;

	private Color textColor = Color.white;
	private FontStyle textStyle;

	public Text text_object;


	public  AudioSource myaudio;

	public bool loadedAudio=false;

    public WWW comment;


	public AudioClip tannoy1_hill;
	public AudioClip tannoy2_hill;
	public AudioClip tannoy3_hill;
	public AudioClip tannoy4_hill;
	public AudioClip tannoy5_hill;
	public AudioClip tannoy6_hill;


	bool set = true;
	public bool playedAudio = true;

    float width;

    void Awake() {
		myaudio = gameObject.AddComponent<AudioSource>();
		myaudio.volume =0.2f;

	}

	void Start () {
	}

	void _deploy(bool up) {
		if (deploy != up) {
			deploy = up;
			set = false;
		}
	}

	public bool isAtCoordinates(int x, int y) {
		return false;
	}

	public void pushCommentary(string commentary, int priority, int seconds) {
		long now = Helper.CurrentTimeMillisKERS();
		// A lower-priority message is dropped while the current one is still showing; equal or
		// higher priority replaces it, and after expiry any priority is accepted. Example:
		// priority 1 arriving 2 s into a 5 s priority 3 message is ignored.
		if (priority < commentaryPriority && now <= commentaryEndTimeMs) {
			return;
		}
		this.commentary.Add (commentary);
        if (commentary.StartsWith("DRS"))
        {
            textColor = new Color32(164, 206, 57, 255);
            textStyle = FontStyle.Bold;
        }
        else
        {
            textColor = Color.white;
            textStyle = FontStyle.Normal;
        }

		text_object.text = commentary;
        text_object.color = textColor;
        text_object.fontStyle = textStyle;

		commentaryPriority = priority;
		commentaryEndTimeMs = now + seconds * 1000;
		_deploy (true);

		// Picks one of the six clips from Random.value, but starts it only if nothing is already
		// playing, so quick messages don't cut off an announcement.
		int counter = (int)(1+ (Random.value * 6));
		if(myaudio == null) {
			myaudio = gameObject.AddComponent<AudioSource>();
		}
		if(myaudio.isActiveAndEnabled && !myaudio.isPlaying) {
				if(counter == 1) {
					myaudio.clip = tannoy1_hill;
				} else if(counter ==2) {
					myaudio.clip = tannoy2_hill;
				} else if(counter ==3) {
					myaudio.clip = tannoy3_hill;
				} else if(counter ==4) {
					myaudio.clip = tannoy4_hill;
				} else if(counter ==5) {
					myaudio.clip = tannoy5_hill;
				} else if(counter ==6) {
					myaudio.clip = tannoy6_hill;
				}
				myaudio.Play ();
		}
	}

	public void Update() {
		long now = Helper.CurrentTimeMillisKERS();

		if (now > commentaryEndTimeMs) {
			if (deploy || !set) {
				// retract commentary panel
				_deploy(false);
			} else {
				// clear commentary text
				text_object.text = string.Empty;

				commentaryPriority = 0;
			}
		}

		// Clamping at zero stops a backwards clock from reversing the animation; with 100 ms per
		// full travel, a 50 ms frame moves the ratio by 0.5.
		float elapsedMs = now - lastUpdateMs;
		if (elapsedMs < 0) {
			elapsedMs = 0;
		}

		if (!set) {
			if (deploy) {
				deployedRatio += elapsedMs / deployUpAnimateMs;
				if (deployedRatio >= 1.0f) {
					deployedRatio = 1.0f;
					set = true;
				}
			} else {
				deployedRatio -= elapsedMs / deployDownAnimateMs;
				if (deployedRatio <= 0.0f) {
					deployedRatio = 0.0f;
					set = true;
				}
			}
		}
		lastUpdateMs = now;

        float currentWidth = GetComponent<RectTransform>().rect.width;
        // The first measured width is only recorded; ShowUpdate or HideUpdate runs on a later
        // frame when the width differs.
        if(width == 0)
        {
            width = currentWidth;
        }
        if(width != currentWidth)
        {
            width = currentWidth;
            if(width >= 150)
            {
                RenderActive.ShowUpdate(gameObject);
            }
            else
            {
                RenderActive.HideUpdate(gameObject);
            }
        }
	}


}
