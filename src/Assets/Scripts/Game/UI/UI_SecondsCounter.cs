/*
 * Shows a countdown as hh:mm:ss. StartCountdown arms it and FixedUpdate ticks it; on reaching zero
 * it calls the optional action and goes idle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Crashers
{
	public class UI_SecondsCounter : MonoBehaviour
	{
		[SerializeField] Text CountdownText;
		
		float m_currentSeconds;
		Action m_finishAction;
		bool m_isActive;
		
		/// <summary>
		/// Calling again, even mid-countdown, replaces the time and the action and restarts the
		/// countdown.
		/// </summary>
		public void StartCountdown(int durationInSeconds, Action actionOnCompletion = null)
		{
			m_currentSeconds = durationInSeconds;
			m_finishAction = actionOnCompletion;
			m_isActive = true;
		}
		
		void Awake()
		{
			CountdownText.text = string.Empty;
		}
		
		void FixedUpdate()
		{
			if(!m_isActive)
			{
				return;
			}
			
			m_currentSeconds -= Time.deltaTime;
			// At zero the label isn't refreshed, so it keeps the last value shown.
			if (m_currentSeconds <= 0)
			{
				if (m_finishAction != null) 
				{
					m_finishAction();
				}
				
				m_isActive = false;
			}
			else
			{
				UpdateUI();
			}
		}
			
		void UpdateUI()
		{
			TimeSpan t = TimeSpan.FromSeconds(m_currentSeconds);
			
			// Hours is TimeSpan's hour component, so whole days aren't shown; e.g. 3725 s shows
			// 01:02:05.
			CountdownText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
		}
	}
}
