using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers {
    /// <summary>
    /// A row of icons filled one by one (the arena's trophies for the ladder progress); when all are filled the bar
    /// is full (the arena's reward crate).
    /// </summary>
    public class UI_IconBar : MonoBehaviour {
        [SerializeField] List<GameObject> FilledIcons = new List<GameObject>();

        public event Action OnBarFull = () => { };

        public void Setup() {
            UpdateIcons(0);
        }

        public void UpdateIcons(int filledCount) {
            for(int i = 0; i < FilledIcons.Count; i++) {
                FilledIcons[i].SetActive(i < filledCount);
            }

            if(FilledIcons.Count > 0 && filledCount >= FilledIcons.Count) {
                OnBarFull();
            }
        }
    }
}
