/*
 * Plays rounds end to end through the scenes and the click, drag and frames commands, asserting
 * what the player would see and what gets saved. Each test enters a round through GameTest, often
 * narrows the field with Only and ClearField, places roles by hand and then advances frames, so
 * every frame count below is the time a step is expected to take. Saved progress is read back from
 * the files in the streaming folder, and analytics from the events recorded by TalkingDataGA.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of a round, played through the example's scenes and commands.</summary>
public class RoundTests : GameTest
{
    /// <summary>
    /// The first launch records a day of play in SIGNGAME and sets the account; a later launch with
    /// an older LoginTime counts on from it.
    /// </summary>
    [Fact]
    public void Launch_saves_the_day_of_play_and_reaches_Hall_and_a_later_run_counts_on()
    {
        Commands.Start();
        Assert.Equal("Hall", Scene);
        Assert.Equal("1", SavedTask(ETaskType.SIGNGAME));
        Assert.Contains(TalkingDataGA.Events, e => e.Key == "Account.SetAccount");

        // LoginTime is set 2.5 days back; after a reset and a second launch it is expected to stay
        // unchanged and SIGNGAME to read "3".
        string firstDay = DateTime.Now.AddDays(-2.5).ToString();
        PlayerPrefs.SetString("LoginTime", firstDay);
        // Engine.Reset clears the scene objects, but the PlayerPrefs and saved tables in this
        // test's folder stay until Dispose.
        Engine.Reset();
        Commands.Start();
        Assert.Equal(firstDay, PlayerPrefs.GetString("LoginTime"));
        Assert.Equal("3", SavedTask(ETaskType.SIGNGAME));
    }

    /// <summary>
    /// Entering without pressing start leaves the round in Init with the start UI showing and
    /// everything set out.
    /// </summary>
    [Fact]
    public void Entering_a_round_sets_out_props_stars_roles_and_followers()
    {
        GameManager gm = EnterRound(start: false);
        Assert.Equal("Game 1", Scene);
        // Nine props, one active star per spawn point, eight roles with the player first, and one
        // active follower per revive point.
        Assert.Equal(9, gm.obstacles.Count);
        Assert.Equal(gm.starBornGroup.childCount, gm.stars.Count(s => s.gameObject.activeSelf));
        Assert.Equal(8, gm.entities.Count);
        string[] names = GameConfig.Instance.RoleName.RoleName.Select(n => n.ChineseName).ToArray();
        // Every bot takes a name from the RoleName table; the player, entry 0, is left out.
        Assert.All(gm.entities.Skip(1), e => Assert.Contains(e.name, names));
        Assert.All(gm.entities, e => Assert.NotNull(e.GetAvatar()));
        Assert.All(gm.entities, e => Assert.Equal("0", e.starNum.GetComponent<StarNum>().num.text));
        Assert.All(gm.entities, e => Assert.False(Emoji(e, "EmojiTease").activeSelf));
        Assert.Equal(gm.revivePoints.Count, FollowerManager.Instance.GetActiveCount());
        Assert.True(gm.uiGameStart.activeSelf);
        Assert.Equal(GameManager.State.Init, gm.curState);
    }

    /// <summary>
    /// Right after start the countdown already shows "2:59".
    /// </summary>
    [Fact]
    public void Starting_the_round_shows_the_game_UI_runs_the_countdown_and_sends_the_begin()
    {
        GameManager gm = EnterRound();
        Assert.False(gm.uiGameStart.activeSelf);
        Assert.True(gm.UI.activeSelf);
        Assert.Equal("2:59", gm.uiCD.GetComponent<Text>().text);
        Assert.Contains(TalkingDataGA.Events, e => e.Key == "Mission.OnBegin");
    }

    /// <summary>
    /// A drag of 100 pixels held for 50 frames is expected to carry the player about 5 units along
    /// x, with the camera and the follower keeping up.
    /// </summary>
    [Fact]
    public void Dragging_moves_the_player_with_camera_and_followers_and_release_stops_it()
    {
        EnterRound();
        PlayerController player = Player;
        Only(player);
        ClearField();
        Place(player, 0, 0);
        Follower follower = Game.followerGroup.GetComponentsInChildren<Follower>()[0];
        Place(follower, 0, 0.5f);
        // Two frames let the follower placed next to the player join and take it as leader.
        Frames(2);
        Assert.Equal(player, follower.Leader);

        Run("drag 100 0", "frames 50");
        Assert.InRange(player.transform.position.x, 4.5f, 5.5f);
        Assert.True(player.IsMoving);
        Assert.InRange(Camera.main.transform.position.x - player.transform.position.x, -0.5f, 0.5f);
        Assert.InRange((follower.transform.position - player.transform.position).magnitude, 0, 2);

        // One frame after release the player stops; its x is then compared exactly after 20 more
        // frames.
        Run("release", "frames 1");
        float x = player.transform.position.x;
        Frames(20);
        Assert.False(player.IsMoving);
        Assert.Equal(x, player.transform.position.x);
    }

    [Fact]
    public void The_player_grabs_a_prop_and_throws_it_at_a_rival_in_the_fan()
    {
        EnterRound();
        ThrowAtRival(Player, Bot(1));
    }

    /// <summary>
    /// A hit sends the rival through CollideState, then DeadState, then back to PatrolState at a
    /// revive point, and its 4 stars pass to the player.
    /// </summary>
    [Fact]
    public void A_hit_knocks_down_then_the_stars_go_to_the_thrower_and_the_role_revives()
    {
        EnterRound();
        PlayerController player = Player;
        NPCController rival = Bot(1);
        rival.ChangeStarScore(4);
        ThrowAtRival(player, rival);

        // Life drops to 0 and the rival cannot take followers while it is down.
        Assert.True(FramesUntil(() => rival.fsm.CurrentState == CollideState.Instance, 30));
        Assert.Equal(0, rival.Life);
        Assert.False(rival.CanGetFollower);

        Assert.True(FramesUntil(() => rival.fsm.CurrentState == DeadState.Instance, 160));
        Assert.True(Emoji(rival, "EmojiSad").activeSelf);
        Assert.True(Emoji(player, "EmojiLaugh").activeSelf);
        Assert.Equal(4, player.starScore);
        Assert.Equal(0, rival.starScore);
        // Each side records the other by uid exactly once: a kill for the player, a death for the
        // rival.
        Assert.Equal(rival.uid, player.killDatas.Single().entityId);
        Assert.Equal(player.uid, rival.bekilledDatas.Single().entityId);

        Assert.True(FramesUntil(() => rival.fsm.CurrentState == PatrolState.Instance, 30));
        // Revival restores one life and puts the rival on one of the revive points.
        Assert.Equal(1, rival.Life);
        Assert.Contains(Game.revivePoints, p => p.position == rival.transform.position);
    }

    /// <summary>
    /// A patrolling bot is expected to go for a near star, then a near prop, switch to attack, and
    /// throw at the player.
    /// </summary>
    [Fact]
    public void A_bot_seeks_a_near_star_then_a_prop_then_chases_and_throws()
    {
        EnterRound();
        PlayerController player = Player;
        NPCController bot = Bot(1);
        Only(player, bot);
        ClearField();
        Place(player, -10, 0);
        Place(bot, 0, 0);
        Place(Game.stars[0], 4, 0);
        Game.stars[0].gameObject.SetActive(true);
        Assert.Equal(PatrolState.Instance, bot.fsm.CurrentState);
        // Cancelling the destination and re-entering PatrolState makes the bot choose its target
        // again with the star now placed near it.
        bot.CancelDestination();
        bot.fsm.ChangeState(PatrolState.Instance);
        Assert.True(FramesUntil(() => bot.starScore == 1, 100));

        Obstacle prop = FreeProp();
        Place(prop, 3, 3);
        Assert.True(FramesUntil(() => bot.IsGrabObstacle(), 200));
        Assert.True(FramesUntil(() => bot.fsm.CurrentState == AttackState.Instance, 5));

        // The player is put 9 units left of the bot, and AttackState is re-entered so the bot aims
        // at the player where it now stands.
        Place(player, bot.transform.position.x - 9, bot.transform.position.z);
        bot.fsm.ChangeState(AttackState.Instance);
        Assert.True(FramesUntil(() => prop.IsThrowing, 300));
        Assert.Equal(bot, prop.grabEntity);
        Assert.Equal(player, prop.toEntity);
    }

    /// <summary>
    /// Touching a star scores it and updates the label, and the hidden star is back within 120
    /// frames.
    /// </summary>
    [Fact]
    public void Touching_a_star_scores_it_and_stars_come_back_while_more_than_60_percent_are_gone()
    {
        GameManager gm = EnterRound();
        PlayerController player = Player;
        Only(player);
        Frames(10);
        // After 10 frames seven stars are expected to be active.
        Assert.Equal(7, gm.stars.Count(s => s.gameObject.activeSelf));

        Star star = gm.stars.First(s => s.gameObject.activeSelf);
        Place(player, star.transform.position.x, star.transform.position.z);
        Frames(1);
        Assert.Equal(1, player.starScore);
        Assert.Equal("1", player.starNum.GetComponent<StarNum>().num.text);
        Assert.False(star.gameObject.activeSelf);
        Place(player, 0, 0);
        Frames(120);
        Assert.Equal(7, gm.stars.Count(s => s.gameObject.activeSelf));
    }

    /// <summary>
    /// Idle followers join on touch up to five, change the player's stats and arrow, and a lost
    /// follower is hidden, reset and later brought back into play.
    /// </summary>
    [Fact]
    public void Touching_idle_followers_makes_them_join_up_to_five_and_the_pool_tops_up()
    {
        EnterRound();
        PlayerController player = Player;
        Only(player);
        ClearField();
        Place(player, 0, 0);
        Follower[] idle = Game.followerGroup.GetComponentsInChildren<Follower>().Take(6).ToArray();
        Follower first = idle[0];
        Place(first, 0, 0.5f);
        Frames(1);
        Assert.Equal(Follower.State.Follow, first.state);
        // One follower is expected to give a fire force of 3.5 and a distance of 7.4, and to
        // switch the arrow from Tube001 to Tube002.
        Assert.Equal(3.5f, player.FireForce, 3);
        Assert.Equal(7.4f, player.FireDistance, 3);
        Assert.True(player.arrow.transform.Find("Tube002").gameObject.activeSelf);
        Assert.False(player.arrow.transform.Find("Tube001").gameObject.activeSelf);
        Assert.True(Emoji(player, "EmojiSmile").activeSelf);

        foreach (Follower f in idle.Skip(1))
            Place(f, 0, 0.5f);
        Frames(1);
        // Six followers touch the player but only five join; the spare stays Idle and can still be
        // sent away.
        Assert.Equal(5, player.FollowerCount);
        Follower spare = idle.Single(f => !player.followers.Contains(f));
        Assert.Equal(Follower.State.Idle, spare.state);
        spare.CancelDestination();
        spare.SetMoveDestination(new Vector3(-20, 0, 0.5f));
        Frames(20);
        Assert.True(spare.transform.position.x < -10);

        // Setting Collide takes the follower out of the count at once, before any frame runs.
        first.state = Follower.State.Collide;
        Assert.Equal(4, player.FollowerCount);
        // Within 152 frames the lost follower is hidden and set back to Init.
        Frames(152);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(Follower.State.Init, first.state);

        // After 700 frames the pool is expected back at sFollowerActiveCount, and the reused
        // follower can join again.
        Frames(700);
        Assert.Equal(GameConfig.sFollowerActiveCount, FollowerManager.Instance.GetActiveCount());
        Place(first, 0, 0.5f);
        Frames(1);
        Assert.Equal(player, first.Leader);
        // The rejoined follower holds exactly one child named after the player's avatar.
        Assert.Single(first.transform.Cast<Transform>(), t => t.name.StartsWith(player.GetAvatar().name));
    }

    /// <summary>
    /// The top three by stars are listed with names and star counts, the player's own rank shows
    /// once it is below them, and knockouts are counted.
    /// </summary>
    [Fact]
    public void Rank_boards_list_the_top_three_by_stars_and_my_rank_and_knockouts()
    {
        GameManager gm = EnterRound();
        PlayerController player = Player;
        Only(player, Bot(1), Bot(2), Bot(3));
        ClearField();
        // Speed 0 keeps the bots from picking up stars, so the scores are only the ones set here.
        foreach (Entity bot in Game.entities)
            bot.navMeshAgent.speed = 0;
        Frames(1);
        // Bot 1 reaches 3 stars five frames before Bot 2; the test expects Bot 1 second and Bot 2
        // third on the equal score.
        Bot(1).ChangeStarScore(3);
        Frames(5);
        Bot(2).ChangeStarScore(3);
        Bot(3).ChangeStarScore(5);
        player.KillEntity(Bot(1));
        Frames(1);
        Assert.Equal(Bot(3).name, gm.uiGameRank1Name.GetComponent<Text>().text);
        Assert.Equal(Bot(1).name, gm.uiGameRank2Name.GetComponent<Text>().text);
        Assert.Equal("3", gm.uiGameRank3Star.GetComponent<Text>().text);
        Assert.True(gm.uiMyRank.activeSelf);
        // The player has 0 stars against 5, 3 and 3, so rank 4 is shown with its own sprite, and
        // the one knockout appears as "1".
        Assert.Equal("rank4", gm.uiMyRankImage.sprite.name);
        Assert.Equal("1", gm.uiGameBeat.GetComponent<Text>().text);
    }

    /// <summary>
    /// Dropping under 30 seconds turns on the fever: seconds label, fever music, and every role at
    /// 1.2 times the base speed.
    /// </summary>
    [Fact]
    public void Under_30_seconds_the_fever_speeds_every_role_and_plays_its_music()
    {
        GameManager gm = EnterRound();
        // 30.5 seconds are left; 30 frames later the label is expected to read "0:29".
        gm.gameTimeCD = 30.5f;
        Frames(30);
        Assert.Equal("0:29", gm.uiCD.GetComponent<Text>().text);
        Assert.True(gm.Aimsec.activeSelf);
        Assert.Equal("bgFever", gm.audioSourceBG.clip.name);
        Assert.All(gm.entities, e => Assert.Equal(GameConfig.sEntityMoveSpeed * 1.2f, e.MoveSpeed, 3));
        Frames(100);
        Assert.True(gm.AimfeverTime.activeSelf);
    }

    /// <summary>
    /// From 179.72 seconds one frame later the label reads "2:59", not "3:00", so the label shows
    /// whole seconds and does not round up.
    /// </summary>
    [Fact]
    public void The_countdown_label_shows_whole_seconds_at_a_minutes_edge()
    {
        GameManager gm = EnterRound();
        gm.gameTimeCD = 179.72f;
        Frames(1);
        Assert.Equal("2:59", gm.uiCD.GetComponent<Text>().text);
    }

    /// <summary>
    /// The player ends first with 5 stars and one knockout, so the reward, saved tasks, unlock and
    /// cup all come from first place.
    /// </summary>
    [Fact]
    public void Game_over_for_the_first_pays_the_reward_saves_tasks_unlocks_and_shows_the_cup()
    {
        GameManager gm = EnterRound();
        // PLAYALL starts at 4 so the test can see the game over add one, giving "5".
        GameConfig.Instance.SaveTaskConfig(ETaskType.PLAYALL, "4");
        PlayerController player = Player;
        player.ChangeStarScore(5);
        player.KillEntity(Bot(1));
        Frames(2);
        // A timer of 0.03 seconds is expected to run out within 3 frames.
        gm.gameTimeCD = 0.03f;
        Frames(3);
        Assert.Equal(GameManager.State.Over, gm.curState);
        // The gold and the reward label are expected at 200 + 20.
        Assert.Equal(200 + 20, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("220", gm.playerReward.GetComponent<Text>().text);
        Assert.Equal("1", SavedTask(ETaskType.KILLER));
        Assert.Equal("1", SavedTask(ETaskType.PLAYSTAR));
        Assert.Equal("5", SavedTask(ETaskType.PLAYALL));
        Assert.Equal("1", SavedTask(ETaskType.STARFIRST));
        Assert.Equal("0", SavedRole("Retro_01").StartState);
        Assert.True(gm.uiEndCup.activeSelf);
        Assert.Equal("rank1", gm.uiEndCupImg.GetComponent<Image>().sprite.name);
        Assert.Contains(TalkingDataGA.Events, e => e.Key == "Mission.OnCompleted");
        Assert.Contains(TalkingDataGA.Events, e => e.Key == "Item.OnUse" && (string)e.Value[0] == "starGame1");
    }

    /// <summary>
    /// Bots 1 to 3 hold 1, 2 and 3 stars and the player none, so the player is fourth: 50 gold, the
    /// normal end panel with "4", and no STARFIRST progress.
    /// </summary>
    [Fact]
    public void Game_over_below_the_top_three_pays_50_and_shows_the_rank_number()
    {
        GameManager gm = EnterRound();
        Only(Player, Bot(1), Bot(2), Bot(3));
        for (int i = 1; i <= 3; i++)
            Bot(i).ChangeStarScore(i);
        Frames(2);
        gm.gameTimeCD = 0.03f;
        Frames(3);
        Assert.Equal(50, PlayerPrefs.GetInt("Gold"));
        Assert.True(gm.uiEndNormal.activeSelf);
        Assert.False(gm.uiEndCup.activeSelf);
        Assert.Equal("4", gm.uiEndNormalRank.GetComponent<Text>().text);
        Assert.Equal("0", SavedTask(ETaskType.STARFIRST));
    }

    /// <summary>
    /// Each game-over button first shows the Loading scene for one frame, then reaches its target
    /// within two more frames.
    /// </summary>
    [Theory]
    [InlineData("OnClickHome", "Hall")]
    [InlineData("OnClickAD", "Hall")]
    [InlineData("OnClickRetry", "Game 1")]
    public void Game_over_buttons_leave_through_Loading(string button, string scene)
    {
        GameManager gm = EnterRound();
        gm.gameTimeCD = 0.01f;
        Frames(2);
        Run("click GameOver." + button, "frames 1");
        Assert.Equal("Loading", Scene);
        Frames(2);
        Assert.Equal(scene, Scene);
    }

    /// <summary>
    /// After 400 frames the camera sits 20 above and 14 behind the player; one follower raises it
    /// to 22.
    /// </summary>
    [Fact]
    public void The_camera_stays_behind_the_player_and_backs_off_as_followers_join()
    {
        EnterRound();
        PlayerController player = Player;
        Only(player);
        ClearField();
        Place(player, 0, 0);
        Frames(400);
        Vector3 offset = Camera.main.transform.position - player.transform.position;
        Assert.InRange(offset.y, 19.9f, 20.1f);
        Assert.InRange(offset.z, -14.1f, -13.9f);

        Place(Game.followerGroup.GetComponentsInChildren<Follower>()[0], 0, 0.5f);
        Frames(400);
        offset = Camera.main.transform.position - player.transform.position;
        Assert.InRange(offset.y, 21.9f, 22.1f);
    }

    /// <summary>
    /// A warned role that is neither hit nor loses a follower shows the tease emoji after 52
    /// frames; a role that is hit shows none.
    /// </summary>
    [Fact]
    public void A_warned_role_that_is_neither_hit_nor_loses_a_follower_teases_one_that_is_hit_does_not()
    {
        EnterRound();
        PlayerController player = Player;
        NPCController rival = Bot(1);
        Only(player, rival);
        rival.navMeshAgent.speed = 0;
        // The player is warned, with null passed, while the rival stands still and cannot reach
        // it.
        player.WillBeAttack(null);
        Frames(52);
        Assert.True(Emoji(player, "EmojiTease").activeSelf);

        ThrowAtRival(player, rival);
        Assert.True(FramesUntil(() => rival.fsm.CurrentState == CollideState.Instance, 30));
        Frames(50);
        Assert.False(Emoji(rival, "EmojiTease").activeSelf);
    }
}
