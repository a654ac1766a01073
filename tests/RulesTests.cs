/*
 * Checks the game's rules inside a live round set up by GameTest: rank ordering, fire-range
 * geometry, a prop's grab, throw and landing cycle, camp filtering of hits, follower pickup, a
 * timed speed buff and joystick clamping. Every test but the first calls EnterRound. Some then
 * narrow the field with Only and ClearField and pin entities with Place. Time advances only
 * through Frames or FramesUntil, so each assert reads state after a known number of simulated
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths under the jobs.</summary>
public class RulesTests : GameTest
{
    [Fact]
    public void Ranks_order_by_count_then_by_who_reached_it_first()
    {
        // The count of 5 leads and the count of 0 trails, while the two cells tied at 3 are split
        // by their last value: 2 beats 9, so uid 3 precedes uid 1.
        var cells = new List<RankCell> { new RankCell(1, "late", 3, 9), new RankCell(2, "top", 5, 20), new RankCell(3, "early", 3, 2), new RankCell(4, "none", 0, 0) };
        // Sort with no comparer uses RankCell's own comparison, so RankCell has to be comparable
        // or this call throws.
        cells.Sort();
        Assert.Equal(new[] { 2, 3, 1, 4 }, cells.ConvertAll(c => c.uid));
    }

    [Fact]
    public void A_rival_is_in_fire_range_only_inside_the_fan_within_range_and_in_clear_line()
    {
        EnterRound();
        PlayerController player = Player;
        NPCController rival = Bot(1);
        Only(player, rival);
        ClearField();
        Place(player, 0, 0);
        // With zero agent speed the rival stays on each spot the test puts it on, instead of
        // walking off before the check.
        rival.navMeshAgent.speed = 0;
        Frames(1);
        Vector3 forward = player.transform.forward;
        // At turns the player's forward about the vertical axis and scales it, giving a point
        // relative to the player at the origin; for example, At(0, 6) is six units straight ahead.
        Vector3 At(float degrees, float distance) => Quaternion.Euler(0, degrees, 0) * forward * distance;
        void Put(Vector3 p) => Place(rival, p.x, p.z);

        // The pairs 38/42 degrees and 6.9/7.2 units bracket the fan's edge and its reach, so these
        // asserts pin the half-angle between 38 and 42 and the range between 6.9 and 7.2.
        Put(At(38, 6));
        Assert.True(player.CheckTargetInFireRange(rival));
        Put(At(42, 6));
        Assert.False(player.CheckTargetInFireRange(rival));
        Put(At(0, 6.9f));
        Assert.True(player.CheckTargetInFireRange(rival));
        Put(At(0, 7.2f));
        Assert.False(player.CheckTargetInFireRange(rival));
        Assert.False(player.CheckTargetInFireRange(null));

        Put(At(0, 6));
        // A wall halfway along, at 3 units and at its own rest height, must block a rival that
        // passes both the angle and the distance tests.
        Obstacle wall = FreeProp();
        Vector3 between = At(0, 3);
        wall.transform.position = new Vector3(between.x, wall.extendOffset.y, between.z);
        Assert.False(player.CheckTargetInFireRange(rival));
    }

    [Fact]
    public void A_prop_is_grabbed_only_when_free_thrown_only_when_held_and_lands_free_again()
    {
        EnterRound();
        PlayerController player = Player;
        Only(player);
        ClearField();
        Obstacle prop = FreeProp();
        // Throwing a prop nobody holds still leaves it grabbable.
        prop.BeThrown(1, player, null, Vector3.up, ForceMode.Impulse);
        Assert.True(prop.CanGrab);
        prop.BeGrabbed(player);
        Assert.True(prop.IsGrabbed);
        // A second grab, even with null, keeps the first holder.
        prop.BeGrabbed(null);
        Assert.Equal(player, prop.grabEntity);
        prop.BeDrop();
        Assert.True(prop.CanGrab);

        prop.BeGrabbed(player);
        // With 2 passed as the first argument, the flying prop may hit camp 3 but not camp 2.
        prop.BeThrown(2, player, null, new Vector3(3, 2, 0), ForceMode.Impulse);
        Assert.True(prop.IsThrowing);
        Assert.True(prop.CanCollideWithCampId(3));
        Assert.False(prop.CanCollideWithCampId(2));
        Assert.True(FramesUntil(() => !prop.IsThrowing, 100));
        // When the flight ends, the camp resets to -1, which matches no camp, and the prop stays
        // ungrabbable for a time.
        Assert.Equal(-1, prop.campId);
        Assert.False(prop.CanCollideWithCampId(3));
        Assert.False(prop.CanGrab);
        // Within 40 frames it becomes grabbable again and rests at extendOffset.y, to two
        // decimals.
        Assert.True(FramesUntil(() => prop.CanGrab, 40));
        Assert.Equal(prop.extendOffset.y, prop.transform.position.y, 2);

        Place(prop, 0, 0);
        // A prop that falls to y -20 is moved within a frame to within 5 units of some obstacle
        // spawn point, after offsetting by extendOffset.
        prop.transform.position = new Vector3(0, -20, 0);
        Frames(1);
        Assert.Contains(Game.obstacleSpawnPoints, p => (p.position + prop.extendOffset - prop.transform.position).magnitude < 5);
    }

    [Fact]
    public void A_throw_hurts_nobody_of_the_throwers_own_camp()
    {
        EnterRound();
        PlayerController player = Player;
        NPCController rival = Bot(1);
        Obstacle prop = ThrowAtRival(player, rival);
        // The rival joins the thrower's camp only after ThrowAtRival returns, so the filter is
        // checked when the prop hits, not when it is thrown.
        rival.camp.id = player.camp.id;
        Assert.False(FramesUntil(() => rival.fsm.CurrentState == CollideState.Instance, 40));
        Assert.Equal(1, rival.Life);
        Assert.False(prop.IsThrowing);
    }

    [Fact]
    public void A_knocked_down_role_takes_no_follower_and_a_lost_follower_spoils_the_dodge()
    {
        EnterRound();
        PlayerController player = Player;
        NPCController rival = Bot(1);
        ThrowAtRival(player, rival);
        Assert.True(FramesUntil(() => rival.fsm.CurrentState == CollideState.Instance, 30));
        Follower follower = Game.followerGroup.GetComponentsInChildren<Follower>()[0];
        // A follower standing on the knocked-down rival for two frames must stay without a leader.
        Place(follower, rival.transform.position.x, rival.transform.position.z);
        Frames(2);
        Assert.Null(follower.Leader);

        // Half a unit from the standing player, it takes the player as leader.
        Place(follower, player.transform.position.x, player.transform.position.z + 0.5f);
        Frames(2);
        Assert.Equal(player, follower.Leader);
        // The player is flagged as attacked and its follower forced into Collide. Sixty frames
        // later, the tease emoji must still be hidden.
        player.WillBeAttack(null);
        follower.state = Follower.State.Collide;
        Frames(60);
        Assert.False(Emoji(player, "EmojiTease").activeSelf);
    }

    [Fact]
    public void A_speed_buff_adds_for_its_time_then_takes_itself_away()
    {
        EnterRound();
        PlayerController player = Player;
        // The value 2 is added to move speed, and the agent's speed has to match it. The 0.1 limit
        // must run out within the ten frames below, after which the buff removes its own
        // component.
        player.gameObject.AddComponent<SpeedBuff>().SetData(player, 2, 0.1f);
        Frames(1);
        Assert.Equal(GameConfig.sEntityMoveSpeed + 2, player.MoveSpeed, 3);
        Assert.Equal(player.MoveSpeed, player.navMeshAgent.speed, 3);
        Frames(10);
        Assert.Equal(GameConfig.sEntityMoveSpeed, player.MoveSpeed, 3);
        Assert.Null(player.GetComponent<SpeedBuff>());
    }

    [Fact]
    public void The_joystick_clamps_to_its_radius_and_zeroes_on_release()
    {
        EnterRound();
        JoySticks stick = Game.joySticks;
        // A drag of 150 is clamped to the radius of 100, and the knob is then shown at x 300.
        Run("drag 150 0");
        Assert.Equal(100, stick.Horizontal, 3);
        Assert.Equal(0, stick.Vertical, 3);
        Transform knob = stick.joySticks;
        Assert.True(knob.gameObject.activeSelf);
        Assert.Equal(300, knob.position.x, 3);
        // Within the radius, the drag (30, -40), with length 50, passes through unchanged.
        Run("drag 30 -40");
        Assert.Equal(30, stick.Horizontal, 3);
        Assert.Equal(-40, stick.Vertical, 3);
        Assert.True(stick.IsWorking);
        // Release stops the stick, zeroes its axes and hides the knob.
        Run("release");
        Assert.False(stick.IsWorking);
        Assert.Equal(0, stick.Horizontal);
        Assert.False(knob.gameObject.activeSelf);
    }
}
