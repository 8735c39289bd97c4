using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    public class LevelFlowTests {
        static bool Active(string name) {
            GameObject go = GameObject.Find(name);
            return go != null && go.activeInHierarchy;
        }

        static string Text(string name) { return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

        [Fact]
        public void WinningASongSavesItsScoreAndStarsAndTheMenuShowsThem() {
            using (Run run = Play.France()) {
                Play.Everything(run);
                Assert.True(run.Until(() => Active("WinPopup") && Active("SinglePlayerSummary"), 60f));
                run.Do("wait 4");
                int total = Play.Total;
                int saved = Mathf.RoundToInt(total * Saver.Instance.difficultyMultiplier[(int)Enums.Difficulty.Easy]);
                Assert.Equal(saved.ToString(), Text("Score"));
                Assert.Equal("100 %", Text("Accuracy"));
                Assert.True(Active("Star1") && Active("Star2") && Active("Star3"));

                LevelResults result = Saver.Instance.GetLevelResults(Enums.Difficulty.Easy, (int)Enums.FredericLevel.France);
                Assert.Equal(saved, result.score);
                Assert.Equal(3, result.starsCount);
                Assert.True(Saver.Instance.IsSceneEnabled(Enums.FredericLevel.Jamaica, Enums.Difficulty.Easy));
                Assert.Equal(Enums.FredericLevel.Jamaica, Saver.Instance.ContinueLevel);

                run.Do("click Menu");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MainMenu && Active("MainPanel")));
                run.Do("wait 1", "click ChapterSelect", "wait 1");
                Assert.Equal(saved.ToString(), Text("FranceScore"));
                Assert.True(GameObject.Find("Jamaica").GetComponent<UnityEngine.UI.Button>().interactable);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void LosingASongSavesNoWinAndPlayAgainStartsItOver() {
            using (Run run = Play.France()) {
                Assert.True(run.Until(() => Active("LosePopup") && Active("SinglePlayerSummary"), 60f));
                Assert.False(Active("WinPopup"));
                Assert.Equal("100 %", Play.Stat(GameStatsItem.MissedNotes));
                Assert.Equal("0", Text("Score"));
                Assert.False(Active("Star1"));
                Assert.False(Saver.Instance.IsLevelFinished((int)Enums.FredericLevel.France, Enums.Difficulty.Easy));
                Assert.False(Saver.Instance.IsSceneEnabled(Enums.FredericLevel.Jamaica, Enums.Difficulty.Easy));

                run.Do("wait 4", "click PlayAgain");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.FranceGame && Active("Piano")));
                Assert.Equal("0", Play.Stat(GameStatsItem.CurrentScore));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void NextAfterAWinGoesOnByWayOfTheTravelMap() {
            using (Run run = Play.France()) {
                CommandData[] notes = Play.Notes();
                for (int i = 0; i < 3; i++) Play.Catch(run, notes[i]);
                // the song ends here, ahead
                NoteEmitter.Instance.CheatFinish(-1f);
                Assert.True(run.Until(() => Active("WinPopup") && Active("SinglePlayerSummary"), 60f));
                run.Do("wait 4", "click Next");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.Globe, 60f));
                Assert.Equal((int)Enums.LevelIndex.Jamaica, Saver.Instance.sceneAfterMovieAndGlobe);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void PauseStopsTheSongAndTheNotesAndResumeGoesOnFromTheSamePoint() {
            using (Run run = Play.France()) {
                CommandData[] notes = Play.Notes();
                AudioSource music = NoteEmitter.Instance.musicAudioSource;
                Animation path = NoteEmitter.Instance.normalWhiteNotes[0].parentAnimation;
                Play.At(run, notes[0].time + 2.5f, "click Pause");
                float songTime = music.time, noteTime = path["0"].time;
                run.Do("wait 2");
                Assert.False(music.isPlaying);
                Assert.Equal(songTime, music.time);
                Assert.Equal(noteTime, path["0"].time);
                // the pause popup grows on unscaled time while the game stands still
                Assert.Equal(1f, GameGUI.Instance.pausePopup.localScale.x);

                run.Do("click Resume", "wait 0.6");
                Assert.Equal(1f, Time.timeScale);
                Assert.True(music.isPlaying);
                Assert.InRange(music.time, songTime, songTime + 0.2f);
                Assert.False(Active("PausePopup"));
                // the note goes on from where it stood
                Assert.True(path["0"].time > noteTime);

                // losing the focus pauses too, and Escape resumes
                Engine.SendToAll("OnApplicationFocus", false);
                run.Do("wait 1");
                Assert.Equal(GameGUI.GameState.Pause, GameGUI.Instance.gameState);
                Assert.False(music.isPlaying);
                run.Do("press Escape", "wait 0.6");
                Assert.Equal(GameGUI.GameState.Play, GameGUI.Instance.gameState);
                Assert.True(music.isPlaying);

                // coming back from the background pauses nothing
                Engine.SendToAll("OnApplicationPause", false);
                run.Do("wait 0.6");
                Assert.Equal(GameGUI.GameState.Play, GameGUI.Instance.gameState);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AKeyframeSequenceRunsItsPartsInOrderAndTheUnscaledOnesRunWhileTheGameIsPaused() {
            using (Run run = Play.France()) {
                List<string> order = new List<string>();
                Transform popup = new GameObject("Popup").transform;
                InvokeDelagateHandler note = (id, param) => order.Add(id + " " + param);
                SequenceKeyFrame sequence = new SequenceKeyFrame(0,
                    new InvokeDelagate(1, note, "start"),
                    new DelayKeyframe(2, 0.5f),
                    new SimultaneousKeyFrame(3, new NPScaleToLocalX(4, popup, 2f, 0.5f, Ease.Linear), new InvokeDelagate(5, note, "together")),
                    new InvokeDelagate(6, note, "end"));
                SequenceKeyFrame stopped = new SequenceKeyFrame(7, new DelayKeyframe(8, 0.2f), new InvokeDelagate(9, note, "stopped"));

                Time.timeScale = 0f;
                Animate.Instance.StartKeyFrame(sequence);
                Animate.Instance.StartKeyFrame(stopped);
                run.Do("wait 1");
                // game time stands still: the delay holds the sequence
                Assert.Equal(new[] { "1 start" }, order);
                Animate.Instance.StopKeyFrame(stopped);

                Time.timeScale = 1f;
                run.Do("wait 0.55");
                Assert.Equal(new[] { "1 start", "5 together" }, order);
                Time.timeScale = 0f;
                run.Do("wait 0.6");
                Time.timeScale = 1f;
                Assert.Equal(2f, popup.localScale.x);
                Assert.Equal(new[] { "1 start", "5 together", "6 end" }, order);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ASpecialIsWonWithSpaceWhenAheadAndTheOpponentAttacksWhenBehind() {
            CommandData special = System.Array.Find(Play.Chart("FranceNormal"), c => c.cmd == Command.Special);
            using (Run run = Play.France()) {
                CommandData[] notes = Play.Notes();
                for (int i = 0; i < 12; i++) Play.Catch(run, notes[i]);
                Play.At(run, special.time + 2.6f);
                Assert.Equal(1f, GameGUI.Instance.specialsEvents[0].localScale.x);
                int before = Play.Total;
                run.Do("press Space");
                Assert.Equal(before + 1000, Play.Total);
                Assert.True(GameGUI.Instance.IsPlayingSpecial);
                Assert.True(Scene.Instance.figure1[0].specialData.Attacks[0].gameObject.activeSelf);
                run.Do("wait 1.6");
                Assert.True(Scene.Instance.figure2[0].specialData.Hits[0].gameObject.activeSelf);
                run.Do("wait 1");
                Assert.False(GameGUI.Instance.IsPlayingSpecial);
                Assert.True(((JarryFigure)Scene.Instance.figure2[0]).leftPianoAnimation.IsPlaying("Damage"));
                Assert.Empty(run.Errors);
            }
            using (Run run = Play.France()) {
                // behind: no sign to win, Jarry attacks
                Play.At(run, special.time + 2.1f);
                Assert.Equal(0f, GameGUI.Instance.specialsEvents[0].localScale.x);
                Assert.True(Scene.Instance.figure2[0].specialData.Attacks[0].gameObject.activeSelf);
                Assert.True(run.Until(() => !GameGUI.Instance.IsPlayingSpecial, 5f));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ADamagedBobPlaysHisDamagedDisapprovalToItsEnd() {
            using (Run run = new Run(((int)Enums.LevelIndex.JamaicaGame).ToString())) {
                CommandData[] notes = Play.Notes();
                // F3 wins a special: Bob is damaged; ten Perfect catches then bring a golden note
                Play.At(run, 3f, "press F3");
                BobFigure bob = run.Find<BobFigure>();
                for (int i = 0; i < 10; i++) Play.Catch(run, notes[i]);
                run.Do("wait 0.2");
                Assert.True(bob.headRendererAnimation.IsPlaying("DisapprovalDamage"));
                run.Do("wait 0.4");
                Assert.True(bob.headRendererAnimation.IsPlaying("Damage"));
                Assert.Empty(run.Errors);
            }
        }
    }
}
