/*
 * Keeps an Entity firing: each frame Execute calls DoFire, while Enter and Exit do nothing and
 * always return true.
 */
using AS;
using UnityEngine;

public class FireState : FSMState {
	// Singleton
	public static FireState Instance {
		get {
			if (mInstance == null) {
				lock (mLock) {
					if (mInstance == null)
						mInstance = new FireState();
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
		entity.DoFire();
	}

	public override bool Enter(FSMEntity owner) {
		return true;
	}

	public override bool Exit(FSMEntity owner) {
		return true;
	}

	public FireState() { }
	protected static FireState mInstance;
	private static readonly object mLock = new object();
}
