/*
 * Keeps a lazily created singleton index of cached byte files keyed by name, each stored in the
 * Cache folder under persistent data as name.version, with the index saved as JSON in cache.mem.
 * The instance getter creates the folder, then loads the index, keeping only entries whose file is
 * present. addFile accepts data only when its MD5 string equals the given version, replaces the
 * older file for that name and rewrites cache.mem through flush. getData and getBundle read files
 * back, and clearCache deletes each listed file along with the index.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using gs.data;
using QuameVio.PandaPop.GS2;

namespace com.velvovik.solitaire
{
	public class CacheManager
	{
		private static CacheManager _instance;

		private Dictionary<string, CacheItem> items = new Dictionary<string, CacheItem>();

		/// <summary>
		/// Private and throwing when an instance exists, so the instance getter is the only way in;
		/// _instance is assigned only after this returns.
		/// </summary>
		private CacheManager()
		{
			if (_instance != null)
			{
				throw new Exception("CacheManager already Initialized");
			}
			this.initialize();
		}

		public static CacheManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new CacheManager();
					// Created before loadCache and any addFile write, since File.WriteAllBytes
					// does not create missing folders.
					if (!Directory.Exists(Application.persistentDataPath + "/Cache"))
					{
						Directory.CreateDirectory(Application.persistentDataPath + "/Cache");
					}
					_instance.loadCache();
				}
				return _instance;
			}
		}

		public void initialize()
		{
		}

		public void clearCache()
		{
			if(File.Exists(Application.persistentDataPath + "/cache.mem"))
			{
				IDictionary<string, object> cacheData = JSON.Parse<Dictionary<string, object>>(File.ReadAllText(Application.persistentDataPath + "/cache.mem"));
				if(cacheData != null && cacheData.ContainsKey("files"))
				{
					List<object> files = GSDataUtils.GetArray(cacheData as Dictionary<string, object>, "files", null);
					for(int i = 0; i < files.Count; i++)
					{
						CacheItem item = new CacheItem(string.Empty, string.Empty);
						item.fromObject(files[i] as IDictionary<string, object>);
						if(item.name != string.Empty)
						{
							File.Delete(Application.persistentDataPath + "/Cache/" + item.filename);
						}
					}
				}
				File.Delete(Application.persistentDataPath + "/cache.mem");
				items.Clear();
			}
		}

		public void loadCache()
		{
			if(File.Exists(Application.persistentDataPath + "/cache.mem"))
			{
				IDictionary<string, object> cacheData = JSON.Parse<Dictionary<string, object>>(File.ReadAllText(Application.persistentDataPath + "/cache.mem"));
				if(cacheData != null && cacheData.ContainsKey("files"))
				{
					List<object> files = GSDataUtils.GetArray(cacheData as Dictionary<string, object>, "files", null);
					for(int i = 0; i < files.Count; i++)
					{
						CacheItem item = new CacheItem(string.Empty, string.Empty);
						item.fromObject(files[i] as IDictionary<string, object>);
						// An index entry whose file is gone is skipped here, and drops out of
						// cache.mem once flush next rewrites it.
						if(item.name != string.Empty && File.Exists(Application.persistentDataPath + "/Cache/" + item.filename))
						{
							items[item.name] = item;
							items[item.name].isAvailable = true;
						}
					}
				}
			}
		}

		public bool hasFile(string name, string version = "")
		{
			if(items.ContainsKey(name) && items[name].isAvailable)
			{
				// An empty version matches any stored version; otherwise the strings must be
				// equal, e.g. hasFile("deck", "v1") is false when "v2" is stored.
				if(version == string.Empty || version == items[name].version)
				{
					return true;
				}
			}
			return false;
		}

		public bool addFile(string name, byte[] data, string version)
		{
			// The version string doubles as a checksum: data whose Utils.GenerateMD5 result
			// differs is refused with false and nothing on disk changes.
			if(Utils.GenerateMD5(data) == version)
			{
				CacheItem item = null;
				if(items.ContainsKey(name))
				{
					item = items[name];
				}
				if(item == null)
				{
					item = new CacheItem(string.Empty, string.Empty);
					item.name = name;
					items[name] = item;
				}
				// The file of an older version goes, and the index entry moves to the new name.
				File.Delete(Application.persistentDataPath + "/Cache/" + item.filename);
				item.version     = version;
				item.isAvailable = true;

				// write file
				File.WriteAllBytes(Application.persistentDataPath + "/Cache/" + item.filename, data);
				flush();
				return true;
			}
			return false;
		}

		public void flush()
		{
			
			List<object> files = new List<object>();
			foreach(KeyValuePair<string, CacheItem> entry in items)
			{
				files.Add(entry.Value.toObject());
			}

			IDictionary<string, object> cacheData = new Dictionary<string, object>();
			cacheData["files"] = files;
			File.WriteAllText(Application.persistentDataPath + "/cache.mem", JSON.Stringify(cacheData).ToString());
		}

		public byte[] getData(string name)
		{
			if(!items.ContainsKey(name))
			{
				return null;
			}
			CacheItem item = items[name];
			if (item != null)
			{
				if (File.Exists(Application.persistentDataPath + "/Cache/" + item.filename))
				{
					// Updated in memory only; it reaches cache.mem at the next flush.
					items[name].daysTouched = DataUtils.ToEpochDays(System.DateTime.Now);
					return File.ReadAllBytes(Application.persistentDataPath + "/Cache/" + item.filename);
				}
				else
				{
					// The entry is forgotten when its file has vanished, though cache.mem keeps it
					// until the next flush.
					items.Remove(name);
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		public AssetBundle getBundle(string name, string version = "")
		{
			if(hasFile(name, version))
			{
				// Reads the whole file into memory before loading the bundle from it.
				return AssetBundle.LoadFromMemory(getData(name));
			}
			return null;
		}
	}
}
