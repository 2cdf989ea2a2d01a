using Happy.Localization;
using Happy.UI;
using UnityEngine;

namespace Crashers
{
	/// <summary>
	/// One material as the UI shows it: its icon and its name.
	/// </summary>
	public class UI_Material : MonoBehaviour
	{
		public HappySpriteSelector Icon;
		public LocalizedText Name;

		public string Id { get; private set; }

		public void Setup(SingleMaterialInfo material)
		{
			Id = material.Id;
			if (Icon != null)
				Icon.SetInstant(material.ImgId);
			if (Name != null)
				Name.TextID = material.LocaId;
		}
	}
}
