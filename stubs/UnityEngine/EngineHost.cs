// Stand-in for what the Unity player and its EventSystem do around the game's scripts: register
// the scenes, set the data folder, load the first scene, run frames, feed input and clicks, switch
// the device's network, and tell when the game asked to quit.
using System;
using System.IO;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void RegisterScene(string name, Action builder) => Engine.s_Builders[name] = builder;

        public static void SetDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.s_DataPath = path;
        }

        public static void LoadFirstScene(string name) => SceneManagement.SceneManager.LoadScene(name);

        public static bool QuitRequested => Engine.s_QuitRequested;

        public static void RunFrame() => Engine.Frame();

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.s_FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Engine.Frame();
        }

        /// <summary>The key reads as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.PressKey(key);

        public static void Mouse(Vector2 position, bool down) => Input.Mouse(position, down);

        public static void Touch(Vector2 position, bool began) => Input.AddTouch(position, began ? TouchPhase.Began : TouchPhase.Ended);

        /// <summary>Whether the device has a network; the ad stand-ins fill no request without it.</summary>
        public static bool NetworkOn { get; set; } = true;

        public static void Focus(bool hasFocus) => Engine.SendToAll("OnApplicationFocus", hasFocus);

        /// <summary>The player stops: OnApplicationQuit, unless the game already quit.</summary>
        public static void Shutdown()
        {
            if (!QuitRequested) Engine.SendToAll("OnApplicationQuit");
        }

        /// <summary>
        /// Clicks the active, interactable button or toggle of that object name, as the
        /// EventSystem does; false when there is none.
        /// </summary>
        public static bool Click(string name)
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.name != name) continue;
                Selectable selectable = go.GetComponent<Selectable>();
                if (selectable == null || !selectable.interactable || !selectable.enabled) continue;
                try
                {
                    if (selectable is Button button) button.onClick.Invoke();
                    else if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
                    else continue;
                }
                catch (Exception ex)
                {
                    Engine.LogException(ex);
                }
                return true;
            }
            return false;
        }

        /// <summary>An object by name, active ones first.</summary>
        public static GameObject Find(string name)
        {
            GameObject active = GameObject.Find(name);
            if (active != null) return active;
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name == name) return go;
            }
            return null;
        }
    }
}
