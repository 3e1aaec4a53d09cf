using System;
using System.Collections.Generic;

namespace Solar2
{
	/// <summary>
	/// Called every update while its state is the active one.
	/// </summary>
	public delegate void StateDelegate(float elapsed);

	/// <summary>
	/// The states of a ship (idle, attacking ...), each with what to do on entering it, on every update and on leaving it.
	/// States are numbered by the ship's own enum; the active state starts as 0.
	/// </summary>
	public class StateManager
	{
		/// <summary>
		/// Any of the three callbacks may be null and is then skipped.
		/// </summary>
		private class State
		{
			public Action enter;
			public StateDelegate update;
			public Action exit;
		}

		private Dictionary<int, State> states = new Dictionary<int, State>(4);
		private int activeState;

		public int ActiveState
		{
			get { return activeState; }
		}

		/// <param name="state">The state's number</param>
		/// <param name="enter">Called when changing to the state (may be null)</param>
		/// <param name="update">Called every update while the state is active (may be null)</param>
		/// <param name="exit">Called when changing away from the state (may be null)</param>
		public void AddState(int state, Action enter, StateDelegate update, Action exit)
		{
			State newState = new State();
			newState.enter = enter;
			newState.update = update;
			newState.exit = exit;
			// The indexer is used, so adding a number twice replaces the earlier state instead of
			// throwing.
			states[state] = newState;
		}

		/// <summary>
		/// exit runs while ActiveState is still the old number, and enter runs after it is the new
		/// one. Changing to the current state runs exit and then enter. Numbers that were never
		/// added are skipped silently.
		/// </summary>
		public void ChangeToState(int state)
		{
			State oldState;
			if (states.TryGetValue(activeState, out oldState) && oldState.exit != null)
			{
				oldState.exit();
			}

			activeState = state;

			State newState;
			if (states.TryGetValue(activeState, out newState) && newState.enter != null)
			{
				newState.enter();
			}
		}

		/// <summary>
		/// Runs the active state's update; a state that was never added (a missile has none) does nothing.
		/// </summary>
		public void Update(float elapsed)
		{
			State state;
			if (states.TryGetValue(activeState, out state) && state.update != null)
			{
				state.update(elapsed);
			}
		}
	}
}
