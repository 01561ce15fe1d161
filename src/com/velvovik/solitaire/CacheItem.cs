/*
 * Holds one cache entry's name, version and last-touched day count, converting to and from a
 * string-keyed dictionary; isAvailable lives only at run time, never written by toObject nor read
 * by fromObject.
 */
using System.Collections;
using System.Collections.Generic;
using gs.data;

namespace com.velvovik.solitaire
{
	public class CacheItem
	{
		public string name;
		public string version;
		public int daysTouched;
		public bool isAvailable;

		public CacheItem(string name = "", string version = "")
		{
			this.name = name;
			this.version = version;
		}

		public void fromObject(IDictionary<string, object> json)
		{
			name        = Data.Opt<string>(json, "name", null);
			version     = Data.Opt<string>(json, "version", null);
			daysTouched = Data.Opt<int>(json, "daysTouched", 0);
		}

		public object toObject()
		{
			IDictionary<string, object> ret = new Dictionary<string, object>();
			ret["name"]        = name;
			ret["version"]     = version;
			ret["daysTouched"] = daysTouched;
			return ret;
		}

		public string filename
		{
			// Name and version joined by a dot, e.g. "deck" and "v2" give "deck.v2".
			get { return name + "." + version; }
		}
	}
}
