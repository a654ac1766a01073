using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: what Unity's scene files and prefabs would hold, built as objects with their
/// fields wired. Art is a blank placeholder.
/// </summary>
public static class Scenes
{
    public static readonly string[] RoleIds = { "Retro_01", "Retro_02", "Retro_03", "Retro_04" };
    const float ArenaHalf = 30;
    /// <summary>The button object of each "Type.Method" that has one; a hidden button can't be pressed.</summary>
    public static readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

    public static void Register()
    {
        Engine.AddScene("Launch", () => Obj("Launch").AddComponent<Launch>());
        Engine.AddScene("Loading", () => Obj("Loading").AddComponent<Loading>());
        Engine.AddScene("Hall", () => { });
        Engine.AddScene("Game 1", BuildGame);
        Engine.AddScene("RoleSelect", BuildRoleSelect);
        Engine.AddScene("LockRole", BuildLockRole);

        Engine.AddPrefab("Prefab/Role/Player", () => Role<PlayerController>("Player"));
        Engine.AddPrefab("Prefab/Role/NPC", () => Role<NPCController>("NPC"));
        Engine.AddPrefab("Prefab/Role/Follower", BuildFollower);
        Engine.AddPrefab("Prefab/Role/FollowerAvatar", () => Avatar("FollowerAvatar"));
        foreach (string id in RoleIds)
            Engine.AddPrefab("Prefab/Role/RoleSelect/" + id, () => Avatar(id));
        for (int i = 1; i <= 15; i++)
            Engine.AddPrefab(string.Format("Prefab/Obstacle/Obstacle{0:D2}", i), BuildObstacle);
        Engine.AddPrefab("Prefab/Star/Star", () =>
        {
            GameObject star = Obj("Star");
            Box(star, Vector3.zero, Vector3.one, true);
            star.AddComponent<Star>();
            return star;
        });
        Engine.AddPrefab("Prefab/HUD/star", () =>
        {
            GameObject hud = Obj("StarHud");
            hud.AddComponent<PosByWorld>();
            hud.AddComponent<StarNum>().num = Label("stars", hud);
            return hud;
        });
        foreach (string emoji in new[] { "EmojiSad", "EmojiSmile", "EmojiLaugh", "EmojiTease" })
            Engine.AddPrefab("Prefab/HUD/" + emoji, () => { GameObject e = Obj(emoji); e.AddComponent<PosByWorld>(); return e; });
        foreach (string effect in new[] { "Bomb", "Death", "GetStar", "Walk" })
            Engine.AddPrefab("Prefab/Effect/" + effect, () =>
            {
                GameObject e = Obj(effect);
                e.AddComponent<ParticleSystem>().loop = effect == "Walk";
                e.AddComponent<ParticleAutoDisactive>();
                return e;
            });
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true, Vector3 position = default)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, GameObject parent)
    {
        return Obj(name, parent).AddComponent<Text>();
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static Transform Ring(string name, GameObject parent, int count, float radius, float phase = 0)
    {
        GameObject group = Obj(name, parent);
        for (int i = 0; i < count; i++)
        {
            double a = 2 * Math.PI * i / count + phase;
            Obj(name + " " + i, group, true, new Vector3((float)(radius * Math.Cos(a)), 0, (float)(radius * Math.Sin(a))));
        }
        return group.transform;
    }

    static AudioSource Audio(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip(clip);
        return source;
    }

    static GameObject Avatar(string name)
    {
        GameObject avatar = Obj(name);
        avatar.AddComponent<Animator>();
        return avatar;
    }

    static GameObject Role<T>(string name) where T : Entity
    {
        GameObject role = Obj(name);
        Box(role, new Vector3(0, 1, 0), new Vector3(1, 2, 1), false);
        role.AddComponent<Rigidbody>();
        role.AddComponent<AttackRangeIndicate>();
        GameObject arrow = Obj("arrow", role);
        for (int i = 1; i <= 6; i++)
            Obj(string.Format("Tube{0:d3}", i), arrow).AddComponent<MeshRenderer>();
        Obj("indicate", arrow);
        GameObject trigger = Obj("HitTrigger", role);
        Box(trigger, new Vector3(0, 1, 0), new Vector3(2, 2, 2), true);
        trigger.AddComponent<EntityCollideTrigger>();
        T entity = role.AddComponent<T>();
        entity.arrow = arrow;
        entity.audioSourceRun = Audio(role, "run");
        entity.audioSourceEffect = Audio(role, "effect");
        entity.audioClipGetStar = new AudioClip("getStar");
        entity.audioClipGetObstacle = new AudioClip("getObstacle");
        entity.audioClipFire = new AudioClip("fire");
        entity.audioClipBeHit = new AudioClip("beHit");
        return role;
    }

    static GameObject BuildFollower()
    {
        GameObject follower = Obj("Follower");
        follower.tag = "Follower";
        Box(follower, new Vector3(0, 0.5f, 0), new Vector3(0.8f, 1, 0.8f), false);
        follower.AddComponent<Rigidbody>();
        GameObject trigger = Obj("JoinTrigger", follower);
        Box(trigger, new Vector3(0, 0.5f, 0), new Vector3(1.2f, 1, 1.2f), true);
        trigger.AddComponent<FollowerCollideTrigger>();
        follower.AddComponent<Follower>();
        return follower;
    }

    static GameObject BuildObstacle()
    {
        GameObject obstacle = Obj("Obstacle");
        obstacle.tag = "Obstacle";
        Vector3 size = new Vector3(1, 1.5f, 1);
        Box(obstacle, Vector3.zero, size, false);
        obstacle.AddComponent<Rigidbody>();
        obstacle.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
        Audio(obstacle, "land");
        obstacle.AddComponent<Obstacle>();
        return obstacle;
    }

    static void BuildGame()
    {
        GameObject map = Obj("Map");
        map.tag = "Map";
        Box(map, new Vector3(0, -0.5f, 0), new Vector3(2 * ArenaHalf, 1, 2 * ArenaHalf), false);
        Engine.walkableArea = new Rect(-ArenaHalf, -ArenaHalf, 2 * ArenaHalf, 2 * ArenaHalf);
        Ring("Star Points", map, 16, 8, 0.2f);
        Ring("Revive Points", map, 8, 20, 0.4f);
        Ring("Obstacle Points", map, 12, 15, 0.1f);
        Transform starBorn = Ring("Star Born", null, 6, 8);
        Transform roleBorn = Ring("Role Born", null, 8, 12);
        GameObject roles = Obj("Roles"), obstacles = Obj("Obstacles"), stars = Obj("Stars"), followers = Obj("Followers");

        GameObject cameraObject = Obj("Main Camera", null, true, new Vector3(0, 20, -14));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.rotation = Quaternion.Euler(55, 0, 0);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraFollow>();

        GameObject canvas = Obj("Canvas");
        FeverTime fever = canvas.AddComponent<FeverTime>();
        fever.sec = Obj("FeverSeconds", canvas, false);
        fever.fever_time = Obj("FeverBanner", canvas, false);

        GameObject ui = Obj("UI", canvas);
        GameObject myRank = Obj("MyRank", ui, false);
        GameObject startPanel = Obj("StartPanel", canvas);
        GameObject overPanel = Obj("GameOverPanel", canvas, false);
        GameObject cup = Obj("Cup", overPanel), normal = Obj("Normal", overPanel);
        cup.AddComponent<AnimaCup>().img_bg = Obj("CupBackground", cup, false);

        GameObject joyObject = Obj("JoySticks", canvas);
        JoySticks joySticks = joyObject.AddComponent<JoySticks>();
        joySticks.joySticks = Obj("Stick", joyObject).transform;

        GameObject managerObject = Obj("GameManager");
        GameManager gm = managerObject.AddComponent<GameManager>();
        startPanel.AddComponent<GameStart>().GameManager = managerObject;
        overPanel.AddComponent<GameOver>().audioSourceEffect = Audio(overPanel, "click");

        GameObject effects = Obj("EffectManager");
        EffectManager effectManager = effects.AddComponent<EffectManager>();
        effectManager.prefabBomb = Resources.Load("Prefab/Effect/Bomb") as GameObject;
        effectManager.prefabDeath = Resources.Load("Prefab/Effect/Death") as GameObject;
        effectManager.prefabGetStar = Resources.Load("Prefab/Effect/GetStar") as GameObject;
        effectManager.prefabWalk = Resources.Load("Prefab/Effect/Walk") as GameObject;

        gm.starBornGroup = starBorn;
        gm.roleBornGroup = roleBorn;
        gm.roleGroup = roles.transform;
        gm.obstacleGroup = obstacles.transform;
        gm.starGroup = stars.transform;
        gm.followerGroup = followers.transform;
        gm.joySticks = joySticks;
        gm.canvas = canvas;
        gm.UI = ui;
        gm.followerMgr = Obj("FollowerManager").AddComponent<FollowerManager>();
        gm.uiGameStart = startPanel;
        gm.uiGameOver = overPanel;
        gm.uiCD = Label("CountDown", ui).gameObject;
        gm.uiGameBeat = Label("Beat", ui).gameObject;
        gm.uiGameRank1Name = Label("Rank1Name", ui).gameObject;
        gm.uiGameRank1Star = Label("Rank1Star", ui).gameObject;
        gm.uiGameRank2Name = Label("Rank2Name", ui).gameObject;
        gm.uiGameRank2Star = Label("Rank2Star", ui).gameObject;
        gm.uiGameRank3Name = Label("Rank3Name", ui).gameObject;
        gm.uiGameRank3Star = Label("Rank3Star", ui).gameObject;
        gm.uiGameRankSelfName = Label("MyRankName", myRank).gameObject;
        gm.uiGameRankSelfStar = Label("MyRankStar", myRank).gameObject;
        gm.uiMyRank = myRank;
        gm.uiMyRankImage = myRank.AddComponent<Image>();
        gm.AimfeverTime = fever.fever_time;
        gm.Aimsec = fever.sec;
        gm.uiEndCup = cup;
        gm.uiEndNormal = normal;
        gm.uiEndCupImg = Obj("CupImage", cup);
        gm.uiEndCupImg.AddComponent<Image>();
        gm.uiEndCupBg = cup.GetComponent<AnimaCup>().img_bg;
        gm.uiEndCupBg.AddComponent<Image>();
        gm.uiEndStarCrown = Obj("StarCrown", overPanel);
        gm.uiEndBeatCrown = Obj("BeatCrown", overPanel);
        gm.uiEndRewardCrown = Obj("RewardCrown", overPanel);
        gm.uiEndNormalRank = Label("RankNumber", normal).gameObject;
        gm.playerGetStar = Label("GetStar", overPanel).gameObject;
        gm.playerBeat = Label("Knockouts", overPanel).gameObject;
        gm.playerReward = Label("Reward", overPanel).gameObject;
        gm.audioBgNormal = new AudioClip("bgNormal");
        gm.audioBgFever = new AudioClip("bgFever");
        gm.audioGameOverTop3 = new AudioClip("gameOverTop3");
        gm.audioSourceBG = Audio(managerObject, "bgNormal");
        gm.audioSourceEffect = Audio(managerObject, "chip");
        gm.randChipAudios.Add(new AudioClip("chip"));
    }

    static void BuildRoleSelect()
    {
        GameObject row = Obj("PlayerCanvas");
        GameObject canvas = Obj("Canvas");
        Select select = Obj("Select").AddComponent<Select>();
        select.PlayerCanvas = row;
        select.player_sp = row.transform;
        select.Canvas = canvas;
        select.gold_num = Label("Gold", canvas).gameObject;
        select.GetGold = Obj("GetGold", canvas, false);
        select.BtnBack = Obj("BtnBack", canvas);
        select.BtnGoldBuy = Obj("BtnGoldBuy", canvas, false);
        select.txt_gold = Label("GoldPrice", select.BtnGoldBuy);
        select.BtnRmbBuy = Obj("BtnRmbBuy", canvas, false);
        select.txt_rmb = Label("RmbPrice", select.BtnRmbBuy);
        select.task = Obj("Task", canvas, false);
        select.Task_txt = Label("TaskText", select.task);
        select.wacth_num = Label("WatchNum", select.task);
        select.wacth_Max = Label("WatchMax", select.task);
        select.PosGold = Obj("PosGold", canvas, true, new Vector3(-200, 300, 0)).transform;
        select.PosRmb = Obj("PosRmb", canvas, true, new Vector3(200, 300, 0)).transform;
        select.PosOne = Obj("PosOne", canvas, true, new Vector3(0, 300, 0)).transform;
        select.audioSource = Audio(select.gameObject, "click");
        Buttons["Select.OnBtnGold"] = select.BtnGoldBuy;
        Buttons["Select.OnBtnRmb"] = select.BtnRmbBuy;
        Buttons["Select.OnBtnBack"] = select.BtnBack;
    }

    static void BuildLockRole()
    {
        Obj("LockRole").AddComponent<UnlockRole>().Role_sp = Obj("RoleStand").transform;
    }
}
