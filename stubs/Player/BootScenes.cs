// Part of the stand-in for the Unity player: the splash scene, the loader scene (build index 0) and the prefabs that
// the boot reaches through Resources.Load (Saver, SceneLoader, Multiplayer), with the fields their code reads.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player {
    static class BootScenes {
        /// <summary>The game's first scene: the logos, before the loader.</summary>
        public static void Splash() {
            Build.Camera("Main Camera", null, true, "MainCamera");
            GameObject canvas = Build.Obj("SplashCanvas");
            canvas.AddComponent<RectTransform>();
            SplashScene splash = canvas.AddComponent<SplashScene>();
            splash.whiteBkg = Build.Image("WhiteBackground", canvas.transform);
            splash.logo = Build.Image("Logo", canvas.transform);
            splash.designed = Build.Image("Designed", canvas.transform);
            splash.designedAudio = canvas.AddComponent<AudioSource>();
            splash.designedAudio.playOnAwake = false;
            splash.designedAudio.clip = Build.Sound("Designed", 2f);
        }

        /// <summary>Build index 0: the loader that checks the expansion file and starts the game.</summary>
        public static void Loading() {
            Build.Camera("Main Camera", null, true, "MainCamera");
            Build.Add<Loading>("Loading");
        }

        public static Object SaverPrefab() {
            GameObject root = Build.Obj("Saver");
            root.AddComponent<Camera>().orthographic = true;
            Saver saver = root.AddComponent<Saver>();
            saver.autoHideScript = root.AddComponent<CursorAutoHide>();
            root.AddComponent<RankUpdater>();

            Camera fadeCamera = Build.Camera("FadeCamera", root.transform, true, "FadeCamera");
            GameObject plane = Build.Obj("FadePlane", fadeCamera.transform);
            Renderer renderer = Build.Quad(plane);
            Fade fade = plane.AddComponent<Fade>();
            fade.fadeRenderer = renderer;
            fade.audioSrc = new AudioSource[0];
            saver.fadeScript = fade;

            AudioSource sfx = Build.Add<AudioSource>("SFXAudioSource", root.transform);
            sfx.tag = "SFXAudioSource";
            sfx.playOnAwake = false;
            saver.sfxAudioSource = sfx;
            saver.clips = Build.Many(Build.Count<Enums.SFX>() - 1, i => Build.Sound(((Enums.SFX)i).ToString()));
            saver.animSfx = new AudioClip[0];
            return root;
        }

        public static Object SceneLoaderPrefab() {
            GameObject root = Build.Obj("SceneLoader");
            SceneLoader loader = root.AddComponent<SceneLoader>();
            loader.sceneLoaderCamera = Build.Camera("SceneLoaderCamera", root.transform);
            loader.loadingObject = Build.Obj("Loading", root.transform).transform;
            loader.note = Build.Obj("Note", loader.loadingObject).transform;
            loader.rens = new Renderer[] { Build.Quad(Build.Obj("LoadingScreen", root.transform)) };
            loader.notificationParent = Build.Obj("Notification", root.transform, false);
            loader.notificationText = Build.SpriteText("NotificationText", loader.notificationParent.transform);
            return root;
        }

        public static Object MultiplayerPrefab() {
            GameObject root = Build.Obj("Multiplayer");
            MultiplayerManager manager = root.AddComponent<MultiplayerManager>();
            GameObject bar = Build.Obj("StatusBar", root.transform, false);
            bar.AddComponent<RectTransform>();
            MultiplayerMessagePanel panel = bar.AddComponent<MultiplayerMessagePanel>();
            panel.message = Build.Text("Message", bar.transform);
            panel.waitingIndicator = Build.Text("WaitingIndicator", bar.transform);
            panel.backButton = Build.Button("StatusBackButton", bar.transform, panel.OnBackButtonPressed, "Back");
            manager.statusBar = panel;
            return root;
        }
    }
}
