/*
 * Animates a UI text from StartValue to TargetValue over AnimationLength seconds while one or two
 * looping reward sounds play. OnEnable works out the counting speed and starts the loops. Update
 * then advances a 0..1 progress value and writes the rounded, interpolated number. When progress
 * reaches 1 the component disables itself, and OnDisable stops the loops. Reset only rewinds
 * progress; the component must be enabled again to replay, and that restarts the sounds.
 */
using Crashers;
using Happy.Feedback_;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UIAnimatedCounter_Fraction : MonoBehaviour
{
    [Inject] private IAudioController AudioController;

    /// <summary>
    /// Measured in counted units per second; for example, counting 0→500 over 1 second gives 500,
    /// which is above 100, so two loops play.
    /// </summary>
    private const int UseTwoLoopSndsBorder = 100; //Speed at which we start using two reward loop sounds
    public int StartValue = 0;
    public string NumberFormatting = string.Empty;
    public float AnimationLength = 1.0f;
    public UnityEngine.UI.Text Text;
    public int TargetValue;

    private AudioObject RewardLoop1;
    private AudioObject RewardLoop2;

    private float CountSpeed;
    private float t;

    private void OnEnable()
    {
        StartLoopSounds();
    }

    private void OnDisable()
    {
        StopLoopSounds();
    }

    private void StartLoopSounds()
    {
        // Speed is units per second, so a target at or below the start gives zero or less and no
        // loop is started.
        CountSpeed = (float)(TargetValue - StartValue) / AnimationLength;

        if (CountSpeed > UseTwoLoopSndsBorder)
        {
            RewardLoop1 = AudioController.Play(AudioItems.Reward_Loop, null, 1, 0, 0);
            // The same loop item is started a second time, with a different fourth argument than
            // the first.
            RewardLoop2 = AudioController.Play(AudioItems.Reward_Loop, null, 1, 0.073f, 0);
        }
        else if (CountSpeed > 0)
        {
            RewardLoop1 = AudioController.Play(AudioItems.Reward_Loop, null, 1, 0, 0);
        }
    }

    private void StopLoopSounds()
    {
        if (RewardLoop1 == null)
        {
            Feedback.Warning("UIAnimatedCounter_Fraction", "RewardLoop1 can't be stopped since it's null!");
            return;
        }
        
        // This branch must match the one in StartLoopSounds, because the recomputed CountSpeed is
        // the only record of how many loops were started.
        if (CountSpeed > UseTwoLoopSndsBorder)
        {
            RewardLoop1.Stop(0);

            if (RewardLoop2 == null)
            {
                Feedback.Warning("UIAnimatedCounter_Fraction", "RewardLoop1 can't be stopped since it's null!");
                return;
            }
            RewardLoop2.Stop(0);
        }
        else
        {
            RewardLoop1.Stop(0f);
        }
    }

    private void Update()
    {
        if (t < 1)
        {
            // Progress is normalised so that it reaches 1 after AnimationLength seconds of frame
            // time.
            t += Time.deltaTime / AnimationLength;

            if (t >= 1)
            {
                t = 1;
                // Disabling stops further Update calls and runs OnDisable, which stops the loop
                // sounds when the count finishes.
                enabled = false;
            }
            // Example: start 0, target 250, t 0.5 gives Lerp 125, shown using NumberFormatting; an
            // empty format gives plain digits.
            Text.text = Mathf.RoundToInt(Mathf.Lerp(StartValue, TargetValue, t)).ToString(NumberFormatting);
        }
    }

    public void Reset()
    {
        // Leaves enabled untouched, so the count only replays once the component is enabled again.
        t = 0;
    }
}
