using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISelector : MonoBehaviour
{
	public List<string> items = new List<string>();
	public UnityEvent onValueChanged = new UnityEvent(); // fired when the user changes the selection

	int selectedIndex = 0;

	public void Clear()
	{
		items.Clear();
		Select(0);
	}

	public void Add(string item)
	{
		items.Add(item);
		UpdateText();
	}

	// from code: no event
	public void Select(int index)
	{
		selectedIndex = index;
		UpdateText();
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

	public void SelectLeft()
	{
		Step(-1);
	}

	public void SelectRight()
	{
		Step(1);
	}

	// stops at the ends, like the sliders beside it
	void Step(int step)
	{
		int index = selectedIndex + step;
		if (index >= 0 && index < items.Count)
		{
			Select(index);
			onValueChanged.Invoke();
		}
	}

	void UpdateText()
	{
		Text text = GetComponentInChildren<Text>();
		if (text)
		{
			text.text = selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : string.Empty;
		}
	}
}
