/*
 * Rewrites two debug labels every frame from static DebugCanvas values: the user name, and the
 * reset count with the last reset date appended when one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers.UI
{
	public class UI_Dev_DebugTexts : MonoBehaviour
	{
        [SerializeField] private Text GameSparksUserNameText;
        [SerializeField] private Text GameSparksAccountResetText;

        private void Update()
        {
            GameSparksUserNameText.text = "GameSparks user name: " + DebugCanvas.GameSparksUserName;
            string resetDateMsg = string.Empty;
            // With an empty date, only the count is shown.
            if (DebugCanvas.GameSparksLastResetDate != string.Empty)
            {
                resetDateMsg = " (Last reset " + DebugCanvas.GameSparksLastResetDate + " UTC)";
            }
            GameSparksAccountResetText.text = "Reset count: " + DebugCanvas.GameSparksResetCount + resetDateMsg;
        }
	}
}
