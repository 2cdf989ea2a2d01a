/*
 * Runs a timed countdown that asks the player to tap on a cue, records how far each tap lands from
 * that cue, and averages the taps into the gear-shift input compensation held in the user
 * settings. Initialize must run first to bind the settings object. StartCalibration then builds
 * the entry list and starts the countdown. FixedUpdate advances a shared step timer every 0.9 s,
 * changes the visual state and calls UpdateUI, which drives the pips and texts, hands out the next
 * entry on the One step and calls Finished after the last entry. RegisterClick, called from
 * outside, writes the tap time into the current entry, measured from the expected moment of the
 * Now step.
 */
using Crashers;
using System;
using System.Collections.Generic;
using Happy.UI;
using Zenject;
using UnityEngine;
using Happy.Localization;
using System.Text;

namespace Crashers
{
    public class InputLagCalibrator : MonoBehaviour
    {
        public UIRotateByValue_Fraction CalibrationNeedle;
        public Animator CalibrationIndicator;

        [SerializeField]
        private Animator CalibrationStatusTextAnimator;
        [SerializeField]
        private Animator PerfectTextAnimator;
        [SerializeField]
        private Animator GoodTextAnimator;
        [SerializeField]
        private Animator EarlyTextAnimator;
        [SerializeField]
        private Animator LateTextAnimator;
        public HappyText progressText;
        /// <summary>
        /// Stage number shown in the progress text. StartCalibration shows 1 while this is 0, and
        /// each non-final Three step adds one, so with six entries the text reads 1, 1, 2 and so on
        /// up to 6.
        /// </summary>
        private int m_calibrationStage = 0;
        public Animator CalibrationMeterAnimator;

        [SerializeField]
        private Animator CalibrationResultsPopupAnimator;
        [SerializeField]
        private HappyText PreviousInputDelayText;
        [SerializeField]
        private HappyText NewInputDelayText;
        [SerializeField]
        private GameObject CalibrateButtonText = null;
        [SerializeField]
        private GameObject RunAgainButtonText = null;


        /// <summary>
        /// Number of timed taps per run; also the [TOTAL] value in the progress text.
        /// </summary>
        private int m_calibrationEntryCount = 6;
        private OptionsSettingsData m_userSettings;
        private List<InputLagCalibrationEntry> m_entries = new List<InputLagCalibrationEntry>();
        /// <summary>
        /// Index of the entry being timed, -1 before the first One step. Once it reaches the last
        /// index, the following Three step ends the run.
        /// </summary>
        private int m_currentEntryIndex = -1;
        /// <summary>
        /// Length in seconds of each countdown step; the meter period and all start offsets are
        /// multiples of it.
        /// </summary>
        private float m_stepTime = 0.9f;

        public HappyText ActionText;

        private InputLagCalibrationVisualState m_visualState = InputLagCalibrationVisualState.Waiting;
        private float m_visualTimer = 0f;
        /// <summary>
        /// Time spent in the Now state; once it reaches 0.3 s, FixedUpdate switches the pips off.
        /// </summary>
        private float m_greenPipTimer = 0f;
        private float m_calibrationMeterTimer = 0f;
        /// <summary>
        /// Seconds relative to the expected tap moment of the current entry. MoveToNextEntry sets
        /// it to minus one step on One, so it crosses zero as Now begins; a negative value means an
        /// early tap.
        /// </summary>
        private float m_timeFromNextEntry = 0f;

        private InputLagCalibrationEntry m_currentEntry = null;

        [Inject]
        private ILocalizationService LocalizationService;

        /// <summary>
        /// Ignored when no entry is active or the active entry already has a timing, so only the
        /// first tap per entry counts. The stored timing is raw, but the grade compares it with the
        /// compensation currently in the settings: with compensation 0.05 s, a tap at 0.12 s gives
        /// delta 0.07 (Perfect), and a tap at -0.20 s gives -0.25 (Early).
        /// </summary>
        public void RegisterClick()
        {
            if (m_currentEntry == null)
            {
                return;
            }

            if (m_currentEntry.IsTimingSet)
            {
                return;
            }

            m_currentEntry.EntryTiming = m_timeFromNextEntry;

            var delta = m_timeFromNextEntry - m_userSettings.GearShiftInputCompensation; ;
            var perfectThreshold = 0.100f;
            var goodThreshold = 0.200f;

            // Bands are inclusive: a delta up to 0.1 s either way is Perfect, up to 0.2 s is Good,
            // and beyond that the sign picks Early or Late.
            if (delta >= -perfectThreshold && delta <= perfectThreshold)
            {
                PerfectTextAnimator.SetTrigger("In");
            }
            else if (delta >= -goodThreshold && delta <= goodThreshold)
            {
                GoodTextAnimator.SetTrigger("In");
            }
            else if (delta < -goodThreshold)
            {
                EarlyTextAnimator.SetTrigger("In");
            }
            else
            {
                LateTextAnimator.SetTrigger("In");
            }
        }

        /// <summary>
        /// Sets the stored compensation to zero and shows that zero as the previous value; needs
        /// Initialize to have bound the settings first.
        /// </summary>
        public void ResetCalibration()
        {
            m_userSettings.GearShiftInputCompensation = 0f;

            NewInputDelayText.text = "-";
            PreviousInputDelayText.text = Math.Round(m_userSettings.GearShiftInputCompensation, 3).ToString("F3") + " " + LocalizationService.GetLocalizedText("UNIT_Milliseconds");
        }

        /// <summary>
        /// Restarts a run from any state: hides the results popup, rebuilds the entries, clears the
        /// current entry and enters GetReady. All three timers start at minus two steps (-1.8 s),
        /// so the first state change comes 2.7 s later, when the step timer first reaches 0.9 s.
        /// </summary>
        public void StartCalibration()
        {
			CalibrationResultsPopupAnimator.Play("Out");

            string calibrateStatusMessage = LocalizationService.GetLocalizedText("UI_Calibrate_Progress");
            StringBuilder statusBuilder = new StringBuilder(calibrateStatusMessage);

            statusBuilder.Replace("[CURRENT]", "1");
            statusBuilder.Replace("[TOTAL]", m_calibrationEntryCount.ToString());

            progressText.text = statusBuilder.ToString();
            m_calibrationStage = 0;

            m_visualTimer = -m_stepTime * 2;
            m_calibrationMeterTimer = -m_stepTime * 2;
            m_timeFromNextEntry = -m_stepTime * 2;
            m_entries.Clear();

            // Entries are recreated on each run, so timings from a previous run never enter the
            // new average.
            for (int i = 0; i < m_calibrationEntryCount; i++)
            {
                m_entries.Add(new InputLagCalibrationEntry());
            }

            m_currentEntryIndex = -1;
            m_currentEntry = null;

            // Kick calibration meter animation.
            CalibrationMeterAnimator.Play("Init");
            CalibrationMeterAnimator.SetBool("In", true);

            m_visualState = InputLagCalibrationVisualState.GetReady;
            UpdateUI();
        }

        /// <summary>
        /// Does nothing while Waiting or Done. Inside FixedUpdate, Unity's Time.deltaTime returns
        /// the fixed timestep, so all three timers advance by the same amount per physics tick.
        /// </summary>
        private void FixedUpdate()
        {
            if (m_visualState == InputLagCalibrationVisualState.Waiting || m_visualState == InputLagCalibrationVisualState.Done)
            {
                return;
            }

            m_visualTimer += Time.deltaTime;
            m_timeFromNextEntry += Time.deltaTime;
            m_calibrationMeterTimer += Time.deltaTime;

            var updated = false;

            // If more than one step elapsed in one tick, the loop drains all of them but moves the
            // state forward only once, so the extra steps are dropped rather than replayed.
            while (m_visualTimer >= m_stepTime)
            {
                m_visualTimer -= m_stepTime;

                if (updated == false) // Ignore multiple step passes.
                {
                    // Now wraps back to Three, so the countdown repeats for each entry; any other
                    // state moves to the next enum value.
                    if (m_visualState == InputLagCalibrationVisualState.Now)
                    {
                        m_visualState = InputLagCalibrationVisualState.Three;
                    }
                    else
                    {
                        m_visualState = (InputLagCalibrationVisualState)((int)m_visualState + 1);
                    }
                    updated = true;

                    UpdateUI();
                }
            }

            // Once Now has lasted 0.3 s, the pips are cleared, and this repeats on each tick until
            // the state changes.
            if (m_visualState == InputLagCalibrationVisualState.Now)
            {
                m_greenPipTimer += Time.deltaTime;

                if (m_greenPipTimer >= 0.3f)
                {
                    // Green pip animation is finished, so reset state.
                    CalibrationIndicator.SetBool("Pip1On", false);
                    CalibrationIndicator.SetBool("Pip2On", false);
                    CalibrationIndicator.SetBool("Pip3On", false);
                    CalibrationIndicator.SetBool("Pip4Green", false);
                    CalibrationIndicator.SetBool("Pip4Red", false);
                }
            }


            // The needle position is the meter timer over a four-step period (3.6 s), halved, plus
            // 0.5, times 0.872. At -1.8 s this gives 0.218, at 0 it gives 0.436 and at 3.6 s it
            // gives 0.872.
            var maxValue = 4 * m_stepTime;

            var value = (m_calibrationMeterTimer / maxValue) * 0.5f;
            var progress = (0.5f + value) * 0.872f;

            CalibrationNeedle.AnimationMode = UIRotateByValue_Fraction.AnimationType.SmoothDamp;
            CalibrationNeedle.Value = progress;
        }

        /// <summary>
        /// Binds the settings object that every other method reads and writes. It also sets Waiting
        /// so FixedUpdate stays idle, and shows the stored compensation as the previous value.
        /// </summary>
        public void Initialize(OptionsSettingsData userSettings)
        {
            m_userSettings = userSettings;
            m_visualState = InputLagCalibrationVisualState.Waiting;

            PreviousInputDelayText.text = Math.Round(m_userSettings.GearShiftInputCompensation, 3).ToString("F3") + " " + LocalizationService.GetLocalizedText("UNIT_Milliseconds");
            NewInputDelayText.text = "-";

            ActionText.text = string.Empty;
            progressText.text = string.Empty;
        }

        /// <summary>
        /// Called on each One step. Setting the entry timer to minus one step makes it read about
        /// zero one step later, when Now begins. Past the end of the list it clears the entry and
        /// sets Done.
        /// </summary>
        private void MoveToNextEntry()
        {
            m_currentEntryIndex++;
            if (m_currentEntryIndex < m_entries.Count)
            {
                m_timeFromNextEntry = -m_stepTime;
                m_currentEntry = m_entries[m_currentEntryIndex];
            }
            else
            {
                m_currentEntry = null;
                m_visualState = InputLagCalibrationVisualState.Done;
            }
        }

        /// <summary>
        /// Ends the run: swaps the button label to run-again, sets Done so FixedUpdate stops, and
        /// averages only the entries that received a tap. Example: timings 0.12, 0.08 and 0.10 with
        /// the other taps missed average to 0.10, which is stored; an average of -0.04 is stored as
        /// 0 and one of 0.35 as 0.3. With no taps the stored value is left unchanged.
        /// </summary>
        private void Finished()
        {
            CalibrateButtonText.SetActive(false);
            RunAgainButtonText.SetActive(true);
            m_currentEntry = null;
            m_visualState = InputLagCalibrationVisualState.Done;

            ActionText.text = LocalizationService.GetLocalizedText("UI_Calibrate_Done");
            progressText.text = string.Empty;

            var totalTiming = 0f;
            var validCount = 0;

            for (int i = 0; i < m_entries.Count; i++)
            {
                var entry = m_entries[i];
                if (entry.IsTimingSet)
                {
                    validCount++;
                    totalTiming += entry.EntryTiming;
                }
            }

            if (validCount == 0)
            {
                // No valid timings...
                NewInputDelayText.text = "-";
            }
            else
            {
                // Can be negative.
                var averageTiming = totalTiming / validCount;

                // Show the current value before we overwrite it.
                PreviousInputDelayText.text = Math.Round(m_userSettings.GearShiftInputCompensation, 3).ToString("F3") + " " + LocalizationService.GetLocalizedText("UNIT_Milliseconds");

                // Clamp the average to reasonable limits.
                // Negative values or anything longer than 300ms are not accepted.
                m_userSettings.GearShiftInputCompensation = Mathf.Clamp(averageTiming, 0f, 0.3f);

                NewInputDelayText.text = Math.Round(m_userSettings.GearShiftInputCompensation, 3).ToString("F3") + " " + LocalizationService.GetLocalizedText("UNIT_Milliseconds");
            }

            CalibrationIndicator.SetBool("Pip1On", false);
            CalibrationIndicator.SetBool("Pip2On", false);
            CalibrationIndicator.SetBool("Pip3On", false);
            CalibrationIndicator.SetBool("Pip4Green", false);
            CalibrationIndicator.SetBool("Pip4Red", false);

            CalibrationMeterAnimator.SetBool("In", false);
			CalibrationResultsPopupAnimator.Play("In");

        }

        /// <summary>
        /// Called once per state change. Besides setting text and pips, it carries the run's
        /// control flow: Three either ends the run or advances the progress text, One moves to the
        /// next entry, and Now resets the pip timer and wraps the meter timer.
        /// </summary>
        private void UpdateUI()
        {
            if (m_visualState == InputLagCalibrationVisualState.GetReady)
            {
                // Restarts the status text animation from its first frame on every state change.
                CalibrationStatusTextAnimator.Play("Calibration_Countdown_GetReady", 0, 0);
            }
            else
            {
                CalibrationStatusTextAnimator.Play("Calibration_Countdown", 0, 0);
            }

            switch (m_visualState)
            {
                case InputLagCalibrationVisualState.GetReady:
                    {
                        ActionText.text = LocalizationService.GetLocalizedText("TXT_HUD_GetReady");

                        // And update pips too.
                        CalibrationIndicator.SetBool("Pip1On", false);
                        CalibrationIndicator.SetBool("Pip2On", false);
                        CalibrationIndicator.SetBool("Pip3On", false);
                        CalibrationIndicator.SetBool("Pip4Green", false);
                        CalibrationIndicator.SetBool("Pip4Red", false);
                        break;
                    }

                case InputLagCalibrationVisualState.Three:
                    {
                        // The last entry has already had its One and Now steps, so this Three step
                        // finishes the run instead of counting down again.
                        if (m_currentEntryIndex == m_entries.Count - 1)
                        {
                            Finished();
                        }
                        else
                        {
                            ActionText.text = "3";

                            m_calibrationStage += 1;

                            string calibrateStatusMessage = LocalizationService.GetLocalizedText("UI_Calibrate_Progress");
                            StringBuilder statusBuilder = new StringBuilder(calibrateStatusMessage);

                            statusBuilder.Replace("[CURRENT]", m_calibrationStage.ToString());
                            statusBuilder.Replace("[TOTAL]", m_calibrationEntryCount.ToString());


                            progressText.text = statusBuilder.ToString();


                            CalibrationIndicator.SetBool("Pip1On", true);
                            CalibrationIndicator.SetBool("Pip2On", false);
                            CalibrationIndicator.SetBool("Pip3On", false);
                            CalibrationIndicator.SetBool("Pip4Green", false);
                            CalibrationIndicator.SetBool("Pip4Red", false);
                        }
                        break;
                    }

                case InputLagCalibrationVisualState.Two:
                    {
                        ActionText.text = "2";

                        CalibrationIndicator.SetBool("Pip1On", true);
                        CalibrationIndicator.SetBool("Pip2On", true);
                        CalibrationIndicator.SetBool("Pip3On", false);
                        CalibrationIndicator.SetBool("Pip4Green", false);
                        CalibrationIndicator.SetBool("Pip4Red", false);
                        break;
                    }

                case InputLagCalibrationVisualState.One:
                    {
                        ActionText.text = "1";

                        // This is where we move to the next entry.
                        MoveToNextEntry();

                        CalibrationIndicator.SetBool("Pip1On", true);
                        CalibrationIndicator.SetBool("Pip2On", true);
                        CalibrationIndicator.SetBool("Pip3On", true);
                        CalibrationIndicator.SetBool("Pip4Green", false);
                        CalibrationIndicator.SetBool("Pip4Red", false);
                        break;
                    }

                case InputLagCalibrationVisualState.Now:
                    {
                        m_greenPipTimer = 0;

                        ActionText.text = LocalizationService.GetLocalizedText("TXT_HUD_Shift");

                        var maxValue = 4 * m_stepTime;

                        // Subtracts whole four-step periods, so on each Now the needle restarts
                        // from 0.436 and climbs toward 0.872.
                        while (m_calibrationMeterTimer >= maxValue)
                        {
                            m_calibrationMeterTimer -= maxValue;
                        }

                        CalibrationIndicator.SetBool("Pip1On", true);
                        CalibrationIndicator.SetBool("Pip2On", true);
                        CalibrationIndicator.SetBool("Pip3On", true);
                        CalibrationIndicator.SetBool("Pip4Green", true);
                        CalibrationIndicator.SetBool("Pip4Red", false);
                        break;
                    }
            }
        }
    }
}
