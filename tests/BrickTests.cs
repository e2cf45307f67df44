/*
 * Checks what level 2 and 3 bricks do as the cube lands on them and rolls off. Most tests go
 * through From: StartAt runs the game once to write a save, edits it so the chosen level is where
 * play resumes, and then Play launches a second process that reads that save, takes the scripted
 * commands and returns the lines it printed. The remaining tests build bricks inside the test
 * process with OwnBrick and advance time through EngineHost, which keeps static state. That is why
 * the assembly turns off parallel test runs and why these tests destroy their objects at the end.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the bricks of levels 2 and 3 do as the cube lands and leaves.</summary>
public class BrickTests
{
    /// <summary>
    /// Uses two processes in one data folder. The one inside StartAt only creates and edits the
    /// save; the one in Play does the scenario. The save edit locks every level whose UniqueID
    /// sorts after uniqueId, so for "level-0002" level 3 is locked and level 1 stays open.
    /// </summary>
    static string[] From(string uniqueId, string[] commands)
    {
        // Disposing deletes the temporary data folder, and it also runs when Play throws because
        // the game did not stop in time.
        using (var run = new GameRun())
        {
            run.StartAt(uniqueId);
            // Every scenario opens with four seconds of waiting, as the other test files do before
            // their first input. Play returns only the non-empty lines, with trailing carriage
            // returns removed.
            return run.Play(new[] { "wait 4" }.Concat(commands).ToArray());
        }
    }

    static string[] Level2(params string[] commands) => From("level-0002", commands);

    static string[] Level3(params string[] commands) => From("level-0003", commands);

    [Fact]
    public void SwitchFiresItsTriggersAndIsReleasedOnExit()
    {
        // The first "key D" rolls the cube onto the switch, so the first round of show lines
        // captures the pressed state. The second "key D" rolls it off, so the second round
        // captures the state after release.
        string[] output = Level2("key D", "wait 1", "show L2_Switch", "show L2_Platform", "show L2_Rotating", "show L2_Obstacle",
            "key D", "wait 1", "show L2_Switch", "show L2_Rotating");
        // The trailing space in the prefix stops "L2_Switch" from also matching longer object
        // names. Index 0 is taken while the cube stands on the switch and index 1 after it has
        // left. A pressed switch is flattened to a y scale of 0.15, and a released one is back at
        // 0.20.
        string[] switches = output.Where(l => l.StartsWith("show L2_Switch ")).ToArray();
        Assert.Contains("scale=(1.00, 0.15, 1.00)", switches[0]);
        Assert.StartsWith("show L2_Platform active=True pos=(2.00, 0.00, -2.00)", output.Shown("L2_Platform"));
        // First picks the rotating brick's state while the switch is held, and Shown picks its
        // last state, which is back at zero rotation after release.
        Assert.Contains("rot=(0.00, 180.00, 180.00)", output.First(l => l.StartsWith("show L2_Rotating ")));
        Assert.StartsWith("show L2_Obstacle active=True pos=(2.00, 1.00, 3.00)", output.Shown("L2_Obstacle"));
        Assert.Contains("scale=(1.00, 0.20, 1.00)", switches[1]);
        Assert.Contains("rot=(0.00, 0.00, 0.00)", output.Shown("L2_Rotating"));
    }

    [Fact]
    public void MoveActionRaisesItsTargetOnlyOnce()
    {
        // The second roll triggers the lift. Rolling back with A and forward again with D triggers
        // it a second time, but both show lines report y = 1, so the lift is not raised a second
        // step.
        string[] output = Level2("key D", "wait 0.5", "key D", "wait 1", "show L2_Lift", "key A", "wait 0.5", "key D", "wait 1", "show L2_Lift");
        string[] lifts = output.Where(l => l.StartsWith("show L2_Lift ")).ToArray();
        Assert.StartsWith("show L2_Lift active=True pos=(2.00, 1.00, -1.00)", lifts[0]);
        Assert.StartsWith("show L2_Lift active=True pos=(2.00, 1.00, -1.00)", lifts[1]);
    }

    /// <summary>A brick of the test's own, outside the example's levels, awake and started.</summary>
    static Brick OwnBrick(string name, Vector3 euler, System.Action<Brick> setup = null)
    {
        // The object stays inactive until setup has run, so the component's start-of-life
        // callbacks only see the configuration once SetActive(true) is called.
        var go = new GameObject(name);
        go.SetActive(false);
        // The orientation is set before the Brick component exists, so the brick begins with this
        // yaw.
        go.transform.eulerAngles = euler;
        Brick brick = go.AddComponent<Brick>();
        // The ActionsManager on the same object is assigned here, before activation, so the setup
        // callback can reach its actions.
        brick.ActionsManager = go.GetComponent<ActionsManager>();
        setup?.Invoke(brick);
        go.SetActive(true);
        // Advances one frame so the new brick has been through a frame before the test drives it.
        EngineHost.RunFrame();
        return brick;
    }

    [Fact]
    public void RecreatedMoveActionStepsARelativeTargetOutOfSequenceEachTime()
    {
        Brick wall = OwnBrick("OwnWall", Vector3.zero);
        // Because IsRelative is set, each run of the move offsets the wall from where it stands at
        // that moment. The assertion below expects the wall to go from y 0 to -1 and then to -2.
        var destination = new Destination(new Vector3(0, -1, 0), new Vector3(0, 1, 0)) { IsRelative = true };
        Brick lever = OwnBrick("OwnLever", Vector3.zero, b =>
        {
            b.ActionsManager.MoveAction.Enabled = true;
            // With RecreateTweens on, each InteractEnter builds a fresh tween. TweenOutOfSequence
            // is read after the first run so the test can check that this tween is no longer
            // active after the second run.
            b.ActionsManager.MoveAction.RecreateTweens = true;
            b.ActionsManager.MoveAction.Add(wall, destination, 0.5f, false);
        });
        MoveAction move = lever.ActionsManager.MoveAction;
        move.InteractEnter(null, lever);
        // Each 0.6 s step is longer than the 0.5 given to Add, so the wall has settled before the
        // next trigger or assert.
        EngineHost.RunSeconds(0.6f);
        Tween first = move.TweenOutOfSequence;
        move.InteractEnter(null, lever);
        EngineHost.RunSeconds(0.6f);
        // 0 - 1 - 1 = -2, checked to three decimals. The raise-once limit seen on the level 2 lift
        // does not stop a recreated relative move.
        Assert.Equal(-2f, wall.transform.position.y, 3);
        Assert.False(first.IsActive());
        // These objects live in the test process, not in the game run, so they are destroyed here.
        // Otherwise they would stay in the shared static scene for the next test.
        Object.DestroyImmediate(wall.gameObject);
        Object.DestroyImmediate(lever.gameObject);
    }

    [Fact]
    public void GamePlayChangerMakesTheCubeSlide()
    {
        // After three rolls the cube is at x = 3 with a z rotation of 90. The fourth roll moves it
        // to x = 4 but leaves the rotation at 90, so it slid instead of tipping over.
        string[] output = Level2("key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "show Player", "key D", "wait 0.5", "show Player");
        string[] players = output.Where(l => l.StartsWith("show Player ")).ToArray();
        Assert.Contains("pos=(3.00, 1.00, 0.00) rot=(0.00, 0.00, 90.00)", players[0]);
        Assert.Contains("pos=(4.00, 1.00, 0.00) rot=(0.00, 0.00, 90.00)", players[1]);
    }

    [Fact]
    public void ForbiddenDirectionsHoldOnlyWhileOnTheBrick()
    {
        // Four rolls reach x = 4. "key W" is refused there, and the first status still reads (4,
        // 1, 0). Rolling off with A and back with D brings the cube onto the brick again, where W
        // is refused once more. Only after the next D takes it off the brick does W move the cube,
        // and it falls, which produces the first GameOver for level 2.
        string[] output = Level2("key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "key W", "wait 0.5", "status",
            "key A", "wait 0.5", "key D", "wait 0.5", "key W", "wait 0.5", "status", "key D", "wait 2", "key W", "wait 5");
        Assert.Contains("player=(4.0, 1.0, 0.0)", output.Statuses()[0]);
        Assert.Contains("player=(4.0, 1.0, 0.0)", output.Statuses()[1]);
        Assert.Contains(output, l => l.StartsWith("GA event GameOver | 2 | LevelAttempts | 1"));
    }

    [Fact]
    public void JumpLandsOnItsTargetAndShakesTheCamera()
    {
        // The fifth roll starts a jump. 1.4 s into it the camera is away from its resting
        // position, and two seconds later the cube is at x = 7 and the camera is back.
        string[] output = Level2("key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 1.4",
            "show MainCamera", "wait 2", "status", "show MainCamera");
        Assert.DoesNotContain("pos=(3.00, 12.00, -6.00)", output.First(l => l.StartsWith("show MainCamera ")));
        Assert.Contains("player=(7.0, 1.0, 0.0)", output.Statuses()[0]);
        Assert.StartsWith("show MainCamera active=True pos=(3.00, 12.00, -6.00)", output.Shown("MainCamera"));
    }

    [Fact]
    public void RotateActionFlipsAYawedBrickAndBackKeepingItsYaw()
    {
        // A yaw of 90 turns local forward into world +x. After one Left flip, forward.x is still 1
        // and up.y is -1, so the brick is upside down with its yaw kept. A second flip brings up.y
        // back to 1, again with the yaw kept.
        Brick brick = OwnBrick("OwnYawed", new Vector3(0, 90, 0));
        brick.ActionsManager.Rotate.Duration = 0.5f;
        brick.ActionsManager.Rotate.Tween(Enums.eDirection.Left);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(1f, (brick.transform.rotation * Vector3.forward).x, 3);
        Assert.Equal(-1f, brick.transform.up.y, 3);
        brick.ActionsManager.Rotate.Tween(Enums.eDirection.Left);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(1f, (brick.transform.rotation * Vector3.forward).x, 3);
        Assert.Equal(1f, brick.transform.up.y, 3);
        Object.DestroyImmediate(brick.gameObject);
    }

    /// <summary>
    /// These are the five rolls from the jump test, followed by a long wait, so the cube has landed
    /// at x = 7 before the appended commands run.
    /// </summary>
    static readonly string[] ToLanding = { "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 2" };

    [Fact]
    public void FlyOutBrickFliesAwayAfterTheCubeLeaves()
    {
        // One roll puts the cube on the fly-out brick, which still sits at y 0. The next roll
        // takes the cube off, and 1.2 s later the brick has risen to y 20.
        string[] output = Level2(ToLanding.Concat(new[] { "key D", "wait 0.5", "show L2_FlyOut", "key D", "wait 1.2", "show L2_FlyOut" }).ToArray());
        Assert.StartsWith("show L2_FlyOut active=True pos=(8.00, 0.00, 0.00)", output.First(l => l.StartsWith("show L2_FlyOut ")));
        Assert.StartsWith("show L2_FlyOut active=True pos=(8.00, 20.00, 0.00)", output.Shown("L2_FlyOut"));
    }

    [Fact]
    public void SpawnBrickRaisesTheHiddenBricks()
    {
        // L2_Spawned2 is reported inactive before the two extra rolls. Afterwards both spawned
        // bricks are active, at x = 10 and x = 11.
        string[] output = Level2(ToLanding.Concat(new[] { "show L2_Spawned2", "key D", "wait 0.5", "key D", "wait 1.5", "show L2_Spawned1", "show L2_Spawned2" }).ToArray());
        Assert.StartsWith("show L2_Spawned2 active=False", output.First(l => l.StartsWith("show L2_Spawned2 ")));
        Assert.StartsWith("show L2_Spawned1 active=True pos=(10.00, 0.00, 0.00)", output.Shown("L2_Spawned1"));
        Assert.StartsWith("show L2_Spawned2 active=True pos=(11.00, 0.00, 0.00)", output.Shown("L2_Spawned2"));
    }

    /// <summary>
    /// The spawn scenario's rolls extended by five more. The exploder and flipper tests both build
    /// on this path.
    /// </summary>
    static readonly string[] ToExploder = ToLanding.Concat(new[] { "key D", "wait 0.5", "key D", "wait 1.5", "key D", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5" }).ToArray();

    [Fact]
    public void ExplodeActionBlowsUpItsTarget()
    {
        string[] output = Level2(ToExploder.Concat(new[] { "show L2_Doomed", "status" }).ToArray());
        // The game prints an "Exploded:" line naming the target, and the target is then reported
        // inactive.
        Assert.Contains("Exploded: L2_Doomed", output);
        Assert.StartsWith("show L2_Doomed active=False", output.Shown("L2_Doomed"));
    }

    [Fact]
    public void RotateActionEnabledByTheSwitchFlipsTheBrickAfterTheCubeLeaves()
    {
        // After two more rolls the flipper's rotation reads 180 about z, its child is shown at
        // (13, 1, 0), and a LevelComplete event for level 2 appears, so this path reaches the end
        // of the level.
        string[] output = Level2(ToExploder.Concat(new[] { "key D", "wait 0.5", "key D", "wait 1.2", "show L2_Flipper", "show L2_FlipperChild" }).ToArray());
        Assert.Contains("rot=(0.00, 0.00, 180.00)", output.Shown("L2_Flipper"));
        Assert.StartsWith("show L2_FlipperChild active=True pos=(13.00, 1.00, 0.00)", output.Shown("L2_FlipperChild"));
        Assert.Contains(output, l => l.StartsWith("GA event LevelComplete | 2 |"));
    }

    [Fact]
    public void RewindModesReleaseTheSwitchesEachTheirOwnWay()
    {
        // The bridge starts flipped. Rolls forward press, in turn, switches set to different
        // rewind modes. The 0.15 and 0.20 y scales mean pressed and released, as in the level 2
        // switch test. Every switch reads released by the end except L3_SwitchTargetOnly, which
        // stays pressed.
        string[] output = Level3("show L3_Bridge", "key W", "wait 0.7", "key W", "wait 0.7", "show L3_SwitchTime",
            "key W", "wait 0.7", "show L3_SwitchRepeat", "show L3_SwitchTarget", "key W", "wait 1", "show L3_Bridge", "show L3_SwitchTime", "show L3_SwitchTarget", "show L3_SwitchRepeat",
            "key W", "wait 0.7", "key W", "wait 1", "show L3_SwitchNone", "show L3_SwitchTargetOnly");
        Assert.Contains("rot=(0.00, 0.00, 180.00)", output.First(l => l.StartsWith("show L3_Bridge ")));
        Assert.Contains("scale=(1.00, 0.15, 1.00)", output.First(l => l.StartsWith("show L3_SwitchTime ")));
        // Shown picks the bridge state after the timed switch was pressed, when the bridge is back
        // at zero rotation.
        Assert.Contains("rot=(0.00, 0.00, 0.00)", output.Shown("L3_Bridge"));
        Assert.Contains("scale=(1.00, 0.15, 1.00)", output.First(l => l.StartsWith("show L3_SwitchRepeat ")));
        Assert.Contains("scale=(1.00, 0.15, 1.00)", output.First(l => l.StartsWith("show L3_SwitchTarget ")));
        Assert.Contains("scale=(1.00, 0.20, 1.00)", output.Shown("L3_SwitchTime"));
        Assert.Contains("scale=(1.00, 0.20, 1.00)", output.Shown("L3_SwitchTarget"));
        Assert.Contains("scale=(1.00, 0.20, 1.00)", output.Shown("L3_SwitchRepeat"));
        Assert.Contains("scale=(1.00, 0.20, 1.00)", output.Shown("L3_SwitchNone"));
        Assert.Contains("scale=(1.00, 0.15, 1.00)", output.Shown("L3_SwitchTargetOnly"));
    }

    [Fact]
    public void SetParentBrickCarriesTheCubeUp()
    {
        // A y of 1.5 is above the 1.0 height of a cube resting on the board, so the brick has
        // lifted the cube.
        string[] output = Level3("key W", "wait 0.5", "key W", "wait 0.5", "key W", "wait 0.5", "key W", "wait 1.5", "status");
        Assert.Contains("player=(0.0, 1.5, 4.0)", output.Statuses()[0]);
    }

    [Fact]
    public void MovingPlatformCarriesTheCubeToTheEnd()
    {
        // The shorter "wait 0.3" is part of the scripted timing for this level. The cube ends at
        // (3, 1, 7) on the moving platform, nothing explodes, and the last roll completes level 3.
        string[] output = Level3("key W", "wait 0.5", "key W", "wait 0.5", "key W", "wait 0.5", "key W", "wait 1.5", "key W", "wait 0.5",
            "key W", "wait 0.3", "key W", "wait 2", "status", "key W", "wait 1");
        Assert.Contains("player=(3.0, 1.0, 7.0)", output.Statuses()[0]);
        Assert.DoesNotContain(output, l => l.StartsWith("Exploded"));
        Assert.Contains(output, l => l.StartsWith("GA event LevelComplete | 3 |"));
    }

    [Fact]
    public void TouchingAnExplodingPlatformEndsTheGame()
    {
        // Two rolls left touch the exploding platform. Its "Exploded:" line is followed by the
        // first GameOver for level 3.
        string[] output = Level3("key A", "wait 0.5", "key A", "wait 3");
        Assert.Contains("Exploded: Default", output);
        Assert.Contains(output, l => l.StartsWith("GA event GameOver | 3 | LevelAttempts | 1"));
    }
}
