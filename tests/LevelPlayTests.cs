using Xunit;
using Zensator.DinoCoding;

public class LevelPlayTests
{
    [Fact]
    public void ThreeJumpsClearTheFirstLevelWithThreeStars()
    {
        GameHost host = TestGame.OpenLevel(1, 1);
        DcWindow_MainGame window = host.Scene.MainGame;

        host.Run("add Jump");
        host.Run("add Jump");
        host.Run("add Jump");
        host.Run("play");
        host.Wait(5);

        Assert.True(window.Popup_Result.Root.activeSelf);
        Assert.All(window.Popup_Result.Star_on, star => Assert.True(star.gameObject.activeSelf));
        Assert.Equal("3", window.Information.CodingBlockCount.text);
    }
}
