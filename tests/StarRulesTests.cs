/*
 * Checks the star count for finish times around each minute threshold, and that a saved record
 * keeps the better of two scores.
 */
using Xunit;
using Zensator.DinoCoding;

public class StarRulesTests
{
    [Theory]
    [InlineData(3, 0f, 3)]
    [InlineData(4, 10f, 2)]
    [InlineData(5, 0.5f, 2)]
    [InlineData(5, 1f, 1)]
    [InlineData(10, 0f, 1)]
    [InlineData(15, 30f, 0)]
    public void StarCountFollowsTheMinuteThresholds(int minutes, float seconds, int stars)
    {
        // At 5 minutes, 0.5 s still earns 2 stars but 1 s drops to 1.
        DcNetDataCenter.GameTimer = seconds;

        Assert.Equal(stars, DcNetDataCenter.StarCount(minutes));
    }

    [Fact]
    public void CheckNewRecordKeepsOnlyABetterScore()
    {
        GameHost host = TestGame.Start();
        StarDataManager stars = StarDataManager.Instance;

        stars.CheckNewRecord(0, 1, 2, 2);
        stars.CheckNewRecord(0, 1, 2, 1);

        Assert.Equal(2, stars.StarDatas[0, 1, 2]);
    }
}
