/*
 * Keeps an on-screen log that survives scene loads; Awake must run before addLine, since it
 * creates the list and finds the nested Text that every added line is written into.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : BGBehaviour
{
	public static DebugConsole instance;

	public List<string> lines;
	public Text text;

	public DebugConsole()
	{
	}

	public void Awake()
	{
		instance = this;
		lines = new List<string>();
		DontDestroyOnLoad(this.gameObject);
		text = transform.Find("Text").Find("Text").gameObject.GetComponent<Text>();
	}

	public void clickToggle(bool active)
	{
		text.transform.parent.gameObject.SetActive(active);
	}

	public void addLine(string s)
	{
		lines.Add(s);
		// Caps the log at ten lines, so the eleventh add drops the oldest entry and the Text is
		// rebuilt from the remaining ten.
		if(lines.Count > 10)
		{
			lines.RemoveAt(0);
		}

		text.text = string.Empty;
		bool first = true;
		foreach (string m in lines)
		{
			if (first) first = false;
			else
			{
				text.text += "\n";
			}
			text.text += m;
		}
	}
}
