using Happy.Messages;
using UnityEngine;

namespace Crashers
{
	/// <summary>
	/// The active camera changed.
	/// </summary>
	public class CameraChangedMsg : HappyMessageBase
	{
		/// <summary>
		/// The camera that is now active, as the sender passed it.
		/// </summary>
		public Camera NewCamera;

		public CameraChangedMsg(object sender, Camera newCamera) : base(sender)
		{
			NewCamera = newCamera;
		}
	}
}
