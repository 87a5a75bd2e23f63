/*
 * Tests the coding blocks. Each test loads a level through TestGame, adds palette blocks with
 * host.Run command strings, starts or stops the shared BE2_ExecutionManager, and advances game
 * time with host.Frame, host.Wait or LevelPlayTests.WaitFor, then checks the avatar's pose, the
 * block shadows, HUD text, score and map units. Block builds a block hierarchy by hand for blocks
 * that no level's palette offers. Value asks a palette block for the string the engine would read
 * from it. All checks go through global singletons (the manager, DcNetDataCenter,
 * DcStageGameMap.Instance, DcWindow_MainGame.Instance), so they see whichever level was opened
 * last.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zensator.DinoCoding;

public class BlockTests
{
    /// <summary>
    /// One shared instance serves every test, so Play, Stop and IsPlaying here act on the run of
    /// the level opened last.
    /// </summary>
    static BE2_ExecutionManager Manager => BE2_ExecutionManager.instance;

    // The value a palette block gives when the engine reads it.
    static string Value(GameHost host, string block) =>
        ((I_BE2_Instruction)host.Scene.CodeBlockRoot.GetComponentsInChildren<BE2_InstructionBase>().First(b => b.name == block)).Operation();

    // A new block under parent: a start block without T, else a block running T.
    static Transform Block<T>(Transform parent) where T : Component
    {
        // The object is named after T, so a start block is named "BE2_Block" and a shoot block
        // "BE2_Ins_SpacecraftShoot".
        GameObject go = new GameObject(typeof(T).Name);
        // Passing false keeps the new object's local pose (zero position, identity rotation, unit
        // scale) under the parent instead of recomputing it from the world pose.
        go.transform.SetParent(parent, false);
        go.AddComponent<BE2_Block>();
        // Without this check, a start block would get a second BE2_Block, because AddComponent
        // adds another component of the same type.
        if (typeof(T) != typeof(BE2_Block))
            go.AddComponent<T>();
        return go.transform;
    }

    [Fact]
    public void JumpsCarryTheAvatarTwoTilesEachWhileTheJumpClipPlaysAndCountOnTheHud()
    {
        // Level 1-1 is used with only two jumps, so the run ends before the goal and the test can
        // watch each jump separately.
        GameHost host = TestGame.OpenLevel(1, 1);
        host.Run("add Jump");
        host.Run("add Jump");
        BE2_Block[] blocks = host.Scene.ProgrammingEnv.GetComponentsInChildren<BE2_Ins_Jump>().Select(b => b.GetComponent<BE2_Block>()).ToArray();
        DcMainAvatar avatar = host.Scene.Avatar;
        // Pressing play also switches the global game state to Playing, which the next assertion
        // relies on.
        Manager.Play();
        Assert.Equal(eGameState.Playing, DcNetDataCenter.GameState);
        Assert.True(Manager.IsPlaying());

        // The first frame only starts the clip.
        host.Frame();
        // Worked trace: z is 0 before the first jump, 2 after it and 4 after the second, so each
        // jump moves the avatar two units along z.
        Assert.Equal(0f, avatar.transform.position.z);
        Assert.True(avatar.GetCurrentAnimationName("Faki_A_Jump") && blocks[0].ShadowActive);

        LevelPlayTests.WaitFor(host, () => avatar.CodingBlockCount == 1);
        host.Frame();
        // The checks come one frame after the count changes, and by then the position, the HUD
        // counter and the shadow have all followed the first block.
        Assert.Equal(2f, avatar.transform.position.z);
        Assert.Equal("1", DcWindow_MainGame.Instance.Information.CodingBlockCount.text);
        // The shadow marks the running block, so it moves from the first jump to the second as the
        // count goes up.
        Assert.True(!blocks[0].ShadowActive && blocks[1].ShadowActive);

        LevelPlayTests.WaitFor(host, () => !Manager.IsPlaying());
        host.Frame();
        Assert.Equal(4f, avatar.transform.position.z);
        Assert.Equal("2", DcWindow_MainGame.Instance.Information.CodingBlockCount.text);
        Assert.False(blocks[1].ShadowActive);
    }

    [Fact]
    public void AttackDefeatsTheRexAndRescueOrDestroyTakeOnlyTheirOwnEgg()
    {
        // Level 6-1 with two Rescue blocks: one stands beside the egg that must be destroyed and
        // leaves it, the other frees the egg that should be rescued.
        GameHost host = LevelPlayTests.Play(6, 1, "Jump Attack Jump Rescue Destroy Jump Rescue");
        DcMainAvatar avatar = host.Scene.Avatar;

        // Rescue beside an egg to destroy leaves it.
        LevelPlayTests.WaitFor(host, () => avatar.CodingBlockCount == 4);
        Assert.Null(LevelPlayTests.Unit("Rex"));
        // Defeating the Rex turns its tile (5, 4) back into road.
        Assert.Equal(eTileMapType.Road, DcStageGameMap.Instance.GetTileMap(5, 4).TileType);
        Assert.NotNull(LevelPlayTests.Unit("EggDestroy"));
        // The Attack is the only scoring step so far, worth 10.
        Assert.Equal(10, DcNetDataCenter.Score);

        LevelPlayTests.WaitFor(host, () => !Manager.IsPlaying());
        Assert.Null(LevelPlayTests.Unit("EggDestroy"));
        Assert.Null(LevelPlayTests.Unit("EggRescue"));
        // From 10 after the Attack to 30 at the end: Destroy and the second Rescue add 20 between
        // them.
        Assert.Equal(30, DcNetDataCenter.Score);
    }

    [Fact]
    public void IdleTakesOneSecondAndStopEndsTheRun()
    {
        // In level 1-2, Idle runs first, so the block count stays 0 until Idle's second has
        // passed.
        GameHost host = LevelPlayTests.Play(1, 2, "Idle Jump");
        DcMainAvatar avatar = host.Scene.Avatar;
        host.Wait(0.9f);
        Assert.Equal(0, avatar.CodingBlockCount);
        // After 1.3 s in all, the count is 1: Idle is done and the Jump has started.
        host.Wait(0.4f);
        Assert.Equal(1, avatar.CodingBlockCount);

        Manager.Stop();
        // The x position is read right after Stop, so the jump that was running must not move the
        // avatar any further.
        float x = avatar.transform.position.x;
        host.Wait(1);
        Assert.False(Manager.IsPlaying());
        // Stopping clears the shadow of the block that was running.
        Assert.False(host.Scene.ProgrammingEnv.GetComponentInChildren<BE2_Ins_Jump>().GetComponent<BE2_Block>().ShadowActive);
        Assert.Equal(x, avatar.transform.position.x);
    }

    [Fact]
    public void SpacecraftShootFiresASpacecraftTargetAndOtherwisePassesOn()
    {
        GameHost host = TestGame.OpenLevel(1, 1);
        // This spacecraft is a bare object outside the level; its Shot is the template the shoot
        // block fires.
        GameObject craft = new GameObject("Spacecraft");
        craft.transform.position = new Vector3(1, 2, 3);
        GameObject shot = new GameObject("Shot");
        // The template stays inactive, so only its clones can be counted as fired shots.
        shot.SetActive(false);
        craft.AddComponent<BE2_TargetObjectSpacecraft3D>().Shot = shot;
        GameObject env = new GameObject("Env");
        // A second programming environment whose target is the spacecraft, so the blocks under its
        // start block act on the craft instead of on the avatar.
        env.AddComponent<BE2_ProgrammingEnv>().TargetObjectRoot = craft;
        Transform start = Block<BE2_Block>(env.transform);
        Block<BE2_Ins_SpacecraftShoot>(start);
        Block<BE2_Ins_SpacecraftShoot>(start);
        // The avatar's program: a shoot, then the winning jumps.
        Block<BE2_Ins_SpacecraftShoot>(host.Scene.ProgrammingEnv.GetComponentInChildren<BE2_Block>().transform);
        for (int i = 0; i < 3; i++)
            host.Run("add Jump");

        host.Run("play");
        // Exactly two clones, from the craft's two shoot blocks; the avatar's shoot adds none.
        // "(Clone)" is the suffix Unity gives to instantiated copies, and every clone starts at
        // the craft's position.
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Shot(Clone)" && t.position == craft.transform.position));
        host.Wait(5);
        // The result popup shows that the three jumps after the avatar's shoot still ran and
        // cleared level 1-1.
        Assert.True(DcWindow_MainGame.Instance.Popup_Result.Root.activeSelf);
    }

    [Fact]
    public void ConditionBlocksReadTheTileAheadOrUnderfootAndTheNumberBlockItsLabel()
    {
        GameHost host = TestGame.OpenLevel(6, 1);
        Transform avatar = host.Scene.Avatar.transform;
        // Moves the avatar to (x, 0, 4) and reads the five condition blocks in palette order, so a
        // single "true" shows which condition holds at that spot.
        string at(float x)
        {
            avatar.position = new Vector3(x, 0, 4);
            return string.Join(" ", new[] { "Fire", "Rex", "EggDestroy", "EggRescue", "End" }.Select(b => Value(host, b)));
        }
        // Facing left along z = 4: fire, Rex, destroy egg, rescue egg ahead; the end underfoot.
        Assert.Equal("true false false false false", at(8));
        // The avatar starts level 6-1 at yaw 270, so it faces -x: standing at x = 6, the tile
        // ahead is (5, 4), the tile where the Rex stands.
        Assert.Equal("false true false false false", at(6));
        Assert.Equal("false false true false false", at(4));
        Assert.Equal("false false false true false", at(2));
        Assert.Equal("false false false false true", at(0));
        // A number block's value is its label text, the expression "1+1" itself rather than its
        // sum.
        Assert.Equal("1+1", Value(host, "Number1"));

        host = TestGame.OpenLevel(5, 1);
        // Level 5-1 starts at yaw 90, so the avatar faces +x. At the start, no Cant has marked the
        // tile ahead yet.
        Assert.Equal("false", Value(host, "Cant"));
        host.Wait(4);
        // From (6, 0, 3), facing +x, the tile ahead is (7, 3), which the Cant has marked as
        // Monster_Cant_End after 4 s.
        host.Scene.Avatar.transform.position = new Vector3(6, 0, 3);
        Assert.Equal("true", Value(host, "Cant"));
    }
}
