using System.Collections.Generic;
using UnityEngine;

public class AssetManager : SingletonBase<AssetManager> {
	private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Sprites are loaded by name from Resources once and kept.
	/// </summary>
	public Sprite GetSprite(string iconSpriteName) {
		Sprite sprite;
		if (!_sprites.TryGetValue(iconSpriteName, out sprite) || sprite == null) {
			sprite = Resources.Load<Sprite>(iconSpriteName);
			_sprites[iconSpriteName] = sprite;
		}
		return sprite;
	}
}
