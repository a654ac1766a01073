/*
 * Checks the parts a round is built from, one at a time: the effect and follower pools, saved
 * progress and tables, text lookup, analytics calls, score bands, wandering, the fire fan mesh and
 * the HUD widgets. Some tests enter a round, mostly without pressing start, so the scene objects
 * exist but no round runs, then drive one part directly while Frames advances time. The others
 * build a bare object, call the config singleton or run only Commands.Start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The parts that the jobs rest on, and their rules.</summary>
public class PartsTests : GameTest
{
    /// <summary>
    /// One pool hands out effects: a hidden one is reused, an active one is not, and a locked pool
    /// gives nothing rather than growing.
    /// </summary>
    [Fact]
    public void Effects_come_from_one_pool_that_reuses_hidden_ones_and_hide_when_their_system_stops()
    {
        EnterRound(start: false);
        EffectManager effects = EffectManager.Instance;
        GameObject bomb = effects.GetEffect(EffectManager.EffectType.kBomb);
        Assert.True(bomb.activeSelf);
        // 52 frames are expected to be enough for the bomb's particle system to stop, which hides
        // the object without destroying it.
        Frames(52);
        Assert.False(bomb.activeSelf);
        // The first call after hiding returns the same object, which makes it active again, so the
        // next call cannot reuse it and must give a different one.
        Assert.Same(bomb, effects.GetEffect(EffectManager.EffectType.kBomb));
        Assert.NotSame(bomb, effects.GetEffect(EffectManager.EffectType.kBomb));
        effects.lockPoolSize = true;
        // Both bombs are now active, so with growth locked there is nothing to hand out.
        Assert.Null(effects.GetEffect(EffectManager.EffectType.kBomb));

        // A loose object with ParticleAutoDestruction, not taken from the pool, is expected to be
        // destroyed rather than hidden; Assert.False relies on a destroyed object testing as
        // false.
        var spark = new GameObject("spark", typeof(ParticleSystem), typeof(ParticleAutoDestruction));
        Frames(52);
        Assert.False(spark);
    }

    /// <summary>
    /// Hiding a follower makes it the object the follower pool returns, and reuse resets its state
    /// to Idle but keeps its uid.
    /// </summary>
    [Fact]
    public void The_follower_pool_reuses_a_hidden_follower_and_a_locked_pool_does_not_grow()
    {
        GameManager gm = EnterRound(start: false);
        Follower follower = gm.followerGroup.GetComponentsInChildren<Follower>()[0];
        int uid = follower.uid;
        follower.gameObject.SetActive(false);
        Assert.Same(follower.gameObject, gm.followerMgr.GetPooledObject());
        Assert.True(follower.gameObject.activeSelf);
        Assert.Equal(Follower.State.Idle, follower.state);
        Assert.Equal(uid, follower.uid);
        // With growth locked the next request is expected to give null instead of a new follower.
        gm.followerMgr.lockPoolSize = true;
        Assert.Null(gm.followerMgr.GetPooledObject());
    }

    /// <summary>
    /// Task progress is added, not overwritten: each task gets 2 and then its own number, so task 3
    /// reads 2 + 3 = 5.
    /// </summary>
    [Fact]
    public void SaveData_adds_task_progress_reads_it_by_number_and_keeps_unlocks()
    {
        SaveData save = new GameObject("save").AddComponent<SaveData>();
        foreach (ETaskType task in System.Enum.GetValues(typeof(ETaskType)))
        {
            save.SaveRoleTask(task, 2);
            save.SaveRoleTask(task, (int)task);
            Assert.Equal(2 + (int)task, save.GetRoleTask((int)task));
        }
        // Number 11 is expected to read as 0.
        Assert.Equal(0, save.GetRoleTask(11));
        save.SaveRoleState("Retro_03");
        // An unlocked role reads "1"; a role never saved reads as an empty string.
        Assert.Equal("1", save.RoleIsUnlock("Retro_03"));
        Assert.Equal("", save.RoleIsUnlock("Retro_04"));
    }

    /// <summary>
    /// A Task.txt written to the streaming folder is loaded in place of the bundled Task resource;
    /// KILLER is set to "7" to tell the two apart.
    /// </summary>
    [Fact]
    public void A_saved_table_wins_over_the_bundled_one()
    {
        Task saved = JsonUtility.FromJson<Task>(Resources.Load<TextAsset>("Task").text);
        saved.TaskConfig[(int)ETaskType.KILLER].complete = "7";
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Task.txt"), JsonUtility.ToJson(saved, true));
        GameConfig.Instance.LoadTaskConfig();
        Assert.Equal("7", GameConfig.Instance.TaskConfig.TaskConfig[(int)ETaskType.KILLER].complete);
    }

    /// <summary>
    /// SIGNGAME is overwritten (2 then 3 leaves "3") while KILLER adds (12 + 8 = 20), and the saved
    /// roles copy the progress of their task.
    /// </summary>
    [Fact]
    public void Sign_in_overwrites_other_tasks_add_up_and_roles_waiting_on_them_follow()
    {
        GameConfig config = GameConfig.Instance;
        config.SaveTaskConfig(ETaskType.SIGNGAME, "2");
        config.SaveTaskConfig(ETaskType.SIGNGAME, "3");
        config.SaveTaskConfig(ETaskType.KILLER, "12");
        config.SaveTaskConfig(ETaskType.KILLER, "8");
        Assert.Equal("3", SavedTask(ETaskType.SIGNGAME));
        Assert.Equal("20", SavedTask(ETaskType.KILLER));
        // Retro_03 follows SIGNGAME and Retro_04 follows KILLER, which also sets Retro_04's
        // StartState to "1".
        Assert.Equal("3", SavedRole("Retro_03").complete);
        Assert.Equal("20", SavedRole("Retro_04").complete);
        Assert.Equal("1", SavedRole("Retro_04").StartState);

        // UnLockRoleUpdate rewrites StartState; after reloading, both roles above read "0" while
        // Retro_01 still reads "1".
        config.UnLockRoleUpdate();
        config.LoadRoleConfig();
        Assert.Equal("0", config.RoleConfig.PlayerConfig.Single(r => r.Role_id == "Retro_03").StartState);
        Assert.Equal("0", config.RoleConfig.PlayerConfig.Single(r => r.Role_id == "Retro_04").StartState);
        Assert.Equal("1", config.RoleConfig.PlayerConfig.Single(r => r.Role_id == "Retro_01").StartState);
    }

    /// <summary>
    /// Entry 0 has no placeholders; entry 3 takes its two arguments in order, 4 then 20.
    /// </summary>
    [Fact]
    public void GetTextString_fills_the_numbered_placeholders()
    {
        GameConfig config = GameConfig.Instance;
        Assert.NotNull(config.LanguageConfig);
        Assert.Equal("已解锁", config.GetTextString(0));
        Assert.Equal("累计击倒4/20次", config.GetTextString(3, new[] { "4", "20" }));
    }

    /// <summary>
    /// Each manager call is expected to add one event, in call order, with its own key.
    /// </summary>
    [Fact]
    public void Analytics_events_reach_the_sdk()
    {
        Commands.Start();
        PopCrashManager manager = PopCrashManager.Instance;
        // Commands.Start sends its own launch events, so the list is cleared before the calls
        // under test.
        TalkingDataGA.Events.Clear();
        manager.GetProp("star", "5-10");
        manager.StartGame();
        manager.OverGame();
        manager.FinshTask(ETaskType.KILLER);
        manager.StarGameRank("starGame2");
        manager.UseRoleName("Retro_02");
        // GetProp gives OnEvent, StartGame the begin, OverGame and FinshTask one completion each,
        // StarGameRank and UseRoleName one item use each.
        Assert.Equal(new[] { "OnEvent", "Mission.OnBegin", "Mission.OnCompleted", "Mission.OnCompleted", "Item.OnUse", "Item.OnUse" },
            TalkingDataGA.Events.Select(e => e.Key));
        Assert.Equal(new object[] { "获得道具", "道具ID=star", "道具数量=5-10" }, TalkingDataGA.Events[0].Value);
        // The fourth event is FinshTask's, holding the task's enum name; the sixth holds the role
        // id.
        Assert.Equal("KILLER", TalkingDataGA.Events[3].Value[0]);
        Assert.Equal("Retro_02", TalkingDataGA.Events[5].Value[0]);
    }

    /// <summary>
    /// Each band is tested at both ends, so a shifted boundary fails: -1 and 4 give "1-4", 50 gives
    /// "31-50", 51 gives "50+".
    /// </summary>
    [Theory]
    [InlineData(-1, "1-4"), InlineData(4, "1-4"), InlineData(5, "5-10"), InlineData(10, "5-10"), InlineData(11, "11-20")]
    [InlineData(20, "11-20"), InlineData(21, "21-30"), InlineData(30, "21-30"), InlineData(31, "31-50"), InlineData(50, "31-50"), InlineData(51, "50+")]
    public void GetSection_puts_each_number_in_its_band(int number, string band)
    {
        Commands.Start();
        Assert.Equal(band, PopCrashManager.Instance.GetSection(number));
    }

    /// <summary>
    /// The area runs from -10 to 10 on x and z; after 300 frames the walker is expected at the far
    /// x or z edge and still inside.
    /// </summary>
    [Fact]
    public void Wander_heads_for_where_the_line_to_a_random_point_leaves_the_walkable_area()
    {
        Engine.walkableArea = new Rect(-10, -10, 20, 20);
        var walker = new GameObject("walker", typeof(NavMeshAgent), typeof(Wander));
        Frames(300);
        Vector3 p = walker.transform.position;
        Assert.True(p.x > 9.9f || p.z > 9.9f);
        Assert.InRange(p.x, -10, 10);
        Assert.InRange(p.z, -10, 10);
    }

    /// <summary>
    /// The fan has a centre plus 11 rim points, 12 vertices and 10 triangles (30 indices), radius 7
    /// and an 80-degree spread from rim point 1 to rim point 11.
    /// </summary>
    [Fact]
    public void The_fire_fan_spans_80_degrees_and_rebuilds_when_the_range_grows()
    {
        EnterRound();
        PlayerController player = Player;
        Mesh fan = player.GetComponent<MeshFilter>().mesh;
        Assert.Equal(12, fan.vertices.Length);
        Assert.Equal(30, fan.triangles.Length);
        Assert.Equal(7, fan.vertices[1].magnitude, 3);
        Assert.Equal(80, Vector3.Angle(fan.vertices[1], fan.vertices[11]), 2);
        // Calling UpdateFan with the values already in use keeps the same Mesh object.
        player.GetComponent<AttackRangeIndicate>().UpdateFan(80, 7, 10);
        Assert.Same(fan, player.GetComponent<MeshFilter>().mesh);

        // Raising FireDistance rebuilds the rim at the new radius; vertex 6 is the middle rim
        // point.
        player.FireDistance = 7.4f;
        Assert.Equal(7.4f, player.GetComponent<MeshFilter>().mesh.vertices[6].magnitude, 3);
    }

    /// <summary>
    /// Show with a time hides the widget once it runs out, Show without one keeps it up, and the
    /// widgets track their role's screen position.
    /// </summary>
    [Fact]
    public void HUD_widgets_follow_their_role_and_hide_after_their_time()
    {
        GameManager gm = EnterRound(start: false);
        PlayerController player = Player;
        PosByWorld smile = Emoji(player, "EmojiSmile").GetComponent<PosByWorld>();
        smile.Show(1);
        Assert.True(smile.gameObject.activeSelf);
        Frames(1);
        // The widget's position is its role's world position plus offset, turned into screen space
        // by the main camera.
        Assert.Equal(Camera.main.WorldToScreenPoint(player.transform.position + smile.offset), smile.transform.position);
        Frames(50);
        Assert.False(smile.gameObject.activeSelf);
        smile.Show();
        Frames(100);
        Assert.True(smile.gameObject.activeSelf);

        EntityUI label = new GameObject("label").AddComponent<EntityUI>();
        label.target = player.transform;
        Frames(2);
        Assert.Equal(Camera.main.WorldToScreenPoint(player.transform.position + label.offset), label.transform.position);

        StarNum stars = player.starNum.GetComponent<StarNum>();
        stars.SetStarNum("6");
        Assert.Equal("6", stars.num.text);

        AnimaCup cup = gm.uiEndCup.GetComponent<AnimaCup>();
        cup.BgStart();
        Assert.True(cup.img_bg.activeSelf);

        // FeverTimeGo shows the seconds first; fever_time is expected hidden after 99 frames and
        // shown 2 frames later.
        FeverTime fever = gm.canvas.GetComponent<FeverTime>();
        fever.FeverTimeGo();
        Assert.True(fever.sec.activeSelf);
        Frames(99);
        Assert.False(fever.fever_time.activeSelf);
        Frames(2);
        Assert.True(fever.fever_time.activeSelf);
    }
}
