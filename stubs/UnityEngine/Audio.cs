// Stand-in for the engine's audio mixing namespace (UnityEngine.Audio): exposed parameters and groups by name; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private Dictionary<string, float> _parameters;
		private Dictionary<string, AudioMixerGroup> _groups;

		private Dictionary<string, float> Parameters
		{
			get { return _parameters ?? (_parameters = new Dictionary<string, float>()); }
		}

		private Dictionary<string, AudioMixerGroup> Groups
		{
			get { return _groups ?? (_groups = new Dictionary<string, AudioMixerGroup>()); }
		}

		// Every name counts as an exposed parameter; one never set reads as 0.
		public bool SetFloat(string name, float value)
		{
			Parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			Parameters.TryGetValue(name, out value);
			return true;
		}

		// The group of that name, made the first time it is asked for.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			AudioMixerGroup group;
			if (!Groups.TryGetValue(subPath, out group))
			{
				group = new AudioMixerGroup();
				group.name = subPath;
				Groups.Add(subPath, group);
			}
			return new AudioMixerGroup[] { group };
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
