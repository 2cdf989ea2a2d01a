// Stand-in for the IUnified asset: a serializable container that holds a reference to an object implementing an
// interface (Unity does not serialize interface fields), and the list and conversion helpers over such containers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class IUnifiedContainer<TResult> where TResult : class
{
	// The serialized reference: a component implementing TResult, or a GameObject carrying one.
	[SerializeField] private Object ObjectField;

	public TResult Result
	{
		get
		{
			GameObject go = ObjectField as GameObject;
			if (go != null) return go.GetComponents<Component>().OfType<TResult>().FirstOrDefault();
			return ObjectField as TResult;
		}
		set { ObjectField = value as Object; }
	}
}

namespace Assets.IUnified
{
	// The results of a list of containers, seen as a list of the interface (the list is read on each access).
	public class IUnifiedContainers<TContainer, TResult> : IList<TResult>
		where TContainer : IUnifiedContainer<TResult>, new() where TResult : class
	{
		private readonly Func<List<TContainer>> getContainers;

		public IUnifiedContainers(Func<List<TContainer>> getContainers)
		{
			this.getContainers = getContainers;
		}

		private List<TContainer> Containers { get { return getContainers() ?? new List<TContainer>(); } }

		public TResult this[int index]
		{
			get { return Containers[index] == null ? null : Containers[index].Result; }
			set { Containers[index] = new TContainer { Result = value }; }
		}

		public int Count { get { return Containers.Count; } }
		public bool IsReadOnly { get { return false; } }
		public void Add(TResult item) { Containers.Add(new TContainer { Result = item }); }
		public void Insert(int index, TResult item) { Containers.Insert(index, new TContainer { Result = item }); }
		public void RemoveAt(int index) { Containers.RemoveAt(index); }
		public void Clear() { Containers.Clear(); }
		public int IndexOf(TResult item) { return this.ToList().IndexOf(item); }
		public bool Contains(TResult item) { return IndexOf(item) >= 0; }
		public bool Remove(TResult item)
		{
			int index = IndexOf(item);
			if (index < 0) return false;
			RemoveAt(index);
			return true;
		}
		public void CopyTo(TResult[] array, int arrayIndex) { this.ToList().CopyTo(array, arrayIndex); }
		public IEnumerator<TResult> GetEnumerator() { return Containers.Select(c => c == null ? null : c.Result).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public static class CollectionExtensions
	{
		// A list of containers holding the given results, in order.
		public static List<TContainer> ToContainerList<TContainer, TResult>(this IList<TResult> results)
			where TContainer : IUnifiedContainer<TResult>, new() where TResult : class
		{
			return results.Select(r => new TContainer { Result = r }).ToList();
		}
	}
}
