/*
 * Waits out a fixed revive delay for a dead Entity: Enter sets it to 0.5 seconds, and Execute
 * counts it down and then revives the entity at the point GameManager supplies.
 */
using AS;
using UnityEngine;

public class DeadState : FSMState {
	// Singleton
	public static DeadState Instance {
		get {
			if (mInstance == null) {
				lock (mLock) {
					if (mInstance == null)
						mInstance = new DeadState();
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
		entity.reviveDelayTime -= Time.deltaTime;

		// Example: at 60 frames per second the delay ends after about 30 frames.
		if (entity.reviveDelayTime <= 0) {
			entity.Revive(GameManager.Instance.GetRevivePoint());
		}
	}

	public override bool Enter(FSMEntity owner) {
		Entity entity = owner as Entity;

		entity.reviveDelayTime = 0.5f;
		return true;
	}

	public override bool Exit(FSMEntity owner) {
		return true;
	}

	public DeadState() { }
	protected static DeadState mInstance;
	private static readonly object mLock = new object();
}
