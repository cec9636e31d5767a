// Stand-in for the Standard Assets' CrossPlatformInputManager: virtual axes registered by name, whose
// values the game's on-screen buttons or a host set through VirtualAxis.Update.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		public class VirtualAxis
		{
			private readonly string _name;
			private float _value;

			public VirtualAxis(string name)
			{
				_name = name;
			}

			public string name
			{
				get { return _name; }
			}

			public float GetValue
			{
				get { return _value; }
			}

			public void Update(float value)
			{
				_value = value;
			}

			public void Remove()
			{
				UnRegisterVirtualAxis(this);
			}
		}

		private static readonly Dictionary<string, VirtualAxis> _axes = new Dictionary<string, VirtualAxis>();

		// An axis registered under a name already taken replaces the earlier one.
		public static void RegisterVirtualAxis(VirtualAxis axis)
		{
			_axes[axis.name] = axis;
		}

		public static VirtualAxis VirtualAxisReference(string name)
		{
			VirtualAxis axis;
			if (name != null && _axes.TryGetValue(name, out axis))
				return axis;
			return null;
		}

		// An axis that is not registered reads 0.
		public static float GetAxis(string name)
		{
			VirtualAxis axis = VirtualAxisReference(name);
			return axis != null ? axis.GetValue : 0f;
		}

		private static void UnRegisterVirtualAxis(VirtualAxis axis)
		{
			VirtualAxis registered;
			if (axis.name != null && _axes.TryGetValue(axis.name, out registered) && registered == axis)
				_axes.Remove(axis.name);
		}

		// Stand-in only: no axes registered.
		public static void ResetState()
		{
			_axes.Clear();
		}
	}
}
