using System.IO;
using Xunit;

namespace Frederic.Tests {
    public class SaveDataTests {
        [Fact]
        public void LevelResultsSurviveTheirByteForm() {
            LevelData level = new LevelData();
            level.SetScore(Enums.Difficulty.Hard, true, 4200, 2);
            level.SetMultiplayerResults(Enums.Difficulty.Normal, true, 3);

            MemoryStream stream = new MemoryStream();
            using (GameBinaryWriter writer = new GameBinaryWriter(stream)) level.Write(writer);
            LevelData read;
            using (GameBinaryReader reader = new GameBinaryReader(new MemoryStream(stream.ToArray()))) read = new LevelData(reader);

            Assert.True(read.IsCompleted(Enums.Difficulty.Hard));
            Assert.False(read.IsCompleted(Enums.Difficulty.Easy));
            Assert.Equal(4200, read.GetScore(Enums.Difficulty.Hard));
            Assert.Equal(2, read.results[(int)Enums.Difficulty.Hard].starsCount);
            Assert.True(read.HasWonAtAnyDifficulty());
            Assert.True(read.HasAtLeastMultiplayerStars(3));
        }
    }
}
