/*
 * Drives the loading screen for textures, audio and binary data fetched over HTTP. The queue
 * coroutines add a QueuedObject to a list and wait until it is downloaded. startLoadingResources
 * and startLoadingTrackResources then start one download coroutine per entry already in the list,
 * and these report progress, size and completion on the entry. Update adds up that progress each
 * frame into the bar, flare, percentage and status texts, and once the bar passes 99% it runs
 * Fade. Fade hides the screen, prepares the viewer and resets the bar. startApp must run first,
 * because it sets the server prefix and the viewer whose timestamp the download URLs use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

using Image = UnityEngine.UI.Image;

public class LoadSceneObjects : MonoBehaviour {

    public GameObject obrano_site;
    public GameObject viewer;
    public GameObject viewer_live;

    public Image loading_bar;
    public Text loading_text;
    public Text loading_text_amount;

    public Text pingValue;

    public SettingsPanel.PINGENUM pingEnum;

    public RectTransform loading_flare;
    public GameObject header;
    /// <summary>
    /// General downloads; Update sums them separately from the track list below.
    /// </summary>
    public List<QueuedObject> queuedObjects = new List<QueuedObject>();
    /// <summary>
    /// Only queueLoadingTrackBytes adds here.
    /// </summary>
    public List<QueuedObject> queuedTrackObjects = new List<QueuedObject>();
    /// <summary>
    /// Set from the director in startApp and used as the prefix for the map URLs.
    /// </summary>
    public string server = string.Empty;

    private GameDirector gd;
    private int port;
    /// <summary>
    /// Replaced by the downloaded array when the track data entry finishes.
    /// </summary>
    public byte[] track_data = new byte [0];
    public Text connectionText;

    /// <summary>
    /// Recomputed every frame while a loading flag is set; when both flags are set, the resources
    /// pass overwrites the track totals.
    /// </summary>
    public int bytesToLoad = 0;
    public int bytesLoaded = 0;

    public bool loadingResources = false;
    public bool loadingTrackResources = false;
    /// <summary>
    /// While true, the track completion branch in Update is skipped; each resources pass resets it.
    /// </summary>
    public bool m_failed = false;
    /// <summary>
    /// Makes sure the fade starts only once, and Fade clears it again at its end.
    /// </summary>
    private bool fading = false;

    /// <summary>
    /// Shared between a queue coroutine, which waits on isDownloaded, and a download coroutine,
    /// which sets it. The first non-null of tex, audio and byteArray, in that order, picks the kind
    /// of download.
    /// </summary>
    public class QueuedObject {
        public string url;
        /// <summary>
        /// Fallback URLs tried in order after the main URL fails; null means none. The texture and
        /// byte downloads read it, the audio download does not.
        /// </summary>
        public string[] defaultUrl;
        public Texture2D tex;
        public AudioSource audio;
        public byte[] byteArray;

        /// <summary>
        /// Estimated total size, derived from progress during download.
        /// </summary>
        public int size;
        public int bytesDownloaded;
        public float progress;
        public bool isDownloaded;
        /// <summary>
        /// Set by the queue coroutine a frame or 0.1 s after isDownloaded, and this is the flag
        /// Update counts for completion.
        /// </summary>
        public bool isFinished;

        public bool hadError;
        public string error;

        public QueuedObject (string url, Texture2D tex, AudioSource audio, byte[] byteArray) {
            this.url = url;
            this.tex = tex;
            this.audio = audio;
            this.byteArray = byteArray;
            this.defaultUrl = null;
        }
        public QueuedObject(string url, Texture2D tex, AudioSource audio, byte[] byteArray, string defaultUrl)
        {
            this.url = url;
            this.tex = tex;
            this.audio = audio;
            this.byteArray = byteArray;
            this.defaultUrl = new string[]{ defaultUrl };
        }
        public QueuedObject(string url, Texture2D tex, AudioSource audio, byte[] byteArray, string[] defaultUrls)
        {
            this.url = url;
            this.tex = tex;
            this.audio = audio;
            this.byteArray = byteArray;
            this.defaultUrl = defaultUrls;
        }
    }

	// Use this for initialization
	void Awake () {
        gd = GameDirector.gameDirector;
        loading_bar.fillAmount = 0f;
	}

    /// <summary>
    /// Detaches the viewer to the scene root and sends it the connectServer message, then marks the
    /// connection as good.
    /// </summary>
    public void startApp(GameObject viewer) {
        server = gd.cdn_server;
        Debug.Log(viewer);
        viewer_live = viewer;
        fading = false;
        viewer_live.transform.SetParent(null);
        viewer_live.SendMessage("connectServer");
        if (SettingsPanel.settings != null)
        {
            SettingsPanel.settings.pingEnum = SettingsPanel.PINGENUM.GOOD;
        }
    }

    /// <summary>
    /// Shows this loading screen again and destroys the current viewer.
    /// </summary>
    public void restartApp()
    {
        RenderActive.ShowUpdate(gameObject);
        Destroy(viewer_live);
    }

    void Start() {

    }

    /// <summary>
    /// Starts only entries already in the list; an entry with no texture, audio or byte array gets
    /// no download, only a status message.
    /// </summary>
    public void startLoadingTrackResources() {
        loadingTrackResources = true;
        foreach (QueuedObject queuedObject in queuedTrackObjects)
        {
            if (queuedObject.tex != null)
            {
                StartCoroutine(getRemoteTexture(queuedObject));
            }
            else if (queuedObject.audio != null)
            {
                StartCoroutine(getRemoteAudio(queuedObject));
            }
            else if (queuedObject.byteArray != null)
            {
                StartCoroutine(getRemoteBytes(queuedObject));
            }
            else
            {
                loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_ISSUE_TRACK");
            }
        }
    }

    /// <summary>
    /// Same dispatch for the general queue.
    /// </summary>
    public void startLoadingResources() {
        loadingResources = true;
        foreach (QueuedObject queued in queuedObjects) {
            if (queued.tex != null) {
                StartCoroutine(getRemoteTexture(queued));
            }
            else if (queued.audio != null) {
                StartCoroutine(getRemoteAudio(queued));
            }
            else if (queued.byteArray != null)
            {
                StartCoroutine(getRemoteBytes(queued));
            }
            else {
                loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_ISSUE_DOWNLOAD");
            }
        }
    }

    public void updatePing()
    {
        // Missing settings count as offline.
        if (!SettingsPanel.settings)
        {
            pingEnum = SettingsPanel.PINGENUM.OFFLINE;
        }
        else
        {
            pingEnum = SettingsPanel.settings.pingEnum;
        }
        // Offline text is the default for any level not matched below.
        string pingStr = "<color=#999999>"+Translations._translate.getTranslation("CONNECTION_OFFLINE")+"</color>";
        switch (pingEnum)
        {
            case SettingsPanel.PINGENUM.STRONG:
                pingStr = "<color=#477337>"+ Translations._translate.getTranslation("CONNECTION_STRONG") + "</color>";
                break;
            case SettingsPanel.PINGENUM.GOOD:
                pingStr = "<color=#b38936>"+ Translations._translate.getTranslation("CONNECTION_GOOD") + "</color>";
                break;
            case SettingsPanel.PINGENUM.POOR:
                pingStr = "<color=#cc3333>"+ Translations._translate.getTranslation("CONNECTION_POOR") + "</color>";
                break;
            case SettingsPanel.PINGENUM.OFFLINE:
                pingStr = "<color=#999999>"+ Translations._translate.getTranslation("CONNECTION_OFFLINE") + "</color>";
                break;
        }
        if (pingEnum == SettingsPanel.PINGENUM.OFFLINE)
        {
            // The offline state clears the label entirely instead of showing the grey text.
            pingValue.text = string.Empty;
        }
        else
        {
            pingValue.text = "<color=#999999>" + connectionText.text + ":</color> " + pingStr;
        }
    }
	// Update is called once per frame
	public void Update () {
        updatePing();

        float fullAmount = 0;
        int jobCount = 0;
        if (loadingTrackResources)
        {
            // Reset before summing, so totals reflect only this frame's list.
            bytesToLoad = 0;
            bytesLoaded = 0;
            bool done = true;
            foreach (QueuedObject queued in queuedTrackObjects)
            {
                jobCount++;
                fullAmount += queued.progress;
                bytesLoaded += queued.bytesDownloaded;
                bytesToLoad += queued.size;
                if (!queued.isFinished)
                {
                    done = false;
                }
            }

            if (!done)
            {
                loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_LOADING_TRACK");
            }
            else
            {
                // On success the bar restarts from 0 so the resources pass begins empty.
                if (!m_failed)
                {
                    loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_LOADING_TRACK_COMPLETE");
                    loadingTrackResources = false;
                    loading_bar.fillAmount = 0f;
                }
            }
        }

        if (loadingResources) {
            m_failed = false;
            bytesToLoad = 0;
            bytesLoaded = 0;
            bool done = true;
            foreach (QueuedObject queued in queuedObjects) {
                jobCount++;
                fullAmount += queued.progress;
                bytesLoaded += queued.bytesDownloaded;
                bytesToLoad += queued.size;
                if (!queued.isFinished) {
                    done = false;
                }
            }

            if (!done) {
                loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_LOADING_RESOURCES");
            }
            else {
                loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_LOADING_RESOURCES_COMPLETE");
                loadingResources = false;
            }
        }

        // When nothing is active but the bar is not empty, the target becomes the queue count: 4
        // queued entries and no jobs give 4/4, so the target is full.
        if (fullAmount == 0 && loading_bar.fillAmount != 0)
        {
            fullAmount = queuedObjects.Count;
        }

        // Eases toward the average progress of the jobs summed above, or toward full once they are
        // gone. An empty queue divides by zero, and the NaN check below turns that into 0.
        float progressAmount = Mathf.Lerp(loading_bar.fillAmount, (fullAmount / (jobCount > 0 ? jobCount : queuedObjects.Count)), Time.deltaTime * 10);
        if (float.IsNaN(progressAmount) || float.IsInfinity(progressAmount))
        {
            progressAmount = 0f;
        }
        loading_bar.fillAmount = progressAmount;
        loading_text_amount.text = (progressAmount*100).ToString("N0") + "%";

        // Moves the flare from x = -64 at 0% to +64 at 100%; 50% gives 0, and y is kept.
        Vector3 pos1 = Vector3.right * (-64 + (128 * progressAmount));
        Vector3 pos2 = Vector3.up * loading_flare.localPosition.y;
        loading_flare.localPosition = pos1 + pos2;

        // Above 99% the fade starts, once: Update keeps running during its one second wait.
        if (loading_bar.fillAmount > 0.99f && !fading) {
            fading = true;
            StartCoroutine("Fade");
        }
	}

    /// <summary>
    /// Waits a second, loads driver images, then fades this object's canvas renderers from alpha 1
    /// in 0.1 steps, one step per frame, before hiding the screen and preparing the viewer.
    /// </summary>
    IEnumerator Fade() {
        yield return new WaitForSeconds(1f);
        ViewerManager view = viewer_live.GetComponent<ViewerManager>();
        view.loadDriverImagesIn();
        for (float i = 1f; i >= 0f; i -= 0.1f) {
            // Only renderers on this object, not on its children.
            CanvasRenderer[] cvr = GetComponents<CanvasRenderer>();
            foreach (CanvasRenderer c in cvr) {
                c.SetAlpha(i);
            }
            yield return null;
        }
        RenderActive.Hide(gameObject);
        viewer_live.GetComponent<ViewerManager>().SpectateFixes();
        // On mobile with the first driver set, the second driver's panel, if set, is refreshed
        // before the first one, and each is flagged for a push update.
        if (GameDirector.gameDirector.isMobile && view.uiContainer.driver1.isSet()) {
            if (view.uiContainer.driver2.isSet())
            {
                view.SwapButton();
                view.SwapButton();
                view.uiContainer.strat2.seeStintId(view.uiContainer.strat2.see_stint_id, false);

                int driverA = view.uiContainer.lapDisplay1.GetDriverID();
                int driverB = view.uiContainer.lapDisplay2.GetDriverID();

                RenderActive.HideUpdate(view.uiContainer.laptime_container);
                view.uiContainer.driver2.pushUpdate = true;
            }

            view.uiContainer.strat1.seeStintId(view.uiContainer.strat1.see_stint_id, false);
            view.uiContainer.driver1.pushUpdate = true;
        }

        // Clearing fading last lets Update start a new fade on the next load.
        loading_bar.fillAmount = 0f;
        loading_text_amount.text = "0%";
        loading_text.text = Translations._translate.getTranslation("LOADING_TEXT_CONNECTING");
        fading = false;
    }
    
    /// <summary>
    /// Adding happens on the first step of the coroutine, so the entry is in the list as soon as
    /// StartCoroutine returns; it must be there before startLoadingResources runs.
    /// </summary>
    public IEnumerator queueLoadingTextures(string url, Texture2D tex) {
        QueuedObject qObject = new QueuedObject(url, tex, null, null);
        queuedObjects.Add(qObject);
        while (!qObject.isDownloaded) {
            yield return null;
        }
        qObject.isFinished = true;
    }

    public IEnumerator queueLoadingTextures(string url, Texture2D tex, string defaultUrl)
    {
        QueuedObject qObject = new QueuedObject(url, tex, null, null, defaultUrl);
        queuedObjects.Add(qObject);
        while (!qObject.isDownloaded)
        {
            yield return null;
        }
        qObject.isFinished = true;
    }

    public IEnumerator queueLoadingTextures(string url, Texture2D tex, string[] defaultUrl)
    {
        QueuedObject qObject = new QueuedObject(url, tex, null, null, defaultUrl);
        queuedObjects.Add(qObject);
        while (!qObject.isDownloaded)
        {
            yield return null;
        }
        qObject.isFinished = true;
    }

    /// <summary>
    /// Polls every 0.1 s instead of every frame.
    /// </summary>
    public IEnumerator queueLoadingAudio(string url, AudioSource audio) {
        QueuedObject qObject = new QueuedObject(url, null, audio, null);
        queuedObjects.Add(qObject);
        while (!qObject.isDownloaded) {
            yield return new WaitForSeconds(.1f);
        }
        qObject.isFinished = true;
    }

    public IEnumerator queueLoadingBytes(string url, byte[] byteArray)
    {
        QueuedObject qObject = new QueuedObject(url, null, null, byteArray);
        queuedObjects.Add(qObject);
        while (!qObject.isDownloaded)
        {
            yield return new WaitForSeconds(.1f);
        }
        qObject.isFinished = true;
    }

    public IEnumerator queueLoadingTrackTextures(int trackId, Texture2D tex) {
        // The quality is fixed at 2048, so the main URL and its fallback are the same, for example
        // server + "map/7/2048.jpg" for track 7. The entry goes to the general queue.
        int trackQuality = 2048;
        QueuedObject qObject = new QueuedObject(server + "map/" + trackId + "/" + trackQuality + ".jpg", tex, null, null, server + "map/" + trackId + "/2048.jpg");
        queuedObjects.Add(qObject);
        while (!qObject.isDownloaded) {
            yield return null;
        }
        qObject.isFinished = true;
    }

    public IEnumerator queueLoadingTrackBytes(int trackId, byte[] byteArray)
    {
        // Goes to the track queue, with a fallback that repeats the main URL.
        QueuedObject qObject = new QueuedObject(server + "map/" + trackId + "/data.bytes", null, null, byteArray, server + "map/" + trackId + "/data.bytes");
        queuedTrackObjects.Add(qObject);
        while (!qObject.isDownloaded)
        {
            yield return new WaitForSeconds(.1f);
        }
        qObject.isFinished = true;
        // getRemoteBytes swaps in the downloaded array on success, so the new bytes are copied;
        // after a failure the array passed in stays.
        track_data = qObject.byteArray;
    }

    /// <summary>
    /// The main URL has no query string, but each fallback gets "?=" plus the viewer's update
    /// timestamp. The fallbacks stop at the first success. If all of them fail, the entry still
    /// ends up downloaded, with the last error and the texture left unchanged.
    /// </summary>
    public IEnumerator getRemoteTexture(QueuedObject qObject) {
        WWW weburl = new WWW(qObject.url);
        while (!weburl.isDone) {
            qObject.progress = weburl.progress;
            yield return null;
        }
        qObject.error = weburl.error;
        qObject.progress = 1;
        // Set before the texture is filled, which is fine because the waiting coroutine only
        // checks on its next frame.
        qObject.isDownloaded = true;
        if (qObject.error == null || qObject.error == string.Empty)
        {
            weburl.LoadImageIntoTexture(qObject.tex);
        }
        else
        {
            if (qObject.defaultUrl != null)
            {
                foreach (string fallback in qObject.defaultUrl)
                {
                    qObject.error = null;
                    qObject.progress = 0;
                    // Reset before the next yield, so the waiting coroutine never sees the brief
                    // true and keeps waiting for the fallback.
                    qObject.isDownloaded = false;
                    weburl = new WWW(fallback + "?=" + viewer_live.GetComponent<NetworkMono>().update_timestamp);
                    while (!weburl.isDone)
                    {
                        qObject.progress = weburl.progress;
                        yield return null;
                    }
                    qObject.error = weburl.error;
                    qObject.progress = 1;
                    qObject.isDownloaded = true;
                    if (qObject.error == null || qObject.error == string.Empty)
                    {
                        weburl.LoadImageIntoTexture(qObject.tex);
                        break;
                    }
                }
            }
        }
    }

    public IEnumerator getRemoteAudio(QueuedObject qObject) {
        WWW weburl = new WWW(qObject.url + "?=" + viewer_live.GetComponent<NetworkMono>().update_timestamp);
        while (!weburl.isDone) {
            // The total size is estimated from the bytes so far and the fraction they make.
            qObject.progress = weburl.progress;
            qObject.size = weburl.progress > 0 ? Mathf.FloorToInt(weburl.bytesDownloaded / weburl.progress) : 0;
            qObject.bytesDownloaded = weburl.bytesDownloaded;
            yield return null;
        }
        // Audio has no fallback, and the clip is taken as a stream.
        qObject.error = weburl.error;
        qObject.progress = 1;
        if (qObject.error == null || qObject.error == string.Empty)
        {
            qObject.audio.clip = weburl.GetAudioClip(false, true, AudioType.MPEG);
        }
        // Marked downloaded even after an error, so the queue still finishes.
        qObject.isDownloaded = true;
    }

    public IEnumerator getRemoteBytes(QueuedObject qObject)
    {
        WWW weburl = new WWW(qObject.url + "?=" + viewer_live.GetComponent<NetworkMono>().update_timestamp);
        while (!weburl.isDone)
        {
            // Progress is not updated here, so it stays 0 until the main request ends and then
            // jumps to 1.
            qObject.size = weburl.progress > 0 ? Mathf.FloorToInt(weburl.bytesDownloaded / weburl.progress) : 0;
            qObject.bytesDownloaded = weburl.bytesDownloaded;
            yield return null;
        }
        qObject.error = weburl.error;
        qObject.progress = 1;
        qObject.isDownloaded = true;
        if (qObject.error == null || qObject.error == string.Empty)
        {
            qObject.byteArray = weburl.bytes;
            qObject.isDownloaded = true;
        }
        else
        {
            if (qObject.defaultUrl != null)
            {
                foreach (string fallback in qObject.defaultUrl)
                {
                    qObject.error = null;
                    qObject.progress = 0;
                    qObject.isDownloaded = false;
                    weburl = new WWW(fallback + "?=" + viewer_live.GetComponent<NetworkMono>().update_timestamp);
                    while (!weburl.isDone)
                    {
                        qObject.progress = weburl.progress;
                        yield return null;
                    }
                    qObject.error = weburl.error;
                    qObject.progress = 1;
                    qObject.isDownloaded = true;
                    // On the first fallback that succeeds, its bytes replace the array and the
                    // loop ends.
                    if (qObject.error == null || qObject.error == string.Empty)
                    {
                        qObject.byteArray = weburl.bytes;
                        qObject.isDownloaded = true;
                        break;
                    }
                }
            }
        }
    }
}
