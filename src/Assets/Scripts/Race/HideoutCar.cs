/*
 * Tracks which car config is shown in the hideout and which stats are displayed. Config changes
 * are forwarded to CarPresentationView, and change events are raised. Stats come from an override
 * when one is set, otherwise from the active config. Setting either property to its current value
 * raises nothing.
 */
using UnityEngine;
using System;

namespace Crashers
{
    public class HideoutCar
    {
        public event System.Action<CarConfig> OnActiveConfigChanged = delegate { };
        public event System.Action<CarStats > OnActiveCarStatsChanged = delegate { };

        public bool ShowPreviewStatValues = false;

        private CarPresentationView CarPresentationView;

        private CarStats _OverrideCarStats;
        /// <summary>
        /// Changing the override raises only the stats event, carrying the stats now in effect.
        /// </summary>
        public CarStats OverrideCarStats
        {
            get
            { 
                return _OverrideCarStats; 
            }
            
            set
            {
                if (_OverrideCarStats != value)
                {
                    _OverrideCarStats = value;
                    OnActiveCarStatsChanged(ActiveCarStats);
                }
            }
        }

        /// <summary>
        /// The override wins. For example, no override with a config set gives ActiveConfig.Stats,
        /// and both null gives null.
        /// </summary>
        public CarStats ActiveCarStats
        {
            get
            {
                if (OverrideCarStats != null) return OverrideCarStats;
                if (ActiveConfig != null) return ActiveConfig.Stats;
                return null;
            }
        }

        public bool WaitingForGameSparksSelectCar = false;

        private CarConfig _ActiveConfig;

        public CarConfig ActiveConfig
        {
            get { return _ActiveConfig; }

            // On a change, the view shows the car before the config event fires, followed by the
            // stats event. If an override is set, the stats event carries the override, not the
            // new config's stats.
            set
            {
                if (_ActiveConfig != value)
                {
                    _ActiveConfig = value;
                    CarPresentationView.ShowCar(value);
                    OnActiveConfigChanged(value);
                    OnActiveCarStatsChanged(ActiveCarStats);
                }
            }
        }
        
        public HideoutCar(CarPresentationView carPresentationView)
        {
            CarPresentationView = carPresentationView;
        }
        
        /// <summary>
        /// ActiveConfig is assigned only in the continuation of the view's upgrade task; that
        /// assignment then calls ShowCar and raises both events.
        /// </summary>
        public void UpgradeCar(CarConfig newConfig)
        {
            CarPresentationView.UpgradeCar(newConfig).ContinueWith(
                t =>
                {
                    ActiveConfig = newConfig;
                });
        }
    }
}
