// Part of the stand-in for the Unity player: build index 65, the Wii U edition's menu (GameMainMenu): its boards in
// MenuBorads order in front of the GamePad camera (which traces touches with TraceCollider), every button array sized
// by the enum that indexes it and named after it, the popups, covers, stars and score texts that the code sets.
using System;
using System.Reflection;
using UnityEngine;

namespace Player {
    static class WiiUMenuScene {
        // rows of colliders (local y); each collider that can be active at the same time has its own point
        const float BoardRow = 3.5f, ItemRow = 2f, PopupRow = 0f, LowRow = -4f;
        const int MoviesPerPage = 4;

        public static void Build() {
            Camera pad = Player.Build.Camera("PadCamera", null, true, "MainCamera");
            pad.gameObject.AddComponent<TraceCollider>();
            Camera tv = Player.Build.Camera("TVCamera", null, true);

            GameObject root = Player.Build.Obj("GameMainMenu");
            root.transform.localPosition = new Vector3(0f, 0f, 10f);
            GameMainMenu menu = root.AddComponent<GameMainMenu>();
            menu.padCamera = pad;
            menu.tvCamera = tv;
            menu.audioSource = root.AddComponent<AudioSource>();
            menu.audioSource.playOnAwake = false;
            menu.inClip = Player.Build.Sound("MenuIn", 0.3f);
            menu.outClip = Player.Build.Sound("MenuOut", 0.3f);

            menu.menuBackgrounds = Player.Build.Many(Names("MenuBackgrounds").Length, i => Player.Build.Obj("Bkg" + i, root.transform));
            string[] boards = Names("MenuBorads");
            menu.menuBoards = Player.Build.Many(boards.Length, i => Player.Build.Obj(boards[i] + "Board", root.transform));
            Func<string, Transform> board = n => menu.menuBoards[Array.IndexOf(boards, n)].transform;

            string[] mainNames = Names("MainBoardButtons");
            menu.mainButtons = Row(board("Main"), BoardRow, mainNames.Length, i => mainNames[i] == "DisplaySelect" ? "InputOptions" : mainNames[i]);
            menu.competitionButtons = Row(board("Competition"), BoardRow, Names("CompetitionBoardButtons"));
            menu.creditsButtons = Row(board("Credits"), BoardRow, Names("CreditsBoardButtons"));
            menu.creditsAnimation = Player.Build.Animation("CreditsRoll", board("Credits"), Player.Build.Clip("Credits", 40f));
            menu.displayButtons = Row(board("DisplaySelect"), BoardRow, Names("DisplayButtons"));
            menu.newGameDifficultyButtons = Row(board("NewGameDifficulty"), BoardRow, Names("NewGameDifficultyBoardButtons"));

            Play(menu, board("Play"));
            ChapterSelect(menu, board("ChapterSelect"));
            Help(menu, board("Help"));
            Movies(menu, board("MovieSelect"));
            Arena(menu, board("ArenaChapterSelect"));
            TwoPlayers(menu, root.transform, board);
            InputOptions(menu, board("InputOptions"));
        }

        /// <summary>The names of one of GameMainMenu's own enums (they are private to it).</summary>
        static string[] Names(string enumName) {
            return Enum.GetNames(typeof(GameMainMenu).GetNestedType(enumName, BindingFlags.Public | BindingFlags.NonPublic));
        }

        static BroadcastCollider[] Row(Transform parent, float y, string[] names, string prefix = "") {
            return Row(parent, y, names.Length, i => prefix + names[i]);
        }

        static BroadcastCollider[] Row(Transform parent, float y, int count, Func<int, string> name) {
            return Player.Build.Colliders(string.Empty, parent, count, y, name);
        }

        static BroadcastCollider At(string name, Transform parent, int column, float y) {
            return Player.Build.Collider(name, parent, new Vector3(-7f + column * 1.2f, y, 0f), new Vector3(1f, 0.5f, 1f));
        }

        static GameObject[] Marks(string name, Transform parent, int count) {
            return Player.Build.Many(count, i => Player.Build.Sprite(name + i, parent).gameObject);
        }

        static GameMainMenu.ChapterButton[] Chapters(Transform parent, string[] names, float y) {
            BroadcastCollider[] colliders = Row(parent, y, names);
            return Player.Build.Many(colliders.Length, i => new GameMainMenu.ChapterButton {
                brodcastCollider = colliders[i],
                cover = Player.Build.Sprite("Cover", colliders[i].transform).gameObject,
                text = Player.Build.SpriteText("Score", colliders[i].transform),
            });
        }

        /// <summary>A difficulty popup: a button per ChapterDifficultyPopupButtons, each with its stars and score.</summary>
        static GameMainMenu.ChapterPopupButton[] DifficultyPopup(GameObject popup) {
            BroadcastCollider[] colliders = Row(popup.transform, PopupRow, Names("ChapterDifficultyPopupButtons"), "Popup");
            return Player.Build.Many(colliders.Length, i => new GameMainMenu.ChapterPopupButton {
                brodcastCollider = colliders[i],
                stars = Marks("Star", colliders[i].transform, 3),
                text = Player.Build.SpriteText("Score", colliders[i].transform),
            });
        }

        static void Play(GameMainMenu menu, Transform board) {
            menu.playButtons = Row(board, BoardRow, Names("PlayBoradButtons"));
            menu.continueParent = Player.Build.Obj("ContinueInfo", board);
            menu.continueButtons = new[] { At("ContinueGame", menu.continueParent.transform, 0, ItemRow) };
            menu.continueDifficulty = Player.Build.Many((int)Enums.Difficulty.Chopin + 1, i => Player.Build.Obj(((Enums.Difficulty)i).ToString(), menu.continueParent.transform));
            menu.continueLevels = Player.Build.Many((int)Enums.FredericLevel.Warsaw2 + 1, i => Player.Build.Obj(((Enums.FredericLevel)i).ToString(), menu.continueParent.transform));
        }

        static void ChapterSelect(GameMainMenu menu, Transform board) {
            menu.chapterSelectButtons = Row(board, BoardRow, Names("ChapterSelectBoardButtons"));
            menu.chapterButtons = Chapters(board, Names("ChapterButtons"), ItemRow);
            menu.chapterDifficultyPopup = Player.Build.Obj("DifficultyPopup", board);
            menu.chapterDifficultyPopupButtons = DifficultyPopup(menu.chapterDifficultyPopup);
        }

        static void Help(GameMainMenu menu, Transform board) {
            menu.helpButtons = Row(board, BoardRow, Names("HelpBoardButtons"));
            menu.singleHelpBoards = Player.Build.Many(Names("SingleHelpBoards").Length, i => Player.Build.Obj("HelpPage" + i, board));
            Transform page0 = menu.singleHelpBoards[0].transform;
            string[] topics = Names("SingleHelp0Buttons");
            menu.singleHelp0Buttons = Row(page0, ItemRow, topics);
            menu.singleHelp0PopupButtons = Player.Build.Many(topics.Length, i => At(topics[i] + "Close", Player.Build.Obj(topics[i] + "Popup", page0).transform, i, PopupRow));
        }

        static void Movies(GameMainMenu menu, Transform board) {
            menu.movieSelectButtons = Row(board, BoardRow, Names("MovieSelectBoardButtons"));
            int levels = (int)Enums.FredericLevel.Warsaw2 + 1;
            menu.movieSelectBoards = Player.Build.Many((levels + MoviesPerPage - 1) / MoviesPerPage, i => Player.Build.Obj("MoviePage" + i, board));
            string[] movies = Enum.GetNames(typeof(Enums.LevelMovie));
            menu.movieSelection = Player.Build.Many(levels, level => new GameMainMenu.MovieSelection {
                movieButtons = Player.Build.Many(movies.Length, movie => {
                    string name = (Enums.FredericLevel)level + movies[movie];
                    BroadcastCollider collider = At(name, menu.movieSelectBoards[level / MoviesPerPage].transform, movie, ItemRow - 1.2f * (level % MoviesPerPage));
                    Player.Build.Quad(collider.gameObject);
                    return new GameMainMenu.MovieButton { brodcastCollider = collider, questionMark = Player.Build.Quad(Player.Build.Obj("QuestionMark", collider.transform)) };
                }),
            });
        }

        static void Arena(GameMainMenu menu, Transform board) {
            menu.arenaButtons = Chapters(board, Player.Build.Many(3, i => ((Enums.LevelIndex)(58 + 2 * i)).ToString()), ItemRow);
            menu.arenaChapterSelectBack = At("ArenaBack", board, 0, BoardRow).gameObject;
            menu.arenaChapterSelectUnlock = At("ArenaUnlock", board, 1, BoardRow).gameObject;

            menu.arenaPadlockPopup = Player.Build.Obj("PadlockPopup", board);
            menu.padlockDifficulty = Player.Build.Many(3, i => Player.Build.Sprite("Padlock" + (Enums.Difficulty)(i + 1), menu.arenaPadlockPopup.transform).gameObject);
            menu.arenaPadlockPopupButtons = Row(menu.arenaPadlockPopup.transform, PopupRow, Names("ArenaPadlockPopupButtons"), "Padlock");

            menu.arenaUnlockPopup = Player.Build.Obj("UnlockPopup", board);
            menu.arenaUnlockPopupButtons = Row(menu.arenaUnlockPopup.transform, PopupRow, Names("ArenaUnlockPopupButtons"), "UnlockPopup");

            menu.arenaDifficultyPopup = Player.Build.Obj("DifficultyPopup", board);
            menu.arenaDifficultyPopupButtons = DifficultyPopup(menu.arenaDifficultyPopup);
        }

        /// <summary>The BT/WiFi boards. The server board's object is the connection request (its code hides it while
        /// waiting), so the server's Back stands beside the notification, which all these boards share.</summary>
        static void TwoPlayers(GameMainMenu menu, Transform root, Func<string, Transform> board) {
            menu.btwifiNotification = Player.Build.SpriteText("BTWiFiNotification", root);
            menu.btwifiNotification.gameObject.SetActive(false);
            menu.btwifiTwoPlayersButtons = Row(board("BTWiFiTwoPlayers"), BoardRow, Names("BTWiFiTwoPlayersBoardButtons"));

            Transform server = board("BTWiFiServer");
            string[] serverNames = Names("BTWiFiServerBoardButtons");
            menu.btwifiServerButtons = new[] { At(serverNames[0], server, 0, PopupRow), At(serverNames[1], server, 1, PopupRow), At("ServerBack", menu.btwifiNotification.transform, 0, LowRow) };
            menu.connectionRequestedTitle = Player.Build.SpriteText("RequestTitle", server);
            menu.connectionRequested = Player.Build.SpriteText("RequestFrom", server);

            Transform client = board("BTWiFiClient");
            menu.btwifiClientButtons = Row(client, BoardRow, Names("BTWiFiClientBoardButtons"));
            BroadcastCollider[] servers = Row(client, ItemRow, Names("AvailableServerButtons"));
            menu.availableServerButtons = Player.Build.Many(servers.Length, i => new GameMainMenu.ServerButton {
                brodcastCollider = servers[i],
                meshRenderer = Player.Build.Quad(servers[i].gameObject),
                text = Player.Build.SpriteText("Name", servers[i].transform),
            });

            Transform chapters = board("BTWiFiChapterSelect");
            menu.btwifiChapterSelectButtons = Row(chapters, BoardRow, Names("BTWiFiChapterSelectBoardButtons"));
            menu.btwifichapterButtons = Chapters(chapters, Names("ChapterButtons"), ItemRow);
            menu.btwifiChapterDifficultyPopup = Player.Build.Obj("DifficultyPopup", chapters);
            menu.btwifiChapterDifficultyPopupButtons = DifficultyPopup(menu.btwifiChapterDifficultyPopup);
        }

        /// <summary>The input options: Back and the piano whose keys take the keyboard mapping.</summary>
        static void InputOptions(GameMainMenu menu, Transform board) {
            menu.InputOptionsButtons = Row(board, BoardRow, Names("InputOptionsBoardButtons"));
            MenuPiano piano = Player.Build.Add<MenuPiano>("MenuPiano", board);
            piano.statusText = Player.Build.SpriteText("PianoStatus", piano.transform);
            BroadcastCollider[] keys = Row(piano.transform, ItemRow, 7, i => "Key" + i);
            piano.keys = Player.Build.Many(keys.Length, i => new MenuPiano.Key {
                BroadcastCollider = keys[i],
                charText = Player.Build.SpriteText("Char", keys[i].transform),
                animation = Player.Build.Animation(keys[i].gameObject, Player.Build.Clip("Press", 0.1f)),
                blurAnimator = keys[i].gameObject.AddComponent<Animator>(),
            });
            menu.menuPiano = piano;
        }
    }
}
