/*
 * A class-based counterpart of SimpleStateMachine: each state is an HBaseState subclass with
 * overridable hooks. Every hook receives the source object that was passed into Update,
 * SwitchState or Destroy. The machine keeps states by id and defers the initial state's OnInit to
 * the first Update. On every Update it lets the current state choose the next id, switches through
 * OnFini and OnInit, and finally calls OnUpdate. Transitions are written to DebugUtils.Log in
 * yellow.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HBaseState.
/// Base class for state in the state machine.
/// Provides a number of virtual methods which are called by the state machine itself.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class HBaseState<T> where T : class
{
	/// <summary>
	/// Fixed at construction. The InitState overloads that take no id register the state under this
	/// value.
	/// </summary>
	protected readonly int stateId;

	public abstract int NextStateId(T source);

	public HBaseState(int inStateId)
	{
		this.stateId = inStateId;
	}

	public int StateId { get { return stateId; } }

	public virtual void OnInit(T source) { }
	public virtual void OnFini(T source) { }
	public virtual void OnUpdate(float dt, T source) { }
}

/// <summary>
/// HStateMachine
/// A finite state machine.
/// </summary>
/// <typeparam name="T"></typeparam>
public class HStateMachine<T> where T : class
{
	public const int DefaultId = -1;

	private readonly Dictionary<int, HBaseState<T>> _states = new Dictionary<int, HBaseState<T>>();
	private HBaseState<T> _currentState;

	private System.Action<T> InitalStateOnInit;

	/// <summary>
	/// Registers the state under the given id, which may differ from state.StateId;
	/// GetCurrentStateId still reports the state's own StateId.
	/// </summary>
	public void InitState( int id, HBaseState<T> state)
	{
		_states[id] = state;
	}

	public void InitState( HBaseState<T> state)
	{
		_states[state.StateId] = state;
	}

	public void InitState(params HBaseState<T>[] states)
	{
		for (int index = 0, count = states.Length; index < count; ++index)
		{
			var state = states[index];
			// A later state with a duplicate StateId replaces an earlier one.
			_states[state.StateId] = state;
		}
	}

	public void SetInitialState(int id)
	{
		_currentState = _states[id];
		// Stores the start state's OnInit as a delegate so that Update can run it once, with the
		// source, before its first transition check.
		InitalStateOnInit = _currentState.OnInit;

		DebugUtils.Log("Initial state: " + _currentState.StateId, Color.yellow);
	}

	public void Destroy(T source)
	{
		if (_currentState != null)
		{
			_currentState.OnFini(source);
			_currentState = null;
		}

		_states.Clear();
	}

	public void Update(float dt, T source)
	{
		if (InitalStateOnInit != null)
		{
			var onInit = InitalStateOnInit;
			InitalStateOnInit = null;
			onInit(source);
		}

		if (_currentState != null)
		{
			// Example with states 1 and 2, where state 1's NextStateId returns 2: one Update runs
			// state 1's OnFini, then state 2's OnInit, then state 2's OnUpdate.
			SwitchState(_currentState.NextStateId(source), source);
		}

		if (_currentState != null)
		{
			_currentState.OnUpdate(dt, source);
		}
	}

	public void SwitchState(int id, T source)
	{
		if (id != _currentState.StateId)
		{
			DebugUtils.Log("New state: " + id + " old state: " + _currentState.StateId + " source: " + source, Color.yellow);

			_currentState.OnFini(source);
			// Throws KeyNotFoundException if the id was never registered, and by then the old
			// state's OnFini has already run.
			_currentState = _states[id];
			_currentState.OnInit(source);
		}
	}

	public int GetCurrentStateId()
	{
		// A result of -1 equals DefaultId and means there is no current state, either before
		// SetInitialState or after Destroy.
		return _currentState == null ? -1 : _currentState.StateId;
	}
}
