using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers {
    /// <summary>
    /// A row of icons filled one by one (the arena's trophies: one per ladder place, the balance data's ladder place
    /// thresholds, lowest first, filled once the ladder's progress reaches it); when all are filled the bar is full (the
    /// arena's reward crate).
    /// </summary>
    public class UI_IconBar : MonoBehaviour {
        [SerializeField] List<GameObject> FilledIcons = new List<GameObject>();
        [SerializeField] float SecondsPerIcon = 0.25f;

        [Inject] IBalanceDataProvider BalanceDataProvider;

        public event Action OnBarFull = () => { };

        int[] Thresholds = new int[0];

        public void Setup() {
            Thresholds = BalanceDataProvider.MultiplayerBalanceData.LadderPlaceThresholds.Values.OrderBy(threshold => threshold).ToArray();
            UpdateIcons(0);
        }

        public void UpdateIcons(int ladderProgress) {
            StopAllCoroutines();
            for(int i = 0; i < FilledIcons.Count; i++) {
                FilledIcons[i].SetActive(false);
            }
            StartCoroutine(Co_FillIcons(ladderProgress));
        }

        IEnumerator Co_FillIcons(int ladderProgress) {
            for(int i = 0; i < FilledIcons.Count && i < Thresholds.Length && ladderProgress >= Thresholds[i]; i++) {
                yield return new WaitForSeconds(SecondsPerIcon);
                FilledIcons[i].SetActive(true);
            }

            if(Thresholds.Length > 0 && ladderProgress >= Thresholds[Thresholds.Length - 1]) {
                OnBarFull();
            }
        }
    }
}
