/*
 * Keeps a static registry of named setting descriptions and turns it into one JSON array string.
 * RegisterSetting stores each setting under its Name and only logs, without rejecting, when its
 * direct caller's declaring type is not MelreDor.Controller. GetSettingsString serializes every
 * registered entry with Json.NET, so each subclass's public Name, Type and DefaultValue become the
 * JSON fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace MelreDor
{
	public class AndroidSettings : UnityEngine.Object
	{
		static Dictionary<string, Setting> settingsDictionary = new Dictionary<string, Setting>();
		public static void RegisterSetting(Setting setting)
		{			
			// Call this function in start of your parser and only there.
			System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1);
			// Frame 1 is the calling method, and DeclaringType.ToString() gives the
			// namespace-qualified type name that is compared below.
			string callingClassName = frame.GetMethod().DeclaringType.ToString();
			if (callingClassName != "MelreDor.Controller")
			{
				DebugUtil.Log("AndroidSettings.RegisterSetting called from outside of Controller");
			}
			
			// The indexer replaces any earlier setting with the same name, so the last
			// registration wins; a null Name makes Dictionary throw.
			settingsDictionary[setting.Name] = setting;
		}

		public static bool IsEmpty()
		{
			return settingsDictionary.Count == 0;
		}
		public static string GetSettingsString()
		{
			Setting[] settings = new Setting[settingsDictionary.Count];
			// Array order follows the dictionary's enumeration order, which Dictionary does not
			// specify.
			settingsDictionary.Values.CopyTo(settings, 0);
			string settingsJson = JsonConvert.SerializeObject(settings);
			DebugUtil.Log(string.Format("AndroidSettings - ShowSettings. Deserialized JSON string: {0}", settingsJson));

			return settingsJson;
		}

		/// <summary>
		/// Subclasses that do not override Type serialize as Unknown.
		/// </summary>
		public abstract class Setting
		{
			public Setting(string name)
			{
				this.Name = name;
			}

			public string Name { get; set; }
			
			virtual public SettingType Type 
			{ 
				get 
				{
					return SettingType.Unknown;
				}
			}
		}
		
		public class ToggleSetting : Setting
		{
			public ToggleSetting(string name, bool defaultValue)
				: base(name)
			{
				this.DefaultValue = defaultValue;
			}

			public override SettingType Type 
			{ 
				get 
				{
					return SettingType.Toggle;
				}
			}
			
			public bool DefaultValue { get; set; }
		}
		
		public class StringSetting : Setting
		{
			public StringSetting(string name, string defaultValue)
				: base(name)
			{
				this.DefaultValue = defaultValue;
			}
			
			public override SettingType Type 
			{ 
				get 
				{
					return SettingType.String;
				}
			}
			
			public string DefaultValue { get; set; }
		}

		public class ToggleAlertSetting : Setting
		{
			public ToggleAlertSetting(string name, bool defaultValue)
				: base(name)
			{
				this.DefaultValue = defaultValue;
			}
			
			public override SettingType Type 
			{ 
				get 
				{
					return SettingType.ToggleAlert;
				}
			}
			
			public bool DefaultValue { get; set; }
		}

		/// <summary>
		/// Json.NET writes enums as their integers by default, so these explicit values are what
		/// appears in the JSON and must stay fixed.
		/// </summary>
		public enum SettingType
		{
			Unknown = 0,
			Toggle = 1,
			String = 2,
			ToggleAlert = 3
		};
	};
}
