// Part of the stand-in for the Unity player: build index 2, the multiplayer menu: CharacterSelectScene with its menu
// screen (quick match, invitations, leaderboard), the lobby (a character button per figure, the two faces, the player
// selectors with their ready buttons, timers and avatar panels, the stage and difficulty pickers, the autosearch
// button), the status panel and the canvas camera (GUI_Camera) with the EventSystem that takes the clicks.
// Also the multiplayer parts of a level's game scene (LevelScene.Game): MultiplayerGameScene beside the Scene, the
// players' avatar panels and the multiplayer pause popup's buttons.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player {
    static class MultiplayerScenes {
        const int Figures = (int)Enums.Figure.MasterMind + 1;
        const int Stages = (int)Enums.FredericLevel.JapanBonusWitchDoctor + 1;

        public static void Menu() {
            Camera cam = Build.Camera("GUICamera", null, true, "MainCamera");
            PhysicsRaycaster raycaster = cam.gameObject.AddComponent<PhysicsRaycaster>();
            GUI_Camera guiCamera = cam.gameObject.AddComponent<GUI_Camera>();
            guiCamera.cam = cam;
            guiCamera.physicsRaycaster = raycaster;

            GameObject root = Build.Obj("CharacterSelect");
            root.AddComponent<RectTransform>();
            Transform t = root.transform;
            guiCamera.eventSystem = Build.EventSystem(t);
            CharacterSelectScene scene = root.AddComponent<CharacterSelectScene>();
            scene.guiCamera = guiCamera;

            scene.menuParent = Build.Obj("Menu", t);
            Transform menu = scene.menuParent.transform;
            Build.Button("QuickMatch", menu, scene.OnJoinLobbyButtonPressed, "Quick match");
            Build.Button("InviteFriend", menu, scene.OnInviteFriendButtonPressed, "Invite a friend");
            Build.Button("Invitations", menu, scene.OnShowInvitationsButtonPressed, "Invitations");
            Build.Button("Leaderboard", menu, scene.OnLeaderboardButtonPressed, "Leaderboard");
            Build.Button("Back", t, scene.OnBackButtonPressed, "Back");

            scene.bkg = Build.Obj("LobbyBackground", t);
            scene.buttonsParent = Build.Obj("Figures", t);
            scene.buttons = Build.Many(Figures, i => FigureButton(scene, (Enums.Figure)i));
            scene.selectImages = Build.Many(2, i => Build.Image("Selected" + i, t));
            scene.focusImages = Build.Many(2, i => Build.Image("Focus" + i, t));
            scene.faceParentTransforms = new RectTransform[2];
            scene.leftFaces = Faces("PlayerFace", t, scene, 0);
            scene.rightFaces = Faces("OpponentFace", t, scene, 1);

            scene.stageSelect = Stage(t);
            scene.difficultySelect = Difficulty(t, scene);
            scene.avatarPanel = new MultiplayerAvatarPanel[2];
            scene.playerSelectors = new MultiplayerPlayerSelector[2];
            for (int i = 0; i < 2; i++) scene.playerSelectors[i] = Selector(scene, (PlayerID)i, t);
            GoogleMultiplayerPlayerSelector google = scene.playerSelectors[0].gameObject.AddComponent<GoogleMultiplayerPlayerSelector>();
            google.Player1Avatar = scene.avatarPanel[0];
            google.Player2Avatar = scene.avatarPanel[1];
            google.DefaultAvatar = new Texture2D(2, 2) { name = "DefaultAvatar" };

            AutoSearchButton autoSearch = Build.Button<AutoSearchButton>("AutoSearch", t, scene.OnPlayPauseSearchGamesButtonPressed, "Autosearch");
            autoSearch.toggle = new[] { new UnityEngine.Sprite { name = "AutosearchPaused" }, new UnityEngine.Sprite { name = "AutosearchOn" } };
            autoSearch.buttonBkg = autoSearch.GetComponent<Image>();
            autoSearch.timerBkg = Build.Image("AutoSearchTimer", autoSearch.transform);
            autoSearch.timerText = Build.Text("AutoSearchTime", autoSearch.transform);
            scene.autoSearchButton = autoSearch;

            GameObject bar = Build.Obj("StatusBar", t, false);
            bar.AddComponent<RectTransform>();
            MultiplayerMessagePanel panel = bar.AddComponent<MultiplayerMessagePanel>();
            panel.isMenu = true;
            panel.message = Build.Text("Message", bar.transform);
            panel.waitingIndicator = Build.Text("WaitingIndicator", bar.transform);
            panel.backButton = Build.Button("StatusBack", bar.transform, panel.OnSearchingBackButtonPress, "Back");
            scene.statusBar = panel;
        }

        /// <summary>The game scene's multiplayer parts, used when the level is played in GameMode.Multiplayer.</summary>
        public static void Game(Scene scene, NoteEmitter emitter, GameGUI gui) {
            MultiplayerGameScene game = scene.gameObject.AddComponent<MultiplayerGameScene>();
            game.scene = scene;
            game.noteEmitter = emitter;
            game.gameGUI = gui;
            game.statusBar = gui.messagePanel;
            scene.multiplayerScene = game;
            emitter.multiplayerScene = game;
            gui.multiplayerScene = game;

            Transform t = gui.transform;
            PlayerDataDisplay display = Build.Add<PlayerDataDisplay>("Avatars", t);
            gui.avatars = new[] { Avatar("Player1", display.transform, true), Avatar("Player2", display.transform, false) };
            display.Player1AvatarPanel = gui.avatars[0];
            display.Player2AvatarPanel = gui.avatars[1];

            Build.Button("ChickenOut", gui.multiplayerPausePopup, gui.OnChickenOutButtonPressed, "Quit");
            Build.Button("MultiplayerResume", gui.multiplayerPausePopup, gui.OnPlayPauseButtonPressed, "Resume");
        }

        /// <summary>A player's avatar panel: picture, name, rank, skill and its change, the owner's or member's colours.</summary>
        static MultiplayerAvatarPanel Avatar(string name, Transform parent, bool local) {
            MultiplayerAvatarPanel avatar = Build.Add<MultiplayerAvatarPanel>(name + "Avatar", parent);
            avatar.gameObject.AddComponent<RectTransform>();
            avatar.isLocalPlayer = local;
            avatar.avatarParent = Build.Obj(name + "AvatarParent", avatar.transform);
            avatar.avatar = Build.Image(name + "AvatarImage", avatar.avatarParent.transform);
            avatar.avatarName = Build.Text(name + "Name", avatar.transform);
            avatar.avatarRank = Build.Text(name + "Rank", avatar.transform);
            avatar.avatarSkill = Build.Text(name + "Skill", avatar.transform);
            avatar.skillChangeText = Build.Text(name + "SkillChange", avatar.transform);
            avatar.background = Build.Image(name + "AvatarBackground", avatar.transform);
            avatar.gradient = Build.Image(name + "AvatarGradient", avatar.transform);
            return avatar;
        }

        /// <summary>A value's first declared name (the enums have aliases).</summary>
        static string Name<TEnum>(int value) {
            foreach (FieldInfo field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static)) {
                if (Convert.ToInt32(field.GetValue(null)) == value) return field.Name;
            }
            return value.ToString();
        }

        static UIButtonBase FigureButton(CharacterSelectScene scene, Enums.Figure figure) {
            UIButtonBase button = Build.Button<UIButtonBase>(figure.ToString(), scene.buttonsParent.transform, null, figure.ToString());
            button.characterSelect = scene;
            button.figure = figure;
            button.head = Build.Image(figure + "Head", button.transform);
            button.sfxClick = Enums.SFX.Click;
            return button;
        }

        /// <summary>A side's faces, one per figure (indexed by the figure), each captioned with its figure's name.</summary>
        static Image[] Faces(string name, Transform parent, CharacterSelectScene scene, int side) {
            RectTransform faces = Build.Obj(name + "s", parent).AddComponent<RectTransform>();
            scene.faceParentTransforms[side] = faces;
            return Build.Many(Figures, i => {
                Image face = Build.Image(name + (Enums.Figure)i, faces);
                Build.Text(name + (Enums.Figure)i + "Name", face.transform, ((Enums.Figure)i).ToString());
                return face;
            });
        }

        static StageSelect Stage(Transform parent) {
            StageSelect stage = Build.Add<StageSelect>("StageSelect", parent);
            stage.gameObject.AddComponent<RectTransform>();
            stage.stageImage = Build.Image("StageImage", stage.transform);
            stage.songName = Build.Text("SongName", stage.transform);
            stage.stages = Build.Many(Stages, i => new UnityEngine.Sprite { name = Name<Enums.FredericLevel>(i) });
            Build.Button("PrevStage", stage.transform, stage.OnPrevStage, "<");
            Build.Button("NextStage", stage.transform, stage.OnNextStage, ">");
            return stage;
        }

        static DifficultySelect Difficulty(Transform parent, CharacterSelectScene scene) {
            DifficultySelect difficulty = Build.Add<DifficultySelect>("DifficultySelect", parent);
            difficulty.gameObject.AddComponent<RectTransform>();
            difficulty.multiplayerScene = scene;
            difficulty.prev = Build.Button("PrevDifficulty", difficulty.transform, difficulty.OnPrevButtonPressed, "<");
            difficulty.difficulties = Build.Many(LevelData.DIFFICULTY_COUNT, i => Build.Text(Name<Enums.Difficulty>(i), difficulty.transform, Name<Enums.Difficulty>(i)).gameObject);
            difficulty.next = Build.Button("NextDifficulty", difficulty.transform, difficulty.OnNextButtonPressed, ">");
            return difficulty;
        }

        /// <summary>A player's slot: its ready button, text and timer, and its avatar panel.</summary>
        static MultiplayerPlayerSelector Selector(CharacterSelectScene scene, PlayerID id, Transform parent) {
            string name = id.ToString();
            MultiplayerPlayerSelector selector = Build.Add<MultiplayerPlayerSelector>(name, parent);
            selector.gameObject.AddComponent<RectTransform>();
            Transform t = selector.transform;
            selector.characterSelect = scene;
            selector.readyText = Build.Text(name + "ReadyText", Build.Obj(name + "ReadyPanel", t).transform);
            selector.readyButton = Build.Button(name + "Ready", t, id == PlayerID.Player ? (UnityEngine.Events.UnityAction)(() => selector.OnPlayerReadyButtonPressed((int)id)) : null, "Ready");
            selector.readyButtonSelectedImage = Build.Image(name + "ReadySelected", t);
            PlayerReadyButton timer = Build.Add<PlayerReadyButton>(name + "ReadyTimer", t);
            timer.timerImage = Build.Image(name + "TimerImage", timer.transform);
            timer.timerText = Build.Text(name + "TimerText", timer.transform);
            selector.readyButtonTimer = timer;

            MultiplayerAvatarPanel avatar = Avatar(name, t, id == PlayerID.Player);
            selector.avatarPanel = avatar;
            scene.avatarPanel[(int)id] = avatar;
            return selector;
        }
    }
}
