// Stand-in for Unity's UnityScript runtime: UnityScript.Lang.Array, a growable list of objects. It
// is not served by a package registry.
using System;
using System.Collections.Generic;

namespace UnityScript.Lang {

	public class Array {
		readonly List<object> items = new List<object>();

		public Array () { }
		public Array (System.Array source) {
			foreach (object item in source)
				items.Add(item);
		}

		public static implicit operator Array (System.Array source) { return new Array(source); }

		public int length { get { return items.Count; } }

		public object this[int index] {
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Add (object value) { items.Add(value); }
		public void Clear () { items.Clear(); }

		public object Shift () {
			object first = items[0];
			items.RemoveAt(0);
			return first;
		}

		public System.Array ToBuiltin (Type type) {
			System.Array result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
				result.SetValue(items[i], i);
			return result;
		}
	}
}
