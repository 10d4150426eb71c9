/*
 * Keeps states by string id and forwards Update to the current one; when switching, it calls Exit
 * on the old state before Enter on the new one.
 */
using System.Collections;
using System.Collections.Generic;


public class StateMachine
{
    public string CurStateId;
    public State CurState = null;
    private IDictionary<string, State> _states = new Dictionary<string, State>();
    public void AddState(string stateId,State state)
    {
        // Only the first state registered under an id is kept, and later ones are ignored.
        if (!string.IsNullOrEmpty(stateId) && state != null && !_states.ContainsKey(stateId))
        {
            _states[stateId] = state;
        }
    }
    public void ChangeState(string stateId)
    {
        // An unknown id leaves the current state unchanged, while the current id exits and
        // re-enters.
        if (_states.ContainsKey(stateId) && _states[stateId] != null)
        {
            if (CurState != null)
                CurState.Exit();
            CurState = _states[stateId];
            CurStateId = stateId;
            if (CurState != null)
                CurState.Enter();
        }
    }

    public void Update()
    {
        if (CurState != null)
            CurState.Update();
    }
}
