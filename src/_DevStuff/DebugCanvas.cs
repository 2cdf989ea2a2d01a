/*
 * Shows on-screen debug text: a six-line rolling message log in this object's Text component and a
 * player id label. Both are reached through static members that point at the most recently
 * awakened instance.
 */
#define FEEDBACK_WARNING_ENABLED
#define FEEDBACK_LOG_ENABLED

using UnityEngine;
using UnityEngine.UI;

public class DebugCanvas : MonoBehaviour
{
    private static DebugCanvas m_instance;

    private int m_gameSparksResetCount;
    private string m_gameSparksUserName = string.Empty;
    private string m_gameSparksLastResetDate = string.Empty;

    [SerializeField]
    Text UserId = null;

    private static Text text;
    private static string[] currentText;
    public static string GameSparksUserName
    {
        get { return m_instance.m_gameSparksUserName; }
        set { m_instance.m_gameSparksUserName = value; }
    }

    public static int GameSparksResetCount
    {
        get { return m_instance.m_gameSparksResetCount; }
        set { m_instance.m_gameSparksResetCount = value; }

    }
    public static string GameSparksLastResetDate
    {
        get { return m_instance.m_gameSparksLastResetDate; }
        set { m_instance.m_gameSparksLastResetDate = value; }
    }

    /// <summary>
    /// Every static member relies on this assignment, so none can be used before an instance has
    /// run Awake.
    /// </summary>
    private void Awake()
    {
        m_instance = this;
        text = this.GetComponent<Text>();
        currentText = new string[6];
    }

    public static void ShowPlayerId()
    {
        // A null or empty user name falls back to the device's unique identifier.
        if (m_instance.m_gameSparksUserName == string.Empty ||
           m_instance.m_gameSparksUserName == null)
        {
            m_instance.UserId.text = "DeviceId: " + SystemInfo.deviceUniqueIdentifier;
        }
        else
        {
            m_instance.UserId.text = "CSID: " + m_instance.m_gameSparksUserName;
        }
    }

    /// <summary>
    /// Puts the new message in slot 0 and shifts older ones down until an empty slot takes the last
    /// one. With A and B stored and C arriving, slot 0 becomes C, A moves to slot 1 and B fills
    /// slot 2, so the text shows C, A, B. With all six slots full, the oldest message falls off.
    /// </summary>
    public static void DebugMessage(string message)
    {
        if (text != null)
        {
            string temp = string.Empty;
            for (int i = 0; i < currentText.Length; i++)
            {
                bool done = false;
                if (currentText[i] == null || currentText[i] == string.Empty)
                {
                    currentText[i] = message;
                    done = true;
                }
                else
                {
                    string tSwap = currentText[i];
                    currentText[i] = message;
                    message = tSwap;
                }
                temp += "\n- " + currentText[i];
                if (done)
                {
                    break;
                }
            }
            text.text = temp;
        }
    }

}
