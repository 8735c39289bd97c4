using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Frederic.Tests {
    public class BetweenLevelsTests {
        /// <summary>The scenes loaded while the condition is awaited, in order.</summary>
        static List<int> Loads(Run run, Func<bool> until, float seconds = 30f) {
            List<int> loads = new List<int>();
            Action<UnityEngine.SceneManagement.Scene, LoadSceneMode> add = (scene, mode) => loads.Add(scene.buildIndex);
            SceneManager.sceneLoaded += add;
            try {
                run.Player.Frames(1);
                Assert.True(run.Until(until, seconds));
            }
            finally {
                SceneManager.sceneLoaded -= add;
            }
            return loads;
        }

        /// <summary>From the main menu, loads a scene through the loader as the game does.</summary>
        static Run FromMenu(int scene, Action setUp = null) {
            Run run = new Run("MainMenu");
            run.Do("wait 2");
            if (setUp != null) setUp();
            Saver.Instance.sceneToLoad = scene;
            SceneLoader.Instance.LoadLevelAsync(0);
            return run;
        }

        [Fact]
        public void AfterTheFirstLevelIsWonTheFinisherTheMapAndTheNextChapterFollowAndLandInTheNextLevel() {
            using (Run run = new Run("France")) {
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.FranceGame));
                run.Do("wait 3", "press F1");
                Assert.Equal(new List<int> { 6 }, Loads(run, () => run.Find<CutsceneController>() != null));
                Assert.True(run.Until(() => run.Find<CutsceneController>() == null));
                Assert.True(run.Until(() => GameObject.Find("Next") != null && GameObject.Find("Next").transform.lossyScale.x > 0f));
                Assert.Equal((int)Enums.LevelIndex.FranceGame, run.Scene);
                run.Do("click Next");
                Assert.Equal(new List<int> { 0, 7, 0, 64, 0, 8, 0, 9, 0, 10 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.JamaicaGame));
                Assert.True(run.Logged("Movie: FranceOutro.mp4"));
                Assert.Equal(-1, Saver.Instance.sceneAfterMovieAndGlobe);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AFinisherStoppedWhileItsSceneLoadsIsPutAwayWhenTheSceneArrives() {
            using (Run run = new Run("France")) {
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.FranceGame));
                run.Do("wait 1");
                FinisherMovieKeyFrame finisher = new FinisherMovieKeyFrame(3, (int)Enums.LevelIndex.FranceFinisher);
                Animate.Instance.StartKeyFrame(finisher);
                Animate.Instance.StopKeyFrame(finisher);
                int frames = 0;
                Assert.Equal(new List<int> { 6 }, Loads(run, () => ++frames > 120));
                Assert.Null(run.Find<CutsceneController>());
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void VersusIntroBouncesInThenTheIntroMovieAndTheLevelFollow() {
            using (Run run = new Run("France")) {
                VersusAnimation versus = run.Find<VersusAnimation>();
                Assert.True(run.Until(() => versus.vs.localScale.x == 1f && versus.songTitle.localScale.x == 1f));
                Assert.Equal(new List<int> { 0, 4, 0, 5 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.FranceGame));
                Assert.True(run.Logged("Movie: FranceIntro.mp4"));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AKeyFastForwardsTheVersusIntroOnlyOnceItHasBegunAndLoadsTheStageOnce() {
            using (Run run = new Run("Jamaica")) {
                run.Do("wait 1", "press Space", "wait 1");
                Assert.Equal((int)Enums.LevelIndex.Jamaica, run.Scene);
                run.Do("wait 1", "press Space");
                Assert.Equal(new List<int> { 0, 9 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.JamaicaIntro, 1.5f));
                Assert.Empty(run.Errors);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AfterTheOutroTheTravelMapFliesTheChosenTripAndLandsInTheNextChapter(bool skip) {
            using (Run run = FromMenu((int)Enums.LevelIndex.FranceOutro, () => {
                Saver.Instance.sceneAfterMovieAndGlobe = (int)Enums.LevelIndex.Jamaica;
                Globe.MoveTo(2);
            })) {
                Assert.Equal(new List<int> { 0, 7, 0, 64 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.Globe));
                Globe globe = run.Find<Globe>();
                run.Do("wait 2");
                Assert.Equal("trip_3_Anim", globe.camAnim.clip.name);
                Assert.True(globe.karoca.localScale.x < 0f);
                if (skip) run.Do("press Escape");
                Assert.Equal(new List<int> { 0, 8 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.Jamaica, skip ? 1.5f : 6f));
                Assert.Equal(-1, Saver.Instance.sceneAfterMovieAndGlobe);
                Assert.Empty(run.Errors);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ASkippedCutsceneEndsWhereAWatchedOneEnds(bool skip) {
            using (Run run = FromMenu((int)Enums.LevelIndex.FranceFinisher, () => Saver.Instance.movieBackToMenuOverride = true)) {
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.FranceFinisher));
                TapToSkipTexturePlayback tap = run.Find<TapToSkipTexturePlayback>();
                run.Do("wait 1.5");
                if (skip) {
                    run.Do("press Escape", "wait 0.5");
                    Assert.True(tap.currentAlpha > 0.8f);
                    run.Do("wait 2");
                    Assert.True(tap.currentAlpha < 0.2f);
                    run.Do("press Escape", "wait 0.5");
                    Assert.Equal((int)Enums.LevelIndex.FranceFinisher, run.Scene);
                    Assert.True(tap.currentAlpha > 0.8f);
                    run.Do("press Escape");
                }
                Assert.Equal(new List<int> { 0, 1 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.MainMenu, skip ? 2f : 10f));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheLastOutroGoesBackToTheMenuRaisingTheContinueDifficultyUpToTheHighest() {
            using (Run run = FromMenu((int)Enums.LevelIndex.Warsaw2Outro, () => Saver.Instance.ContinueDifficulty = Enums.Difficulty.Hard)) {
                Assert.Equal(new List<int> { 0, 57, 0, 1 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.MainMenu));
                Assert.True(Saver.Instance.justBeatTheGame);
                Assert.Equal(Enums.Difficulty.Chopin, Saver.Instance.ContinueDifficulty);
                Assert.Equal(Enums.FredericLevel.France, Saver.Instance.ContinueLevel);

                Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.Warsaw2Outro;
                SceneLoader.Instance.LoadLevelAsync(0);
                Assert.Equal(new List<int> { 0, 57, 0, 1 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.MainMenu));
                Assert.Equal(Enums.Difficulty.Chopin, Saver.Instance.ContinueDifficulty);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AMovieFromTheGalleryComesBackToTheMenu() {
            using (Run run = FromMenu((int)Enums.LevelIndex.JapanOutro, () => Saver.Instance.movieBackToMenuOverride = true)) {
                Assert.Equal(new List<int> { 0, 27, 0, 1 }, Loads(run, () => run.Scene == (int)Enums.LevelIndex.MainMenu));
                Assert.True(run.Logged("Movie: JapanOutro.mp4"));
                Assert.False(Saver.Instance.justBeatTheGame);
                Assert.Equal(Enums.Difficulty.Easy, Saver.Instance.ContinueDifficulty);
                Assert.Empty(run.Errors);
            }
        }
    }
}
