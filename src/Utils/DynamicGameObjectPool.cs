using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Clones of one prefab kept under a parent. An object is back in the pool once it is
	/// deactivated; when every clone is in use the pool grows by growSize clones.
	/// </summary>
	public class DynamicGameObjectPool
	{
		private GameObject _prefab;
		private int _growSize;
		private Transform _parent;
		private List<GameObject> _objects = new List<GameObject>();

		public DynamicGameObjectPool(GameObject prefab, int initialSize, int growSize, Transform parent)
		{
			_prefab = prefab;
			_growSize = growSize;
			_parent = parent;
			Grow(initialSize);
		}

		/// <summary>
		/// Returns an inactive clone, activated. Clones destroyed elsewhere, for example with their
		/// scene, are dropped from the pool.
		/// </summary>
		public GameObject AcquireObject()
		{
			_objects.RemoveAll(obj => obj == null);

			foreach (GameObject obj in _objects)
			{
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
					return obj;
				}
			}

			int first = _objects.Count;
			Grow(Mathf.Max(1, _growSize));

			GameObject newObj = _objects[first];
			newObj.SetActive(true);
			return newObj;
		}

		private void Grow(int count)
		{
			for (int i = 0; i < count; i++)
			{
				GameObject obj = Object.Instantiate(_prefab, _parent);
				obj.SetActive(false);
				_objects.Add(obj);
			}
		}
	}
}
