// A stand-in for the Unity engine, not the engine: animators, particles, materials and the UI
// parts that the game calls, without rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        // Bools that are true and triggers that are set, by name.
        List<string> set = new List<string>();

        public void SetBool(string name, bool value)
        {
            set.Remove(name);
            if (value) set.Add(name);
        }

        public bool GetBool(string name) => set.Contains(name);
        public void SetTrigger(string name) => SetBool(name, true);
        public void ResetTrigger(string name) => SetBool(name, false);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public MainModule main { get; } = new MainModule();
        public void Play() => isPlaying = true;

        public class MainModule
        {
            public float duration = 5;
        }
    }

    public class Material : Object { }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float minValue, maxValue = 1;
        float current;

        public float value
        {
            get => current;
            set => current = Math.Clamp(value, minValue, maxValue);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
