using UnityEngine;
using System.Collections.Generic;

public class SpriteList : MonoBehaviour {
	public string Name;
	public List<Sprite> Sprites;

	/// <summary>
	/// Returns null when no sprite has that name.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		return Sprites.Find(s => s.name == name);
	}
}
