using System;
using UnityEngine;

/// <summary>
/// Turns hardware keys into game key events; the device back key arrives as Escape.
/// </summary>
public class InputManager : MonoBehaviour
{
	public enum Keys
	{
		Back
	}

	public static event Action<Keys> KeyDown;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && KeyDown != null)
		{
			KeyDown(Keys.Back);
		}
	}
}
