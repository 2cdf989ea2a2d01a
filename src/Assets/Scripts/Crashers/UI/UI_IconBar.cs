using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// The arena's trophy bar: one icon per ladder place (the balance data's ladder place thresholds, lowest first), lit once
	/// the ladder's progress reaches its threshold, one after the other. The bar is full when the last is lit.
	/// </summary>
	public class UI_IconBar : MonoBehaviour
	{
		private const string ICON_ON = "On";

		public event Action OnBarFull = () => { };

		[SerializeField] private Animator[] Icons = new Animator[0];
		[SerializeField] private float SecondsPerIcon = 0.25f;

		[Inject] private IBalanceDataProvider BalanceDataProvider;

		private int[] Thresholds = new int[0];

		public void Setup()
		{
			Thresholds = BalanceDataProvider.MultiplayerBalanceData.LadderPlaceThresholds.Values.OrderBy(threshold => threshold).ToArray();
			UpdateIcons(0);
		}

		public void UpdateIcons(int ladderProgress)
		{
			StopAllCoroutines();
			for (int i = 0; i < Icons.Length; i++)
			{
				Icons[i].SetBool(ICON_ON, false);
			}
			StartCoroutine(Co_LightIcons(ladderProgress));
		}

		private IEnumerator Co_LightIcons(int ladderProgress)
		{
			for (int i = 0; i < Icons.Length && i < Thresholds.Length && ladderProgress >= Thresholds[i]; i++)
			{
				yield return new WaitForSeconds(SecondsPerIcon);
				Icons[i].SetBool(ICON_ON, true);
			}

			if (Thresholds.Length > 0 && ladderProgress >= Thresholds[Thresholds.Length - 1])
			{
				OnBarFull();
			}
		}
	}
}
