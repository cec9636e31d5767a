/*
 * Holds the rules for one round as a binary-serializable object: win conditions, sudden death,
 * enemy spawning, theme and gravity. Field initializers supply the defaults, and the mode
 * constructor and the Default...ModeSettings methods overwrite a subset of them.
 * SettingsWithAction lets a caller adjust a fresh default instance inline. DeepCopy gives an
 * independent copy, so changing one round's settings does not touch another's.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Utils;

namespace Serializer
{
	[Serializable]
	public class RoundSettings {
		public bool winByTime;
		public float winTime;
		public bool p1HitEndsGame = true;
		public bool p2HitEndsGame = true;
		public bool winByCollectingItems;
		public int itemsToCollect;
		public bool winByEvent;
		public bool overrideSuddenDeathTime;
		public bool suddenDeathRetracts;
		public int spawnEnemies;
		public float spawnInterval;
		public SerializableSet<string> suddenDeathTypes;
		public SuddenDeathType[] suddenDeathEnums;
		public bool useCustomWaterType;
		public SuddenDeathWater.WaterType waterType;

		public bool useCustomTheme;
		public LevelTheme levelTheme;
		public string foreGround;

		public bool suddenDeathResets;
		public bool fastRetractEnabled;

		public bool anchorCameraToRotatingLevel;
		public bool upsideDownCamera;
		public bool headLightsOn;

		public int playerToWinByTime = 2;

		public int eventFlags = 1;
		public int playerToWinByEvent = 1;

		public bool suddenDeathEnabled = true;

		public float suddenDeathTime = 10;

		public int scoreToEndGame = -1;

		public float suddenDeathResetTime = 6;

		public float gravity = -150;

		public RoundSettings() {
			
		}

		/// <summary>
		/// Only Koth changes anything; Classic, Multiplayer and any other mode keep the field
		/// defaults.
		/// </summary>
		public RoundSettings(GameMode mode) {
			switch(mode) {
			case GameMode.Classic:
				break;

			case GameMode.Multiplayer:
				break;

			case GameMode.Koth:
				DefaultKothModeSettings();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Example: SettingsWithAction(s =&gt; s.gravity = -100) returns the defaults with only
		/// gravity changed.
		/// </summary>
		public static RoundSettings SettingsWithAction(Action<RoundSettings> action) {
			RoundSettings settings = new RoundSettings();

			action(settings);

			return settings;
		}

		public void DefaultKothModeSettings() {
			suddenDeathEnabled = true;
			suddenDeathRetracts = true;
			suddenDeathResets = true;
			suddenDeathResetTime = 6;
			fastRetractEnabled = true;
			spawnEnemies = -1;
			spawnInterval = 8;
		}

		public void DefaultAiDemoModeSettings() {
			suddenDeathEnabled = false;
			spawnEnemies = -1;
			spawnInterval = 5;
		}

		/// <summary>
		/// Serializes into memory and reads the result back. Every field type, including
		/// SerializableSet and LevelTheme, must therefore be serializable, or BinaryFormatter
		/// throws.
		/// </summary>
		public RoundSettings DeepCopy()
		{
			RoundSettings other = null;

			BinaryFormatter bf = new BinaryFormatter();
			using(MemoryStream ms = new MemoryStream())
			{
				bf.Serialize(ms, this);
				ms.Position = 0;
				other = (RoundSettings) bf.Deserialize(ms);
			}
			if (other == null) {
				return null;
			} else {
				return other;
			}
		}
	}













}
