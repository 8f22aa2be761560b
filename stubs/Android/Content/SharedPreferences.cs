// Stand-in for Android's shared preferences (Android.Content.ISharedPreferences and its editor): each preferences name
// is one XML file, as on Android, here in <ApplicationData>/<package>/shared_prefs/ of the user running the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	/// <summary>
	/// Unlike Android's editor, this one has no Apply, Remove or Clear, and no long or float puts,
	/// so Commit is the only way to save.
	/// </summary>
	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		bool Commit();
	}

	sealed class SharedPreferences : ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> opened = new Dictionary<string, SharedPreferences>();
		readonly string file;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		SharedPreferences(string file)
		{
			this.file = file;
			if (File.Exists(file))
			{
				// Android's files may also hold long, float and set elements; they are skipped
				// here, so the next Commit leaves them out of the rewritten file.
				foreach (var element in XDocument.Load(file).Root.Elements())
				{
					string key = (string)element.Attribute("name");
					switch (element.Name.LocalName)
					{
						case "string": values[key] = element.Value; break;
						case "int": values[key] = (int)element.Attribute("value"); break;
						case "boolean": values[key] = (bool)element.Attribute("value"); break;
					}
				}
			}
		}

		internal static SharedPreferences Get(string packageName, string name)
		{
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), packageName, "shared_prefs");
			var file = Path.Combine(folder, name + ".xml");
			lock (opened)
			{
				if (!opened.TryGetValue(file, out var preferences))
					opened[file] = preferences = new SharedPreferences(file);
				return preferences;
			}
		}

		/// <summary>
		/// A stored value of another type gives defValue here, while Android throws
		/// ClassCastException.
		/// </summary>
		public string GetString(string key, string defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var value) && value is string text ? text : defValue;
		}

		public int GetInt(string key, int defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var value) && value is int number ? number : defValue;
		}

		public bool GetBoolean(string key, bool defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var value) && value is bool flag ? flag : defValue;
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		sealed class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences preferences;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();

			public Editor(SharedPreferences preferences)
			{
				this.preferences = preferences;
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutInt(string key, int value)
			{
				changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value)
			{
				changes[key] = value;
				return this;
			}

			/// <summary>
			/// A failed write throws from Save here, while Android's Commit returns false.
			/// </summary>
			public bool Commit()
			{
				lock (preferences.values)
				{
					foreach (var change in changes)
					{
						if (change.Value == null)
							preferences.values.Remove(change.Key);
						else
							preferences.values[change.Key] = change.Value;
					}
					var map = new XElement("map", preferences.values.Select(v =>
						v.Value is string text
							? new XElement("string", new XAttribute("name", v.Key), text)
							: new XElement(v.Value is int ? "int" : "boolean", new XAttribute("name", v.Key), new XAttribute("value", v.Value))));
					Directory.CreateDirectory(Path.GetDirectoryName(preferences.file));
					new XDocument(map).Save(preferences.file);
				}
				return true;
			}
		}
	}
}
