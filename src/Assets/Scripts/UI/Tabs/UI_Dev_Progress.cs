/*
 * Developer tab that pages through a list of cheat pages and publishes progress-cheat messages
 * carrying a save-game string through the messenger hub. Show resets to the default page and
 * subscribes to failure replies, whose error text is then displayed. Hide unsubscribes and clears
 * the token, so the next Show subscribes again.
 */
using System.Collections.Generic;
using Happy.Messages;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Crashers.UI
{
  public class UI_Dev_Progress : MonoBehaviour, IUITab
  {
    [Inject]
    IHappyMessengerHub MessengerHub;

    public Text ErrorText;
    public Text SpecialCheatInputText;
    public Button LeftButtonObject;
    public Button RightButtonObject;
    public List<UI_SinglePage> Pages;

    /// <summary>
    /// Zero-based index into Pages, so the default of 1 opens the second page and needs at least
    /// two pages.
    /// </summary>
    public int DefaultPage = 1;

    int m_currentPage = 1;

    HappyMessageSubscriptionToken ErrorOnProgress;

    public void Show()
    {
      gameObject.SetActive(true);
      Init();
    }

    public void Hide()
    {
      gameObject.SetActive(false);
      if (ErrorOnProgress!=null)
      {
        MessengerHub.Unsubscribe<CheatProgressMsg.Failure>(ErrorOnProgress);
        ErrorOnProgress = null;
      }
    }

    public void LeftButton()
    {
      ChangePage(-1);
    }

    public void RightButton()
    {
      ChangePage(+1);
    }

    public void SetProgressTo(string _saveGame = null)
    {
      if (string.IsNullOrEmpty(_saveGame))
      {
        Debug.LogError("SaveGame not set!");
        return;
      }

      // Only publishes the message; a failure reply reaches HandleFailureMessage as long as the
      // tab is subscribed.
      var msg = new CheatProgressMsg(this, _saveGame);
      MessengerHub.Publish(msg);
    }
    
    public void SpecialCheatButton()
    {
      SetProgressTo(SpecialCheatInputText.text);
    }

    void Init()
    {
      m_currentPage = DefaultPage;
      for (int i = 0; i < Pages.Count; i++)
      {
        Pages[i].gameObject.SetActive(false);
      }
      Pages[m_currentPage].gameObject.SetActive(true);

      // The null check keeps a second Init without a Hide in between from adding a duplicate
      // subscription.
      if (ErrorOnProgress == null)
      {
        ErrorOnProgress = MessengerHub.Subscribe<CheatProgressMsg.Failure>(HandleFailureMessage);
      }
      ErrorText.text = string.Empty;
    }

    void HandleFailureMessage(CheatProgressMsg.Failure msg)
    {
      ErrorText.text = msg.ErrorMsg;
    }

    /// <summary>
    /// The direction is either -1 or +1
    /// </summary>
    /// <param name="_direction"></param>
    void ChangePage(int _direction)
    {
      // Both buttons are re-enabled first, so leaving an end page restores the button that was
      // disabled there. With 3 pages at index 1, +1 gives 2, which reaches the last index and
      // disables Right.
      LeftButtonObject.interactable = true;
      RightButtonObject.interactable = true;

      Pages[m_currentPage].gameObject.SetActive(false);
      m_currentPage += _direction;
      if (m_currentPage <= 0)
      {
        m_currentPage = 0;
        LeftButtonObject.interactable = false;
      }
      else if (m_currentPage >= Pages.Count - 1)
      {
        m_currentPage = Pages.Count - 1;
        RightButtonObject.interactable = false;
      }
      Pages[m_currentPage].gameObject.SetActive(true);
    }
  }

}
