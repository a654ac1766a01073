/*
 * Runs one timed round of a star-collecting arena. It creates obstacles, stars, the player, NPC
 * roles and pooled followers at child transforms of the map, then drives them every frame while
 * the state is Run. Awake must collect the spawn points before Start builds the scene. Start
 * expects the player to be the first entity, so that entity's uid becomes playerId. Each Run frame
 * counts the clock down, triggers fever once, respawns fallen obstacles, inactive stars and
 * followers, executes every entity and refreshes the star and kill rankings on the HUD. Setting
 * curState to Over calls GameOver, which turns the final star rank and kill count into gold, task
 * progress and PopCrashManager calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using AS;
using Random = UnityEngine.Random;

public class GameManager : MonoSingleton<GameManager> {

    public GameObject map;
    [Header("Map Points")]
    [Tooltip("星初始出生点")]
    public Transform starBornGroup;
    [Tooltip("星复活出生点")]
    public Transform starReviveGroup;
    [Tooltip("抓取物出生点")]
    public Transform obstacleSpawnGroup;
    [Tooltip("角色初始出生点")]
    public Transform roleBornGroup;
    [Tooltip("角色复活出生点")]
    public Transform roleReviveGroup;
    [Header("Container")]
    public Transform roleGroup;
    public Transform obstacleGroup;
    public Transform starGroup;
    public Transform followerGroup;
    [Space(10)]
    public JoySticks joySticks;
    public GameObject canvas;
    public GameObject UI;
    public FollowerManager followerMgr;
    public GameObject  uiGameStart;
    public GameObject  uiGameBeat;
    public GameObject  uiGameOver;
    public GameObject  uiGameRank1Name;
    public GameObject  uiGameRank2Name;
    public GameObject  uiGameRank3Name;
    public GameObject  uiGameRankSelfName;
    public GameObject  uiGameRank1Star;
    public GameObject  uiGameRank2Star;
    public GameObject  uiGameRank3Star;
    public GameObject  uiGameRankSelfStar;
    public GameObject uiMyRank;
    public Image uiMyRankImage;
    [HideInInspector]
    public Image uiMyRank4Image;
    [HideInInspector]
    public Image uiMyRank5Image;
    [HideInInspector]
    public Image uiMyRank6Image;
    [HideInInspector]
    public Image uiMyRank7Image;
    [HideInInspector]
    public Image uiMyRank8Image;
    public GameObject AimfeverTime;
    public GameObject Aimsec;
    public GameObject uiEndCup;
    public GameObject uiEndNormal;
    public GameObject  uiEndCupImg;
    public GameObject uiEndCupBg;
    public GameObject uiEndStarCrown;
    public GameObject uiEndBeatCrown;
    public GameObject uiEndRewardCrown;
    public GameObject uiEndNormalRank;
    public AudioClip audioBgNormal;
    public AudioClip audioBgFever;
    public AudioClip audioGameOverTop3;
    public AudioSource audioSourceBG;
    public AudioSource audioSourceEffect;
    /// <summary>
    /// Accumulates frame time for CountDown. Frame time is never negative, so the check there
    /// passes and resets it on every frame.
    /// </summary>
    float  timer;
    [HideInInspector]
    public CameraFollow cameraFollow;
    [HideInInspector]
    public int playerId;
    public GameObject uiCD;

    #region AudioEffect
    public List<AudioClip> randChipAudios = new List<AudioClip>();
    /// <summary>
    /// Seconds until the next random idle clip. Starting at 1 means the first clip plays about one
    /// second into Run.
    /// </summary>
    float _idleAudioPlayInterval = 1;
    #endregion

    #region GameLogic
    /// <summary>
    /// These three lists are filled in Awake from the children of the map's point groups.
    /// </summary>
    [HideInInspector]
    public List<Transform> starSpawnPoints = new List<Transform>();
    [HideInInspector]
    public List<Transform> obstacleSpawnPoints = new List<Transform>();
    [HideInInspector]
    public List<Transform> revivePoints = new List<Transform>();
    [HideInInspector]
    public List<Obstacle> obstacles = new List<Obstacle>();
    [HideInInspector]
    public List<Star> stars = new List<Star>();
    /// <summary>
    /// Scratch list that each SpawnStar tick refills with the stars that are currently inactive.
    /// </summary>
    List<Star> invalidStars = new List<Star>();
    /// <summary>
    /// Counts down to the next SpawnStar tick. Starting at zero makes the first tick happen on the
    /// first Run frame.
    /// </summary>
    float spawnStarDelta;
    /// <summary>
    /// Seconds between SpawnStar ticks; Fever halves it.
    /// </summary>
    float spawnStarInterval = GameConfig.sSpawnStarInterval;
    [HideInInspector]
    public List<Transform> followers = new List<Transform>();
    /// <summary>
    /// Same countdown scheme as spawnStarDelta, for SpawnFollower.
    /// </summary>
    float spawnFollowerDelta;
    float spawnFollowerInterval = GameConfig.sSpawnFollowerInterval;
    [HideInInspector]
    public List<Entity> entities = new List<Entity>();
    [HideInInspector]
    public List<RankCell> killRank = new List<RankCell>();
    /// <summary>
    /// When true, GetKillRank rebuilds killRank from the entities. Each rebuild clears it, so code
    /// that changes kill data must set it again for the ranking to refresh.
    /// </summary>
    [HideInInspector]
    public bool killRankDirty = true;
    [HideInInspector]
    public List<RankCell> starRank = new List<RankCell>();
    /// <summary>
    /// Same rule as killRankDirty, for GetStarRank.
    /// </summary>
    [HideInInspector]
    public bool starRankDirty = true;
    /// <summary>
    /// Remaining seconds of the round; Update lowers it and ends the round at zero or below.
    /// </summary>
    [HideInInspector]
    public float gameTimeCD = GameConfig.sGameTime;
    [HideInInspector]
    public float gameTime;
    /// <summary>
    /// Set to 30 in Start. It is both the remaining-time threshold that triggers Fever and the
    /// duration given to each SpeedBuff.
    /// </summary>
    [HideInInspector]
    public float feverTime;
    int playBeatNum;
    bool isFeverTime;
    /// <summary>
    /// Round phases. Init is the default value of _state, so a new manager starts in Init without
    /// running the setter.
    /// </summary>
    public enum State
    {
        Init,
        Run,
        Over
    }
    public enum ERank
    {
        one,
        two,
        three
    }
    Text rank1name;
    Text rank2name;
    Text rank3name;
    Text rank1Star;
    Text rank2Star;
    Text rank3Star;
    Text myRankName;
    Text myRankStar;
    Text playBeat;
    RoleNameConfig roleName;
    Task taskConfig;
    Role roleConfig;
    /// <summary>
    /// Zero-based position of the player in starRank. UiRankUpdate writes it only while starRank
    /// has at least three entries, and GetReward and GameOver index with it.
    /// </summary>
    int playRanking;
    /// <summary>
    /// Gold earned this round; Start zeroes it and GetReward adds to it.
    /// </summary>
    int playReward;
    int playGetStar;
    public GameObject playerGetStar;
    public GameObject playerBeat;
    public GameObject playerReward;
    State _state;
    [HideInInspector]
    public State curState
    {
        get { return _state; }
        set
        {
            switch (_state)
            {
                case State.Init:
                    break;
                case State.Over:
                    uiGameOver.SetActive(false);
                    break;
                case State.Run:
                    if (uiGameStart)
                    {
                        uiGameStart.SetActive(false);
                    }
                    break;
            }

            _state = value;
            switch (_state)
            {
                case State.Init:
                    gameTime = 0f;
                    uiGameOver.SetActive(false);
                    if (uiGameStart)
                        uiGameStart.SetActive(true);
                    break;
                case State.Run:
                    break;
                case State.Over:
                    GameOver();
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Collects spawn points from the children of each group. When a group is not assigned in the
    /// inspector, it falls back to a named child of the Map object. Star spawn points come from
    /// starReviveGroup; starBornGroup is used later only to count how many stars start active. If
    /// no Map is found, all three lists stay empty.
    /// </summary>
    void Awake()
    {
        if (map == null)
        {
            map = GameObject.Find("Map");
        }
        if (map)
        {
            if (starReviveGroup == null)
            {
                starReviveGroup = map.transform.Find("Star Points");
            }
            if (starReviveGroup)
            {
                for (int i = 0; i < starReviveGroup.childCount; i++)
                {
                    starSpawnPoints.Add(starReviveGroup.GetChild(i));
                }
            }
            if (roleReviveGroup == null)
            {
                roleReviveGroup = map.transform.Find("Revive Points");
            }
            if (roleReviveGroup)
            {
                for (int i = 0; i < roleReviveGroup.childCount; i++)
                {
                    revivePoints.Add(roleReviveGroup.GetChild(i));
                }
            }
            if (obstacleSpawnGroup == null)
            {
                obstacleSpawnGroup = map.transform.Find("Obstacle Points");
            }
            if (obstacleSpawnGroup)
            {
                for (int i = 0; i < obstacleSpawnGroup.childCount; i++)
                {
                    obstacleSpawnPoints.Add(obstacleSpawnGroup.GetChild(i));
                }
            }
        }
        else
        {
            Debug.LogError("miss Map node");
        }
    }

    /// <summary>
    /// Order matters here. Obstacles, stars and roles are created before entities[0] is read, and
    /// InitRoles adds the player first with uid 0. The state stays Init with the start panel shown
    /// until GameStart is called.
    /// </summary>
    void Start()
    {
        taskConfig = Singleton<GameConfig>.Instance.TaskConfig;
        roleName = Singleton<GameConfig>.Instance.RoleName;
        roleConfig = Singleton<GameConfig>.Instance.RoleConfig;
        // Seeds Unity's random generator from the clock ticks truncated to int, so spawn choices
        // differ between launches.
        Random.InitState((int)System.DateTime.Now.Ticks);
        cameraFollow = Camera.main.GetComponent<CameraFollow>();
        InitObstacles();
        InitStars();
        InitRoles();

        playBeat = uiGameBeat.GetComponent<Text>();
        playBeatNum = 0;
        playBeat.text = playBeatNum.ToString() ;//Text组件
        playerId = entities[0].uid;
        rank1Star = uiGameRank1Star.GetComponent<Text>();
        rank2Star = uiGameRank2Star.GetComponent<Text>();
        rank3Star = uiGameRank3Star.GetComponent<Text>();
        rank1name = uiGameRank1Name.GetComponent<Text>();
        rank2name = uiGameRank2Name.GetComponent<Text>();
        rank3name = uiGameRank3Name.GetComponent<Text>();
        myRankStar = uiGameRankSelfStar.GetComponent<Text>();
        myRankName = uiGameRankSelfName.GetComponent<Text>();
        audioSourceBG.clip = audioBgNormal;
        audioSourceBG.loop = true;
        audioSourceBG.Play();
        // Fever begins once fewer than 30 seconds remain.
        feverTime = 30;
        isFeverTime = false;
        UI.SetActive(false);
        uiGameStart.SetActive(true);
        playReward = 0;
        gameTimeCD = GameConfig.sGameTime;
    }

    /// <summary>
    /// All gameplay work happens only in Run; Init and Over frames do nothing here.
    /// </summary>
    void Update()
    {
        switch (curState)
        {
            case State.Init:
                break;
            case State.Run:
                gameTime += Time.deltaTime;
                gameTimeCD -= Time.deltaTime;
                CountDown(gameTimeCD);
                // isFeverTime makes Fever run once per round. With feverTime at 30, it fires on
                // the first frame the countdown drops below 30 seconds.
                if (!isFeverTime && gameTimeCD < feverTime)
                {
                    Fever();
                    isFeverTime = true;
                }
                // Assigning Over runs GameOver through the setter. The rest of this Run case still
                // executes for this frame, because the switch has already chosen it.
                if (gameTimeCD <= 0)
                {
                    curState = State.Over;
                }
                IdleAudioPlay();
                ResetObstacleValid();
                SpawnStar();
                SpawnFollower();
                foreach (var entity in entities)
                {
                    entity.Execute();
                }
                UiRankUpdate();

                // The player's kill count goes into the HUD label and into playBeatNum, which
                // GetReward converts to gold.
                GetKillRank();
                foreach (var cell in killRank)
                {
                    if (cell.uid == playerId)
                    {
                        playBeat.text = cell.count.ToString();
                        playBeatNum = cell.count;
                    }
                }
                break;
            case State.Over:
                break;
        }
    }

    /// <summary>
    /// Builds one RankCell per entity from its number of kill records and the time of the last one
    /// (0 when there are none). It then orders the cells with RankCell's own comparison. While
    /// killRankDirty is false, the cached list is returned unchanged.
    /// </summary>
    List<RankCell> GetKillRank()
    {
        if (killRankDirty)
        {
            killRank.Clear();
            foreach (var entity in entities)
            {
                var id = entity.uid;
                var name = entity.name;
                var count = entity.killDatas.Count;
                float lastTime = count > 0 ? entity.killDatas[count-1].time : 0;
                killRank.Add(new RankCell(id, name, count, lastTime));
            }
            killRank.Sort();
            killRankDirty = false;
        }
        return killRank;
    }

    /// <summary>
    /// Same caching scheme as GetKillRank, using each entity's starScore and the time it last got a
    /// star.
    /// </summary>
    List<RankCell> GetStarRank()
    {
        if (starRankDirty)
        {
            starRank.Clear();
            foreach (var entity in entities)
            {
                var id = entity.uid;
                var name = entity.name;
                var count = entity.starScore;
                var time = entity.preStarGetTime;
                starRank.Add(new RankCell(id, name, count, time));
            }
            starRank.Sort();
            starRankDirty = false;
        }
        return starRank;
    }

    /// <summary>
    /// Places the player and sRoleInitCount - 1 NPCs on born points. Each chosen point is removed
    /// from a copy of the list, so no two roles share one. Afterwards it puts one pooled follower
    /// beside each revive point.
    /// </summary>
    void InitRoles()
    {
        List<Transform> borns = new List<Transform>();
        if (roleBornGroup)
        {
            for (int i = 0; i < roleBornGroup.childCount; i++)
            {
                borns.Add(roleBornGroup.GetChild(i));
            }
        }
        int nextId = 0;
        var spawnpoints = new List<Transform>(borns);
        int ix = Random.Range(0, spawnpoints.Count);
        var tsPlayer = spawnpoints[ix];
        spawnpoints.RemoveAt(ix);
        GameObject player = Instantiate(Resources.Load("Prefab/Role/Player") as GameObject, tsPlayer.position, tsPlayer.rotation);
        player.transform.parent = roleGroup;
        // An empty stored player name falls back to a default label.
        if (PlayerPrefs.GetString("PlayerName")=="")
        {
            player.name = "Player玩家名";
        }
        else
        {
            player.name = PlayerPrefs.GetString("PlayerName");
        }
        var pkPlayer = player.GetComponent<PlayerController>();
        if (pkPlayer)
        {
            // nextId starts at 0, so the player gets uid 0 and the NPCs get 1, 2 and so on in
            // creation order.
            pkPlayer.uid = nextId++;
            pkPlayer.joySticks = joySticks;
            cameraFollow.SetTarget(pkPlayer);
            AddHud(player);
            AddEmoji(player);

            // The avatar path comes from the stored role name, with Retro_02 used when none is
            // stored.
            string rname = PlayerPrefs.GetString("NowRoleName");
            if (rname == "")
            { rname = "Retro_02"; }
            string path = "Prefab/Role/RoleSelect/" + rname;
            pkPlayer.LoadAvatar(path);
        }
        entities.Add(pkPlayer);

        Role roleConfig = Singleton<GameConfig>.Instance.RoleConfig;

        // The player counts as one of the sRoleInitCount roles.
        int initCount = GameConfig.sRoleInitCount - 1;
        for (int i = 0; i < initCount; i++)
        {
            ix = Random.Range(0, spawnpoints.Count);
            var tsRole = spawnpoints[ix];
            spawnpoints.RemoveAt(ix);
            GameObject role = Instantiate(Resources.Load("Prefab/Role/NPC") as GameObject, tsRole.position, tsRole.rotation);
            // Picks a random name entry. When its ChineseName is empty, the entry at half that
            // index is used instead; for example, index 7 falls back to entry 3.
            int length = roleName.RoleName.Length;
            int nameIndex = Random.Range(0, length);
            if(roleName.RoleName[nameIndex].ChineseName!= "")
            {
                role.name = roleName.RoleName[nameIndex].ChineseName;
            }
            else
            {
                role.name = roleName.RoleName[nameIndex/2].ChineseName;
            }
            role.transform.parent = roleGroup;
            var pkNpc = role.GetComponent<Entity>();
            if (pkNpc)
            {
                pkNpc.uid = nextId++;
                entities.Add(pkNpc);
            }
            AddHud(role);
            AddEmoji(role);
            // NPC camps are numbered from 1 in creation order.
            role.GetComponent<Camp>().id = i + 1;

            // Each NPC gets a random avatar from the role config, so NPCs can share an avatar.
            int randomIndex = Random.Range(0, roleConfig.PlayerConfig.Length);
            string rid = roleConfig.PlayerConfig[randomIndex].Role_id;
            string path = "Prefab/Role/RoleSelect/" + rid;
            pkNpc.LoadAvatar(path);
        }

        // spawnpoints now refers to revivePoints itself, not a copy. This loop only reads from it,
        // so revivePoints is left intact.
        spawnpoints = revivePoints;
        initCount = spawnpoints.Count;
        for (int i = 0; i < initCount; i++)
        {
            var ts = spawnpoints[i];
            var follower = followerMgr.GetPooledObject();
            // Random.Range(0, 2) with ints yields 0 or 1, so each axis takes a random side, 2 or -2.
            follower.transform.position = ts.position + new Vector3(Random.Range(0, 2)>0? 2 : -2, 0, Random.Range(0, 2)>0? 2 : -2);
            follower.transform.rotation = ts.rotation;
            follower.transform.parent = followerGroup;
        }
    }

    /// <summary>
    /// Returns the position of a uniformly random revive point; repeated calls can return the same
    /// point.
    /// </summary>
    public Vector3 GetRevivePoint()
    {
        int i = Random.Range(0, revivePoints.Count);
        return revivePoints[i].position;
    }

    /// <summary>
    /// Each tick tops the follower pool up toward sFollowerActiveCount, spawning the integer square
    /// root of the shortfall, so refills shrink as the field fills. With a limit of 50 and 34
    /// active, the shortfall is 16 and four followers appear; a shortfall of 3 gives one.
    /// </summary>
    void SpawnFollower()
    {
        spawnFollowerDelta -= Time.deltaTime;
        if (spawnFollowerDelta <= 0)
        {
            spawnFollowerDelta = spawnFollowerInterval;
            if (followerMgr.GetActiveCount() < GameConfig.sFollowerActiveCount)
            {
                int initCount = (int)Mathf.Sqrt(GameConfig.sFollowerActiveCount - followerMgr.GetActiveCount());
                // Copy of revivePoints. Each used point is removed, so followers spawned in one
                // tick land at different revive points.
                var spawnpoints = new List<Transform>(revivePoints);
                for (int i = 0; i < initCount; i++)
                {
                    int ix = Random.Range(0, spawnpoints.Count);
                    var ts = spawnpoints[ix];
                    var follower = followerMgr.GetPooledObject();
                    var pt = ts.position;
                    // The int overload of Random.Range excludes its upper bound, so each offset is
                    // a whole number from -3 to 2.
                    pt.x += Random.Range(-3, 3);
                    pt.z += Random.Range(-3, 3);
                    follower.transform.position = pt;
                    follower.transform.rotation = ts.rotation;
                    follower.transform.parent = followerGroup;
                    spawnpoints.RemoveAt(ix);
                }
            }
        }
    }

    /// <summary>
    /// Creates one inactive star one unit above each star spawn point. It then activates the first
    /// starBornGroup.childCount stars, and the rest wait for SpawnStar. If the Star prefab cannot
    /// be loaded, no stars are created.
    /// </summary>
    void InitStars()
    {
        List<Transform> spawnpoints = starSpawnPoints;
        GameObject prefab = Resources.Load("Prefab/Star/Star") as GameObject;
        if (prefab == null)
        {
            return;
        }

        for (int i = 0; i < spawnpoints.Count; i++)
        {
            Transform ts = spawnpoints[i];
            Vector3 pos = ts.position;
            pos.y += 1;
            var go = Instantiate(prefab, pos, ts.rotation);
            go.transform.parent = starGroup;
            go.SetActive(false);
            var star = go.GetComponent<Star>();
            if (star)
            {
                stars.Add(star);
            }
            else
            {
                Debug.LogError("miss component star");
            }

        }
       
        int length = starBornGroup.childCount;
        for( int i=0;i<length;i++)
        {
            stars[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Every spawnStarInterval seconds, reactivates one random inactive star, but only when more
    /// than 60% of all stars are inactive. With 10 stars, 7 inactive triggers a respawn and 6 does
    /// not; at most one star returns per tick.
    /// </summary>
    void SpawnStar()
    {
        spawnStarDelta -= Time.deltaTime;
        if (spawnStarDelta <= 0)
        {
            spawnStarDelta = spawnStarInterval;
            invalidStars.Clear();
            foreach (var star in stars)
            {
                if (!star.gameObject.activeSelf)
                {
                    invalidStars.Add(star);
                }
            }

            if (invalidStars.Count > stars.Count * 0.6)
            {
                int ix = Random.Range(0, invalidStars.Count);
                invalidStars[ix].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Places min(sObstacleInitCount, spawn point count) obstacles on distinct random spawn points.
    /// Prefabs cycle through Obstacle01 to Obstacle15 from a random start.
    /// </summary>
    void InitObstacles()
    {
        int obstaclePrefabCount = 15;
        var spawnpoints = new List<Transform>(obstacleSpawnPoints);
        int initCount = Mathf.Min(GameConfig.sObstacleInitCount, spawnpoints.Count);
        int index = Random.Range(0, obstaclePrefabCount);

        for (int i = 0; i < initCount; i++)
        {
            // In C#, the assignment stores the value computed from the old index, so the line
            // works out to index % 15 + 1. A start of 14 gives 15, then 1, 2 and so on, which
            // keeps the number in 1..15 for the D2 name format.
            index = (index++) % obstaclePrefabCount+1;
            int ix = Random.Range(0, spawnpoints.Count);
            var ts = spawnpoints[ix];
            spawnpoints.RemoveAt(ix);
            GameObject obstacle = Instantiate(Resources.Load(string.Format("Prefab/Obstacle/Obstacle{0:D2}", index)) as GameObject, ts.position, ts.rotation);
            var pkObstacle = obstacle.GetComponent<Obstacle>();
            if (pkObstacle)
            {
                obstacles.Add(pkObstacle);
            }
            else
            {
                Debug.LogError("miss component obstacle");
            }

            // The final position is the spawn point plus the obstacle's extendOffset, with a
            // jitter of -3 to 2 on x and z.
            Vector3 pos = ts.position + pkObstacle.extendOffset;
            pos.x += Random.Range(-3, 3);
            pos.z += Random.Range(-3, 3);
            obstacle.transform.position = pos;
            obstacle.transform.parent = obstacleGroup;
        }
    }

    /// <summary>
    /// Any obstacle that has fallen to y = -10 or lower goes back to a random obstacle spawn point,
    /// with its extendOffset and the same -3 to 2 jitter, and its state returns to NORMAL. The
    /// spawn list is copied only when a fallen obstacle exists. Used points are removed, so
    /// obstacles reset in the same frame get different points.
    /// </summary>
    void ResetObstacleValid()
    {
        List<Transform> spawnpoints = null;
        foreach (var ob in obstacles)
        {
            if (ob.transform.position.y <= -10)
            {
                if (spawnpoints == null)
                {
                    spawnpoints = new List<Transform>(obstacleSpawnPoints);
                }

                int ix = Random.Range(0, spawnpoints.Count);
                var pos = spawnpoints[ix].position + ob.extendOffset;
                pos.x += Random.Range(-3, 3);
                pos.z += Random.Range(-3, 3);
                ob.transform.position = pos;
                spawnpoints.RemoveAt(ix);
                ob.ChangeState(Obstacle.State.NORMAL);
            }
        }
    }

    /// <summary>
    /// Creates four emoji widgets for one entity under the canvas. Each widget is tied to the
    /// entity through PosByWorld, registered with it by emoji type and then hidden.
    /// </summary>
    void AddEmoji(GameObject people)
    {
        GameObject emojiSad = Instantiate(Resources.Load("Prefab/HUD/EmojiSad") as GameObject);
        // Passing false to SetParent keeps the prefab's local layout instead of its world
        // position.
        emojiSad.transform.SetParent(canvas.transform, false);
        emojiSad.GetComponent<PosByWorld>().people = people;
        people.GetComponent<Entity>().SetEmoji(Entity.EmojiType.kSad, emojiSad);
        emojiSad.SetActive(false);

        GameObject emojiSmile = Instantiate(Resources.Load("Prefab/HUD/EmojiSmile") as GameObject);
        emojiSmile.transform.SetParent(canvas.transform, false);
        emojiSmile.GetComponent<PosByWorld>().people = people;
        people.GetComponent<Entity>().SetEmoji(Entity.EmojiType.kSmile, emojiSmile);
        emojiSmile.SetActive(false);

        GameObject emojiLaugh = Instantiate(Resources.Load("Prefab/HUD/EmojiLaugh") as GameObject);
        emojiLaugh.transform.SetParent(canvas.transform, false);
        emojiLaugh.GetComponent<PosByWorld>().people = people;
        people.GetComponent<Entity>().SetEmoji(Entity.EmojiType.kLaugh, emojiLaugh);
        emojiLaugh.SetActive(false);

        GameObject emojiTease = Instantiate(Resources.Load("Prefab/HUD/EmojiTease") as GameObject);
        emojiTease.transform.SetParent(canvas.transform, false);
        emojiTease.GetComponent<PosByWorld>().people = people;
        people.GetComponent<Entity>().SetEmoji(Entity.EmojiType.kTease, emojiTease);
        emojiTease.SetActive(false);
    }

    /// <summary>
    /// Gives an entity a star HUD widget on the canvas that follows it through PosByWorld. Unlike
    /// the emojis, it starts visible.
    /// </summary>
    void AddHud(GameObject people)
    {
        GameObject hud = Instantiate(Resources.Load("Prefab/HUD/star") as GameObject);
        hud.transform.SetParent(canvas.transform, false);
        hud.GetComponent<PosByWorld>().people = people;
        people.GetComponent<Entity>().SetStar(hud);
        hud.SetActive(true);
    }
    /// <summary>
    /// The parameter shadows the gameTime field; decrementing it has no effect outside. The label
    /// shows whole minutes and whole seconds formatted to two digits.
    /// </summary>
    void CountDown(float gameTime)
    {
        if (uiCD)
        {
            // Example: 95.4 seconds left gives m = 1 and s = 35.4, shown as 1:35.
            int m = (int)(gameTime / 60);//分
            float s = gameTime % 60;//秒
            timer += Time.deltaTime;
            if (timer >= 0)
            {
                timer = 0;
                 gameTime -= 1;
                 uiCD.GetComponent<Text>().text= m.ToString()+":"+string.Format("{0:00}", (int)s);//Text组件
                if (uiCD.GetComponent<Text>().text == "0:30")
                {
                    Debug.Log("wtf");
                }
            }

        }
    }
    /// <summary>
    /// Writes the top three star-rank entries to the leaderboard and finds the player's position.
    /// In the top three, the separate self row is hidden. Otherwise the row shows the player's
    /// score and loads the Rank/rank{n} sprite for the one-based place, so fifth place loads
    /// Rank/rank5. Nothing updates while fewer than three entities exist.
    /// </summary>
    void UiRankUpdate()
    {
        var starRank = GetStarRank();
        if (starRank.Count >= 3)
        {
            rank1Star.text =starRank[0].count.ToString() ;//Text组件
            rank1name.text = starRank[0].name;//Text组件
            rank2Star.text = starRank[1].count.ToString() ;//Text组件
            rank2name.text = starRank[1].name;//Text组件
            rank3Star.text = starRank[2].count.ToString() ;//Text组件
            rank3name.text = starRank[2].name;//Text组件
            for (int i = 0; i < starRank.Count; i++)
            {
                if (starRank[i].uid == playerId)
                {
                    if (i < 3)
                    {
                        uiMyRank.SetActive(false);
                        playRanking = i;
                    }
                    else
                    {
                        uiMyRank.SetActive(true);
                        myRankStar.text = starRank[i].count.ToString();//Text组件
                        myRankName.text = starRank[i].name;//Text组件
                        playRanking = i;
                        int r = i+1;
                        uiMyRankImage.sprite = Resources.Load("Rank/rank" + r.ToString(), typeof(Sprite)) as Sprite;
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the fever phase. It plays the canvas effect if present and gives every entity a
    /// SpeedBuff of 20% of its current MoveSpeed for feverTime seconds. It also halves the star and
    /// follower spawn intervals and switches the looping music. The new intervals apply after the
    /// pending countdowns, since each delta is reloaded only when it expires.
    /// </summary>
    void Fever()
    {
        FeverTime feverTimeEffect=canvas.GetComponent<FeverTime>();
        if (feverTimeEffect)
        {
            feverTimeEffect.FeverTimeGo();
        }
        foreach (var entity in entities)
        {
            entity.gameObject.AddComponent<SpeedBuff>().SetData(entity, entity.MoveSpeed * 0.2f, feverTime);
        }
        spawnStarInterval = GameConfig.sSpawnStarInterval * 0.5f;
        spawnFollowerInterval = GameConfig.sSpawnFollowerInterval * 0.5f;
        audioSourceBG.clip = audioBgFever;
        audioSourceBG.loop = true;
        audioSourceBG.Play();
    }
    /// <summary>
    /// Whenever the countdown expires, plays one random clip from randChipAudios once. It then
    /// waits a new whole-number delay of 15 to 19 seconds, because the int overload of Random.Range
    /// excludes 20.
    /// </summary>
    void IdleAudioPlay()
    {
        if (audioSourceEffect)
        {
            _idleAudioPlayInterval -= Time.deltaTime;
            if (_idleAudioPlayInterval <= 0)
            {
                _idleAudioPlayInterval = Random.Range(15, 20);
                int ix = Random.Range(0, randChipAudios.Count);
                audioSourceEffect.clip = randChipAudios[ix];
                audioSourceEffect.loop = false;
                audioSourceEffect.Play();
            }
        }
    }

    /// <summary>
    /// Entry point that leaves Init. It hides the start panel, shows the HUD, switches to Run so
    /// Update starts the round, and notifies PopCrashManager.
    /// </summary>
    public void GameStart()
    {
        if (uiGameStart)
        {
            uiGameStart.SetActive(false);
        }
        UI.SetActive(true);
        curState = State.Run;
        MonoSingleton<PopCrashManager>.Instance.StartGame();
    }

    /// <summary>
    /// Shows the cup panel for the top three and the plain panel otherwise, then adds gold by
    /// place: 200, 150, 100 or 50, plus 20 per kill. Example: fifth place with 4 kills gives 50 +
    /// 80 = 130. First place also records STARFIRST task progress.
    /// </summary>
    void GetReward()
    {
        if (playRanking<3)
        {
            uiEndCup.SetActive(true);
            uiEndNormal.SetActive(false);
        }
        else
        {
            uiEndCup.SetActive(false);
            uiEndNormal.SetActive(true);
        }
        if (playRanking==0)
        {
            playReward += 200;
            uiEndCupImg.GetComponent<Image>().sprite = Resources.Load("Rank/rank1", typeof(Sprite)) as Sprite;
            uiEndCupBg.GetComponent<Image>().sprite = Resources.Load("Rank/rank1ring", typeof(Sprite)) as Sprite;
            Singleton<GameConfig>.Instance.SaveTaskConfig(ETaskType.STARFIRST, "1");
        }
        else if (playRanking == 1)
        {
            playReward += 150;
            uiEndCupImg.GetComponent<Image>().sprite = Resources.Load("Rank/rank2", typeof(Sprite)) as Sprite;
            uiEndCupBg.GetComponent<Image>().sprite = Resources.Load("Rank/rank2ring", typeof(Sprite)) as Sprite;
        }
        else if (playRanking == 2)
        {
            playReward += 100;
            uiEndCupImg.GetComponent<Image>().sprite = Resources.Load("Rank/rank3", typeof(Sprite)) as Sprite;
            uiEndCupBg.GetComponent<Image>().sprite = Resources.Load("Rank/rank3ring", typeof(Sprite)) as Sprite;
        }
        else
        {
            playReward += 50;
            int r = playRanking+1;
            // Shows the one-based place; playRanking 4 shows 5.
            uiEndNormalRank.GetComponent<Text>().text= r.ToString() ;//Text组件
        }
        playReward += playBeatNum * 20;
    }
    /// <summary>
    /// A top-three finish switches the background to a one-shot fanfare. The star count comes from
    /// starRank at the player's position, and the kill count is parsed back from the HUD label. The
    /// reward is added to the Gold value in PlayerPrefs before task progress and PopCrashManager
    /// results are saved.
    /// </summary>
    void GameOver()
    {
        if (playRanking <= 2)
        {
            audioSourceBG.clip = audioGameOverTop3;
            audioSourceBG.loop = false;
            audioSourceBG.Play();
        }
        GetReward();
        var ngetStar = starRank[playRanking].count;
        uiGameOver.SetActive(true);
        playerBeat.GetComponent<Text>().text = playBeat.text;
        playerGetStar.GetComponent<Text>().text = ngetStar.ToString();
        playerReward.GetComponent<Text>().text = playReward.ToString();
        int nowGold = PlayerPrefs.GetInt("Gold");
        nowGold += playReward;
        PlayerPrefs.SetInt("Gold", nowGold);
        Singleton<GameConfig>.Instance.SaveTaskConfig(ETaskType.KILLER, playBeat.text);
        Singleton<GameConfig>.Instance.SaveTaskConfig(ETaskType.PLAYSTAR, "1");
        Singleton<GameConfig>.Instance.SaveTaskConfig(ETaskType.PLAYALL, "1");
        Singleton<GameConfig>.Instance.UnLockRoleUpdate();
        // The player's zero-based place selects the matching GameRank entry reported to
        // PopCrashManager.
        MonoSingleton<PopCrashManager>.Instance.StarGameRank(MonoSingleton<PopCrashManager>.Instance.GameRank[playRanking]);
        MonoSingleton<PopCrashManager>.Instance.OverGame();
        string sectionStar =MonoSingleton<PopCrashManager>.Instance.GetSection(ngetStar);
        MonoSingleton<PopCrashManager>.Instance.GetProp("star", sectionStar);
        int playBeatInt = int.Parse(playBeat.text);
        string sectionBeat = MonoSingleton<PopCrashManager>.Instance.GetSection(playBeatInt);
        MonoSingleton<PopCrashManager>.Instance.GetProp("beat", sectionBeat);

    }
}
