/*
 * Turns dialogue, race-start and crash messages into funnel steps and republishes each match as a
 * LogFunnelMsg on the injected messenger hub. Each entry in dialogueFunnels is matched by
 * funnelType and targetDialogueId. For DIALOGUE entries that id is a dialogue text id; for
 * RACESTART and RACEEND entries it is a race id, compared with the user's selected race. Only the
 * first matching entry per message is logged. Nothing subscribes on Start, so subscribeToEvents
 * must be called after injection before any step is logged.
 */
using UnityEngine;
using Happy.Messages;
using System;
using Zenject;

namespace Crashers
{
    public class StoryFunnelListener : MonoBehaviour
    {
        public enum FunnelType {DIALOGUE, RACESTART, RACEEND};

        /// <summary>
        /// Static flag that is set when the dialogue step with id 35 is logged. Nothing here resets
        /// it, so it stays true for the rest of the process.
        /// </summary>
        public static bool dailyChallengeTutorial;

        [Inject]
        IHappyMessengerHub MessengerHub;

        [Inject]
        UserAccount UserAccount;

        [Serializable]
        public struct FunnelDialogueData
        {
            public string funnelName;
            public int stepId;
            public string stepName;
            public FunnelType funnelType;
            public string targetDialogueId;
        }

        public FunnelDialogueData[] dialogueFunnels;

        void Start()
        {
        }

        /// <summary>
        /// This is the only place the handlers get attached, and it needs MessengerHub to have been
        /// injected first.
        /// </summary>
        public void subscribeToEvents()
        {
            MessengerHub.Subscribe<DialogueShownMessage>(handleDialogueFunnel);
            MessengerHub.Subscribe<RaceStateEnteredMessage>(handleRaceStartFunnel);
            MessengerHub.Subscribe<CrashMsg>(handleRaceEndFunnel);
        }

        void handleDialogueFunnel(DialogueShownMessage msg)
        {
            for (var i = 0; i < dialogueFunnels.Length; i++)
            {
                if (dialogueFunnels[i].funnelType == FunnelType.DIALOGUE && dialogueFunnels[i].targetDialogueId == msg.TextId)
                {
                    if (dialogueFunnels[i].stepId == 35)
                        StoryFunnelListener.dailyChallengeTutorial = true;

                    MessengerHub.Publish(new LogFunnelMsg(this, dialogueFunnels[i].funnelName, dialogueFunnels[i].stepId, dialogueFunnels[i].stepName));
                    
                    // Setting i to the length ends the loop after the first match, so several
                    // entries for the same dialogue log only the first.
                    i = dialogueFunnels.Length;
                }
            }
        }

        void handleRaceStartFunnel(RaceStateEnteredMessage msg)
        {
            for (var i = 0; i < dialogueFunnels.Length; i++)
            {
                // The message itself is not inspected. The race comes from
                // UserAccount.SelectedRaceData, which must be set when the message arrives.
                if (dialogueFunnels[i].funnelType == FunnelType.RACESTART && dialogueFunnels[i].targetDialogueId == UserAccount.SelectedRaceData.RaceId)
                {
                    MessengerHub.Publish(new LogFunnelMsg(this, dialogueFunnels[i].funnelName, dialogueFunnels[i].stepId, dialogueFunnels[i].stepName));
                    i = dialogueFunnels.Length;
                }

            }
        }

        void handleRaceEndFunnel(CrashMsg msg)
        {
            for (var i = 0; i < dialogueFunnels.Length; i++)
            {
                // Every CrashMsg counts as the end of the selected race and is matched against
                // RACEEND entries in the same way as race start.
                if (dialogueFunnels[i].funnelType == FunnelType.RACEEND && dialogueFunnels[i].targetDialogueId == UserAccount.SelectedRaceData.RaceId)
                {
                    MessengerHub.Publish(new LogFunnelMsg(this, dialogueFunnels[i].funnelName, dialogueFunnels[i].stepId, dialogueFunnels[i].stepName));
                    i = dialogueFunnels.Length;
                }
            }
        }
    }
}
