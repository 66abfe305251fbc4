using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace OBRANO
{
    /// <summary>
    /// Viewer scene loader.
    /// </summary>
    /// <remarks>Used to load and unload scene data.</remarks>
    public class ViewerSceneLoader : MonoBehaviour
    {
        /// <summary>
        /// Static instance.
        /// </summary>
        private static ViewerSceneLoader mInstance;

        /// <summary>
        /// Gets or sets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ViewerSceneLoader Instance
        {
            get { return mInstance; }
            set { mInstance = value; }
        }

        /// <summary>
        /// The progress bar image.
        /// </summary>
        public UnityEngine.UI.Image progressBar;

        /// <summary>
        /// The progress bar marker.
        /// </summary>
        public RectTransform progressBarMarker;

        /// <summary>
        /// The progress bar message.
        /// </summary>
        public UnityEngine.UI.Text progressBarMessage;

        /// <summary>
        /// The progress bar value.
        /// </summary>
        public UnityEngine.UI.Text progressBarValue;

        /// <summary>
        /// The back button
        /// </summary>
        public UnityEngine.UI.Button backButton;

        /// <summary>
        /// The ping value.
        /// </summary>
        public UnityEngine.UI.Text pingValue;

        /// <summary>
        /// Load the scene data.
        /// </summary>
        public void LoadSceneData()
        {
            RenderActive.ShowUpdate(gameObject);
            StartCoroutine(LoadSceneDataWorker());
        }

        /// <summary>
        /// Unload the scene data.
        /// </summary>
        public void UnloadSceneData()
        {
            // LoadSceneObjects is switched off before the unload begins, and only a later load
            // that finds the viewer switches it back on.
            GetComponent<LoadSceneObjects>().enabled = false;
            RenderActive.ShowUpdate(gameObject);
            StartCoroutine(UnloadSceneDataWorker());
        }
		/// <summary>
		/// Instance is set here, not in Awake, so it stays null until this object's first Start.
		/// </summary>
		void Start()
		{
             //Set instance.
            Instance = this;

            // Without a back button the unload is never wired to a click; only an error is logged.
            if (backButton == null)
            {
                Debug.LogError("Please set the back button in ViewerSceneLoader inspector.");
            }
            else
            {
                backButton.onClick.AddListener(UnloadSceneData);
            }
		}

        /// <summary>
        /// While the flag is set the ping text is blanked every frame, so nothing written to it
        /// during a load or unload shows.
        /// </summary>
        void Update()
        {
            if (mHidePingValue)
            {
                pingValue.text = string.Empty;
            }
        }

        /// <summary>
        /// The scene data name.
        /// </summary>
        public string dataSceneName = "ViewerData";

        /// <summary>
        /// Hide the ping value when loading/unloading.
        /// </summary>
        private bool mHidePingValue = true;

        /// <summary>
        /// Coroutine used to load the scene data.
        /// </summary>
        /// <returns>The coroutine.</returns>
        private IEnumerator LoadSceneDataWorker()
        {
            mHidePingValue = true;

            Scene dataScene = SceneManager.GetSceneByName(dataSceneName);

            // An already loaded data scene is not loaded again, and the director lookup and viewer
            // start are then skipped too.
            if (!dataScene.isLoaded)
            {
                //Start data loading (additive).
                AsyncOperation asyncOp = SceneManager.LoadSceneAsync(dataSceneName, LoadSceneMode.Additive);

                while (!asyncOp.isDone)
                {
                    // The loop ends as soon as isDone is true, so the last value shown inside it
                    // is below 1; the call after the loop shows 100%.
                    UpdateProgress(Translations._translate.getTranslation("LOADING_TEXT_APPLICATION_INITIALIZATION"), asyncOp.progress);

                    // Progress is polled every 0.05 s instead of every frame.
                    yield return new WaitForSeconds(0.05f);
                }

                UpdateProgress(Translations._translate.getTranslation("LOADING_TEXT_APPLICATION_INITIALIZATION"), 1.0f);
                //Find the director, and translate.
                GameObject director = GameObject.Find ("GAME_DIRECTOR");
                if (director != null) {
                    Translations translations = director.GetComponent<Translations>();
                    if(translations != null){
                        translations.translateObjects();
                    }
                }
                //Find the viewer.
                GameObject viewerContainer = GameObject.Find("ViewerContainer");

                if (viewerContainer != null)
                {
					// ViewerContainer must have at least one child; GetChild(0) throws otherwise.
					GameObject viewer = viewerContainer.transform.GetChild(0).gameObject;
                    RenderActive.ShowUpdate(viewer);
                    GetComponent<LoadSceneObjects>().enabled = true;
						GetComponent<LoadSceneObjects>().startApp(viewer);
                   
                }
            }

            mHidePingValue = false;
        }

        /// <summary>
        /// Coroutine used to unload the scene data.
        /// </summary>
        /// <returns>The coroutine.</returns>
        private IEnumerator UnloadSceneDataWorker()
        {
            mHidePingValue = true;

            Scene dataScene = SceneManager.GetSceneByName(dataSceneName);

            if (dataScene.isLoaded)
            {
                AsyncOperation asyncOp = SceneManager.UnloadSceneAsync(dataSceneName);

                while (!asyncOp.isDone)
                {
                    UpdateProgress(Translations._translate.getTranslation("LOADING_TEXT_APPLICATION_UNLOADING"), asyncOp.progress);

                    yield return new WaitForSeconds(0.1f);
                }

                UpdateProgress(Translations._translate.getTranslation("LOADING_TEXT_APPLICATION_UNLOADING"), 1.0f);
            }

            Instance = null;
            // The web view is shown again whether or not a scene was unloaded.
            GameDirector.gameDirector.obranoSite.ShowView ();
            mHidePingValue = false;
        }

        /// <summary>
        /// Update the progress GUI.
        /// </summary>
        /// <param name="msg">Status message.</param>
        /// <param name="value">Progress (0.0 - 1.0).</param>
        private void UpdateProgress(string msg, float value)
        {
            if (progressBar != null)
            {
                progressBar.fillAmount = value;
            }

            if (progressBarMessage != null)
            {
                progressBarMessage.text = msg;
            }

            if (progressBarValue != null)
            {
                // FloorToInt truncates: 0.999 shows 99%, and only 1.0 shows 100%.
                progressBarValue.text = Mathf.FloorToInt(value * 100) + "%";
            }

            if (progressBarMarker != null)
            {
                // Marker x runs from -64 at 0 to +64 at 1, so 0.25 gives -32; y is kept.
                Vector3 posX = Vector3.right * (-64 + 128 * value);
                Vector3 posY = Vector3.up * progressBarMarker.localPosition.y;
                progressBarMarker.localPosition = posX + posY;
            }
        }
    }
}
