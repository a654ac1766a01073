/*
 * Base behaviour for a character that moves on a NavMesh, picks up obstacles and throws them at
 * characters of other camps, collects stars and gathers followers. Each Execute call runs the
 * state machine, then the warning timer, then the post-hit physics timer, then the subclass hook
 * OnExecute. Grab parents an obstacle to the character, and Fire or DoFire releases it with an
 * impulse. A hit goes through OnHitByObstacle into CollideState, whose EnterCollideState drops the
 * obstacle, sheds followers, costs a life and hands the body to physics. Dead passes all stars to
 * the last hitter. Awake builds the ring arrow and Start fetches the agent, rigidbody and collider
 * that later calls use unchecked.
 */
using System.Collections.Generic;
using UnityEngine;
using AS;
using UnityEngine.AI;

/// <summary>
/// Start fetches Camp and NavMeshAgent with GetComponent and uses both without a null check, so
/// both must be present.
/// </summary>
[RequireComponent(typeof(Camp))]
[RequireComponent(typeof(NavMeshAgent))]
public abstract class Entity : FSMEntity
{
    //------vars-------
    private float _moveSpeed = 3;
    private float _turnSpeed = 3;
    #region [AI params]
    [HideInInspector]
    public float seekTargetInterval = 2;
    [HideInInspector]
    public float seekTargetIntervalDelta = 0;
    [HideInInspector]
    public float seekObstacleInterval = 2;
    [HideInInspector]
    public float seekObstacleIntervalDelta = 0;
    #endregion
    [HideInInspector]
    private float _fireDistance = GameConfig.sFireRange;
    /// <summary>
    /// Base range; UpdateFollowersOnCountChange rebuilds FireDistance from this value plus a bonus
    /// per follower.
    /// </summary>
    private float _fireDistanceOrigin = GameConfig.sFireRange;
    [HideInInspector]
    private float fireAngle = 40;
    private float _fireForce = GameConfig.sFireForce;
    /// <summary>
    /// Base force; FireForce is rebuilt from this value plus a bonus per follower.
    /// </summary>
    private float _fireForceOrigin = GameConfig.sFireForce;
    [HideInInspector]
    public float fireInterval = 1;
    [HideInInspector]
    public int maxFollowerCount = 5;

    [HideInInspector]
    protected GameObject _avatarModel;
    [HideInInspector]
    protected Animator _animator;

    public enum EmojiType
    {
        kSad,
        kSmile,
        kLaugh,
        kTease,
    }
    public GameObject starNum;
    /// <summary>
    /// Emoji currently on screen, kept so the next ShowEmoji can hide it first.
    /// </summary>
    private GameObject _preEmoji;
    Dictionary<EmojiType, GameObject> mEmoji = new Dictionary<EmojiType, GameObject>();
    public GameObject arrow;
    /// <summary>
    /// One slot per ring child Tube001 to Tube006, filled by InitArrow in that order, with null
    /// where a child is missing.
    /// </summary>
    List<GameObject> _arrows = new List<GameObject>();
    GameObject _fireRangeIndicate;

    [HideInInspector]
    public Transform obstaclesGroup;
    [HideInInspector]
    public Transform starsGroup;
    [HideInInspector]
    public Transform rolesGroup;
    [HideInInspector]
    public Transform followersGroup;

    //Grab
    [HideInInspector]
    public int starScore = 0;
    /// <summary>
    /// Game time of the most recent positive star change; losses leave it untouched.
    /// </summary>
    public float preStarGetTime = 0;
    [HideInInspector]
    public int hitCount = 0;
    [HideInInspector]
    public int beHitCount = 0;

    private bool _isMoving = false;
    private bool _canGetFollower = true;
    private Camp _camp;
    public int uid;
    
    protected NavMeshAgent _navMeshAgent;

    [HideInInspector]
    public int grabOnstacleCount = 0;
    [HideInInspector]
    public Entity targetEntity;
    /// <summary>
    /// Backing field for GrabObstacle; set it only through the property so the count, indicator,
    /// animator and followers stay in step.
    /// </summary>
    private Obstacle _grabObstacle;

    //---Follower---
    [HideInInspector]
    public List<Follower> followers = new List<Follower>();
    //---Kill Info
    [HideInInspector]
    public List<KillData> killDatas = new List<KillData>();
    /// <summary>
    /// One entry per death, holding the killer's uid or -1 when no hitter was recorded, and the
    /// game time.
    /// </summary>
    [HideInInspector]
    public List<KillData> bekilledDatas = new List<KillData>();
    //Life
    private int _life = 1;


    //Move Direction
    protected Vector3 _direction = Vector3.zero;
    protected Vector3 _targetDirect = Vector3.zero;

    //Afer hit state
    [HideInInspector]
    public float collideOpenTimeRemain = 0;
    [HideInInspector]
    public float collideStateTimeRemain = 0;
    protected Rigidbody _rigidbody;
    protected Collider _collider;

    //Fire
    [HideInInspector]
    public float fireDelta = 0;
    [HideInInspector]
    public float fireDelay = 0;
    [HideInInspector]
    public Vector3 fireDir = Vector3.zero;

    [HideInInspector]
    public float reviveDelayTime = 0;

    [HideInInspector]
    public Entity preHitMeEntity = null;

    /// <summary>
    /// Seconds left in the warning window opened by WillBeAttack; zero or below means no window is
    /// open.
    /// </summary>
    private float _warningTime = 0;
    /// <summary>
    /// Followers lost and hits taken while the window is open; UpdateWarningState clears both when
    /// the window ends.
    /// </summary>
    private int _loseFollowerInWarningTime = 0;
    private int _beHitCountInWarningTime = 0;

    //----Effect---
    GameObject _walkSmokeEffect;
    //range indictor
    AttackRangeIndicate _attackRangeIndicate;

    //----------------Audio-Clips------------------
    public AudioClip audioClipGetStar;
    public AudioClip audioClipGetObstacle;
    public AudioClip audioClipFire;
    public AudioClip audioClipBeHit;

    public AudioSource audioSourceRun;
    public AudioSource audioSourceEffect;

    //----------------GM Params-------------------
    private static int _sArrowCount = 0;
    private static Color[] arrowColors = new Color[]{
        new Color(108f/255, 289f/255, 74f/255),new Color(246f/255, 47f/225, 47f/255)
        ,new Color(68f/255, 68f/225, 144f/255),new Color(204f/255, 129f/225, 255f/255)
        ,new Color(52f/255, 47f/225, 255f/255),new Color(74f/255, 232f/225, 255f/255)
        ,new Color(255f/255, 272f/255, 0f),new Color(255f/255, 151f/225, 50f/255)
        ,new Color(255f/255, 74f/225, 202f/255),new Color(42f/255, 164f/225, 39f/255)
    };

    /// <summary>
    /// Leader-local slots for followers, all behind or beside the leader; UpdateFollowersOffset
    /// wraps past the fifth.
    /// </summary>
    private static Vector3[] offsetFollowers = new Vector3[]{
        new Vector3(0.7f,0,-0.7f),
        new Vector3(-0.7f,0,-0.7f),
        new Vector3(0,0,1),
        new Vector3(0.9f,0,0.4f),
        new Vector3(-0.9f,0,0.4f)
    };

    /****Properties****/

    #region [Other properties]
    public float MoveSpeed
    {
        get { return _moveSpeed; }
        // Before Start the agent field is still null, so the value is only stored; Start then
        // assigns the configured speed, which reaches the agent.
        set { _moveSpeed = value;
            if (_navMeshAgent)
            {
                _navMeshAgent.speed = _moveSpeed;
            }
        }
    }

    public float TurnSpeed
    {
        get { return _turnSpeed; }
        set { _turnSpeed = value; }
    }

    public float FireDistance
    {
         get { return _fireDistance; }
        // Redraws the range fan with the new radius so the indicator follows follower bonuses.
        set { _fireDistance = value; 
            if(_attackRangeIndicate)
            {
                _attackRangeIndicate.UpdateFan(fireAngle*2,_fireDistance,10);
            }
        }
    }

    public float FireForce
    {
        get { return _fireForce; }
        set { _fireForce = value; }
    }

    public void ShowEmoji(EmojiType type)
    {
        // Hides the previous emoji before showing the new one. An unregistered type still hides
        // the old emoji but leaves _preEmoji unchanged.
        if(_preEmoji)
        {
            var pos = _preEmoji.GetComponent<PosByWorld>();
            if (pos)
            {
                pos.Hide();
            }
        }
        if(mEmoji.ContainsKey(type))
        {
            var posByWorld = mEmoji[type].GetComponent<PosByWorld>();
            if (posByWorld)
            {
                posByWorld.Show(1);
            }
            _preEmoji = mEmoji[type];
        }
    }
    public void SetEmoji(EmojiType type, GameObject emoji)
    {
        // Dictionary.Add throws when the same type is registered twice, so each emoji type can be
        // set only once.
        mEmoji.Add(type,emoji);
    }
    public void SetStar(GameObject star)
    {
        starNum = star;
    }

    public int FollowerCount
    {
        get { return followers.Count; }
    }

    public bool IsMoving
    {
        get{return _isMoving;}
        set
        {
            // Acts only on a real change, so setting true every frame does not restart the run
            // sound or re-send the animator bool.
            if(value != _isMoving)
            {
                _isMoving = value;
                if(_animator)
                {
                    _animator.SetBool("run",value);
                }

                if (audioSourceRun)
                {
                    if(value)
                    {
                        audioSourceRun.Play();
                    }
                    else
                    {
                        audioSourceRun.Stop();
                    }
                }
            }
        }
    }

    public bool CanGetFollower
    {
        get { return _canGetFollower; }
        set { _canGetFollower = value; }
    }

    public bool CollideOpen
    {
        // The rigidbody is non-kinematic only while SetCollideOpen(true, ...) is in force, so this
        // reads as "physics owns the body".
        get{ return !_rigidbody.isKinematic; }
    }

    public void SetCollideOpen(bool open,float time)
    {
        // Open means a dynamic body with a solid collider that can be knocked around. Closed means
        // kinematic plus trigger, so the agent drives the position and contacts are only detected.
        // The time is read by Execute only while open.
        _rigidbody.isKinematic = !open;
        _collider.isTrigger = !open;
        collideStateTimeRemain = time;
    }

    public Camp camp { get { return _camp; } }
    public NavMeshAgent navMeshAgent { get { return _navMeshAgent; } }

    public bool NavMeshOpen
    {
        // Both conditions are needed because agent calls such as SetDestination and isStopped fail
        // on an agent that is disabled or off the mesh.
        get { return _navMeshAgent.isActiveAndEnabled && _navMeshAgent.isOnNavMesh; }
        set {
            if (value)
            {
                //避免navmesh上的障碍物运动报错
                _navMeshAgent.enabled = true;
                if (_navMeshAgent.isOnNavMesh)
                {
                    _navMeshAgent.isStopped = false;
                }
            }
            else
            {
                // isStopped may only be touched on an enabled agent that is on the mesh, so it is
                // set before the agent is disabled and only when both hold.
                if (_navMeshAgent.enabled && _navMeshAgent.isOnNavMesh)
                {
                    _navMeshAgent.isStopped = true;
                }
                
                _navMeshAgent.enabled = false;
            }
            
        }
    }

    protected Obstacle GrabObstacle
    {

        get { return _grabObstacle; }
        set {
            // Replacing a held obstacle with another logs an error but still goes ahead, so the
            // old obstacle stays parented to this character.
            if (_grabObstacle && value)
            {
                Debug.LogError("！！！------Check------！！！");
            }

            _grabObstacle = value;
            if (value)
            {
                // Counts every pickup, because every non-null assignment adds one; clearing with
                // null never lowers it.
                grabOnstacleCount++;
            }

            if (_fireRangeIndicate)
            {
                _fireRangeIndicate.SetActive(value != null);
            }

            if (_animator)
            {
                _animator.SetFloat("grab",value != null?1:0);
            }

            //Update followers
            foreach (var follower in followers)
            {
                // Followers copy the grab pose, and AddFollower copies it to a newcomer, so every
                // follower matches the leader.
                follower.GrabObstacle = value != null;
            }
        }
    }
    #endregion

    //---------------------Unity Method---------------------
    protected void Awake()
    {
        // The arrow is built in Awake because Start immediately shows it and sets its level.
        InitArrow();
    }

    // Use this for initialization
    protected void Start()
    {
        // Each group is looked up by scene object name only when the inspector left it empty. A
        // missing object is logged and leaves the field null, which later lookups such as FindStar
        // dereference.
        gameObject.tag = "Player";

        if (obstaclesGroup == null)
        {
            GameObject obstaclesObject = GameObject.Find("Obstacles");
            if (obstaclesObject)
            {
                obstaclesGroup = obstaclesObject.transform;
            }
            else
            {
                Debug.LogError("Missing Obstacles");
            }
        }

        if (rolesGroup == null)
        {
            GameObject rolesObject = GameObject.Find("Roles");
            if (rolesObject)
            {
                rolesGroup = rolesObject.transform;
            }
            else
            {
                Debug.LogError("Missing Roles");
            }
        }

        if (starsGroup == null)
        {
            GameObject starsObject = GameObject.Find("Stars");
            if (starsObject)
            {
                starsGroup = starsObject.transform;
            }
            else
            {
                Debug.LogError("Missing Roles");
            }
        }

        if (followersGroup == null)
        {
            GameObject followersObject = GameObject.Find("Followers");
            if (followersObject)
            {
                followersGroup = followersObject.transform;
            }
            else
            {
                Debug.LogError("Missing Roles");
            }
        }

        //Init rotation
        transform.rotation = Quaternion.Euler(0,180,0);

        _camp = GetComponent<Camp>();
        _navMeshAgent = GetComponent<NavMeshAgent>();
        // Keeps the priority inside NavMeshAgent's 0 to 99 range: uid 3 gives 13, while uid 95 and
        // above all give 99.
        _navMeshAgent.avoidancePriority = Mathf.Min(10 + uid, 99);
        MoveSpeed = GameConfig.sEntityMoveSpeed;

        _rigidbody = GetComponent<Rigidbody>();
        _collider = GetComponent<Collider>();
        // The agent is enabled before the collider is closed, so the character starts under
        // navigation with a kinematic trigger body.
        NavMeshOpen = true;
        SetCollideOpen(false,0);

        SetArrowShow(true);
        UpdateArrow(followers.Count);

        _walkSmokeEffect = MonoSingleton<EffectManager>.Instance.GetEffect(EffectManager.EffectType.kWalk, true, false);
        _walkSmokeEffect.transform.parent = this.gameObject.transform;
        _walkSmokeEffect.transform.localPosition = Vector3.zero;

        _attackRangeIndicate = GetComponent<AttackRangeIndicate>();

        if (_attackRangeIndicate)
        {
            _attackRangeIndicate.SetMeshFan(fireAngle * 2, FireDistance, 10);
        }
    }

    public void LoadAvatar(string path)
    {
        // A missing resource returns quietly and keeps any current avatar and animator.
        GameObject avatarPrefab = Resources.Load(path) as GameObject;
        if (avatarPrefab == null)
        {
            return;
        }
        _avatarModel = Instantiate(avatarPrefab, Vector3.zero, Quaternion.identity);
        _avatarModel.transform.parent = this.gameObject.transform;
        _avatarModel.transform.localPosition = Vector3.zero;
        _avatarModel.transform.localRotation = Quaternion.identity;

        _animator = _avatarModel.GetComponent<Animator>();
    }

    public GameObject GetAvatar()
    {
        return _avatarModel;
    }

    public void RemoveAvatar()
    {
        if(_avatarModel)
        {
            Destroy(_avatarModel);
        }
    }

    public void SetAvatar(GameObject avatar)
    {
        // Destroys the old model first. _animator is replaced only by the lookup below, which is
        // null when the new model has no Animator.
        RemoveAvatar();

        _avatarModel = avatar;
        _avatarModel.transform.parent = this.gameObject.transform;
        _avatarModel.transform.localPosition = Vector3.zero;
        _avatarModel.transform.localRotation = Quaternion.identity;
        
        _animator = _avatarModel.GetComponent<Animator>();
    }
    //--------------------Execute-----------------------

    public void Execute()
    {
        // The state machine runs first, so a state change this frame sees collide timers that have
        // not yet ticked.
        fsm.Execute();
        UpdateWarningState();

        //Collide
        if (CollideOpen)
        {
            // Counts down only while physics is open; at zero or below the body goes back to
            // kinematic and the timer resets to 0.
            collideStateTimeRemain -= Time.deltaTime;
            if(collideStateTimeRemain <= 0)
            {
                SetCollideOpen(false,0);
            }
        }
        OnExecute();   
    }

    public void SetArrowShow(bool flag)
    {
        arrow.SetActive(flag);
    }

    public void InitArrow()
    {
        // The post-increment reads the shared counter and then advances it: the first entity gets
        // colour 0, the second colour 1, and the eleventh colour 0 again.
        int colorIndex = _sArrowCount++ % arrowColors.Length;
        Material material = new Material(Shader.Find("AS/RingArrow"));
        material.SetColor("_Color",arrowColors[colorIndex]);
        material.renderQueue = 2001;
        
        Transform tranArrow = arrow.transform;
        MeshRenderer[] meshRenderers = tranArrow.GetComponentsInChildren<MeshRenderer>();
        foreach(var item in meshRenderers)
        {
            item.material = material;
        }
        // Children are looked up as Tube001 to Tube006, so _arrows always gets six entries with
        // index 0 for Tube001.
        for (int i = 1; i <= 6;i++)
        {
            string arrowName = string.Format("Tube{0:d3}", i);
            Transform tranTube = tranArrow.Find(arrowName);
            if(tranTube)
            {
                _arrows.Add(tranTube.gameObject);
            }else
            {
                _arrows.Add(null);
            }
        }
        // The ring is hidden until Start calls SetArrowShow(true).
        arrow.SetActive(false);

        Transform trans = arrow.transform.Find("indicate");
        if(trans)
        {
            _fireRangeIndicate = trans.gameObject;
            _fireRangeIndicate.SetActive(false);
        }
    }

    public void UpdateArrow(int level)
    {
        for(int index = 0; index < _arrows.Count;index++)
        {
            // Exactly one tube is shown, the one whose index equals the level: no followers shows
            // Tube001 and five show Tube006. A level of 6 or more hides every tube.
            _arrows[index].SetActive(index == level);
        }
    }

    public void SetMoveStopDistance(float stoppingDistance)
    {
        if(NavMeshOpen)
        {
            _navMeshAgent.stoppingDistance = stoppingDistance;
        }
    }

    public void SetMoveDestination(Vector3 destination)
    {
        if (NavMeshOpen)
        {
            // Sets the moving flag together with the path, so the run animation and sound start at
            // once; CancelDestination does not clear it.
            IsMoving = true;
            //Navigation
            _navMeshAgent.isStopped = false;
            _navMeshAgent.SetDestination(destination);
        }else
        {
            Debug.LogError("Check");
        }
    }

    public void CancelDestination()
    {
        if (NavMeshOpen)
        {
            _navMeshAgent.isStopped = true;
        }
    }

    public void Move(Vector3 direction, float distance)
    {
        // Directions shorter than 0.01 units are ignored, so the last facing and _direction are
        // kept when input is near zero.
        if(direction.sqrMagnitude < 0.0001)
        {
            return;
        }

        if(!_navMeshAgent.isActiveAndEnabled)
        {
            return;
        }

        _direction = direction.normalized;
        if (direction != Vector3.zero)
        {
            // Turns only part of the way each frame: at 60 fps with TurnSpeed 3, t is 0.05, so it
            // turns 5% of the remaining angle.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_direction), Time.deltaTime * TurnSpeed);
        }

        // agent.Move shifts the agent directly by the offset and keeps it on the mesh, with no
        // path planning.
        _navMeshAgent.Move(_direction * distance);

        _targetDirect = _direction;
        IsMoving = true;
    }

    public void MoveStop()
    {
        IsMoving = false;
    }

    public bool CanGrabObstacle()
    {
        // No pickup while already holding one, while in the post-hit state, or while dead.
        return !IsGrabObstacle() && fsm.CurrentState != CollideState.Instance && fsm.CurrentState != DeadState.Instance;
    }

    public bool CanFire()
    {
        return IsGrabObstacle();
    }

    public bool IsGrabObstacle()
    {
        return GrabObstacle != null;
    }

    public bool Grab(Obstacle obstacle)
    {
        // CanGrab is asked of the obstacle as well, so an obstacle that is already taken or in
        // flight is refused.
        if (CanGrabObstacle()
        && obstacle.CanGrab)
        {
            //Add Audio
            if (audioSourceEffect && audioClipGetObstacle)
            {
                audioSourceEffect.clip = audioClipGetObstacle;
                audioSourceEffect.Play();
            }

            //Transform
            obstacle.transform.parent = this.transform;
            // Held above the head at 1.5 plus the obstacle's own vertical offset, facing the same
            // way as the character.
            obstacle.transform.localPosition = new Vector3(0f, 1.5f + obstacle.extendOffset.y, 0f);
            obstacle.transform.localRotation = Quaternion.identity;

            // The property setter runs before BeGrabbed, so the count, indicator, animator and
            // followers are updated before the obstacle reacts.
            GrabObstacle = obstacle;

            GrabObstacle.BeGrabbed(this);

            return true;
        }
        else
        {
            return false;
        }
    }

    protected bool Fire()
    {
        // The default throw goes along the current facing with the follower-boosted force.
        return Fire(transform.forward,FireForce);
    }

    protected bool Fire(Vector3 dir)
    {
        return Fire(dir,FireForce);
    }

    protected bool Fire(Vector3 dir, float force)
    {

        if (CanFire())
        {
            //Animator
            if (_animator)
            {
                _animator.SetTrigger("fire");
            }

            //Add Audio
            if (audioSourceEffect && audioClipFire)
            {
                audioSourceEffect.clip = audioClipFire;
                audioSourceEffect.Play();
            }

            //Throw
            GrabObstacle.gameObject.transform.parent = obstaclesGroup;
            GrabObstacle.BeThrown(_camp.id, this, targetEntity, dir * force, ForceMode.Impulse);

            // Clearing the hold hides the range indicator and resets the grab pose on the animator
            // and on the followers.
            GrabObstacle = null;

            return true;
        }
        return false;
    }

    public void DropObstacle()
    {
        // Drops only an obstacle the obstacle itself still reports as grabbed; otherwise the hold
        // is left as it is.
        if (GrabObstacle && GrabObstacle.IsGrabbed)
        {
            if (_animator)
            {
                _animator.SetFloat("grab", 0);
            }

            GrabObstacle.gameObject.transform.parent = obstaclesGroup;
            GrabObstacle.BeDrop();
            GrabObstacle = null;
        }
    }

    //------------Logic Method--------------
    public Obstacle FindCanGrabObstacle(float maxDistance = 0)
    {
        Obstacle grabObstacle = null;
        // The sentinel also acts as a cap: a candidate whose squared distance is 999999 or more
        // (about 1000 units away) is never picked.
        float minimumDistance2 = 999999;
        Vector3 currentPosition = transform.position;
        Obstacle[] obstacles = obstaclesGroup.GetComponentsInChildren<Obstacle>();


        // A positive maxDistance bounds the search with squared distances: 5 gives 25, so an
        // obstacle 4 units away (16) qualifies and one 6 units away (36) does not. Zero or less
        // means no bound besides the sentinel.
        if (maxDistance > 0)
        {
            float maxDistance2 = maxDistance * maxDistance;
            foreach (Obstacle obstacle in obstacles)
            {
                if (obstacle.CanGrab)
                {
                    float distance2 = (obstacle.transform.position - currentPosition).sqrMagnitude;
                    if (distance2 < maxDistance2 && distance2 < minimumDistance2)
                    {
                        grabObstacle = obstacle;
                        minimumDistance2 = distance2;
                    }
                }
            }
        }
        else
        {
            foreach (Obstacle obstacle in obstacles)
            {
                if (obstacle.CanGrab)
                {
                    float distance2 = (obstacle.transform.position - currentPosition).sqrMagnitude;
                    if (distance2 < minimumDistance2)
                    {
                        grabObstacle = obstacle;
                        minimumDistance2 = distance2;
                    }
                }
            }
        }

        return grabObstacle;
    }

    public bool seekObstacle()
    {
        // Searches without a distance limit and heads for the nearest obstacle that can be
        // grabbed. True means a destination was set.
        var obstacle = FindCanGrabObstacle();
        if (obstacle)
        {
            SetMoveDestination(obstacle.transform.position);
            return true;
        }
        return false;
    }

    public Star FindStar(float maxDistance = 0)
    {
        Star findStar = null;
        float minimumDistance2 = 999999;
        Vector3 currentPosition = transform.position;
        Star[] stars = starsGroup.GetComponentsInChildren<Star>();
        if (maxDistance > 0)
        {
            float maxDistance2 = maxDistance * maxDistance;
            foreach (Star star in stars)
            {
                // Inactive stars are skipped, so stars already collected or hidden are never
                // chosen.
                if (star.gameObject.activeSelf)
                {
                    float distance2 = (star.transform.position - currentPosition).sqrMagnitude;
                    if (distance2 < maxDistance2 && distance2 < minimumDistance2)
                    {
                        findStar = star;
                        minimumDistance2 = distance2;
                    }
                }
            }
        }
        else
        {
            foreach (Star star in stars)
            {
                if (star.gameObject.activeSelf)
                {
                    float distance2 = (star.transform.position - currentPosition).sqrMagnitude;
                    if (distance2 < minimumDistance2)
                    {
                        findStar = star;
                        minimumDistance2 = distance2;
                    }
                }
            }
        }
        return findStar;
    }

    public Follower FindFollower(float maxDistance = 0)
    {
        Follower findFollower = null;
        float minimumDistance2 = 999999;
        Vector3 currentPosition = transform.position;
        // The local array shadows the followers field; only followers without a leader are
        // candidates, found with the same nearest-within-range rule as obstacles.
        Follower[] followers = followersGroup.GetComponentsInChildren<Follower>();
        if (maxDistance > 0)
        {
            float maxDistance2 = maxDistance * maxDistance;
            foreach (Follower follower in followers)
            {
                if (follower.Leader == null)
                {
                    float distance2 = (follower.transform.position - currentPosition).sqrMagnitude;
                    if (distance2 < maxDistance2 && distance2 < minimumDistance2)
                    {
                        findFollower = follower;
                        minimumDistance2 = distance2;
                    }
                }
            }
        }
        else
        {
            foreach (Follower follower in followers)
            {
                if (follower.Leader == null)
                {
                    float distance2 = (follower.transform.position - currentPosition).sqrMagnitude;
                    if (distance2 < minimumDistance2)
                    {
                        findFollower = follower;
                        minimumDistance2 = distance2;
                    }
                }
            }
        }
        return findFollower;
    }

    public Entity FindTarget(float maxDistance = 0,bool force = false)
    {
        // The target is cached: a new search runs only when there is none or force is set. A
        // search that finds nothing clears the target.
        if (targetEntity == null 
            || force)
        {
            Entity findEntity = null;
            float minimumDistance2 = 999999;
            Vector3 currentPosition = transform.position;
            Entity[] entities = rolesGroup.GetComponentsInChildren<Entity>();
            if (maxDistance > 0)
            {
                float maxDistance2 = maxDistance * maxDistance;
                foreach (Entity entity in entities)
                {
                    // Every character in the same camp is skipped, including this one, since the
                    // roles group contains it as well.
                    if (entity.camp.id != camp.id)
                    {
                        float distance2 = (entity.transform.position - currentPosition).sqrMagnitude;
                        if (distance2 < maxDistance2 && distance2 < minimumDistance2)
                        {
                            findEntity = entity;
                            minimumDistance2 = distance2;
                        }
                    }
                }
            }
            else
            {
                foreach (Entity entity in entities)
                {
                    if (entity.camp.id != camp.id)
                    {
                        float distance2 = (entity.transform.position - currentPosition).sqrMagnitude;
                        if (distance2 < minimumDistance2)
                        {
                            findEntity = entity;
                            minimumDistance2 = distance2;
                        }
                    }
                }

            }
            targetEntity = findEntity;
        }

        return targetEntity;
    }

    public bool CheckTargetInFireRange(Entity entity)
    {
        if(entity == null)
        {
            return false;
        }

        Vector3 target = entity.transform.position - transform.position;
        float distance2 = target.sqrMagnitude;

        // Requires the target within FireDistance and within fireAngle degrees of the facing: with
        // 40 that is an 80 degree cone in front.
        if (distance2 <= FireDistance * FireDistance && Mathf.Abs(Vector3.Angle(transform.forward, target)) <= fireAngle)
        {
            //Raycast detect
            RaycastHit hit;
            // The ray starts one unit up and follows the flat offset to the target. A first hit on
            // an Entity or a Follower counts as clear; any other hit blocks the shot; no hit at
            // all counts as clear.
            if (Physics.Raycast(transform.position + Vector3.up, target, out hit, FireDistance))
            {
                if (hit.transform.GetComponent<Entity>() != null)
                {
                    return true;
                }
                else if (hit.transform.GetComponent<Follower>() != null)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public void ChaseTarget(Entity entity)
    {
        if (entity == null)
        {
            return;
        }

        // The path is refreshed to the target's current position on every call, and the facing is
        // turned toward it directly.
        SetMoveDestination(entity.transform.position);
        Vector3 target = entity.transform.position - transform.position;
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target), Time.deltaTime * TurnSpeed);
    }

    public void KeepStandUp()
    {
        // Acts only while kinematic: motion left over from physics is cleared and the body faces
        // the last move direction.
        if(!CollideOpen)
        {
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            if(_direction.sqrMagnitude > 0.0001)
            {
                _rigidbody.rotation = Quaternion.LookRotation(_direction, Vector3.up);
            }
        }
    }

    public bool OnHitByObstacle(Obstacle obstacle)
    {
        // Hits during the post-hit state or after death are ignored and return false. Otherwise
        // the hit counts toward the warning window, and the thrower is stored so Dead can credit
        // the kill.
        if (fsm.CurrentState != CollideState.Instance && fsm.CurrentState != DeadState.Instance)
        {
            if(_warningTime > 0)
            {
                _beHitCountInWarningTime++;
            }

            preHitMeEntity = obstacle.grabEntity;
            fsm.ChangeState(CollideState.Instance);
            return true;
        }
        
        return false;
    }

    public void EnterCollideState()
    {
        //Audio
        if (audioSourceEffect && audioClipBeHit)
        {
            audioSourceEffect.clip = audioClipBeHit;
            audioSourceEffect.Play();
        }

        // Followers are released before CanGetFollower is closed, so none can rejoin during the
        // knockback.
        RemoveAllFollower();
        CanGetFollower = false;
        DropObstacle();

        ChangeLife(-1);

        // Navigation is switched off before physics opens, handing the body to the rigidbody for
        // sCollideStateTime seconds, after which Execute closes it.
        NavMeshOpen = false;
        SetCollideOpen(true, GameConfig.sCollideStateTime);
        OnCollidedByObstacle();

        SetArrowShow(false);
    }

    public void ExitCollideState()
    {
        // Reverses EnterCollideState: physics is closed before navigation comes back, and
        // KeepStandUp then works because the body is kinematic again.
        CanGetFollower = true;
        SetCollideOpen(false,0);
        NavMeshOpen = true;

        SetArrowShow(true);                

        KeepStandUp();
    }

    public void RecoverFromCollide()
    {
        ResetToNormalState();
    }

    public void EnterFire(Vector3 dir,float force,Entity target)
    {

        // The throw waits 0.1 s before starting. DoFire calls Fire in the first frame after the
        // wait, while fireDelta is still zero, and then counts up to fireInterval.
        fireDelay = 0.1f;
        fireDelta = 0;
        fireDir = dir;
        fsm.ChangeState(FireState.Instance);
        if (target)
        {
            // The target opens its warning window before the throw leaves the hand.
            target.WillBeAttack(GrabObstacle);
        }

        OnEnterFire();
    }

    public void ExitFire()
    {
        OnExitFire();
    }

    public void DoFire()
    {
        if (fireDelay <= 0)
        {
            // The threshold lets Fire run only once per cycle: after the first post-delay frame,
            // fireDelta has grown by a frame time.
            if (fireDelta <= 0.001)
            {
                Fire(fireDir);
            }

            fireDelta += Time.deltaTime;
            // With fireInterval 1, ExitFire runs in the first frame after a second of accumulated
            // time following the throw.
            if (fireDelta >= fireInterval)
            {
                ExitFire();
                return;
            }
        }
        else
        {
            fireDelay -= Time.deltaTime;
        }
    }

    public void UpdateWarningState()
    {
        if (_warningTime > 0)
        {
            // The window closes once the timer reaches zero or below; the comment below covers how
            // the counters decide the outcome.
            _warningTime -= Time.deltaTime;

            if (_warningTime <= 0)
            {
                // A tease and a dodge fire only when both counters stayed at zero through the whole
                // warning window. Both counters are then cleared, so each warning window counts on
                // its own.
                if (_loseFollowerInWarningTime == 0 && _beHitCountInWarningTime == 0)
                {
                    ShowEmoji(EmojiType.kTease);
                    OnDodge(null);
                }

                _loseFollowerInWarningTime = 0;
                _beHitCountInWarningTime = 0;
            }
        }
    }

    //Star
    public void ChangeStarScore(int score)
    {
        starScore += score;
        
        // Expects starNum to carry a StarNum component, which shows the running total as text.
        starNum.GetComponent<StarNum>().SetStarNum(starScore.ToString());

        if (score > 0)
        {
            // Only gains record the time; a loss such as the transfer in Dead leaves the last gain
            // time as it was.
            preStarGetTime = GameManager.Instance.gameTime;
        }

        GameManager.Instance.starRankDirty = true;
    }

    public void CatchStar(Star star)
    {
        //Add Audio
        if (audioSourceEffect && audioClipGetStar)
        {
            audioSourceEffect.clip = audioClipGetStar;
            audioSourceEffect.Play();
        }

        ChangeStarScore(star.score);
    }
    //Follower
    public void UpdateFollowersOffset()
    {
        int length = offsetFollowers.Length;
        for (int i = 0; i < followers.Count; i++)
        {
            // Slots repeat every five followers, so follower 5 would share slot 0 if
            // maxFollowerCount were raised above five.
            int index = i % length;
            Vector3 targetPos = offsetFollowers[index];
            followers[i].offsetLeader = targetPos;
        }
    }

    public void UpdateFollowersOnCountChange()
    {
        UpdateFollowersOffset();

        // Each follower adds 0.5 force and 0.4 range: three followers give the base force plus 1.5
        // and the base range plus 1.2.
        FireForce = _fireForceOrigin + followers.Count * 0.5f;
        FireDistance = _fireDistanceOrigin + followers.Count * 0.4f;
    }

    public bool AddFollower(Follower follower)
    {

        // New followers are accepted only while CanGetFollower holds and the list is below
        // maxFollowerCount, which is 5 by default.
        if (CanGetFollower && followers.Count < maxFollowerCount)
        {
            followers.Add(follower);
            follower.GrabObstacle = IsGrabObstacle();

            UpdateFollowersOnCountChange();
            OnFollowerChange(true);

            ShowEmoji(EmojiType.kSmile);

            UpdateArrow(followers.Count);
            return true;
        }
        return false;
    }

    public void RemoveFollower(Follower follower)
    {
        // Losses only count while a warning window is open, and any loss stops the end-of-window
        // tease.
        if(_warningTime > 0)
        {
            _loseFollowerInWarningTime++;
        }

        // List.Remove does nothing for a follower not in the list, but the offsets, bonuses, emoji
        // and arrow are still refreshed.
        followers.Remove(follower);

        UpdateFollowersOnCountChange();
        OnFollowerChange(false);

        ShowEmoji(EmojiType.kSad);

        UpdateArrow(followers.Count);
    }

    public void RemoveAllFollower()
    {
        // Each follower's state is set to Collide, iterating backward. The list is not changed
        // here, so the recount below uses the count the list holds at this point.
        for (int i = followers.Count - 1; i >= 0; i--)
        {
            followers[i].state = Follower.State.Collide;
        }

        UpdateFollowersOnCountChange();
        OnFollowerChange(false);

        UpdateArrow(followers.Count);
}

    //-------Warning--------------
    protected abstract void OnFollowerChange(bool add);

    public void WillBeAttack(Obstacle obstacle)
    {
        // Each call restarts the window at the full configured length without clearing the
        // counters.
        _warningTime = GameConfig.sWarningTime;
        OnWillBeAttack(obstacle);
    }

    protected abstract void OnWillBeAttack(Obstacle obstacle);

    //-----Life-------
    public int Life { get { return _life; } }

    public void ChangeLife(int value)
    {
        // Life is clamped at zero, so IsDead holds once the sum reaches 0: with the starting life
        // of 1, one hit in EnterCollideState makes it true.
        _life += value;

        //Check & Adjust
        if (_life <= 0)
        {
            _life = 0;
        }
    }

    public bool IsDead { get { return _life == 0; } }

    public void KillEntity(Entity entity)
    {
        ShowEmoji(EmojiType.kLaugh);

        int playerID = entity.uid;
        float gameTime = GameManager.Instance.gameTime;
        killDatas.Add(new KillData(playerID, gameTime));
        GameManager.Instance.killRankDirty = true;
    }

    public void Dead()
    {
        // The state changes first, so CanGrabObstacle and OnHitByObstacle reject from here on.
        fsm.ChangeState(DeadState.Instance);
        DropObstacle();
        RemoveAllFollower();
        CanGetFollower = false;
        NavMeshOpen = false;
        SetCollideOpen(false,0);

        //Effect
        GameObject deadEffect = MonoSingleton<EffectManager>.Instance.GetEffect(EffectManager.EffectType.kDeath, true, true);
        deadEffect.transform.position = gameObject.transform.position;
        deadEffect.transform.rotation = gameObject.transform.rotation;

        // The body is moved far below the level, out of play, until Revive places it at a spawn
        // point.
        gameObject.transform.position = new Vector3(0, -1000, 0);

        // The killer gains every star the victim held, and the victim then drops to zero. A victim
        // with 7 stars gives the killer +7 and takes -7 itself. hitID stays -1 when no hitter was
        // recorded.
        int starScoreCache = starScore;
        int hitID = -1;
        //为死亡者增加分数&杀人记录
        if (preHitMeEntity)
        {
            hitID = preHitMeEntity.uid;
            preHitMeEntity.KillEntity(this);
            preHitMeEntity.ChangeStarScore(starScoreCache);
        }

        ChangeStarScore(-starScoreCache);
        float gameTime = GameManager.Instance.gameTime;
        bekilledDatas.Add(new KillData(hitID, gameTime));
        GameManager.Instance.killRankDirty = true;

        ShowEmoji(EmojiType.kSad);

        OnDead(preHitMeEntity);
    }

    public void Revive(Vector3 spawnPoint)
    {
        // Restores the single life directly, without ChangeLife.
        _life = 1;

        // Any obstacle still held is let go through the property, so the indicator, animator and
        // followers are reset, but the obstacle is not reparented.
        if (GrabObstacle)
        {
            Debug.LogError("Revive check");
            GrabObstacle = null;
        }

        transform.position = spawnPoint;
        transform.rotation = Quaternion.Euler(0, 180, 0);
        // Navigation comes back before collision is closed, which matches Start.
        NavMeshOpen = true;
        SetCollideOpen(false, 0);

        CanGetFollower = true;
        ResetToNormalState();

        OnRevive();

        ShowEmoji(EmojiType.kSmile);
    }

    public void OnFireResult(Dictionary<int, ObstacleHitInfo> hitInfos)
    {
        if(hitInfos.Count > 0)
        {
            // Each hit record is handed to the entity it names, and the hit total grows by one per
            // dictionary entry.
            foreach (var item in hitInfos)
            {
                item.Value.entityRef.OnBeHitResult(item.Value,this);
            }

            hitCount += hitInfos.Count;
        }

        Debug.Log("Entity:"+ uid + " hitCount:" + hitCount);
    }
    public void OnBeHitResult(ObstacleHitInfo info,Entity attacker)
    {
        // Only counts the hit; the info and attacker are not read.
        beHitCount++;
    }

    protected abstract void OnExecute();
    protected abstract void ResetToNormalState();
    protected abstract void OnCollidedByObstacle();
    protected abstract void OnEnterFire();
    protected abstract void OnExitFire();
    protected abstract void OnDodge(Obstacle obstacle);

    protected abstract void OnDead(Entity killer);
    protected abstract void OnRevive();
}
