/*
 * Drives an Entity's attack behaviour once per frame while it carries an obstacle. A countdown
 * limits how often a new destination is chosen. On each such round the stored target is cleared
 * and a search ladder over stars, followers and targets runs, and its order depends on group size.
 * Between rounds, or when a round gives no move order, the stored target is fired at if it is in
 * range and chased otherwise. Losing the obstacle hands control to PatrolState.
 */
using AS;
using UnityEngine;

public class AttackState : FSMState {
	// Singleton
	public static AttackState Instance {
		// Double-checked locking: the unlocked test skips the lock once the instance exists, and
		// the second test inside the lock stops two threads that both saw null from each building
		// one.
		get {
			if (mInstance == null) {
				lock (mLock) {
					if (mInstance == null)
						mInstance = new AttackState();
				}
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Clearing the static field makes the next Instance read build a fresh state object.
	/// </summary>
	public virtual void Dispose() {
		mInstance = null;
	}

	public override void Execute(FSMEntity owner) {
		Entity entity = owner as Entity;

		bool seekTarget = false;
		// Example: with seekTargetInterval 1 at 60 frames per second, a search round comes about
		// every 60 frames; Enter sets the delta to 0 so the first Execute searches at once.
		entity.seekTargetIntervalDelta -= Time.deltaTime;
		if (entity.seekTargetIntervalDelta <= 0) {
			entity.seekTargetIntervalDelta = entity.seekTargetInterval;
			entity.targetEntity = null;
			seekTarget = true;
		}

		if (entity.IsGrabObstacle()) {
			// the current target is handled only when this round chose nothing new
			bool handleTarget = !seekTarget;
			if (seekTarget) {
				float level1Distance = GameConfig.sCheckLvl1Distance;

				// Group size counting the entity itself: no followers gives 1 and takes the first
				// branch, one to three followers give 2 to 4 and take the second, and four or more
				// take the last.
				int fc = entity.FollowerCount + 1;
				if (fc < 2) {
					Star reachableStar = entity.FindStar(level1Distance);
					if (reachableStar) {
						entity.SetMoveDestination(reachableStar.transform.position);
					} else {
						Follower reachableFollower = entity.FindFollower(level1Distance);
						if (reachableFollower) {
							entity.SetMoveDestination(reachableFollower.transform.position);
						} else {
							Entity target = entity.FindTarget(level1Distance, false);
							if (!target) {
								// Nothing was found within level1Distance, so the star and then
								// follower searches are repeated with a distance argument of 0.
								reachableStar = entity.FindStar(0);
								if (reachableStar) {
									entity.SetMoveDestination(reachableStar.transform.position);
								} else {
									Follower follower = entity.FindFollower(0);
									if (follower) {
										entity.SetMoveDestination(follower.transform.position);
									} else {
										handleTarget = true;
									}
								}
							}
						}
					}
				} else if (fc < 5) {
					Star reachableStar = entity.FindStar(level1Distance);
					if (reachableStar) {
						// In this branch every move order sets a 0.5 stop distance first; the
						// other two branches leave the stop distance as it was.
						entity.SetMoveStopDistance(0.5f);
						entity.SetMoveDestination(reachableStar.transform.position);
					} else {
						Follower reachableFollower = entity.FindFollower(level1Distance);
						if (reachableFollower) {
							entity.SetMoveStopDistance(0.5f);
							entity.SetMoveDestination(reachableFollower.transform.position);
						} else {
							Entity target = entity.FindTarget(0, false);
							// A found target gives no move order here and handleTarget stays
							// false, so nothing fires in this call.
							if (target) {
								// bingo
							} else {
								Follower follower = entity.FindFollower(0);
								if (follower) {
									entity.SetMoveStopDistance(0.5f);
									entity.SetMoveDestination(follower.transform.position);
								} else {
									reachableStar = entity.FindStar(0);
									if (reachableStar) {
										entity.SetMoveStopDistance(0.5f);
										entity.SetMoveDestination(reachableStar.transform.position);
									} else {
										handleTarget = true;
									}
								}
							}
						}
					}
				} else {
					Entity target = entity.FindTarget(0, false);
					if (target) {
						// bingo
					} else {
						Star reachableStar1 = entity.FindStar(0);
						if (reachableStar1) {
							entity.SetMoveDestination(reachableStar1.transform.position);
						} else {
							handleTarget = true;
						}
					}
				}
			}

			// Runs between search rounds, or when a round gave no move order; since a search round
			// clears targetEntity first, the test on it decides whether anything is left to
			// attack.
			if (handleTarget && entity.targetEntity) {
				Entity target = entity.targetEntity;
				if (entity.CheckTargetInFireRange(target)) {
					Vector3 direction = target.transform.position - entity.transform.position;
					entity.EnterFire(direction, entity.FireForce, target);
				} else {
					entity.ChaseTarget(target);
				}
			}
		} else {
			entity.fsm.ChangeState(PatrolState.Instance);
		}


		// Runs on every call, including the one that just switched to PatrolState.
		entity.KeepStandUp();
	}


	public override bool Enter(FSMEntity owner) {
		Entity entity = owner as Entity;

		entity.seekTargetIntervalDelta = 0;
		return true;
	}

	public override bool Exit(FSMEntity owner) {
		return true;
	}

	public AttackState() { }
	protected static AttackState mInstance;
	private static readonly object mLock = new object();
}
