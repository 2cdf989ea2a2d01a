/*
 * Base for script variables that adds typed accessors over an untyped GetValue and SetValue pair.
 * Each getter casts the boxed value, and each setter boxes it.
 */
using System;
using UnityEngine;

namespace Raltebex
{
	public abstract class ScriptVariable
	{
		[SerializeField] protected string _name;

		public abstract object GetValue();
		public abstract void SetValue(object val);

		/// <summary>
		/// The type argument is not stored; only the name is kept.
		/// </summary>
		public ScriptVariable(string name, Type type)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}

		public int IntValue
		{
			// Unboxing needs the exact type, so a boxed 2.0f makes IntValue throw
			// InvalidCastException.
			get { return (int)GetValue(); }
			set { SetValue(value); }
		}

		public float FloatValue
		{
			get { return (float)GetValue(); }
			set { SetValue(value); }
		}

		public double Doublevalue
		{
			get { return (double)GetValue(); }
			set { SetValue(value); }
		}

		public string StringValue
		{
			get { return (string)GetValue(); }
			set { SetValue(value); }
		}

		public Vector2 Vec2Value
		{
			get { return (Vector2)GetValue(); }
			set { SetValue(value); }
		}

		public Vector3 Vec3Value
		{
			get { return (Vector3)GetValue(); }
			set { SetValue(value); }
		}

		public Vector4 Vec4Value
		{
			get { return (Vector4)GetValue(); }
			set { SetValue(value); }
		}

		public Color ColorValue
		{
			get { return (Color)GetValue(); }
			set { SetValue(value); }
		}

		public T GetValue<T>()
		{
			// The same exact-type rule applies here, though T as object always succeeds.
			return (T)GetValue();
		}
	}
}
