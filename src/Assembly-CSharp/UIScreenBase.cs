/*
 * Looks up a screen's serialized Graphic elements by string id using a linear search. The first
 * match is returned, and a missing id throws NotSupportedException naming the id and the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIScreenBase : MonoBehaviour
{
	public List<UIElementObject> ScreenElements;
	
	public Graphic GetScreenElementById(string id)
	{
		foreach (UIElementObject screenElement in ScreenElements)
		{
			if (screenElement.Id == id)
			{
				return screenElement.Element;
			}
		}
		
		throw new NotSupportedException(string.Format("There is no element with id {0} connected on screen {1}", id, name));
	}
	
	[Serializable]
	public class UIElementObject
	{
		public string Id;
		public Graphic Element;
	}
}
