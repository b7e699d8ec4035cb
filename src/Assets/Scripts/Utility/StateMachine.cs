/*
 * Drives states built from delegates. InitState registers each state by id, and SetInitialState
 * picks the start state and defers its OnInit to the first Update. Each Update then asks the
 * current state for its next id, switches if that id differs, and runs OnUpdate. NextStateId and
 * OnUpdate are called without null checks, so every reachable state needs both; OnInit and OnFini
 * are optional.
 */
using System;
using System.Collections.Generic;

public class SimpleState
{
	public int StateId;
	public Action OnInit;
	public Action OnFini;
	public Func<int> NextStateId;
	public Action<float> OnUpdate;
}

public class SimpleStateMachine
{
	public const int DefaultId = -1;

	private readonly Dictionary<int, SimpleState> _states = new Dictionary<int, SimpleState>();
	private SimpleState _currentState;

	private Action InitalStateOnInit;

	public void InitState(int id, SimpleState state)
	{
		// A second registration under the same id replaces the first.
		_states[id] = state;
	}

	public void SetInitialState(int id)
	{
		// Throws KeyNotFoundException for an id that was never registered. SwitchState
		// dereferences the current state, so it must not be called before this.
		_currentState = _states[id];
		InitalStateOnInit = _currentState.OnInit;
	}

	public void Destroy()
	{
		if (_currentState != null)
		{
			if (_currentState.OnFini != null)
			{
				_currentState.OnFini();
			}

			_currentState = null;
		}

		_states.Clear();
	}

	public void Update(float dt)
	{
		if (InitalStateOnInit != null)
		{
			var onInit = InitalStateOnInit;
			InitalStateOnInit = null;
			onInit();
		}

		if (_currentState != null)
		{
			// Transitions happen before OnUpdate, so the update for this frame runs in the state
			// just entered.
			SwitchState(_currentState.NextStateId());
		}

		if (_currentState != null)
		{
			_currentState.OnUpdate(dt);
		}
	}

	public void SwitchState(int id)
	{
		// If NextStateId returns the current id, the state is kept without re-running its OnFini
		// or OnInit.
		if (id != _currentState.StateId)
		{
			if (_currentState.OnFini != null)
			{
				_currentState.OnFini();
			}

			_currentState = _states[id];

			if (_currentState.OnInit != null)
			{
				_currentState.OnInit();
			}
		}
	}

	public int GetCurrentStateId()
	{
		return _currentState == null ? -1 : _currentState.StateId;
	}
}
