using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalnoNor.Framework
{
	/// <summary>
	/// A state of a StateMachine. OnEnter and OnExit are coroutines that the machine steps once per
	/// Update; the base versions end at once.
	/// </summary>
	public class FSMState<T>
	{
		protected T context;

		internal void SetContext(T context)
		{
			this.context = context;
		}

		public virtual IEnumerator OnEnter(string prevState)
		{
			yield break;
		}

		public virtual IEnumerator OnExit(string nextState)
		{
			yield break;
		}
	}

	/// <summary>
	/// States are named by their class name, and a transition names the state to go to. A transition
	/// is queued and carried out from Update over the following frames: the current state's OnExit
	/// runs to its end, the state switches, StateChanged is raised, then the new state's OnEnter runs
	/// to its end. Queued transitions run one after another, so a transition asked for inside OnEnter
	/// or OnExit waits for that routine to end.
	/// </summary>
	public class StateMachine<T>
	{
		public delegate void StateChangedHandler(string newStateName);
		public event StateChangedHandler StateChanged;

		enum Phase { Idle, Exiting, Entering }

		T context;
		Dictionary<string, FSMState<T>> states = new Dictionary<string, FSMState<T>>();
		Queue<string> pending = new Queue<string>();
		FSMState<T> currentState;
		string currentStateName;

		Phase phase = Phase.Idle;
		string nextStateName;
		// The OnExit or OnEnter being stepped, with the nested enumerators it yielded above it.
		Stack<IEnumerator> routine = new Stack<IEnumerator>();
		// Transitions queued and transitions carried out, counted so TransitionYield knows its own.
		int requested;
		int completed;

		public StateMachine(T context)
		{
			this.context = context;
		}

		public FSMState<T> CurrentState
		{
			get { return currentState; }
		}

		/// <summary>
		/// True while a transition is queued or its OnExit or OnEnter is still running.
		/// </summary>
		public bool IsTransitioning
		{
			get { return phase != Phase.Idle || pending.Count > 0; }
		}

		public string GetCurrentStateName()
		{
			return currentStateName;
		}

		/// <summary>
		/// The start state is entered on the first Update, with prevState null.
		/// </summary>
		public S RegisterState<S>(bool isStartState = false) where S : FSMState<T>, new()
		{
			S state = new S();
			state.SetContext(context);
			states[typeof(S).Name] = state;
			if (isStartState)
			{
				Queue(typeof(S).Name);
			}
			return state;
		}

		/// <summary>
		/// Queues a transition to the state of that name; an unknown name is logged and ignored.
		/// </summary>
		public void Transition(string eventId)
		{
			TryQueue(eventId);
		}

		/// <summary>
		/// Queues the transition like Transition; the enumerator ends once the new state's OnEnter
		/// has ended (at once for an unknown name).
		/// </summary>
		public IEnumerator TransitionYield(string eventId)
		{
			return WaitFor(TryQueue(eventId) ? requested : completed);
		}

		IEnumerator WaitFor(int ticket)
		{
			while (completed < ticket)
			{
				yield return null;
			}
		}

		bool TryQueue(string name)
		{
			if (name == null || !states.ContainsKey(name))
			{
				Debug.LogError("StateMachine: no state named " + name);
				return false;
			}
			Queue(name);
			return true;
		}

		void Queue(string name)
		{
			pending.Enqueue(name);
			requested++;
		}

		public void Update()
		{
			if (phase == Phase.Idle)
			{
				if (pending.Count == 0)
				{
					return;
				}
				nextStateName = pending.Dequeue();
				phase = Phase.Exiting;
				if (currentState != null)
				{
					routine.Push(currentState.OnExit(nextStateName));
				}
			}

			if (Step())
			{
				return;
			}

			if (phase == Phase.Exiting)
			{
				// OnExit has ended: switch, tell the listeners, and OnEnter runs from the next Update.
				string prevStateName = currentStateName;
				currentStateName = nextStateName;
				currentState = states[nextStateName];
				nextStateName = null;
				phase = Phase.Entering;
				if (StateChanged != null)
				{
					StateChanged(currentStateName);
				}
				routine.Push(currentState.OnEnter(prevStateName));
				return;
			}

			// OnEnter has ended.
			phase = Phase.Idle;
			completed++;
		}

		/// <summary>
		/// States do no work per physics step; kept for the updater that ticks both loops.
		/// </summary>
		public void FixedUpdate()
		{
		}

		/// <summary>
		/// One step of the running routine; nested enumerators are stepped in turn. Any other yielded
		/// value waits one frame. Returns false once the routine has ended.
		/// </summary>
		bool Step()
		{
			while (routine.Count > 0)
			{
				IEnumerator top = routine.Peek();
				if (top != null && top.MoveNext())
				{
					IEnumerator nested = top.Current as IEnumerator;
					if (nested != null)
					{
						routine.Push(nested);
						continue;
					}
					return true;
				}
				routine.Pop();
			}
			return false;
		}
	}
}
