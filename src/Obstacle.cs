using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outcome of one throw against one leader: whether the leader itself was hit, and which of its
/// followers were hit.
/// </summary>
public class ObstacleHitInfo {
    // can be player or follower
    public int entityId;

    // if entity is player, then this list can be neither masters nor followers
    // if entity is follower, then this list contains his masters' followers except himself
    public List<int> hitFollowersId;

    // is hit on entity it self
    public bool hitEntity;

    // maybe null
    public Entity entityRef;

    public ObstacleHitInfo(int entityId, Entity entity, bool hitEntity) {
        this.entityId = entityId;
        entityRef = entity;
        this.hitEntity = hitEntity;

        // Starts empty. Each follower collision appends an id without checking, so a follower that
        // touches the obstacle twice is listed twice.
        hitFollowersId = new List<int>();
    }
}

/// <summary>
/// Throwable prop that cycles NORMAL -&gt; GRABING -&gt; THROWING -&gt; GROUND -&gt; NORMAL. Hit
/// results go to the thrower when THROWING ends.
/// </summary>
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class Obstacle : MonoBehaviour {

	// ============================ public members ============================

    public enum State {
        NONE,
        NORMAL,   // can be grabed
        GRABING,  // cannot be grabed, can be thrown
        THROWING, // can be catched and changed to GRABING state by other entity
        GROUND,   // can be picked up by entity and goto NORMAL state
    };

    static bool sDEBUG = false;
    /// <summary>
    /// Each Awake takes the next value, and nothing here resets it.
    /// </summary>
    static public int sObstacleId = 0;

    [HideInInspector]
    public int id;

    // belongs to which camp
    [HideInInspector]
    public int campId = -1;
    /// <summary>
    /// Only created when sDEBUG is set. Otherwise it stays null, and only the sDEBUG branches use
    /// it.
    /// </summary>
    [HideInInspector]
    public Material material;
    [HideInInspector]
    public Entity grabEntity;
    [HideInInspector]
    public Entity toEntity;
    [HideInInspector]
    public Vector3 extendOffset = Vector3.zero;

    /// <summary>
    /// Exit actions for the old state run first, then entry actions for the new one.
    /// </summary>
    public void ChangeState(State state) {
        // before change to other state
        switch (_state) {
        case State.NORMAL: {
                _rigidbody.isKinematic = false; // enable collision detecting with other rigidbody
            }
            break;
        case State.GRABING: {
                _rigidbody.isKinematic = false; // enable collision detecting with other rigidbody
                GetComponent<Collider>().isTrigger = false;
            }
            break;
        case State.THROWING: {
                // Hits are reported before grabEntity is cleared, because the thrower is the only
                // receiver. The dictionary itself is emptied on the next THROWING entry.
                if (grabEntity != null) {
                    if (_hitInfos != null) {
                        grabEntity.OnFireResult(_hitInfos);
                    }

                    grabEntity = null;
                }

                if (toEntity != null) {
                    toEntity = null;
                }

                // A camp-less obstacle fails CanCollideWithCampId for everyone, so a landed
                // obstacle hurts nobody.
                campId = -1;

                // play throw bomb
                GameObject bombEffect = EffectManager.Instance.GetEffect(EffectManager.EffectType.kBomb, true, true);
                bombEffect.transform.position = gameObject.transform.position;
            }
            break;
        case State.GROUND: {
            }
            break;
        }

        _state = state;

        // after change to another state
        switch (_state) {
        case State.NORMAL: {
                _rigidbody.isKinematic = true; // disable collision detecting with other rigidbody
                ClearForce();
                
                if (sDEBUG) {
                    // blue
                    material.SetColor("_Color", new Color(0, 0, 1));
                }
            }
            break;
        case State.GRABING: {
                // Trigger plus kinematic lets a held obstacle move with its holder without pushing
                // other bodies.
                GetComponent<Collider>().isTrigger = true;
                _rigidbody.isKinematic = true; // disable collision detecting with other rigidbody
                ClearForce();
                
                if (sDEBUG) {
                    // green
                    material.SetColor("_Color", new Color(0, 1, 0));
                }
            }
            break;
        case State.THROWING: {
                if (sDEBUG) {
                    // magenta
                    material.SetColor("_Color", new Color(1, 0, 1));
                }

                _rigidbody.isKinematic = false; // enable collision detecting with other rigidbody
                GetComponent<Collider>().isTrigger = false;

                // Restarts the 5-second flight limit that Update checks.
                _flyTime = 0;

                // One dictionary is reused across throws and emptied on each new throw, so hits
                // never carry over from a previous throw.
                if (_hitInfos == null) {
                    _hitInfos = new Dictionary<int, ObstacleHitInfo>();
                }
                else {
                    _hitInfos.Clear();
                }
            }
            break;
        case State.GROUND: {
                
                if (sDEBUG) {
                    // red
                    material.SetColor("_Color", new Color(1, 0, 0));
                }

                // Restarts the resting count used in OnCollisionStay.
                _groundFrameCount = 0;

                // Landing sound. It is not restarted if it is still playing from an earlier
                // landing.
                if (_audioSource && !_audioSource.isPlaying) {
                    _audioSource.Play();
                }
            }
            break;
        }
    }

    public bool IsThrowing {
        get { return _state == State.THROWING; }
    }

    public bool CanThrow {
        get { return _state == State.GRABING; }
    }

    public bool CanGrab {
        get { return _state == State.NORMAL; }
    }

    public bool IsGrabbed {
        get { return _state == State.GRABING; }
    }

    /// <summary>
    /// Ignored unless NORMAL, so an obstacle that is held, flying or landed cannot be taken.
    /// </summary>
    public void BeGrabbed(Entity entity) {
        if (CanGrab) {
            this.grabEntity = entity;

            ChangeState(State.GRABING);
        }
    }

    /// <summary>
    /// Acts only on a GRABING obstacle. Force is added after the state change because entering
    /// THROWING turns isKinematic off, and force on a kinematic body has no effect.
    /// </summary>
    public void BeThrown(int throwCampId, Entity from, Entity to, Vector3 force, ForceMode mode) {
        // allow multiple throw from different member, but not the same one
        if (CanThrow) {
            this.campId = throwCampId;
            this.grabEntity = from;
            this.toEntity = to;
            ChangeState(State.THROWING);

            _rigidbody.AddForce(force, mode);
        }
    }

    /// <summary>
    /// Back to NORMAL in place, with no camp, no explosion and no hit report.
    /// </summary>
    public void BeDrop() {
        if (IsGrabbed) {
            ChangeState(State.NORMAL);
        }
    }

    // return true if camp id is different
    public bool CanCollideWithCampId(int otherCampId) {
        // Camp -1 collides with nobody. For example, campId 2 against 3 gives true, and 2 against
        // 2 gives false.
        if (campId >= 0 && otherCampId != campId) {
            return true;
        }

        return false;
    }

    // ============================ private members ============================

    private Rigidbody _rigidbody;

    // one obstacle hit on zero or one leader, and be hit on multipul followers, use dictionary to record the number, 
    // only one obstacle collider can be one hit-result
    private Dictionary<int, ObstacleHitInfo> _hitInfos;

    private AudioSource _audioSource;

    // counter frame when on ground, when too much time, change to NORMAL state
    private int _groundFrameCount = 0;

    /// <summary>
    /// Starts at NONE so the first ChangeState, called from Awake, runs no exit actions.
    /// </summary>
    private State _state = State.NONE;

    private float _flyTime = 0;
    
	// ============================ Methods ============================

	private void Awake() {
        // Ids follow Awake order: the first obstacle gets 0, the next gets 1, and so on.
        id = sObstacleId++;

        _rigidbody = GetComponent<Rigidbody>();
        // Set here because NONE has no exit step that would set it.
        _rigidbody.isKinematic = true; // disable collision detecting with other rigidbody

        if (sDEBUG) {
            var renderer = GetComponent<MeshRenderer>();
            // Gives this obstacle its own material, so debug colours change only this one.
            material = new Material(renderer.material.shader);
            renderer.material = material;
        }

        Bounds bounds = GetComponent<MeshFilter>().mesh.bounds;
        // Mesh half-size scaled by the vertical scale on every axis. For example, extents
        // (1,0.5,1) with scale y 2 give (2,1,2).
        extendOffset = bounds.extents * transform.localScale.y;

        // Comes after _rigidbody is fetched, because the NORMAL entry uses it.
        ChangeState(State.NORMAL);
    }

    // Use this for initialization
	void Start () {
        _audioSource = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update () {
        if (_state == State.THROWING) {
            _flyTime += Time.deltaTime;
            // A throw still flying after 5 seconds is moved to y = -100. Its state stays THROWING.
            if (_flyTime > 5) {
                Vector3 p = transform.position;
                p.y = -100;
                transform.position = p;
            }
        }
	}

	private void OnCollisionEnter(Collision collision) {
        // Touching the map ends only a throw. In any other state nothing changes.
        if (collision.transform.tag == "Map") { // may be ground
            if (IsThrowing) {
                ChangeState(State.GROUND);
            }
        }
        else if (collision.transform.tag == "Player") {
            if (IsThrowing) {
                Entity entity = collision.transform.gameObject.GetComponent<Entity>();
                // Throws from the target's own camp, and camp-less throws, record no hit.
                if (entity && CanCollideWithCampId(entity.camp.id)) {
                    int entityId = entity.uid;

                    // hit on entity(leader), update hit-result
                    if (_hitInfos.ContainsKey(entityId)) {
                        _hitInfos[entityId].hitEntity = true;
                    }
                    else {
                        ObstacleHitInfo info = new ObstacleHitInfo(entityId, entity, true);
                        _hitInfos.Add(entityId, info);
                    }

                    entity.OnHitByObstacle(this);
                }
            }
        }
        else if (collision.transform.tag == "Follower") {
            if (IsThrowing) {
                Follower follower = collision.transform.gameObject.GetComponent<Follower>();
                // Followers without a leader are ignored. The hit is filed under the leader's uid
                // and checked against the leader's camp.
                if (follower && follower.Leader && CanCollideWithCampId(follower.Leader.camp.id)) {
                    int entityId = follower.Leader.uid;
                    int followerId = follower.uid;

                    // hit on follower, update hit-result
                    if (_hitInfos.ContainsKey(entityId)) {
                        _hitInfos[entityId].hitFollowersId.Add(followerId);
                    }
                    else {
                        ObstacleHitInfo info = new ObstacleHitInfo(entityId, follower.Leader, false);
                        info.hitFollowersId.Add(followerId);
                        _hitInfos.Add(entityId, info);
                    }

                    follower.OnHitByObstacle(this);
                }
            }
        }
    }

	private void OnCollisionStay(Collision collision) {
        if (collision.transform.tag == "Map") { // may be ground
            if (_state == State.GROUND && transform.position.y < 2) { // ensure it is on ground
                // Post-increment means the test sees 0, 1, ... 31, so NORMAL starts on the 32nd
                // qualifying physics step, not the 31st.
                if(_groundFrameCount++ > 30){ // compensate 30 frame to change to normal
                    ChangeState(State.NORMAL);
                }
            }
        }
    }

    /// <summary>
    /// Only linear velocity is zeroed. Angular velocity is kept.
    /// </summary>
    void ClearForce() {
		_rigidbody.velocity = Vector3.zero;
	}
}
