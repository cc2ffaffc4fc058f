// Stand-in for Plugin.Settings: values kept in settings.xml in the app's data folder
// (Environment.SpecialFolder.Personal), read again at each start.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Plugin.Settings.Abstractions
{
	/// <summary>
	/// The Plugin.Settings interface also covers other value types and has Remove, Clear and
	/// Contains; this one keeps only int, bool and string.
	/// </summary>
	public interface ISettings
	{
		int GetValueOrDefault(string key, int defaultValue);
		bool GetValueOrDefault(string key, bool defaultValue);
		string GetValueOrDefault(string key, string defaultValue);
		bool AddOrUpdateValue(string key, int value);
		bool AddOrUpdateValue(string key, bool value);
		bool AddOrUpdateValue(string key, string value);
	}
}

namespace Plugin.Settings
{
	using Plugin.Settings.Abstractions;

	public static class CrossSettings
	{
		public static ISettings Current { get; } = new FileSettings();
	}

	class FileSettings : ISettings
	{
		readonly object gate = new object();

		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.xml");

		string Read(string key)
		{
			lock (gate)
			{
				if (!File.Exists(FilePath)) return null;
				return XDocument.Load(FilePath).Root.Elements("value").FirstOrDefault(e => (string)e.Attribute("key") == key)?.Value;
			}
		}

		bool Write(string key, string value)
		{
			lock (gate)
			{
				var doc = File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("settings"));
				doc.Root.Elements("value").Where(e => (string)e.Attribute("key") == key).Remove();
				if (value != null) doc.Root.Add(new XElement("value", new XAttribute("key", key), value));
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				doc.Save(FilePath);
				return true;
			}
		}

		public int GetValueOrDefault(string key, int defaultValue) =>
			int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

		public bool GetValueOrDefault(string key, bool defaultValue) =>
			bool.TryParse(Read(key), out var v) ? v : defaultValue;

		public string GetValueOrDefault(string key, string defaultValue) => Read(key) ?? defaultValue;

		public bool AddOrUpdateValue(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

		public bool AddOrUpdateValue(string key, bool value) => Write(key, value.ToString());

		public bool AddOrUpdateValue(string key, string value) => Write(key, value);
	}
}
