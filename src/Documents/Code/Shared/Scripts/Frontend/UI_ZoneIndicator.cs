/*
 * Button for one zone on the map. Setting Selected highlights or unhighlights the button only when
 * the value actually changes. Assigning a different ZoneInfo sets the animator's level from the
 * zone's ownership, using UI_Zone's thresholds, and makes the button interactable. SelectZone
 * raises OnZoneSelected with the stored zone, which UI_Zone connects to the map's zone selection.
 */
using System;
using Happy.UI;
using Crashers;
using UnityEngine;
using UnityEngine.UI;

namespace Crashers
{
    public class UI_ZoneIndicator : MonoBehaviour
    {
        public Animator MainAnimator;
        public HappyButton Button;

        /// <summary>
        /// Starts as an empty delegate, so SelectZone can raise it with no listeners.
        /// </summary>
        public Action<ZoneInfo> OnZoneSelected = delegate { };

        private bool _Selected = false;
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                // Repeated assignments of the same value do not re-highlight or unhighlight the
                // button.
                if (_Selected != value)
                {
                    _Selected = value;
                    if (_Selected)
                    {
                        Button.Highlight(true);
                    }
                    else
                    {
                        Button.Unhighlight();
                    }
                }
            }
        }

        private ZoneInfo _ZoneInfo;
        public ZoneInfo ZoneInfo
        {
            get { return _ZoneInfo; }
            set
            {
                // Reassigning the same object skips the refresh, so a changed ownership on that
                // object does not update the animator level.
                if (_ZoneInfo != value)
                {
                    SetZoneInfo(value);
                }
            }
        }

        private void SetZoneInfo(ZoneInfo zoneInfo)
        {
            _ZoneInfo = zoneInfo;
            // Example: 65% ownership gives level 2.
            int lvl = UI_Zone.CalculateOwnershipLevel(zoneInfo.CurrentOwnership);
            MainAnimator.SetInteger("Level", lvl);
            Button.interactable = true;
        }

        public void SelectZone()
        {
            // Passes the currently stored zone, which may still be null if ZoneInfo was never
            // assigned.
            OnZoneSelected(this.ZoneInfo);
        }

        private int CalculateOwnershipLevel(int ownership)
        {
            if (ownership >= 80)
            {
                return 3;
            }
            else if (ownership >= 50)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
    }
}
