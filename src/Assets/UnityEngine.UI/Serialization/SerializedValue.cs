using System;

namespace Raltebex {
	using Raltebex.Serialization;
	using UnityEngine;

	/// <summary>
	/// Non-generic base, so values of any data type can be read and written through object.
	/// </summary>
	public abstract class SerializedValue : ScriptableObject 
	{
		public abstract Type DataType
		{
			get;
		}

		public abstract object Value
		{
			get;
			set;
		}

		protected SerializedValue()
		{
		}
	}

	public abstract class SerializedValue<TData> : SerializedValue
	{
		public TData Data;

		public override Type DataType
		{
			get { return typeof(TData); }
		}

		public override object Value
		{
			get { return Data; }
			// Throws for a value of another type, and for null when TData is a non-nullable value
			// type.
			set { Data = (TData) value; }
		}

		protected SerializedValue()
		{
		}
	}

	/// <summary>
	/// Represents a scriptable type that also includes data of type <typeparamref name="TData"/>.
	/// </summary>
	/// <typeparam name="TData">The type of data that backs this instance.</typeparam>
	/// <typeparam name="TDerived">The type of this class.</typeparam>
	public abstract class SerializedValue<TData, TDerived> : SerializedValue<TData>
		where TDerived : SerializedValue<TData, TDerived>
	{
		protected SerializedValue()
		{
		}
	}
}
