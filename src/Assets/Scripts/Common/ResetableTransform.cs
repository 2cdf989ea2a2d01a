using UnityEngine;

namespace Crashers
{
/// <summary>
/// Resetable transform saves the position, rotation and localScale when the Setup/Start method is called. The saved values can be used to reset the transform values and
/// to reparent it, using ResetElement.
/// </summary>
public class ResetableTransform : MonoBehaviour {

	/// <summary>
	/// Gets the original parent of Game object/transform.
	/// </summary>
	public Transform OriginalParent { get; protected set; }
	
	/// <summary>
	/// The original transform.localRotation of the GameObject.
	/// </summary>
	protected Quaternion OriginalRotation;
	
	/// <summary>
	/// The original transform.localPosition of the GameObject.
	/// </summary>
	protected Vector3 OriginalPosition;
	
	/// <summary>
	/// The original transform.localScale of the GameObject.
	/// </summary>
	protected Vector3 OriginalScale;

	/// <summary>
	/// Flag if the object is setup which means the values(see Setup) are already stored.
	/// </summary>
	protected bool IsSetuped = false;

	/// <summary>
	/// Setup the Parent, Position, Rotation and LocalScale. 
	/// </summary>
	/// <remarks>Warning: The transform is expected to have a parent game object!</remarks>
	public virtual void Setup() {
		// ResetElement relies on these stored values. Before Setup, the fields hold default values
		// and the parent is null.
		StoreOriginalTransformValues();
	}

	/// <summary>
	/// Store original transform values.
	/// </summary>
	protected virtual void StoreOriginalTransformValues()  {
		// Local values are stored, so a reset is relative to the parent that is restored.
		this.OriginalParent = transform.parent;
		this.OriginalPosition = transform.localPosition;
		this.OriginalRotation = transform.localRotation;
		this.OriginalScale = transform.localScale;
		IsSetuped = true;
	}

	/// <summary>
	/// Resets the transform to the stored values of Setup.
	/// </summary>
	public virtual void ResetElement()
	{
		RestoreParent();
		RestoreOriginalTransformValues();
		this.ResetClassMember();
	}

	/// <summary>
	/// Restores the parent to the original one.
	/// </summary>
	protected virtual void RestoreParent()
	{
		// SetParent keeps the world pose, but RestoreOriginalTransformValues then overwrites the
		// local values, so the stored local pose always wins.
		transform.SetParent(OriginalParent);
	}

	/// <summary>
	/// Resets the class member.
	/// </summary>
	protected virtual void ResetClassMember()
	{
		// Re-reads the parent after the reset, so OriginalParent matches the actual parent
		// afterwards.
		this.OriginalParent = transform.parent;
	}

	/// <summary>
	/// Restores the original transform values (Position, Scale, Rotation).
	/// </summary>
	protected virtual void RestoreOriginalTransformValues () {
		transform.parent = this.OriginalParent;
		transform.localPosition = this.OriginalPosition;
		transform.localRotation = this.OriginalRotation;
		transform.localScale = this.OriginalScale;
	}
}
}
