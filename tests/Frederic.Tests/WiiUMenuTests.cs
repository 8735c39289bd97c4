using System.Linq;
using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    /// <summary>The Wii U edition's menu (GameMainMenu, build index 65), driven by taps that its TraceCollider reads.</summary>
    public class WiiUMenuTests {
        const string Menu = "65";

        static bool Shown(string name) { return Engine.LiveObjects().Any(g => g.name == name && g.activeInHierarchy); }

        static Run Start(string data = null) {
            Run run = new Run(Menu, RuntimePlatform.WiiU, data);
            run.Do("wait 1");
            return run;
        }

        [Fact]
        public void NewGameThenADifficultyLoadsTheFirstChapterAtThatDifficulty() {
            using (Run run = Start()) {
                run.Do("tap Play", "tap NewGame");
                Assert.True(Shown("NewGameDifficultyBoard"));
                run.Do("tap Hard");
                Assert.Empty(run.Errors);
                Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex((int)Enums.FredericLevel.France)));
                Assert.Equal(Enums.Difficulty.Hard, Saver.Instance.difficulty);
                Assert.Equal(GameMode.SinglePlayer, Saver.Instance.Mode);
                Assert.Equal(Enums.FredericLevel.France, Saver.Instance.ContinueLevel);
                Assert.Equal(Enums.Difficulty.Hard, Saver.Instance.ContinueDifficulty);
            }
        }

        [Fact]
        public void ContinueIsHiddenWithoutProgressAndResumesTheStoredChapter() {
            using (Run run = Start()) {
                run.Do("tap Play", "tap Continue");
                Assert.True(run.Logged("tap Continue: no such collider"));
                Assert.False(Shown("ContinueInfo"));

                Saver.Instance.ContinueLevel = Enums.FredericLevel.Jamaica;
                Saver.Instance.ContinueDifficulty = Enums.Difficulty.Chopin;
                run.Do("tap Back", "tap Play", "tap Continue");
                Assert.Empty(run.Errors);
                Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex((int)Enums.FredericLevel.Jamaica)));
                Assert.Equal(Enums.Difficulty.Chopin, Saver.Instance.difficulty);
            }
        }

        [Fact]
        public void ChapterPopupShowsTheStoredScoreAndStarsAndOnlyTheDifficultiesUnlocked() {
            string data;
            using (Run run = Start()) {
                data = run.Data;
                Saver.Instance.SetLevelResults(Enums.Difficulty.Normal, (int)Enums.FredericLevel.France, true, 4200, 2, true);
                Saver.Instance.WritePrefsSynchonously(true);
            }
            using (Run run = Start(data)) {
                GameMainMenu menu = run.Find<GameMainMenu>();
                run.Do("tap ChapterSelect", "tap WildWest");
                Assert.False(Shown("DifficultyPopup"));
                Assert.Equal("4200", menu.chapterButtons[0].text.Text);
                Assert.False(menu.chapterButtons[1].cover.activeSelf);
                Assert.True(menu.chapterButtons[2].cover.activeSelf);

                run.Do("tap France");
                GameMainMenu.ChapterPopupButton normal = menu.chapterDifficultyPopupButtons[(int)Enums.Difficulty.Normal];
                Assert.Equal("4200", normal.text.Text);
                Assert.Equal(new[] { true, true, false }, normal.stars.Select(s => s.activeSelf));
                Assert.Equal("0", menu.chapterDifficultyPopupButtons[0].text.Text);
                Assert.DoesNotContain(menu.chapterDifficultyPopupButtons[0].stars, s => s.activeSelf);

                run.Do("tap PopupBack", "tap Jamaica");
                Assert.True(Shown("PopupEasy") && Shown("PopupNormal"));
                Assert.False(Shown("PopupHard") || Shown("PopupChopin"));
                run.Do("tap PopupNormal");
                Assert.Empty(run.Errors);
                Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex((int)Enums.FredericLevel.Jamaica)));
                Assert.Equal(Enums.Difficulty.Normal, Saver.Instance.difficulty);
                Assert.Equal(GameMode.ChapterSelect, Saver.Instance.Mode);
            }
        }

        [Fact]
        public void ArenaStagesStayBehindPadlocksUntilNineChaptersAreFinished() {
            using (Run run = Start()) {
                GameMainMenu menu = run.Find<GameMainMenu>();
                run.Do("tap Play", "tap Arena", "tap JapanBonus");
                Assert.True(Shown("PadlockPopup") && menu.padlockDifficulty[0].activeSelf);
                Assert.False(Shown("DifficultyPopup"));

                for (int level = 0; level < 9; level++) Saver.Instance.SetLevelResults(Enums.Difficulty.Normal, level, true, 1000, 1, false);
                run.Do("tap PadlockBack", "tap ArenaBack", "tap Arena", "tap JapanBonusMariaczi");
                Assert.True(Shown("PadlockPopup") && menu.padlockDifficulty[1].activeSelf);
                run.Do("tap PadlockBack", "tap JapanBonus", "tap PopupChopin");
                Assert.Empty(run.Errors);
                Assert.True(run.Until(() => run.Scene == 58));
                Assert.Equal(Enums.Difficulty.Chopin, Saver.Instance.difficulty);
            }
        }

        [Fact]
        public void TapsAndEscapeDoNothingWhileTheMenuHasItsInputOff() {
            using (Run run = Start()) {
                run.Do("tap Play", "tap NewGame", "tap Easy");
                Assert.True(TraceCollider.Instance.IsDisabled());
                run.Do("tap Back", "press Escape");
                Assert.True(Shown("NewGameDifficultyBoard"));
                Assert.False(Application.isQuitting);
                Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex((int)Enums.FredericLevel.France)));
                Assert.Equal(Enums.Difficulty.Easy, Saver.Instance.difficulty);
            }
        }

        [Fact]
        public void HelpAndMoviePagesTurnAndTheirEndsHideTheirButtons() {
            using (Run run = Start()) {
                run.Do("tap Help");
                Assert.False(Shown("Previous"));
                run.Do("tap Pause", "tap Score");
                Assert.True(Shown("ScorePopup") && !Shown("PausePopup"));
                run.Do("tap ScoreClose");
                Assert.False(Shown("ScorePopup"));
                for (int i = 0; i < 5; i++) run.Do("tap Next");
                Assert.True(Shown("HelpPage5") && !Shown("Next"));
                run.Do("tap Previous");
                Assert.True(Shown("HelpPage4") && Shown("Next"));

                run.Do("tap Back", "tap ChapterSelect", "tap MovieSelection");
                GameMainMenu menu = run.Find<GameMainMenu>();
                Assert.True(menu.movieSelection[0].movieButtons[0].brodcastCollider.GetComponent<Collider>().enabled);
                Assert.True(menu.movieSelection[0].movieButtons[(int)Enums.LevelMovie.Outro].questionMark.enabled);
                run.Do("tap Next", "tap Next");
                Assert.True(Shown("MoviePage2") && !Shown("Next") && !Shown("MoviePage0"));
                run.Do("tap Back");
                Assert.True(Shown("ChapterSelectBoard"));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void CreditsReturnByThemselvesAndTabTogglesCheatsOnlyThere() {
            using (Run run = Start()) {
                run.Do("press Tab");
                Assert.False(Saver.cheats);
                run.Do("tap Credits", "press Tab");
                Assert.True(Saver.cheats);
                run.Do("wait 35");
                Assert.True(Shown("CreditsBoard"));
                run.Do("wait 6");
                Assert.True(Shown("MainBoard"));

                run.Do("tap Competition", "tap Link", "press Escape");
                Assert.True(run.Logged("OpenURL http://contest.example/game"));
                Assert.True(Shown("MainBoard"));
                run.Do("press Escape");
                Assert.True(Application.isQuitting);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void InputOptionsMapAPianoKeyAndEscapeSavesTheMapping() {
            using (Run run = Start()) {
                run.Do("tap InputOptions", "wait 0.1", "tap Key0", "press Q", "tap Key1", "tap Back");
                Assert.False(MenuPiano.Instance.waitingForInput);
                Assert.True(Shown("InputOptionsBoard"));
                run.Do("press Escape");
                Assert.True(Shown("MainBoard"));
                Assert.Equal(new[] { KeyCode.Q, KeyCode.W }, Saver.Instance.KeyboardControls.Take(2));
                Assert.Empty(run.Errors);
            }
        }
    }
}
