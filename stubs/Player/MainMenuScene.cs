// Part of the stand-in for the Unity player: build index 1, the main menu: MainMenu on a canvas root with its panels
// in MenuPanel order, each with the buttons and views that its code reads.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player {
    static class MainMenuScene {
        public static void Build() {
            Camera cam = Player.Build.Camera("Main Camera", null, true, "MainCamera");
            PhysicsRaycaster raycaster = cam.gameObject.AddComponent<PhysicsRaycaster>();

            GameObject root = Player.Build.Obj("MainMenu");
            root.AddComponent<RectTransform>();
            MainMenu menu = root.AddComponent<MainMenu>();
            menu.cam = cam;
            menu.raycaster = raycaster;
            menu.eventSystem = Player.Build.EventSystem(root.transform);
            menu.musicAudioSource = root.AddComponent<AudioSource>();
            menu.musicAudioSource.playOnAwake = false;
            menu.musicAudioSource.loop = true;
            menu.musicAudioSource.clip = Player.Build.Sound("MenuMusic", 60f);

            menu.mainParentRectTr = Player.Build.Obj("MainParent", root.transform).AddComponent<RectTransform>();
            Transform parent = menu.mainParentRectTr;
            menu.frederic = Player.Build.Obj("Frederic", root.transform);
            menu.fredericRectTr = menu.frederic.AddComponent<RectTransform>();
            menu.speakers = Player.Build.Obj("Speakers", root.transform);
            menu.speakersImage = Player.Build.Image("SpeakersImage", menu.speakers.transform);
            menu.headphonesImage = Player.Build.Image("HeadphonesImage", menu.speakers.transform);
            menu.backButton = Player.Build.Obj("Back", root.transform);
            menu.backButtonScript = Player.Build.Button("BackButton", menu.backButton.transform, menu.OnBackButtonPressed, "Back");
            menu.backButtonCollider = menu.backButtonScript.gameObject.AddComponent<BoxCollider2D>();

            menu.panels = new BaseMenuPanel[Player.Build.Count<MenuPanel>() - 1];
            menu.panels[(int)MenuPanel.Main] = MainPanel(menu, parent);
        }

        static T Panel<T>(string name, MainMenu menu, Transform parent, MenuPanel panel, MenuPanel goBack) where T : BaseMenuPanel {
            T p = Player.Build.Add<T>(name, parent);
            p.gameObject.AddComponent<RectTransform>();
            p.mainMenu = menu;
            p.panel = panel;
            p.goBackPanel = goBack;
            return p;
        }

        static BaseMenuPanel MainPanel(MainMenu menu, Transform parent) {
            MainMenuMainPanel p = Panel<MainMenuMainPanel>("MainPanel", menu, parent, MenuPanel.Main, MenuPanel.None);
            p.hasFrederic = true;
            p.hasSpeakers = true;
            Transform t = p.transform;
            p.buttons = new Selectable[] {
                Player.Build.Button("SinglePlayer", t, p.OnSinglePlayerButtonPressed, "Single player"),
                Player.Build.Button("Multiplayer", t, p.OnMultiPlayerButtonPressed, "Multiplayer"),
                Player.Build.Button("Options", t, p.OnOptionsButtonPressed, "Options"),
                Player.Build.Button("Help", t, p.OnHelpButtonPressed, "Help"),
                Player.Build.Button("Credits", t, p.OnCreditsButtonPressed, "Credits"),
                Player.Build.Button("Stats", t, p.OnStatsButtonPressed, "Stats"),
                Player.Build.Button("Exit", t, p.OnExitButtonPressed, "Exit"),
            };
            p.selected = p.buttons[0].gameObject;
            GameObject gpg = Player.Build.Obj("GooglePlayPanel", t);
            gpg.AddComponent<Animator>();
            Player.Build.Set(p, "_gpgPanel", gpg);
            Player.Build.Button("GooglePlay", t, p.OnGooglePlayButtonPressed, "Google Play");
            p.LogOutButton = Player.Build.Button("LogOut", gpg.transform, p.OnLogoutButtonPressed, "Sign in/out").gameObject;
            Player.Build.Button("Leaderboards", gpg.transform, p.OnLeaderboardButtonPressed, "Leaderboards");
            Player.Build.Button("Achievements", gpg.transform, p.OnAchievementButtonPressed, "Achievements");
            return p;
        }
    }
}
