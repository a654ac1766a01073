using UnityEngine;

namespace AS
{
    /// <summary>
    /// A state of a finite-state machine. States hold no data of their own; they act on the owner
    /// that the machine passes in.
    /// </summary>
    public abstract class FSMState
    {
        public abstract bool Enter(FSMEntity owner);
        public abstract void Execute(FSMEntity owner);
        public abstract bool Exit(FSMEntity owner);
    }

    /// <summary>
    /// Runs one state at a time for its owner. ChangeState exits the old state, then enters the new one.
    /// </summary>
    public class FSMMachine
    {
        readonly FSMEntity owner;
        FSMState currentState;

        public FSMMachine(FSMEntity owner)
        {
            this.owner = owner;
        }

        public FSMState CurrentState
        {
            get { return currentState; }
        }

        public void ChangeState(FSMState state)
        {
            if (currentState != null)
                currentState.Exit(owner);
            currentState = state;
            if (currentState != null)
                currentState.Enter(owner);
        }

        public void Execute()
        {
            if (currentState != null)
                currentState.Execute(owner);
        }
    }

    /// <summary>
    /// A behaviour driven by a state machine; the machine exists from construction, before Start.
    /// </summary>
    public abstract class FSMEntity : MonoBehaviour
    {
        public readonly FSMMachine fsm;

        protected FSMEntity()
        {
            fsm = new FSMMachine(this);
        }
    }
}
