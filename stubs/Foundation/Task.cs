// Replacement for Foundation (the studio's fork of the Foundation task library): a piece of work (a routine, or an
// action that may finish later) that is started, waited on in a coroutine (a Task is an IEnumerator that runs until
// the work is complete) and continued.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation
{
	public class Task : IEnumerator
	{
		private readonly IEnumerator Routine;
		private readonly string Name;
		private readonly Action Action;
		private readonly IFinishableAction FinishableAction;
		private bool ActionFinished;
		private List<Action<Task>> Continuations;

		public Task(IEnumerator routine) : this(routine, null, null)
		{
		}

		// a routine always runs as a coroutine
		public Task(IEnumerator routine, TaskStrategy strategy) : this(routine, null, null)
		{
		}

		public Task(IEnumerator routine, object parameter, string name)
		{
			Routine = routine;
			Name = name;
		}

		public Task(Action action) : this(action, null, TaskStrategy.MainThread)
		{
		}

		public Task(Action action, IFinishableAction finishableAction) : this(action, finishableAction, TaskStrategy.MainThread)
		{
		}

		// The action runs on Start; the task is complete once the finishable action has finished (at once without one).
		public Task(Action action, IFinishableAction finishableAction, TaskStrategy strategy)
		{
			Action = action;
			FinishableAction = finishableAction;
			if (finishableAction != null)
			{
				finishableAction.EventActionFinished += OnActionFinished;
			}
		}

		public static Task EmptyTask
		{
			get
			{
				Task task = new Task((Action)null);
				task.Complete();
				return task;
			}
		}

		public static Task StartCoroutineAsTask(IEnumerator routine, string name = null)
		{
			Task task = new Task(routine, null, name);
			task.Start();
			return task;
		}

		public bool IsRunning { get; private set; }

		public bool IsCompleted { get; private set; }

		public void Start()
		{
			if (IsRunning || IsCompleted)
			{
				return;
			}
			IsRunning = true;
			if (Routine != null)
			{
				TaskManager.StartRoutine(Routine, Name, Complete);
				return;
			}
			if (Action != null)
			{
				Action();
			}
			if (FinishableAction == null || ActionFinished)
			{
				Complete();
			}
		}

		// Runs the continuation once the task is complete (at once if it is).
		public Task ContinueWith(Action<Task> continuation)
		{
			if (IsCompleted)
			{
				continuation(this);
			}
			else
			{
				if (Continuations == null)
				{
					Continuations = new List<Action<Task>>();
				}
				Continuations.Add(continuation);
			}
			return this;
		}

		public IEnumerator WaitInCoroutine()
		{
			return this;
		}

		public IEnumerator WaitRoutine()
		{
			return this;
		}

		private void OnActionFinished()
		{
			ActionFinished = true;
			if (IsRunning)
			{
				Complete();
			}
		}

		private void Complete()
		{
			if (IsCompleted)
			{
				return;
			}
			IsRunning = false;
			IsCompleted = true;
			if (FinishableAction != null)
			{
				FinishableAction.EventActionFinished -= OnActionFinished;
			}
			List<Action<Task>> continuations = Continuations;
			Continuations = null;
			if (continuations != null)
			{
				foreach (Action<Task> continuation in continuations)
				{
					continuation(this);
				}
			}
		}

		bool IEnumerator.MoveNext()
		{
			return !IsCompleted;
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}
}
