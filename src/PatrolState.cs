using AS;
using UnityEngine;

public class PatrolState : FSMState {
	// Singleton
	public static PatrolState Instance {
		get {
			if (mInstance == null) {
				lock (mLock) {
					if (mInstance == null)
						mInstance = new PatrolState();
				}
			}
			return mInstance;
		}
	}

	public virtual void Dispose() {
		mInstance = null;
	}

	public override void Execute(FSMEntity owner) {
		Entity entity = owner as Entity;

		// Holding an obstacle always moves the entity to attacking before any grab search runs.
		if (entity.IsGrabObstacle()) {
			// entity is grabbing some obstacle, so just switch to attack mode
			entity.fsm.ChangeState(AttackState.Instance);
		} else {
			// entity is not grab any obstacle, check whether can grab
			if (entity.CanGrabObstacle()) {
				// The search is throttled. Enter sets delta to 0, so the first patrol frame
				// searches at once.
				entity.seekObstacleIntervalDelta -= Time.deltaTime;
				if (entity.seekObstacleIntervalDelta <= 0) {
					entity.seekObstacleIntervalDelta = entity.seekObstacleInterval;

					// try find a star or nearest obstacle to grab
					float level1Distance = GameConfig.sCheckLvl1Distance;
					Star reachableStar = entity.FindStar(level1Distance);
					if (reachableStar) {
						entity.SetMoveStopDistance(0.5f);
						entity.SetMoveDestination(reachableStar.transform.position);
					} else {
						entity.seekObstacle();
					}
				}
			} else {
				Debug.Log("Freeze? Wait State Recover");
			}
		}
	}

	public override bool Enter(FSMEntity owner) {
		Entity entity = owner as Entity;
		// Patrol stops 1 unit short of its goal. Star and follower moves use 0.5.
		entity.SetMoveStopDistance(1f);
		entity.seekObstacleIntervalDelta = 0;

		return true;
	}

	public override bool Exit(FSMEntity owner) {
		return true;
	}

	public PatrolState() { }
	protected static PatrolState mInstance;
	private static readonly object mLock = new object();
}
