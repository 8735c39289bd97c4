// Part of the stand-in for the Unity player: build index 1, the main menu: MainMenu on a canvas root with its panels
// in MenuPanel order, each with the buttons and views that its code reads. The key mapping piano's keys are colliders
// in front of the menu camera, which traces touches with TraceCollider.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player {
    using Button = UnityEngine.UI.Button;

    static class MainMenuScene {
        const int MoviesPerPage = 2;

        public static void Build() {
            Camera cam = Player.Build.Camera("Main Camera", null, true, "MainCamera");
            PhysicsRaycaster raycaster = cam.gameObject.AddComponent<PhysicsRaycaster>();
            cam.gameObject.AddComponent<TraceCollider>();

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
            menu.panels[(int)MenuPanel.SinglePlayer] = SinglePlayerPanel(menu, parent);
            menu.panels[(int)MenuPanel.DifficultySelect] = DifficultyPanel(menu, parent);
            menu.panels[(int)MenuPanel.ChapterSelect] = ChapterSelectPanel(menu, parent);
            MainMenuInputOptionsPanel input = InputOptionsPanel(menu, parent);
            menu.panels[(int)MenuPanel.Options] = OptionsPanel(menu, parent, input.menuPiano);
            MainMenuBonusLockedPanel locked = BonusLockedPanel(menu, parent);
            menu.panels[(int)MenuPanel.BonusSelect] = BonusSelectPanel(menu, parent, locked);
            menu.panels[(int)MenuPanel.MovieSelect] = MovieSelectPanel(menu, parent);
            menu.panels[(int)MenuPanel.InputOptions] = input;
            menu.panels[(int)MenuPanel.Help] = HelpPanel(menu, parent);
            menu.panels[(int)MenuPanel.Credits] = CreditsPanel(menu, parent);
            menu.panels[(int)MenuPanel.Stats] = StatsPanel(menu, parent);
            menu.panels[(int)MenuPanel.BonusLockedPopup] = locked;
        }

        static T Panel<T>(string name, MainMenu menu, Transform parent, MenuPanel panel, MenuPanel goBack) where T : BaseMenuPanel {
            T p = Player.Build.Add<T>(name, parent);
            p.gameObject.AddComponent<RectTransform>();
            p.mainMenu = menu;
            p.panel = panel;
            p.goBackPanel = goBack;
            p.hasBackButton = panel != MenuPanel.Main;
            return p;
        }

        static T Popup<T>(string name, MainMenu menu, Transform parent, MenuPanel panel) where T : BaseMenuPanel {
            T p = Panel<T>(name, menu, parent, panel, MenuPanel.None);
            p.isPopup = true;
            return p;
        }

        static Button ButtonTo(string name, Transform parent, Action onClick, string label = null) {
            return Player.Build.Button(name, parent, () => onClick(), label);
        }

        /// <summary>A value's first declared name (the enums have aliases, such as FactoryBonus for JapanBonus).</summary>
        static string Name<TEnum>(int value) {
            foreach (FieldInfo field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static)) {
                if (Convert.ToInt32(field.GetValue(null)) == value) return field.Name;
            }
            return value.ToString();
        }

        static string LevelName(int level) { return Name<Enums.FredericLevel>(level); }

        static string DifficultyName(int difficulty) { return Name<Enums.Difficulty>(difficulty); }

        /// <summary>A lock or "not yet" mark over a button.</summary>
        static GameObject Locked(string name, Transform parent) {
            return Player.Build.Text(name, parent, "Locked").gameObject;
        }

        static BaseMenuPanel MainPanel(MainMenu menu, Transform parent) {
            MainMenuMainPanel p = Panel<MainMenuMainPanel>("MainPanel", menu, parent, MenuPanel.Main, MenuPanel.None);
            p.hasFrederic = true;
            p.hasSpeakers = true;
            Transform t = p.transform;
            p.buttons = new Selectable[] {
                Player.Build.Button("SinglePlayer", t, p.OnSinglePlayerButtonPressed, "Single player"),
                Player.Build.Button("ChapterSelect", t, p.OnChapterSelectButtonPressed, "Chapter select"),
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

        static BaseMenuPanel SinglePlayerPanel(MainMenu menu, Transform parent) {
            MainMenuSinglePlayerPanel p = Panel<MainMenuSinglePlayerPanel>("SinglePlayerPanel", menu, parent, MenuPanel.SinglePlayer, MenuPanel.Main);
            p.hasFrederic = true;
            Transform t = p.transform;
            Button continueButton = Player.Build.Button("Continue", t, p.OnContinueButtonPressed, "Continue");
            p.continueButton = continueButton.gameObject;
            p.buttons = new Selectable[] {
                continueButton,
                Player.Build.Button("NewGame", t, p.OnNewGameButtonPressed, "New game"),
                Player.Build.Button("Arena", t, p.OnArenaButtonPressed, "Arena"),
            };
            p.selected = p.buttons[0].gameObject;

            ContinueBox box = Player.Build.Add<ContinueBox>("ContinueBox", t);
            box.gameObject.AddComponent<RectTransform>();
            box.level = Player.Build.Image("ContinueLevel", box.transform);
            box.number1 = Player.Build.Image("ContinueNumber1", box.transform);
            box.number2 = Player.Build.Image("ContinueNumber2", box.transform);
            box.numbers = Player.Build.Many(10, i => new UnityEngine.Sprite { name = i.ToString() });
            box.levels = Player.Build.Many((int)Enums.FredericLevel.FredericsHead + 1, i => new UnityEngine.Sprite { name = LevelName(i) });
            box.difficulties = Player.Build.Many(LevelData.DIFFICULTY_COUNT, i => Player.Build.Text("Continue" + DifficultyName(i), box.transform, DifficultyName(i)).gameObject);
            p.continueBox = box;
            return p;
        }

        static BaseMenuPanel DifficultyPanel(MainMenu menu, Transform parent) {
            MainMenuDifficultySelectPanel p = Popup<MainMenuDifficultySelectPanel>("DifficultyPopup", menu, parent, MenuPanel.DifficultySelect);
            Transform t = p.transform;
            p.difficultyButtons = new DiffcultyButton[LevelData.DIFFICULTY_COUNT];
            p.bars = new GameObject[LevelData.DIFFICULTY_COUNT];
            for (int i = 0; i < LevelData.DIFFICULTY_COUNT; i++) {
                int difficulty = i;
                string name = DifficultyName(i);
                DiffcultyButton d = Player.Build.Add<DiffcultyButton>(name + "Difficulty", t);
                d.button = ButtonTo(name, d.transform, () => p.OnDifficultyButtonPressed(difficulty), name);
                p.bars[i] = Player.Build.Obj(name + "Bar", d.transform);
                d.score = Player.Build.Text(name + "Score", p.bars[i].transform);
                d.stars = Player.Build.Many(3, s => Player.Build.Text(name + "Star" + (s + 1), p.bars[i].transform, "*").gameObject);
                p.difficultyButtons[i] = d;
            }
            Button back = Player.Build.Button("DifficultyBack", t, p.OnBackButtonPressed, "Back");
            p.buttons = new Selectable[] { p.difficultyButtons[0].button, p.difficultyButtons[1].button, p.difficultyButtons[2].button, p.difficultyButtons[3].button, back };
            p.selected = p.buttons[0].gameObject;
            return p;
        }

        static ChapterButton Chapter(string name, Transform parent, Action onClick, bool bonus) {
            Button button = ButtonTo(name, parent, onClick);
            ChapterButton c = button.gameObject.AddComponent<ChapterButton>();
            c.button = button;
            c.bonus = bonus;
            c.score = Player.Build.Text(name + "Score", button.transform);
            c.unavailable = Locked(name + "Locked", button.transform);
            return c;
        }

        static BaseMenuPanel ChapterSelectPanel(MainMenu menu, Transform parent) {
            MainMenuChapterSelectPanel p = Panel<MainMenuChapterSelectPanel>("ChapterSelectPanel", menu, parent, MenuPanel.ChapterSelect, MenuPanel.Main);
            Transform t = p.transform;
            int chapters = (int)Enums.FredericLevel.FredericsHead + 1;
            p.chapterButtons = new ChapterButton[chapters + 1];
            for (int i = 0; i < chapters; i++) {
                int stage = i;
                p.chapterButtons[i] = Chapter(LevelName(i), t, () => p.OnStageButtonClicked(stage), false);
            }
            p.chapterButtons[chapters] = Chapter("BonusStages", t, () => p.OnStageButtonClicked((int)Enums.FredericLevel.FactoryBonus), false);
            Button movies = Player.Build.Button("Movies", t, p.OnMoviesButtonPressed, "Movies");
            p.buttons = new Selectable[chapters + 2];
            for (int i = 0; i <= chapters; i++) p.buttons[i] = p.chapterButtons[i].button;
            p.buttons[chapters + 1] = movies;
            p.selected = p.buttons[0].gameObject;
            return p;
        }

        static BaseMenuPanel OptionsPanel(MainMenu menu, Transform parent, MenuPiano piano) {
            MainMenuOptionsPanel p = Panel<MainMenuOptionsPanel>("OptionsPanel", menu, parent, MenuPanel.Options, MenuPanel.Main);
            Transform t = p.transform;
            Player.Build.Button("PreviousResolution", t, p.OnPreviousResolution, "<");
            p.resolutionText = Player.Build.Text("Resolution", t);
            Button nextResolution = Player.Build.Button("NextResolution", t, p.OnNextResolution, ">");
            p.fullscreenToggle = Player.Build.Toggle("FullScreen", t);
            p.fullscreenToggle.onValueChanged.AddListener(on => p.OnFullScreenToggle());
            Player.Build.Text("FullScreenLabel", p.fullscreenToggle.transform, "Full screen");
            p.volumeSlider = Player.Build.Slider("Volume", t);
            p.volumeSlider.onValueChanged.AddListener(v => p.OnVolumeChanged());
            Player.Build.Button("PreviousAA", t, p.OnPrevAA, "<");
            p.aaText = Player.Build.Text("AntiAliasing", t);
            Button nextAA = Player.Build.Button("NextAA", t, p.OnNextAA, ">");
            Player.Build.Button("PreviousVSync", t, p.OnPrevVSync, "<");
            p.vsyncText = Player.Build.Text("VSync", t);
            Button nextVSync = Player.Build.Button("NextVSync", t, p.OnNextVSync, ">");
            Player.Build.Button("Keys", t, p.OnInputButtonPressed, "Keys");
            Button apply = Player.Build.Button("Apply", t, p.OnApplyButtonPressed, "Apply");
            Player.Build.Button("OptionsBack", t, p.OnBackButtonPressed, "Back");
            p.buttons = new Selectable[] { nextResolution, p.fullscreenToggle, p.volumeSlider, nextAA, nextVSync, apply };
            p.selected = p.buttons[0].gameObject;
            p.menuPiano = piano;
            return p;
        }

        /// <summary>The key mapping piano: seven keys, each a collider to tap with its letter, press animation and blur.</summary>
        static MenuPiano Piano(Transform parent) {
            MenuPiano piano = Player.Build.Add<MenuPiano>("MenuPiano", parent);
            piano.transform.localPosition = new Vector3(0f, -2f, 10f);
            piano.statusUIText = Player.Build.Text("PianoStatus", piano.transform);
            piano.keys = new MenuPiano.Key[7];
            for (int i = 0; i < piano.keys.Length; i++) {
                BroadcastCollider key = Player.Build.Collider("PianoKey" + (i + 1), piano.transform, new Vector3(-3.6f + i * 1.2f, 0f, 0f), new Vector3(1f, 2f, 1f));
                piano.keys[i] = new MenuPiano.Key {
                    BroadcastCollider = key,
                    charText = Player.Build.SpriteText("Letter", key.transform),
                    animation = Player.Build.Animation(key.gameObject, Player.Build.Clip("Press", 0.1f)),
                    blurAnimator = key.gameObject.AddComponent<Animator>(),
                };
            }
            return piano;
        }

        static MainMenuInputOptionsPanel InputOptionsPanel(MainMenu menu, Transform parent) {
            MainMenuInputOptionsPanel p = Panel<MainMenuInputOptionsPanel>("InputOptionsPanel", menu, parent, MenuPanel.InputOptions, MenuPanel.Options);
            p.menuPiano = Piano(p.transform);
            p.buttons = new Selectable[0];
            return p;
        }

        static MainMenuBonusLockedPanel BonusLockedPanel(MainMenu menu, Transform parent) {
            MainMenuBonusLockedPanel p = Popup<MainMenuBonusLockedPanel>("BonusLockedPopup", menu, parent, MenuPanel.BonusLockedPopup);
            Transform t = p.transform;
            p.difficulties = Player.Build.Many(LevelData.DIFFICULTY_COUNT, i => Player.Build.Text("Needs" + DifficultyName(i), t, DifficultyName(i)).gameObject);
            p.buttons = new Selectable[] { Player.Build.Button("LockedOk", t, p.OnGoBack, "OK") };
            p.selected = p.buttons[0].gameObject;
            return p;
        }

        static BaseMenuPanel BonusSelectPanel(MainMenu menu, Transform parent, MainMenuBonusLockedPanel locked) {
            MainMenuBonusSelectPanel p = Panel<MainMenuBonusSelectPanel>("BonusSelectPanel", menu, parent, MenuPanel.BonusSelect, MenuPanel.SinglePlayer);
            Transform t = p.transform;
            int first = (int)Enums.FredericLevel.FactoryBonus;
            p.chapterButtons = Player.Build.Many((int)Enums.FredericLevel.ParisHistoryQuatetixSpecial - first + 1, i => {
                int stage = first + i;
                return Chapter(LevelName(stage), t, () => p.OnStageButtonClicked(stage), true);
            });
            p.bonusLockedPanel = locked;
            p.buttons = Player.Build.Many<Selectable>(p.chapterButtons.Length, i => p.chapterButtons[i].button);
            p.selected = p.buttons[0].gameObject;
            return p;
        }

        static BaseMenuPanel MovieSelectPanel(MainMenu menu, Transform parent) {
            MainMenuMovieSelect p = Panel<MainMenuMovieSelect>("MovieSelectPanel", menu, parent, MenuPanel.MovieSelect, MenuPanel.ChapterSelect);
            Transform t = p.transform;
            int levels = (int)Enums.FredericLevel.FredericsHead + 1;
            p.movieScreens = Player.Build.Many((levels + MoviesPerPage - 1) / MoviesPerPage, i => Player.Build.Obj("MoviePage" + (i + 1), t));
            p.movieLevels = Player.Build.Many(levels, i => {
                Enums.FredericLevel level = (Enums.FredericLevel)i;
                MovieLevel m = Player.Build.Add<MovieLevel>(LevelName(i) + "Movies", p.movieScreens[i / MoviesPerPage].transform);
                m.level = level;
                m.mainMenu = menu;
                int movies = Player.Build.Count<Enums.LevelMovie>();
                m.buttons = new Selectable[movies];
                m.images = new Image[movies];
                m.unavailable = new GameObject[movies];
                for (int k = 0; k < movies; k++) {
                    Button button = null;
                    button = ButtonTo(LevelName(i) + (Enums.LevelMovie)k, m.transform, () => p.OnMovieButtonPressed(button));
                    m.buttons[k] = button;
                    m.images[k] = button.GetComponent<Image>();
                    m.unavailable[k] = Locked("unavailable", button.transform);
                }
                return m;
            });
            Button next = Player.Build.Button("MovieNext", t, p.OnNextButtonPressed, ">");
            Button previous = Player.Build.Button("MoviePrevious", t, p.OnPreviousButtonPressed, "<");
            p.nextButton = next.gameObject;
            p.prevButton = previous.gameObject;
            p.buttons = new Selectable[] { next, previous };
            return p;
        }

        static BaseMenuPanel HelpPanel(MainMenu menu, Transform parent) {
            MainMenuHelpPanel p = Panel<MainMenuHelpPanel>("HelpPanel", menu, parent, MenuPanel.Help, MenuPanel.Main);
            Transform t = p.transform;
            p.helpBoards = Player.Build.Many(3, i => Player.Build.Obj("HelpPage" + (i + 1), t));
            p.multiplayerInfo = Player.Build.Text("MultiplayerInfo", p.helpBoards[0].transform).gameObject;
            GameObject[] multiPopups;
            p.multiMessages = HelpItems("MultiplayerItem", p.helpBoards[0].transform, 2, p.OnMultiItemClicked, p.OnMultiCloseMessageButtonClicked, out multiPopups);
            p.multiMessagesPopups = multiPopups;
            GameObject[] first, second;
            GameObject[] firstItems = HelpItems("HelpItem", p.helpBoards[1].transform, 3, p.OnItemClicked, p.OnCloseMessageButtonClicked, out first);
            GameObject[] secondItems = HelpItems("HelpItem", p.helpBoards[2].transform, 3, p.OnItemClicked, p.OnCloseMessageButtonClicked, out second, 3);
            p.messages = new GameObject[firstItems.Length + secondItems.Length];
            firstItems.CopyTo(p.messages, 0);
            secondItems.CopyTo(p.messages, firstItems.Length);
            p.messagesPopups = new GameObject[first.Length + second.Length];
            first.CopyTo(p.messagesPopups, 0);
            second.CopyTo(p.messagesPopups, first.Length);
            Button next = Player.Build.Button("HelpNext", t, p.OnNextButtonPressed, ">");
            Button previous = Player.Build.Button("HelpPrevious", t, p.OnPreviousButtonPressed, "<");
            p.nextButton = next.gameObject;
            p.prevButton = previous.gameObject;
            p.buttons = new Selectable[] { next, previous };
            return p;
        }

        /// <summary>Items of a help page, each opening its popup with a close button.</summary>
        static GameObject[] HelpItems(string prefix, Transform board, int count, Action<GameObject> onItem, Action<GameObject> onClose, out GameObject[] popups, int firstNumber = 0) {
            GameObject[] items = new GameObject[count];
            popups = new GameObject[count];
            for (int i = 0; i < count; i++) {
                string name = prefix + (firstNumber + i + 1);
                GameObject item = Player.Build.Button(name, board).gameObject;
                GameObject popup = Player.Build.Obj(name + "Popup", board);
                Player.Build.Button("Close" + name, popup.transform, () => onClose(popup), "X");
                item.GetComponent<Button>().onClick.AddListener(() => onItem(item));
                items[i] = item;
                popups[i] = popup;
            }
            return items;
        }

        static BaseMenuPanel CreditsPanel(MainMenu menu, Transform parent) {
            MainMenuCreditsPanel p = Panel<MainMenuCreditsPanel>("CreditsPanel", menu, parent, MenuPanel.Credits, MenuPanel.Main);
            p.creditsAnimation = Player.Build.Animation("CreditsRoll", p.transform, Player.Build.Clip("Credits", 40f));
            p.version = Player.Build.SpriteText("Version", p.transform);
            p.buttons = new Selectable[0];
            return p;
        }

        static BaseMenuPanel StatsPanel(MainMenu menu, Transform parent) {
            MainMenuStatsPanel p = Panel<MainMenuStatsPanel>("StatsPanel", menu, parent, MenuPanel.Stats, MenuPanel.Main);
            Transform t = p.transform;
            // MainMenuStatsPanel.DisplayStats: 0 highest combo, 1 notes caught, 2 multiplayer wins, 3 time played
            p.local = new Text[] {
                Player.Build.Text("HighestCombo", t),
                Player.Build.Text("NotesCaught", t),
                Player.Build.Text("MultiplayerWins", t),
                Player.Build.Text("TimePlayed", t),
            };
            p.buttons = new Selectable[] { Player.Build.Button("StatsBack", t, p.OnBackButtonPressed, "Back") };
            p.selected = p.buttons[0].gameObject;
            return p;
        }
    }
}
