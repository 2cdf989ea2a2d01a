using Happy.Localization;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// One material as the UI shows it: its icon and its name, and how many of it the player owns (the icon is
	/// greyed while the player has none).
	/// </summary>
	public class UI_Material : MonoBehaviour
	{
		[Inject]
		private UserAccount UserAccount;

		public HappySpriteSelector Icon;
		public LocalizedText Name;
		public HappyText AmountText;
		public Color OwnedColor = Color.white;
		public Color NotOwnedColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		public string Id { get; private set; }

		public SingleMaterialInfo MaterialData { get; private set; }

		public int Amount
		{
			get
			{
				return Id != null && UserAccount.Materials != null && UserAccount.Materials.TryGetValue(Id, out var owned) ? owned.Amount : 0;
			}
		}

		public void Setup(SingleMaterialInfo material)
		{
			MaterialData = material;
			Id = material.Id;
			if (Icon != null)
				Icon.SetInstant(material.ImgId);
			if (Name != null)
				Name.TextID = material.LocaId;
			UpdateAmountUI();
			UpdateIconColor();
		}

		public void UpdateAmountUI()
		{
			if (AmountText != null)
				AmountText.text = Amount.ToString();
		}

		public void UpdateIconColor()
		{
			if (Icon != null && Icon.Image != null)
				Icon.Image.color = Amount > 0 ? OwnedColor : NotOwnedColor;
		}
	}
}
