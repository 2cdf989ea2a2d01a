// Stand-in for Unity (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime listeners and the
// persistent listeners a view declares (the editor's wiring of a button to a method of a component), e.g.
// "m_OnClick": {"m_PersistentCalls": [{"m_Target": "UI_Screen:UI_Screen", "m_MethodName": "Continue"}]}: on Invoke each
// calls its target's public method of that name, with no argument or with the event's own argument; or, as the editor
// sets a static argument, with "m_Mode" (2 Object, 3 Int, 4 Float, 5 String, 6 Bool) and that argument in "m_Arguments",
// e.g. {"m_Target": "UI_Dev:UI_Dev", "m_MethodName": "ShowTab", "m_Mode": 3, "m_Arguments": {"m_IntArgument": 1}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class PersistentCall
	{
		[SerializeField] Object m_Target;
		[SerializeField] string m_MethodName;
		[SerializeField] int m_Mode;
		[SerializeField] ArgumentCache m_Arguments = new ArgumentCache();

		internal void Invoke(object[] args)
		{
			object fixedArgument = m_Arguments.Get(m_Mode);
			if (m_Mode == 1) args = new object[0];
			else if (fixedArgument != null || m_Mode == 2) args = new[] { fixedArgument };
			if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
			MethodInfo method = m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.Where(m => m.Name == m_MethodName && m.GetParameters().Length <= args.Length)
				.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
			if (method == null)
			{
				Debug.LogError("UnityEvent: " + m_Target.GetType().Name + " has no public method " + m_MethodName);
				return;
			}
			try { method.Invoke(m_Target, args.Take(method.GetParameters().Length).ToArray()); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}
	}

	// The static argument of a persistent call, by the call's mode.
	[Serializable]
	class ArgumentCache
	{
		[SerializeField] Object m_ObjectArgument;
		[SerializeField] int m_IntArgument;
		[SerializeField] float m_FloatArgument;
		[SerializeField] string m_StringArgument;
		[SerializeField] bool m_BoolArgument;

		internal object Get(int mode)
		{
			switch (mode)
			{
				case 2: return m_ObjectArgument;
				case 3: return m_IntArgument;
				case 4: return m_FloatArgument;
				case 5: return m_StringArgument ?? "";
				case 6: return m_BoolArgument;
				default: return null;
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		protected void InvokePersistent(params object[] args)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke(args);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke()
		{
			InvokePersistent();
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
		}
	}
}
