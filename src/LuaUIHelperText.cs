/*
 * Splits named text assets into string arrays, using a dictionary filled in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LuaUIHelperText : MonoBehaviour
{
	private void Start()
	{
		for (int i = 0; i < this.texts.Length; i++)
		{
			if (!this.dicText.ContainsKey(this.texts[i].name))
			{
				this.dicText.Add(this.texts[i].name, this.texts[i].text);
			}
		}
	}

	public string[] GetText(string strKey, string s)
	{
		// Returns null for an unknown key, and also when this is called before Start has run.
		if (!this.dicText.ContainsKey(strKey))
		{
			return null;
		}
		// Line breaks are removed before splitting. So "a|\r\nb" split on "|" gives ["a","b"].
		return this.dicText[strKey].Replace("\n", string.Empty).Replace("\r", string.Empty).Split(s, StringSplitOptions.None);
	}

	private Dictionary<string, string> dicText = new Dictionary<string, string>();

	public TextAsset[] texts;
}
