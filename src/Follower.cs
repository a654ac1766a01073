/*
 * A pooled follower unit that walks on a NavMeshAgent, trails a leader Entity and can be knocked
 * out by thrown obstacles. The state property runs exit actions for the old state and then enter
 * actions for the new one, and Update ticks the collision timer before dispatching to one update
 * method per state. Joining a leader swaps in the follow avatar and enters Follow. Being hit while
 * following enters Collide, which turns the agent off; when its timer ends the object goes back to
 * Init and is deactivated, so FollowerManager can hand it out again.
 */
using UnityEngine;
using UnityEngine.AI;
using AS;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class Follower : MonoBehaviour {
	/// <summary>
	/// Init is the default, so a fresh object's first state change, to Idle in Awake, runs no exit
	/// action.
	/// </summary>
	public enum State : int
	{
		Init,
		Idle,
		Follow,
		Collide
	}

	/// <summary>
	/// Stays -1 until FollowerManager stamps it with the pool size; reused objects keep the first
	/// value.
	/// </summary>
	[HideInInspector]
	public int uid = -1;

	/// <summary>
	/// Offset in the leader's local frame: with (0, 0, -2) and a leader facing +X, the slot lies 2
	/// units on the leader's -X side.
	/// </summary>
	public Vector3 offsetLeader;

	public float curSpeed = 3.0f;
	public float turnSpeed = 3.0f;

	protected Vector3 _direction;

	GameObject _avatarIdleModel;
	GameObject _avatarFollowModel;
	protected Animator _animator;

	Entity _leader;

	bool _isMoving;
	protected NavMeshAgent _navMeshAgent;
	bool _grabObstacle;

	protected float collideStateTimeRemain;
	protected Rigidbody _rigidbody;
	protected Collider _collider;

	public GameObject AvatarIdle {
		get {
			return _avatarIdleModel;
		}
		// Only the first assigned prefab is instantiated; later sets just reactivate that instance
		// and point the animator at it.
		set {
			if (value) {
				if (_avatarFollowModel)
					_avatarFollowModel.SetActive(false);
				if (_avatarIdleModel == null) {
					_avatarIdleModel = Instantiate(value);
					_avatarIdleModel.transform.parent = gameObject.transform;
					_avatarIdleModel.transform.localPosition = Vector3.zero;
					_avatarIdleModel.transform.localRotation = Quaternion.identity;
				}
				_animator = _avatarIdleModel.GetComponent<Animator>();
				_avatarIdleModel.SetActive(true);
			}
		}
	}

	public GameObject AvatarFollow {
		get {
			return _avatarFollowModel;
		}
		set {
			if (value) {
				if (_avatarIdleModel)
					_avatarIdleModel.SetActive(false);
				// The follow model is rebuilt only when the leader's avatar name differs (a clone is
				// named after its source plus "(Clone)"); the old follow model is then destroyed.
				// Destroying the idle model means the next AvatarIdle set instantiates it again.
				if (_avatarFollowModel == null || _avatarFollowModel.name != value.name + "(Clone)") {
					if (_avatarIdleModel)
						Destroy(_avatarIdleModel);
					if (_avatarFollowModel)
						Destroy(_avatarFollowModel);
					_avatarFollowModel = Instantiate(value);
					_avatarFollowModel.transform.parent = gameObject.transform;
					_avatarFollowModel.transform.localPosition = Vector3.zero;
					_avatarFollowModel.transform.localRotation = Quaternion.identity;
				}
				_animator = _avatarFollowModel.GetComponent<Animator>();
				_avatarFollowModel.SetActive(true);
			}
		}
	}

	/// <summary>
	/// A second non-null leader is refused with an error and the first is kept. Setting null only
	/// clears the field and leaves the state alone, so the Follow exit action can detach without
	/// re-entering the state setter.
	/// </summary>
	public Entity Leader {
		get {
			return _leader;
		}
		set {
			if (value) {
				if (_leader) {
					Debug.LogError("Check already has leader!!!");
					return;
				}
				_leader = value;

				if (value) {
					AvatarFollow = value.GetAvatar();
					GrabObstacle = value.IsGrabObstacle();
				} else
					GrabObstacle = false;
				// Entering Follow from Idle runs no exit action, so the leader just set is kept.
				state = State.Follow;
			} else {
				_leader = null;
			}
		}
	}

	public bool IsMoving {
		get {
			return _isMoving;
		}
		set {
			// The animator's run flag is written only on a change.
			if (value != _isMoving) {
				// not equal
				_isMoving = value;
				if (_animator) {
					_animator.SetBool("run", value);
				}
			}
		}
	}

	public bool NavMeshOpen {
		get {
			return _navMeshAgent.isActiveAndEnabled;
		}
		set {
			// The agent is stopped before it is disabled.
			if (!value)
				_navMeshAgent.isStopped = true;
			_navMeshAgent.enabled = value;
		}
	}

	public bool GrabObstacle {
		get {
			return _grabObstacle;
		}
		set {
			_grabObstacle = value;
			if (_animator) {
				_animator.SetFloat("grab", value ? 1 : 0);
			}
		}
	}
	 
	public bool CollideOpen {
		get {
			return !_rigidbody.isKinematic;
		}
	}

	/// <summary>
	/// Open makes the rigidbody dynamic and the collider solid. Update closes it again once time
	/// counts down to 0, for example after 0.5 seconds when FollowerCollideTrigger opens it.
	/// </summary>
	public void SetCollideOpen(bool open, float time) {
		_rigidbody.isKinematic = !open;
		_collider.isTrigger = !open;

		collideStateTimeRemain = time;
	}

	float _stateAutoExitTime;
	State _state;
	public State state {
		get {
			return _state;
		}
		set {
			// Setting the current state again does nothing. Leaving Follow removes this follower
			// from its leader, and leaving Collide turns the agent back on.
			if (_state != value) {
				// exit
				switch (_state)
				{
					case State.Follow:
						if (Leader) {
							Leader.RemoveFollower(this);
							Leader = null;
						}
						break;
					case State.Collide:
						NavMeshOpen = true;
						break;
					case State.Idle:
						break;
				}
				_state = value;
				// enter
				switch (_state)
				{
					case State.Idle:
						IsMoving = false;
						break;
					case State.Follow:
						// keep empty
						break;
					case State.Collide:
						IsMoving = false;
						GrabObstacle = false;
						NavMeshOpen = false;
						// UpdateCollide counts this down.
						_stateAutoExitTime = GameConfig.sCollideStateTime;

						// play hit lose effect
						GameObject effect = MonoSingleton<EffectManager>.Instance.GetEffect(EffectManager.EffectType.kDeath, true, true);
						effect.transform.position = gameObject.transform.position;
						effect.transform.rotation = gameObject.transform.rotation;
						break;
				}
			}
		}
	}

	void Awake() {
		_navMeshAgent = GetComponent<NavMeshAgent>();
		_navMeshAgent.stoppingDistance = 5;
		_navMeshAgent.acceleration = 50;
		_navMeshAgent.speed = 50;
		// Example: uid -1 gives priority 49, and uid 70 is capped at 99.
		_navMeshAgent.avoidancePriority = Mathf.Min(50 + uid, 99);

		_rigidbody = GetComponent<Rigidbody>();
		_collider = GetComponent<Collider>();

		NavMeshOpen = true;
		// Starts with physics collision closed: a kinematic rigidbody and a trigger collider.
		SetCollideOpen(false, 0);

		state = State.Idle;

		// instantiate particle
		GameObject walkEffect = MonoSingleton<EffectManager>.Instance.GetEffect(EffectManager.EffectType.kWalk, true, false);
		walkEffect.transform.parent = gameObject.transform;
		walkEffect.transform.localPosition = Vector3.zero;
	}

	void Update() {
		// The collision window ticks in every state, before the state update.
		if (CollideOpen) {
			collideStateTimeRemain -= Time.deltaTime;
			if (collideStateTimeRemain <= 0) {
				SetCollideOpen(false, 0);
			}
		}

		switch (_state) {
			case State.Idle:
				UpdateIdle();
				break;
			case State.Follow:
				UpdateFollow();
				break;
			case State.Collide:
				UpdateCollide();
				break;
		}
	}

	void UpdateFollow () {
		if (Leader && NavMeshOpen) {
			// The offset turns with the leader, so the slot keeps its place relative to the
			// leader's facing.
			Vector3 offsetLead = Leader.transform.rotation * offsetLeader;
			Vector3 destination = Leader.transform.position + offsetLead;
			bool moving = Leader.IsMoving;
			// A new path is requested only while the leader moves; otherwise the agent keeps its
			// last destination.
			if (moving)
			{
				SetMoveDestination(destination);
			}

			// When the path is nearly done, inside the stopping distance of 5 set in Awake, the
			// follower skips pathing and moves half the remaining gap each frame, so a 1-unit gap
			// becomes 0.5 and then 0.25. The sqrMagnitude test skips gaps under 0.1 units.
			if (_navMeshAgent.remainingDistance > 0.1f && _navMeshAgent.remainingDistance < _navMeshAgent.stoppingDistance)
			{
				Vector3 deltaPos = destination - transform.position;
				if (deltaPos.sqrMagnitude > 0.01f)
				{
					moving = true;
					_direction = deltaPos.normalized;

					transform.rotation = Leader.transform.rotation;

					float rateLerpPos = 0.5f;
					Vector3 moveOffset = deltaPos * rateLerpPos;
					_navMeshAgent.Move(moveOffset);
				}
			}

			IsMoving = moving;
		}
	}

	void UpdateIdle () {
	}

	void UpdateCollide() {
		_stateAutoExitTime -= Time.deltaTime;
		if (_stateAutoExitTime <= 0) {
			// Switching to Init runs the Collide exit action, which turns the agent back on,
			// before the object is deactivated for reuse.
			state = State.Init;
			gameObject.SetActive(false);
		}
	}

	public void SetMoveDestination (Vector3 destination) {
		if(NavMeshOpen)
		{
			IsMoving = true;
			_navMeshAgent.isStopped = false;
			_navMeshAgent.SetDestination(destination);
		}
	}

	public void CancelDestination() {
		if (NavMeshOpen)
			_navMeshAgent.isStopped = true;
	}

	public void Move(Vector3 direction, float distance) {
		// Ignores directions shorter than 0.01 units, and does nothing while the agent is off.
		if (direction.sqrMagnitude < 0.0001f) {
			return;
		}

		if (!NavMeshOpen) {
			return;
		}

		// The turn covers only part of the way on each call, a fraction of Time.deltaTime *
		// turnSpeed toward the new facing.
		_direction = direction.normalized;
		if (direction != Vector3.zero)
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_direction), Time.deltaTime * turnSpeed);
		_navMeshAgent.Move(_direction * distance);

		IsMoving = true;
	}

	public void MoveTo(Vector3 destination) {
		Vector3 deltaPos = (destination - transform.position).normalized;
		Vector3 direction = deltaPos;
		if (direction.sqrMagnitude < 0.0001f) {
			return;
		}

		if (!NavMeshOpen) {
			return;
		}

		_direction = direction.normalized;
		if (direction != Vector3.zero)
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_direction), Time.deltaTime * turnSpeed);
		
		// deltaPos is already normalized, so each call moves deltaTime units, for example 0.02
		// units at 50 frames per second.
		Vector3 moveOffset = deltaPos * Time.deltaTime;
		_navMeshAgent.Move(moveOffset);

		IsMoving = true;
	}

	public void MoveStop() {
		IsMoving = false;
	}

	public void Fire() {
		if (_animator)
			_animator.SetTrigger("fire");
	}

	// missile hit, apply force to rigidbody, we should keep the stand up.
	public void KeepStandUp() {
		// During an open collision window the rigidbody keeps its velocity.
		if (!CollideOpen) {
            _rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;
		}
	}

	public bool OnHitByObstacle(Obstacle obstacle) {
		// Only a following unit is knocked out; the return value tells the caller whether the hit
		// took effect.
		if (state == State.Follow) {
			state = State.Collide;
			return true;
		}
		return false;
	}
}
