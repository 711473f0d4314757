using UnityEngine;
using UnityEngine.SceneManagement;

namespace WelbeVel.LoadingScreen
{
    /// <summary>
    /// Covers scene loads. The screen object is shown while loading, so the tips, texts and images
    /// under it refresh on every load. Progress climbs to 0.9 until LoadingReady(true), then to 1,
    /// and the screen hides. A fake load fills the bar over FakeLoadTime, whatever the real load
    /// does. It survives scene loads; a later copy removes itself.
    /// </summary>
    public class LoadingScreen : Singleton<LoadingScreen>
    {
        [Tooltip("Shown while loading.")]
        public GameObject Screen;

        [Tooltip("Progress per second of a real load.")]
        public float LoadSpeed = 2f;

        [Tooltip("Seconds a fake load takes to fill the bar.")]
        public float FakeLoadTime = 5f;

        private const float WAIT_PROGRESS = 0.9f;

        private float _progress = 1f;
        private bool _loading;
        private bool _ready;
        private bool _fake;

        /// <summary>
        /// From 0 to 1; 1 when no load is running.
        /// </summary>
        public float Progress
        {
            get { return _progress; }
        }

        protected override void Ini()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            SetScreen(false);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
                SceneManager.sceneLoaded -= OnSceneLoaded;

            base.OnDestroy();
        }

        /// <summary>
        /// Starts a real load; it ends after LoadingReady(true).
        /// </summary>
        public void ShowLoadingScreen()
        {
            Begin(false);
        }

        /// <summary>
        /// Starts a load that fills the bar over FakeLoadTime when fake is set, or a real load.
        /// </summary>
        public void LoadFake(bool fake)
        {
            Begin(fake);
        }

        /// <summary>
        /// Tells the running load whether the scenes are ready.
        /// </summary>
        public void LoadingReady(bool ready)
        {
            _ready = ready;
        }

        protected void Begin(bool fake)
        {
            _fake = fake;
            _ready = false;
            _progress = 0f;
            _loading = true;
            SetScreen(true);
        }

        protected virtual void Update()
        {
            if (!_loading)
                return;

            // Unscaled, so a paused game still loads.
            float speed = _fake ? 1f / Mathf.Max(FakeLoadTime, 0.01f) : LoadSpeed;
            float target = _ready ? 1f : WAIT_PROGRESS;
            _progress = Mathf.MoveTowards(_progress, target, speed * Time.unscaledDeltaTime);

            if (_progress >= 1f)
            {
                _loading = false;
                SetScreen(false);
            }
        }

        /// <summary>
        /// A scene holding StartFakeLoading opens with a fake load.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            GameObject[] roots = scene.GetRootGameObjects();
            for (int i = 0; i < roots.Length; i++)
            {
                if (roots[i].GetComponentInChildren<StartFakeLoading>() != null)
                {
                    LoadFake(true);
                    LoadingReady(true);
                    return;
                }
            }
        }

        private void SetScreen(bool show)
        {
            if (Screen != null)
                Screen.SetActive(show);
        }
    }
}
