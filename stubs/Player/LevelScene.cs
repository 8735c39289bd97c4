// Part of the stand-in for the Unity player: a level's game scene (3 + 5 * level + 2, or a bonus stage's) and the
// Resources that a level loads (figures, their attacks and hits; the charts are text files under Resources/Charts).
//
// Timing, for writing `press KEY` scripts from a chart (Resources/Charts/{Level}Normal.txt for Easy and Normal,
// {Level}Hard.txt for Hard and Chopin; paths 0..6 are the keys mapped in Saver.KeyboardControls, A W S E D R F):
// - the music starts 2 s after the level scene is loaded (NoteEmitter's Invoke("StartGame", 2f));
// - NoteEmitter releases a note in the first frame in which the music's time + NoteDelay (0.15 s) has reached the
//   note's chart time t;
// - the note's path clip ("0".."6") then takes it through its key's zones (PathEvents below): Good from 0.91 s of
//   the clip, Excellent from 1.01 s, Perfect from 1.06 s to 1.16 s, Excellent to 1.21 s, Good to 1.31 s; then it
//   leaves the key (missed if not caught) and is dropped at 2 s.
// So a key pressed 3 + t seconds after the scene loads is in the middle of the note's perfect zone (the key goes
// down in that frame; Perfect holds for 3 frames before and 2 after, Excellent 3 more either side, Good 6 more).
// With `--scene 5`, the scene loads before the first command: `wait 3.9833` then `press A` (the key goes down in
// frame 240, 4 s) catches a note of time 1.0 on path 0.
// A long note is held (`down`, `up`) from that moment for its length; a slide note is held on its path while the
// keys next to it in its direction go down one after another (`down`), each within 0.25 s; the golden note that a
// streak of ten Excellent or Perfect catches releases is caught with `tap GoldenNote` from 0.5 s after it appears
// until 3 s; a special's sign is won with `press Space` within 3 s (Easy, Normal), 2 s (Hard) or 1 s (Chopin).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player {
    using Button = UnityEngine.UI.Button;

    static class LevelScene {
        const float PathLength = 2f;
        const float SongTail = 1f;

        // The note's zone methods (Note.cs) at their clip times.
        static readonly KeyValuePair<float, string>[] PathEvents = {
            new KeyValuePair<float, string>(0.91f, "EnterKey_PreGood"),
            new KeyValuePair<float, string>(1.01f, "PreExcellent"),
            new KeyValuePair<float, string>(1.06f, "Perfect"),
            new KeyValuePair<float, string>(1.16f, "PostExcellent"),
            new KeyValuePair<float, string>(1.21f, "PostGood"),
            new KeyValuePair<float, string>(1.31f, "ExitKey"),
            new KeyValuePair<float, string>(PathLength, "Drop"),
        };

        // The opponent of each level (Enums.FredericLevel order); the player is Chopin.
        static readonly Enums.Figure[] Opponents = {
            Enums.Figure.Jarry, Enums.Figure.Bob, Enums.Figure.Cowboy, Enums.Figure.NeN, Enums.Figure.MasterMindX1,
            Enums.Figure.Vasily, Enums.Figure.Khapar, Enums.Figure.Sultan, Enums.Figure.TheGooseberries,
            Enums.Figure.MasterMind, Enums.Figure.Frederic, Enums.Figure.MasterMindX0, Enums.Figure.Mariaczi,
            Enums.Figure.WitchDoctor,
        };

        /// <summary>A level's game scene: the notes and piano, the score, the stats, the figures' scene and the GUI.</summary>
        public static void Game(Enums.FredericLevel level) {
            CommandDataContainer normal = Chart(level, "Normal");
            CommandDataContainer hard = Chart(level, "Hard");
            float songLength = Mathf.Max(End(normal), End(hard)) + SongTail;

            Camera main = Build.Camera("Main Camera", null, true, "MainCamera");
            main.gameObject.AddComponent<TraceCollider>();
            AudioSource music = main.gameObject.AddComponent<AudioSource>();
            music.playOnAwake = false;
            music.clip = Build.Sound(level + "Music", songLength);
            SoundEffects sounds = main.gameObject.AddComponent<SoundEffects>();
            sounds.mainCameraAnimation = Build.Animation(main.gameObject, Build.Many(7, i => Build.Clip("FakeSound" + i, 0.1f)));

            Scene scene = SceneObject(level);
            NoteEmitter emitter = Emitter(level, scene, normal, hard, music, main.transform);
            PianoKeys(main.transform);
            ScoreEmitter score = Build.Add<ScoreEmitter>("ScoreEmitter", main.transform);
            score.singleScores = Build.Many(12, i => SingleScore(i, score.transform));
            Stats();
            GameGUI gui = Gui();
            emitter.gameGUI = gui;
            MultiplayerScenes.Game(scene, emitter, gui);

            FredericSaveGame save = main.gameObject.AddComponent<FredericSaveGame>();
            save.saveGameComponents = new MonoBehaviour[] { emitter };

            SceneCameraConfig cameras = Build.Add<SceneCameraConfig>("Cameras", scene.transform);
            cameras.Camera2D = main;
            cameras.Camera3D = scene.sceneCamera;
            cameras.CameraSpecials = Build.Camera("SpecialsCamera", scene.specialsParent);
            cameras.GUICamera = gui.uiCamera;
            cameras.audioSources = new AudioSource[] { music };
        }

        static CommandDataContainer Chart(Enums.FredericLevel level, string difficulty) {
            CommandDataContainer container = ScriptableObject.CreateInstance<CommandDataContainer>();
            container.name = level + difficulty;
            // the levels without a chart of their own play France's
            container.chart = Resources.Load<TextAsset>("Charts/" + level + difficulty) ?? Resources.Load<TextAsset>("Charts/France" + difficulty);
            return container;
        }

        static float End(CommandDataContainer container) {
            CommandData[] data = container.data;
            return data.Length == 0 ? 0f : data[data.Length - 1].time + PathLength;
        }

        static int Notes(CommandDataContainer container) {
            int count = 0;
            foreach (CommandData d in container.data) if (d.IsNoteCommand) count++;
            return count;
        }

        // ------------------------------------------------------------------ the figures' scene

        static Scene SceneObject(Enums.FredericLevel level) {
            Scene scene = Build.Add<Scene>("Scene");
            GameObject set = Build.Obj("Scene", scene.transform);
            scene.sceneTransfigure = set.transform;
            scene.sceneCamera = Build.Camera("SceneCamera", scene.transform);
            scene.sceneCamera.orthographicSize = 10f;
            scene.sceneCameraTransfigure = scene.sceneCamera.transform;
            scene.sceneCameraSize = new Scene.FloatMinMax { minValue = 5f, maxValue = 10f };
            scene.sceneCameraPositionMinSize = new Scene.Vector2MinMax { minValue = new Vector2(-10f, -2f), maxValue = new Vector2(10f, 2f) };
            scene.sceneCameraPositionMaxSize = new Scene.Vector2MinMax { minValue = new Vector2(-20f, -5f), maxValue = new Vector2(20f, 5f) };
            scene.sceneAspect = SceneAspect.Aspect16x9;
            scene.NPCAnimationArray = new Animation[0];
            scene.defaultPlayerCharacter = Enums.Figure.Chopin;
            scene.defaultVsCharacter = Opponents[(int)level];
            Transform left = Build.Obj("Player1Slots", set.transform).transform;
            Transform right = Build.Obj("Player2Slots", set.transform).transform;
            scene.player1Slots = Build.Many(Build.Count<Enums.Figure>() - 1, i => Build.Obj(((Enums.Figure)i).ToString(), left).transform);
            scene.player2Slots = Build.Many(Build.Count<Enums.Figure>() - 1, i => Build.Obj(((Enums.Figure)i).ToString(), right).transform);
            scene.specialsParent = Build.Obj("Specials", scene.transform).transform;
            return scene;
        }

        // ------------------------------------------------------------------ notes

        static NoteEmitter Emitter(Enums.FredericLevel level, Scene scene, CommandDataContainer normal, CommandDataContainer hard, AudioSource music, Transform camera) {
            NoteEmitter emitter = Build.Add<NoteEmitter>("NoteEmitter");
            float length = music.clip.length;
            Build.Animation(emitter.gameObject, Build.Clip("NormalMusicEvents", length), Build.Clip("HardMusicEvents", length));
            emitter.normalContainer = normal;
            emitter.hardContainer = hard;
            emitter.musicAudioSource = music;
            emitter.stage = (Enums.LevelIndex)(Saver.level2buildIndex((int)level) + (level < Enums.FredericLevel.JapanBonus ? 2 : 1));
            emitter.sceneName = level.ToString();
            emitter.versusName = Opponents[(int)level].ToString();
            emitter.sceneAnimation = Build.Animation("SceneAnimation", scene.sceneTransfigure, Build.Clip(level + "Scene", length));

            // the song's figures as the inspector holds them, per difficulty: its notes, and the score of a perfect run
            // of the charts in Resources/Charts (the bot's, Saver.enableBot), which the stars are measured against
            int normalNotes = Notes(normal), hardNotes = Notes(hard);
            emitter.noteAmount = new int[] { normalNotes, normalNotes, hardNotes, hardNotes };
            emitter.maxScoreValue = new int[] { 19263, 19263, 23874, 23874 };

            GameObject specials = Build.Obj("SpecialBackgrounds", camera);
            emitter.specialBackgroungs = Build.Many(2, i => {
                Animation a = Build.Animation("SpecialBackground" + i, specials.transform, Build.Clip("SpecialBackground", 3f));
                return new Special { gameObject = a.gameObject, animation = a };
            });
            emitter.specialCovers = new GameObject[] { Build.Obj("SpecialCover", camera) };

            Transform paths = Build.Obj("NotePaths", camera).transform;
            emitter.notePaths = Build.Many(7, i => {
                NotePath path = Build.Add<NotePath>("NotePath" + i, paths);
                path.lineRenderer = path.GetComponent<LineRenderer>();
                path.animationComponent = Build.Animation(path.gameObject, Build.Clip("Shake", 0.5f));
                return path;
            });

            // the note pools hang where the notes start; a path clip carries a note from there over its key
            Transform notes = Build.Obj("Notes", camera).transform;
            notes.localPosition = new Vector3(0f, 2f, 5f);
            emitter.normalWhiteNotes = Build.Many(8, i => NoteObject<NormalNote>("NormalWhiteNote" + i, notes));
            emitter.normalBlackNotes = Build.Many(8, i => NoteObject<NormalNote>("NormalBlackNote" + i, notes));
            emitter.longWhiteNotes = Build.Many(3, i => LongNoteObject("LongWhiteNote" + i, notes));
            emitter.longBlackNotes = Build.Many(3, i => LongNoteObject("LongBlackNote" + i, notes));
            emitter.slideWhiteNote = Build.Many(3, i => SlideNoteObject("SlideWhiteNote" + i, notes));
            emitter.slideBlackNote = Build.Many(3, i => SlideNoteObject("SlideBlackNote" + i, notes));
            emitter.bonusNotes = Build.Many(3, i => BonusNoteObject("BonusNote" + i, notes));
            return emitter;
        }

        static AnimationClip[] PathClips() {
            AnimationEvent[] events = new AnimationEvent[PathEvents.Length];
            for (int i = 0; i < events.Length; i++) events[i] = Build.Event(PathEvents[i].Key, PathEvents[i].Value);
            return Build.Many(7, i => Build.Clip(i.ToString(), PathLength, events));
        }

        /// <summary>A note: the root moves along its path clips (and gets their events), its child turns and shrinks.</summary>
        static T NoteObject<T>(string name, Transform parent, params AnimationClip[] rootClips) where T : Note {
            T note = Build.Add<T>(name, parent);
            note.parentTransform = note.transform;
            note.parentAnimation = Build.Animation(note.gameObject, rootClips.Length > 0 ? rootClips : PathClips());
            AnimationClip slow = Build.Clip("SlowRotation", 1f);
            slow.wrapMode = WrapMode.Loop;
            AnimationClip fast = Build.Clip("FastRotation", 0.5f);
            fast.wrapMode = WrapMode.Loop;
            note.noteAnimation = Build.Animation("Note", note.transform, slow, fast, Build.Clip("ScaleDown", 0.3f));
            note.noteTransform = note.noteAnimation.transform;
            note.lanceFlareComponent = note.noteAnimation.gameObject.AddComponent<LensFlare>();
            note.noteAnimation.gameObject.AddComponent<MeshRenderer>();
            return note;
        }

        static LongNote LongNoteObject(string name, Transform parent) {
            LongNote note = NoteObject<LongNote>(name, parent);
            note.trail = note.gameObject.AddComponent<TrailRenderer>();
            return note;
        }

        static SlideNote SlideNoteObject(string name, Transform parent) {
            SlideNote note = NoteObject<SlideNote>(name, parent);
            AnimationClip left = Build.Clip("ArrowLeft", 0.5f);
            left.wrapMode = WrapMode.Loop;
            AnimationClip right = Build.Clip("ArrowRight", 0.5f);
            right.wrapMode = WrapMode.Loop;
            note.arrowAnimation = Build.Animation("Arrow", note.transform, left, right);
            note.arrowTransform = note.arrowAnimation.transform;
            return note;
        }

        /// <summary>A golden note: its "BonusMove" clip makes it catchable (a tap on it) and drops it at its end.</summary>
        static BonusNote BonusNoteObject(string name, Transform parent) {
            BonusNote note = NoteObject<BonusNote>(name, parent,
                Build.Clip("BonusMove", 3f, Build.Event(0.5f, "ConnectDelegate"), Build.Event(3f, "Drop")));
            note.noteBrodcastCollider = Build.Collider("GoldenNote", note.noteTransform, Vector3.zero, new Vector3(1f, 1f, 1f));
            note.boxCollider = note.noteBrodcastCollider.GetComponent<BoxCollider>();
            note.boxCollider.enabled = false;
            note.emitter = note.gameObject.AddComponent<ParticleEmitter>();
            note.textParent = Build.Obj("Letter", note.noteTransform, false);
            note.letter = Build.SpriteText("LetterText", note.textParent.transform);
            return note;
        }

        static Piano PianoKeys(Transform camera) {
            Piano piano = Build.Add<Piano>("Piano", camera);
            piano.transform.localPosition = new Vector3(0f, -4f, 5f);
            piano.keys = Build.Many(7, i => new Piano.PianoKey {
                brodcastCollider = Build.Collider("Key" + i, piano.transform, new Vector3(-3.6f + i * 1.2f, 0f, 0f), new Vector3(1f, 1f, 1f))
            });
            return piano;
        }

        static SingleScore SingleScore(int i, Transform parent) {
            SingleScore single = Build.Add<SingleScore>("SingleScore" + i, parent);
            single.transfigure = single.transform;
            single.animationComponent = Build.Animation(single.gameObject, Build.Clip("ScaleUp", 0.5f),
                Build.Clip("ScaleDown", 0.5f, Build.Event(0.5f, "OnScaleDownFinished")));
            single.spriteText = Build.SpriteText("Points", single.transform);
            return single;
        }

        // ------------------------------------------------------------------ stats

        static GameStats Stats() {
            GameStats stats = Build.Add<GameStats>("GameStats");
            stats.statsCamera = Build.Camera("StatsCamera", stats.transform);
            stats.keyboard = Build.Obj("Keyboard", stats.transform).transform;
            stats.gradient = new Gradient();
            stats.goraObj = Build.Obj("Stats", stats.transform);
            stats.scoreInfo = Build.Many(Build.Count<GameStatsItem>(), i => Build.SpriteText(((GameStatsItem)i).ToString(), stats.goraObj.transform));

            VisualNoteStats indicator = Build.Add<VisualNoteStats>("VisualIndicator", stats.transform, false);
            indicator.indicator = Build.Obj("Indicator", indicator.transform);
            Build.Quad(indicator.indicator);
            indicator.scoreZonePerfect = Build.Obj("Perfect", indicator.transform);
            indicator.scoreZoneExcellent = Build.Obj("Excellent", indicator.transform);
            indicator.scoreText = Build.SpriteText("ScoreText", indicator.transform);
            indicator.additionalScoreText = Build.SpriteText("AdditionalScoreText", indicator.transform);
            indicator.additionalScoreText.gameObject.AddComponent<StatsScaleMagnifier>();
            Build.Animation(indicator.additionalScoreText.gameObject, Build.Clip("TotalScore", 0.5f), Build.Clip("Indicator", 0.5f));
            indicator.anims = new Animation[] { Build.Animation("IndicatorAnimation", indicator.transform, Build.Clip("Indicator", 1f)) };
            stats.visualIndicator = indicator;
            return stats;
        }

        // ------------------------------------------------------------------ GUI

        static GameGUI Gui() {
            GameObject root = Build.Obj("GameGUI");
            root.AddComponent<RectTransform>();
            GameGUI gui = root.AddComponent<GameGUI>();
            Transform t = root.transform;

            Camera cam = Build.Camera("GUICamera", t);
            cam.gameObject.AddComponent<RectTransform>();
            gui.uiCamera = gui.cameraUI = cam;
            gui.physics2DRaycaster = cam.gameObject.AddComponent<UnityEngine.EventSystems.Physics2DRaycaster>();
            gui.eventSystem = Build.EventSystem(t);

            gui.totalScoreSpriteText = Build.SpriteText("TotalScore", t, "0");
            gui.totalScoreAnimationComponent = Build.Animation(gui.totalScoreSpriteText.gameObject, Build.Clip("TotalScore", 0.3f));
            gui.bonusScoreSpriteText = Build.SpriteText("BonusScore", t);
            gui.bonusScoreAnimationComponent = Build.Animation(gui.bonusScoreSpriteText.gameObject, Build.Clip("BonusScore", 1f));
            gui.perfectBounsAnimationComponent = Build.Animation("PerfectBonus", t, Build.Clip("PerfectBonus", 1f));
            gui.excellentBonusAnimationComponent = Build.Animation("ExcellentBonus", t, Build.Clip("ExcellentBonus", 1f));

            gui.advantageGreenBar = Build.Sprite("AdvantageBar", t);
            gui.advantagePointer = Build.Obj("AdvantagePointer", gui.advantageGreenBar.transform).transform;
            gui.multiplierOrangeBar = Build.Sprite("MultiplierBar", t);
            gui.multiplierXOnArray = Build.Many(4, i => Build.Add<MeshRenderer>("MultiplierX" + (i + 2), gui.multiplierOrangeBar.transform));

            // the pause button: a uGUI button for clicks, and the game's own button (GameGUI.playPauseButton) on it
            GameObject pause = Build.Button("Pause", t, gui.OnPlayPauseButtonPressed).gameObject;
            pause.AddComponent<BoxCollider>();
            gui.playPauseButton = pause.AddComponent<global::Button>();
            gui.playPauseButton.bcollider = pause.AddComponent<BroadcastCollider>();
            gui.pausePopup = Build.Obj("PausePopup", t, false).transform;
            Build.Button("Resume", gui.pausePopup, gui.OnPlayPauseButtonPressed);
            Build.Button("PauseMenu", gui.pausePopup, gui.OnMenuButtonPressed, "Menu");
            gui.multiplayerPausePopup = Build.Obj("MultiplayerPausePopup", t, false).transform;

            gui.winPopup = Build.Obj("WinPopup", t, false).transform;
            GUIButton next = Build.Button<GUIButton>("Next", gui.winPopup, gui.OnNextButtonPressed);
            Build.Button("PlayAgain", gui.winPopup, gui.OnPlayAgainButtonAction, "Play again");
            Build.Button("Menu", gui.winPopup, gui.OnMenuButtonPressed);
            gui.nextButtons = new GameObject[] { next.gameObject };
            gui.losePopup = Build.Obj("LosePopup", t, false).transform;
            Build.Button("PlayAgain", gui.losePopup, gui.OnPlayAgainButtonAction, "Play again");
            Build.Button("Menu", gui.losePopup, gui.OnMenuButtonPressed);
            gui.winChopin = Build.Obj("WinChopin", t);
            gui.loseChopin = Build.Obj("LoseChopin", t);
            // the special's sign, which grows when a special comes up
            gui.specialsEvents = new Transform[] { Build.Obj("SpecialEvent", t).transform };
            gui.specialsEvents[0].localScale = new Vector3(0f, 0f, 1f);

            gui.singlePlayerSummary = Summary(t);
            gui.multiplayerSummary = MultiplayerSummary(t, gui);
            gui.avatars = new MultiplayerAvatarPanel[0];

            GameObject panel = Build.Obj("MessagePanel", t);
            panel.AddComponent<RectTransform>();
            gui.messagePanel = panel.AddComponent<MultiplayerMessagePanel>();
            gui.messagePanel.message = Build.Text("Message", panel.transform);
            gui.messagePanel.waitingIndicator = Build.Text("WaitingIndicator", panel.transform);
            gui.messagePanel.backButton = Build.Button("MessageBack", panel.transform, gui.messagePanel.OnBackButtonPressed, "Back");
            return gui;
        }

        static SingleplayerSummary Summary(Transform parent) {
            SingleplayerSummary summary = Build.Add<SingleplayerSummary>("SinglePlayerSummary", parent);
            summary.gameObject.AddComponent<RectTransform>();
            Transform t = summary.transform;
            summary.pl1Stats = new Text[] { Build.Text("Score", t), Build.Text("Accuracy", t), Build.Text("Combos", t), Build.Text("NotesCaught", t) };
            summary.pl1Stars = Build.Many(3, i => Build.Text("Star" + (i + 1), t, "*").gameObject);
            summary.difficulties = Build.Many((int)Enums.Difficulty.Chopin + 1, i => Build.Text(((Enums.Difficulty)i).ToString(), t, ((Enums.Difficulty)i).ToString()).gameObject);
            return summary;
        }

        static MultiplayerSummary MultiplayerSummary(Transform parent, GameGUI gui) {
            MultiplayerSummary summary = Build.Add<MultiplayerSummary>("MultiplayerSummary", parent);
            summary.gameObject.AddComponent<RectTransform>();
            Transform t = summary.transform;
            summary.pl1Stats = Build.Many(4, i => Build.Text("Player1Stat" + i, t));
            summary.pl2Stats = Build.Many(4, i => Build.Text("Player2Stat" + i, t));
            summary.pl1Stars = Build.Many(3, i => Build.Text("Player1Star" + (i + 1), t, "*").gameObject);
            summary.pl2Stars = Build.Many(3, i => Build.Text("Player2Star" + (i + 1), t, "*").gameObject);
            summary.nextButton = Build.Button("MultiplayerNext", t, gui.OnMultiplayerNextButtonPressed, "Next");
            summary.playAgainButton = Build.Button("MultiplayerPlayAgain", t, gui.OnMultiplayerPlayAgainButtonPressed, "Play again");
            summary.menuButton = Build.Button("MultiplayerMenu", t, gui.OnMultiplayerMenuButtonPressed, "Menu");
            summary.timerImages = new Image[0];
            summary.maxValues = new float[0];
            summary.timeOutEvent = new UnityEvent();
            summary.timeOutEvent.AddListener(gui.OnMultiplayerPresentationTimeout);
            return summary;
        }

        // ------------------------------------------------------------------ Resources: figures and their specials

        const string FiguresPath = "Prefabs/Figures/";
        const string SpecialsPath = "Prefabs/AttacksHits/";

        static readonly string[] Arm = { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh" };

        static string[] With(string[] names, params string[] more) {
            string[] all = new string[names.Length + more.Length];
            names.CopyTo(all, 0);
            more.CopyTo(all, names.Length);
            return all;
        }

        /// <summary>A figure's script, its highest damage level (SetDamageLevel's last case) and, for each of its
        /// Animation fields, the clips that its code plays.</summary>
        static object[] FigureParts(Enums.Figure figure) {
            switch (figure) {
                case Enums.Figure.Chopin:
                case Enums.Figure.Frederic:
                case Enums.Figure.FunkyChopin:
                    return new object[] { typeof(ChopinFigure), 0,
                        "leftArmAnimation", Arm, "rightArmAnimation", Arm,
                        "headAnimation", new[] { "Idle", "MoveLow", "MoveMedium", "MoveHigh", "Disapproval" },
                        "footAnimation", new[] { "Move" }, "frontAnimation", new[] { "Disapproval" },
                        "coatTopAnimation", new[] { "Idle", "MoveWeak", "MoveAverage", "MoveStrong" },
                        "coatBottomAnimation", new[] { "Idle", "MoveWeak", "MoveAverage", "MoveStrong" } };
                case Enums.Figure.Jarry:
                    return new object[] { typeof(JarryFigure), 3,
                        "leftHandAnimation", Arm, "rightHandAnimation", Arm,
                        "leftPianoAnimation", new[] { "Move", "Damage" }, "rightPianoAnimation", new[] { "Move", "Damage" },
                        "headAnimation", new[] { "Idle", "Approval" }, "frontAnimation", new[] { "Disapproval" },
                        "lightSignalGlow", new[] { "Glow" }, "blueScreenAnimation", new[] { "Damage" } };
                case Enums.Figure.Bob:
                    return new object[] { typeof(BobFigure), 2,
                        "leftArmAnimation", Arm, "rightArmAnimation", new[] { "Idle1", "Idle2" },
                        "headAnimation", new[] { "Idle1", "MoveLeft", "MoveRight" },
                        "pianoAnimation", new[] { "Idle", "MoveHigh", "MoveAverage", "MoveLow", "Disapproval", "Damage" },
                        "headRendererAnimation", new[] { "Normal", "Damage", "Idle2", "DisapprovalDamage" } };
                case Enums.Figure.Cowboy:
                    return new object[] { typeof(CowboyFigure), 1,
                        "leftArmAnimation", Arm, "rightArmAnimation", Arm, "footAnimation", new[] { "MoveLow", "MoveHigh" },
                        "headAnimation", new[] { "Idle", "MoveLeft", "MoveRight", "Damage" },
                        "bodyAnimation", new[] { "Disapproval" }, "headRendererAnimation", new[] { "Normal", "Damage" } };
                case Enums.Figure.NeN:
                    return new object[] { typeof(NeNFigure), 1,
                        "leftArmAnimation", With(Arm, "Dissaproval"), "headAnimation", new[] { "Idle", "MoveRight", "MoveLeft" },
                        "speakerAnimation", new[] { "Idle", "MoveHigh", "MoveAverage", "MoveLow" },
                        "headRendererAnimation", new[] { "Normal", "Damage", "Dissaproval" } };
                case Enums.Figure.MasterMindX1:
                    return new object[] { typeof(MasterMindX1Figure), 2,
                        "leftArmAnimation", new[] { "Idle", "Dissaproval" }, "rightArmAnimation", Arm,
                        "headAnimation", new[] { "Idle", "MoveRight", "MoveLeft" }, "shoeAnimation", new[] { "Idle", "MoveHigh", "MoveLow" },
                        "ipadAnimation", new[] { "Idle", "Damage" }, "headRendererAnimation", new[] { "Normal", "Damage", "Dissaproval" } };
                case Enums.Figure.Vasily:
                    return new object[] { typeof(VasilyFigure), 1,
                        "rightArmAnimation", With(Arm, "Disapproval"), "leftArmAnimation", Arm,
                        "headAnimation", new[] { "Idle", "MoveRight", "MoveLeft" }, "shoeAnimation", new[] { "Idle", "MoveHigh", "MoveLow" },
                        "frontAnimation", new[] { "Disapproval" }, "headRendererAnimation", new[] { "Normal", "Damage", "Disapproval" } };
                case Enums.Figure.Sultan:
                    return new object[] { typeof(SultanFigure), 0,
                        "bodyAnimation", new[] { "Idle", "Disapproval", "MoveNormalHigh", "MoveNormalMedium", "MoveNormalLow" },
                        "headAnimation", new[] { "Idle", "MoveLeft", "MoveRight" }, "headRendererAnimation", new[] { "Normal" } };
                case Enums.Figure.TheGooseberries:
                    return new object[] { typeof(TheGooseberriesFigure), 2,
                        "rightArmAnimation", Arm, "headAnimation", new[] { "Idle", "MoveRight", "MoveLeft" },
                        "legAnimation", new[] { "Idle", "Damage" }, "headRendererAnimation", new[] { "Damage", "Normal", "Disapproval" },
                        "sparksAnimation", new[] { "Damage" } };
                case Enums.Figure.Mariaczi:
                    return new object[] { typeof(MariacziFigure), 0,
                        "legsAnimation", new[] { "Idle" }, "bodyAnimation", new[] { "Idle", "Idle2" },
                        "headAnimation", new[] { "Idle", "MoveLeft", "MoveRight" }, "guitarAnimation", new[] { "Idle", "MoveLow", "MoveMedium", "MoveHigh" },
                        "sombreroAnimation", new[] { "Normal", "Damage", "Disapproval" } };
                case Enums.Figure.WitchDoctor:
                    return new object[] { typeof(WitchDoctorFigure), 0,
                        "bodyAnimation", new[] { "Idle", "Idle2", "Disapproval" }, "headAnimation", new[] { "Idle", "MoveLeft", "MoveRight" },
                        "faceAnimation", new[] { "Normal", "Damage", "Disapproval" },
                        "armAnimation", new[] { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh" } };
                case Enums.Figure.MasterMindX0:
                    return new object[] { typeof(MasterMindX0Figure), 0,
                        "leftArmAnimation", Arm, "rightArmAnimation", new[] { "Idle", "Idle2", "Disapproval" },
                        "faceAnimation", new[] { "Disapproval" }, "pianoAnimation", new[] { "Idle", "MoveHigh", "MoveAverage", "MoveLow" } };
                default:
                    // Khapar and MasterMind have no script of their own
                    return new object[] { typeof(BaseFigure), 0 };
            }
        }

        /// <summary>"Prefabs/Figures/{Figure}Figure" and "Prefabs/AttacksHits/{Figure}AttacksHits" for every figure.</summary>
        public static Object Resource(string path) {
            Enums.Figure figure;
            if (path.StartsWith(FiguresPath) && path.EndsWith("Figure") && Figure(path.Substring(FiguresPath.Length, path.Length - FiguresPath.Length - 6), out figure)) {
                return FigurePrefab(figure);
            }
            if (path.StartsWith(SpecialsPath) && path.EndsWith("AttacksHits") && Figure(path.Substring(SpecialsPath.Length, path.Length - SpecialsPath.Length - 11), out figure)) {
                return SpecialsPrefab(figure);
            }
            return null;
        }

        static bool Figure(string name, out Enums.Figure figure) {
            return Enum.TryParse(name, false, out figure) && figure != Enums.Figure.Unknown && name == figure.ToString();
        }

        static GameObject FigurePrefab(Enums.Figure figure) {
            object[] parts = FigureParts(figure);
            GameObject root = Build.Obj(figure + "Figure");
            BaseFigure script = (BaseFigure)root.AddComponent((Type)parts[0]);
            script.maxDamageLevel = (int)parts[1];
            for (int i = 2; i < parts.Length; i += 2) {
                string field = (string)parts[i];
                string[] clips = (string[])parts[i + 1];
                Animation animation = Build.Animation(field.Replace("Animation", string.Empty), root.transform, Build.Many(clips.Length, k => Build.Clip(clips[k], 0.5f)));
                Build.Set(script, field, animation);
            }
            return root;
        }

        static GameObject SpecialsPrefab(Enums.Figure figure) {
            GameObject root = Build.Obj(figure + "AttacksHits");
            SpecialData data = root.AddComponent<SpecialData>();
            data.Attacks = Build.Many(2, i => MakeSpecial("Attack" + i, root.transform, 1.5f));
            data.Hits = Build.Many(2, i => MakeSpecial("Hit" + i, root.transform, 1f));
            return root;
        }

        static Special MakeSpecial(string name, Transform parent, float length) {
            Animation animation = Build.Animation(name, parent, Build.Clip(name, length));
            return new Special { gameObject = animation.gameObject, animation = animation };
        }
    }
}
