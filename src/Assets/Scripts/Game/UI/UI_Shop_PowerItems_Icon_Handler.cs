/*
 * Shows a shop power item icon by pointing its sprite selector at the given dictionary and
 * choosing the iconId + "_Active" sprite. If the dictionary has no such sprite, it falls back to
 * the "missing" sprite.
 */
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;


public class UI_Shop_PowerItems_Icon_Handler : MonoBehaviour
{
	public Image RoundBG;

	public HappySpriteSelector RoundIcon;

	[HideInInspector]
	public HappySpriteDictionary Dictionary;

	internal void Setup(string iconId, HappySpriteDictionary dictionary, bool isSponsor)
	{
		this.gameObject.SetActive(true);

		RoundIcon.IconDictionary = dictionary;

		if(!RoundIcon.IconDictionary.HasSprite(iconId + "_Active"))
		{
			RoundIcon.SetInstant("missing");
			return;
		}

		RoundIcon.SetInstant(iconId + "_Active");
	}
}
