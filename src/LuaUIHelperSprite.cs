/*
 * Looks up serialized sprites by asset name, using a dictionary built once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class LuaUIHelperSprite : MonoBehaviour
{
	private void Awake()
	{
		for (int i = 0; i < this.sprites.Length; i++)
		{
			// If two sprites share a name, the first one in the array is kept.
			if (!this.dicSprite.ContainsKey(this.sprites[i].name))
			{
				this.dicSprite.Add(this.sprites[i].name, this.sprites[i]);
			}
		}
	}

	public Sprite GetSprite(string strName)
	{
		if (!this.dicSprite.ContainsKey(strName))
		{
			return null;
		}
		return this.dicSprite[strName];
	}

	private Dictionary<string, Sprite> dicSprite = new Dictionary<string, Sprite>();

	[SerializeField]
	private Sprite[] sprites;
}
