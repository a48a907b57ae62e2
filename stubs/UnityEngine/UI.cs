// A stand-in for the Unity engine's UI, TextMesh Pro and Timeline types (no engine here).
using System;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1f;
        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public double time;
        /// <summary>
        /// A settable field here, while Unity's duration is read-only and comes from the playable
        /// asset.
        /// </summary>
        public double duration;
        bool playing, paused;
        /// <summary>Raised when the director reaches its duration and stops.</summary>
        public event Action<PlayableDirector> stopped;

        public bool isPlaying => playing;

        public void Play()
        {
            time = 0;
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            if (!playing) return;
            playing = false;
            paused = true;
        }

        public void Resume()
        {
            if (!paused) return;
            paused = false;
            playing = true;
        }

        void Update()
        {
            if (!playing) return;
            time += Time.deltaTime;
            if (time < duration) return;
            playing = false;
            time = 0;
            stopped?.Invoke(this);
        }
    }
}
