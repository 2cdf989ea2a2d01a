/*
 * Keeps an arbitrary object in Unity-serialized form by storing its type reference and a JSON copy
 * of the object. Setting Value marks the object dirty. OnBeforeSerialize rewrites Json only when
 * the object is dirty, and OnAfterDeserialize rebuilds the object from Json as ObjectType.
 */
using System;
using Happy;
using UnityEngine;

namespace Raltebex.Serialization
{
	[Serializable]
	public class SerializableObject : ISerializationCallbackReceiver
	{
		[SerializeField] private string Json;
		[SerializeField] private TypeReference _typeRef;
		private object _value;
		/// <summary>
		/// This flag is not serialized, so it is false after load, and the stored Json is kept
		/// until Value changes.
		/// </summary>
		private bool IsDirty;
		
		public SerializableObject(object value)
		{
			if(value == null)
			{
				throw new ArgumentNullException("value");
			}
			
			_typeRef = value.GetType();
			Value = value;
		}

		public SerializableObject(Type type)
		{
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			_typeRef = type;
		}

		public object Value
		{
			get { return _value; }

			set
			{
				// This is a reference comparison, so a freshly boxed equal number still counts as
				// a change. Value must not be null, because the next line calls GetType on it.
				if(_value != value)
				{
					if(ObjectType.IsAssignableFrom(value.GetType()))
					{
						_value = value;
					}
					else
					{
						// Values of other types are converted, e.g. int 3 with a float ObjectType
						// is stored as 3f. Values that cannot be converted throw.
						_value = Convert.ChangeType(value, ObjectType);
					}

					IsDirty = true;
				}
			}
		}
			
		public Type ObjectType
		{
			get
			{
				return _typeRef.Type;
			}
		}
		
		public void OnBeforeSerialize()
		{
			if(_value != null && IsDirty)
			{
				IsDirty = false;
				
				Json = JsonUtils.SerializeObject(_value);
			}
		}

		public void OnAfterDeserialize()
		{
			if(Json != null)
			{
				_value = JsonUtils.DeserializeObject(Json, ObjectType);
			}
		}
	}
}
