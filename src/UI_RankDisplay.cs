/*
 * Shows the player's level as text and fills a circle with experience divided by
 * ExperienceToNextLevel, e.g. 250/1000 fills 0.25, after injection.
 */
using UnityEngine;
using UnityEngine.UI;
using Crashers;

public class UI_RankDisplay : MonoBehaviour
{
	[Zenject.Inject]
	private Crashers.UserAccount UserAccount;

	public Text Rank;
	public Image ProgressCircle;

	[Zenject.PostInject]
	private void PostInjectOnEnable()
	{
		Rank.text	= UserAccount.ExperienceData.Level.ToString();
		
		ProgressCircle.fillAmount = (float)UserAccount.ExperienceData.Experience / (float)UserAccount.ExperienceData.ExperienceToNextLevel;
	}
}
