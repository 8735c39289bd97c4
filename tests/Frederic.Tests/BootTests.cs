using System.IO;
using Xunit;

namespace Frederic.Tests {
    public class BootTests {
        [Fact]
        public void SplashHandsOnToTheMainMenuAndTheSaveIsWritten() {
            using (Run run = new Run()) {
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MainMenu && run.Find<MainMenuMainPanel>() != null));
                Assert.True(File.Exists(Path.Combine(run.Data, Platform.SAVEGAME_FILENAME)));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void EscapeDuringTheLogosSkipsToTheMainMenu() {
            using (Run run = new Run()) {
                run.Do("wait 1.5", "press Escape");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MainMenu, 2f));
                Assert.False(run.Logged("Previous fade wasnt cleared"));
            }
        }
    }
}
