/*
 * A HashSet that serializes its contents as a list under the key "setaslist" and rebuilds itself
 * from that list on deserialization, where duplicate entries collapse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utils
{
	[System.Serializable]
	public class SerializableSet<T> : HashSet<T>, ISerializable
	{
		public SerializableSet()
		                       : base()
		{}
		
		public SerializableSet(SerializationInfo info, StreamingContext context) 
		                       : base()
		{
			var list = (List<T>) info.GetValue("setaslist",typeof(List<T>));
			
			UnionWith(list);    
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{   
			info.AddValue("setaslist", new List<T> (this), typeof(List<T>));
		}
	}
}
