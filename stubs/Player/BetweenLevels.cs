// Part of the stand-in for the Unity player: the scenes between levels: a chapter's versus intro, intro movie,
// finisher and outro, and the travel map (Globe, build index 64).
using UnityEngine;

namespace Player {
    static class BetweenLevels {
        /// <summary>"{Level}" (3 + 5 * level, a bonus stage's 58 + 2 * (level - 11)): the figures slide in, VS and
        /// the song title bounce, the announcement plays, then the next scene of the list loads.</summary>
        public static void Versus(Enums.FredericLevel level) {
            Camera cam = Build.Camera("Main Camera", null, true, "MainCamera");
            GameObject root = Build.Obj("Versus");
            VersusAnimation versus = root.AddComponent<VersusAnimation>();
            versus.MainCamera = cam;
            versus.frederic = Build.Sprite("Frederic", root.transform).transform;
            versus.frederic.localPosition = new Vector3(-3f, 0f, 0f);
            versus.opponent = Build.Sprite("Opponent", root.transform).transform;
            versus.opponent.localPosition = new Vector3(3f, 0f, 0f);
            versus.vs = Build.Obj("VS", root.transform).transform;
            versus.songTitle = Build.Obj("SongTitle", root.transform).transform;
            versus.audioSource = cam.gameObject.AddComponent<AudioSource>();
            versus.audioSource.playOnAwake = false;
            versus.sfx = Build.Sound("VersusSFX", 0.5f);
            versus.announcement = Build.Sound(level + "Announcement", 2f);
        }

        /// <summary>"{Level}Intro" (3 + 5 * level + 1): the intro movie, then the level.</summary>
        public static void Intro(Enums.FredericLevel level) { Movie(); }

        /// <summary>"{Level}Finisher" (3 + 5 * level + 3): the cutscene of the won level, loaded over the game
        /// scene during the win sequence (or on its own from the movie gallery).</summary>
        public static void Finisher(Enums.FredericLevel level) {
            GameObject root = Build.Obj("Cutscene");
            CutsceneController cutscene = root.AddComponent<CutsceneController>();
            // a finisher reports its end to the level that loaded it (Awake leaves the scene loader to that level)
            cutscene.movieFinishMode = MovieFinishedMode.Interactive;
            AudioSource music = root.AddComponent<AudioSource>();
            music.playOnAwake = false;
            float[] lengths = { 3f, 3f, 3f };
            music.clip = Build.Sound(level + "FinisherMusic", lengths[0] + lengths[1] + lengths[2] - 2 * cutscene.blendMargin);
            cutscene.takes = Build.Many(lengths.Length, i => Take(level + "Finisher" + (i + 1), root.transform, lengths[i]));

            GameObject canvas = Build.Obj("TapToSkip");
            canvas.AddComponent<RectTransform>();
            TapToSkipTexturePlayback tap = canvas.AddComponent<TapToSkipTexturePlayback>();
            tap.cam = Build.Camera("TapToSkipCamera", canvas.transform);
            tap.cam.depth = 2;
            tap.eventSystem = Build.EventSystem(canvas.transform);
            tap.tapToSkip = Build.Text("TapToSkipText", canvas.transform, "Tap to skip");
            tap.cutsceneCtrl = cutscene;
            Build.Button("GigantButton", canvas.transform, tap.OnGigantButtonPressed, string.Empty);
            cutscene.tapToSkip = tap;
        }

        /// <summary>"{Level}Outro" (3 + 5 * level + 4): the outro movie, then the travel map or the next scene.</summary>
        public static void Outro(Enums.FredericLevel level) { Movie(); }

        /// <summary>Build index 64: the carriage travels to the next chapter along clip "trip_n_Anim" of camAnim,
        /// drawing its dotted trail, then Saver.sceneAfterMovieAndGlobe loads.</summary>
        public static void Globe() {
            GameObject rig = Build.Obj("TravelRig");
            Animation camAnim = Build.Animation(rig, Build.Many(9, i => Build.Clip("trip_" + (i + 1) + "_Anim", 4f)));
            Camera cam = Build.Camera("Main Camera", rig.transform, false, "MainCamera");
            AudioSource travel = cam.gameObject.AddComponent<AudioSource>();
            travel.playOnAwake = false;
            travel.clip = Build.Sound("TravelSound", 4f);
            Transform earth = Build.Obj("Earth").transform;

            GameObject karoca = Build.Obj("Karoca", rig.transform);
            LRend trail = karoca.AddComponent<LRend>();
            trail.lookAtObj = earth;
            trail.lineSegmentContainer = Build.Obj("Trail");
            using (Engine.AssetScope()) {
                trail.example = Build.Obj("Dot");
                Build.Quad(trail.example);
            }

            global::Globe globe = Build.Add<global::Globe>("Globe");
            globe.camAnim = camAnim;
            globe.karoca = karoca.transform;
            globe.lrend = trail;
        }

        /// <summary>A full-screen movie on a canvas (HandheldVideoPlayback plays the movie that the scene loader
        /// named after the scene).</summary>
        static void Movie() {
            Camera cam = Build.Camera("Main Camera", null, true, "MainCamera");
            GameObject canvas = Build.Obj("Movie");
            canvas.AddComponent<RectTransform>();
            HandheldVideoPlayback playback = canvas.AddComponent<HandheldVideoPlayback>();
            playback.cam = cam;
        }

        /// <summary>One shot of a cutscene: its objects under a root, the animation that plays them, its camera and
        /// the material that fades when the next shot blends in.</summary>
        static Take Take(string name, Transform parent, float length) {
            Take take = new Take();
            take.root = Build.Obj(name, parent);
            take.animationName = name;
            take.animtionObject = Build.Animation(take.root, Build.Clip(name, length));
            take.cam = Build.Camera(name + "Camera", take.root.transform, false);
            take.materials = new[] { Build.Quad(Build.Obj(name + "Shot", take.root.transform)).sharedMaterial };
            return take;
        }
    }
}
