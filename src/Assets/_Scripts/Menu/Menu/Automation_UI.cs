using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

public class Automation_UI : MonoBehaviour
{
	private int ZoomLevel = 1;
	/// <summary>
	/// Stays -1 until the first zoom step stores the real size.
	/// </summary>
	private int DefaultFontSize = -1;
	public enum VisibleStates
	{
		Off,
		Menu,
		Log
	};

	public GameObject MenuObject, LogObject;
	[Header("Menu variables")]
	public GameObject ProgressOverride;
	public GameObject BatchScriptTitle;
	public GameObject[] BatchScriptEntries;
	
	[Header("Log variables")]
	public Text OutputText;
	public ScrollRect OutputRect;

	// Toggles what part of the UI is visible
	public void ToggleUI(VisibleStates pState)
	{
		switch (pState)
		{
			case VisibleStates.Off:
				gameObject.SetActive(false);
				MenuObject.SetActive(false);
				LogObject.SetActive(false);
				break;
			case VisibleStates.Menu:
				gameObject.SetActive(true);
				MenuObject.SetActive(true);
				LogObject.SetActive(false);
				break;
			case VisibleStates.Log:
				gameObject.SetActive(true);
				MenuObject.SetActive(false);
				LogObject.SetActive(true);
				break;
			default:
				Debug.Assert(false, "Unknown state in transition - it's broke");
				break;
		}
	}

	// Iterates the log text zoom level and sets the default if needed
	public void IncrementLogZoomLevel()
	{
		if (ZoomLevel == 1)
		{
			// Captured only at level 1, so the reset restores the size from before any zoom.
			DefaultFontSize = OutputText.fontSize;			
		}
		ZoomLevel++;
		if (ZoomLevel > 5)
		{
			// Reset
			ZoomLevel = 1;
			OutputText.fontSize = DefaultFontSize;
		}
		else
		{
			OutputText.fontSize += 5;
		}
	}

	// Adds data to the dropdown menu
	public void SetupDropdown()
	{
		// Includes inactive children, so the dropdown is found even while the menu is hidden.
		Dropdown dropdown_list = MenuObject.GetComponentInChildren<Dropdown>(true);
		if (dropdown_list != null)
		{
			List<string> data = new List<string>();
			// Because Unlisted scripts are skipped, dropdown positions differ from Scripts
			// indices. Callers map back with FindScriptIndexFromDropdown.
			for (int i = 0; i < Automation.Instance.Scripts.Count; ++i)
			{
				// Don't include these considering they should be run by others
				if (Automation.Instance.Scripts[i].Type == AutomationScript.ScriptType.Unlisted)
				{
					continue;
				}
				// (P) marks a script with a progress status and (C) one that awards currency.
				// CurrencyToAward needs at least two entries.
				data.Add(Automation.Instance.Scripts[i].Name 
					+ (string.IsNullOrEmpty(Automation.Instance.Scripts[i].ProgressStatus) ? string.Empty : " (P)")
					+ ((Automation.Instance.Scripts[i].CurrencyToAward[0] == 0 && Automation.Instance.Scripts[i].CurrencyToAward[1] == 0) ? string.Empty : "(C)"));
			}
			dropdown_list.AddOptions(data);
		}
	}

	// Returns value of ScriptDropdown
	public int GetScriptDropdownValue()
	{
		Dropdown dropdown_list = MenuObject.GetComponentInChildren<Dropdown>(true);
		if (dropdown_list == null)
		{
			// -1 means no dropdown exists, the same value used below for "no script found".
			return -1;
		}
		return dropdown_list.value;
	}

	// When a script is selected, we can setup the batch menu if applicable
	public void ScriptSelected()
	{
		SetupBatchEntries();
	}

	// Called to setup visual data for batch run if applicable
	public void SetupBatchEntries()
	{
		// Hide old data
		BatchScriptTitle.SetActive(false);
		for (int i = 0; i < BatchScriptEntries.Length; ++i)
		{
			BatchScriptEntries[i].SetActive(false);
		}
		// Find out what script is selected
		int index = Automation.Instance.FindScriptIndexFromDropdown(GetScriptDropdownValue());
		if (index == -1)
		{
			return;
		}
		AutomationScript script = Automation.Instance.Scripts[index];
		if (script.Type != AutomationScript.ScriptType.Batch)
		{
			return;
		}
		// Show relevant data
		if (script.BatchScripts.Count > 0)
		{
			BatchScriptTitle.SetActive(true);
		}
		// BatchScriptEntries must have at least as many slots as the batch has scripts.
		for (int i = 0; i < script.BatchScripts.Count; ++i)
		{
			BatchScriptEntries[i].SetActive(true);
			Text title = BatchScriptEntries[i].GetComponentInChildren<Text>();
			if (title)
			{
				title.text = script.BatchScripts[i].Name;
			}
			InputField input = BatchScriptEntries[i].GetComponentInChildren<InputField>();
			if (input)
			{
				input.text = script.BatchScripts[i].LoopCount.ToString();
			}
		}
	}

	// Converts text data from input field to int
	public void ReadBatchEntryValues()
	{
		// Find out what script is selected
		int index = Automation.Instance.FindScriptIndexFromDropdown(GetScriptDropdownValue());
		if (index == -1)
		{
			return;
		}
		AutomationScript script = Automation.Instance.Scripts[index];
		if (script.Type != AutomationScript.ScriptType.Batch)
		{
			return;
		}
		for (int i = 0; i < script.BatchScripts.Count; ++i)
		{
			// Only entries shown by SetupBatchEntries are read; hidden ones keep their current
			// loop counts.
			if (!BatchScriptEntries[i].activeSelf)
			{
				continue;
			}
			InputField input = BatchScriptEntries[i].GetComponentInChildren<InputField>();
			if (input)
			{
				// On a failed parse TryParse still writes 0 into LoopCount.
				bool conversion = Int32.TryParse(input.text, out script.BatchScripts[i].LoopCount);
				if(!conversion)
				{
					Debug.Log("Automation_UI - ReadBatchEntryValues - Failed to convert '" + input.text + "' to int");
				}
			}
		}
	}

	// Set progress override if user entered value
	public void ReadProgressOverrideValue()
	{
		InputField ProgressText = ProgressOverride.GetComponent<InputField>();
		if (ProgressText == null)
		{
			return;
		}
		Automation.Instance.ProgressOverride = ProgressText.text;
	}

	// Update log
	public void LogMessage(string pMessage)
	{
		string output = OutputText.text;
		if (output != string.Empty)
		{
			output += "\n";
		}
		output += pMessage;

		// If too long, remove chars until we get down to 15k
		int over = output.Length - 15000;
		if (over > 0)
		{
			// Try not to cut a log message in half, so find the first new line
			int line_start = 0;
			int index = output.IndexOf('\n', line_start);
			over -= index;
			while (over > 0 && index >= 0)	// keep removing new lines until we're within max length
			{
				line_start = index + 1;
				index = output.IndexOf('\n', line_start);
				over -= index;
			}
			if (index >= 0)
			{
				output = output.Remove(0, index);
			}
		}
		
		OutputText.text = output;
		UpdateScrollView();
	}

	// force the scroll view to update after adding a new message
	private void UpdateScrollView()
	{
		// The canvas is rebuilt first so the new text height is known. A position of 0 then
		// scrolls to the bottom, where the newest line is.
		Canvas.ForceUpdateCanvases();
		OutputRect.verticalNormalizedPosition = 0;
	}
}
