using Example;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData(false, "NameEntry")]
        [InlineData(true, "Castle")]
        public void TitleGoesWhereTheSaveSays(bool started, string expected)
        {
            Game.Boot("Title", started ? d => Game.Started(d, false) : null);
            Assert.True(Host.Click("StartButton"));
            Game.Fade();
            Assert.Equal(expected, Host.Scene);
        }
    }
}
