// Stand-in for the MelreDor SDK's native bridge (Controller.Instance.Native): the device properties come from the
// engine's Screen/SystemInfo/Application and the machine (.NET); the language from the setting HAIRSALON_LANGUAGE
// (environment variable, e.g. "en"), else the machine's UI language. Movie, web-view and crash-report calls are
// recorded in Controller.Calls; nothing is shown, so no view is ever visible.
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using UnityEngine;

namespace MelreDor
{
	public class Native
	{
		public int TotalMemory { get { return SystemInfo.systemMemorySize; } }
		public string BundleId { get { return Application.identifier; } }
		public string BundleVersion { get { return Application.version; } }
		public int BundleVersionCode { get { return 0; } } // an Android manifest number; there is none here
		public string InternetConnectionType { get { return NetworkInterface.GetIsNetworkAvailable() ? "Network" : "None"; } }

		public string Language
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("HAIRSALON_LANGUAGE");
				return string.IsNullOrEmpty(setting) ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : setting;
			}
		}
		public string Locale { get { return CultureInfo.CurrentCulture.Name; } }
		public string[] PreferredLanguages { get { return new string[] { Language }; } }
		public string Region { get { int dash = Locale.LastIndexOf('-'); return dash < 0 ? string.Empty : Locale.Substring(dash + 1); } }
		public string TimeZone { get { return TimeZoneInfo.Local.Id; } }

		public string OperatingSystem { get { return SystemInfo.operatingSystem; } }
		public string OperatingSystemVersion { get { return Environment.OSVersion.Version.ToString(); } }
		public TelvelixPlatform.Platform Platform { get { return TelvelixPlatform.PlatformUtil.ActivePlatform; } }
		public string[] PlatformFeatures { get { return new string[0]; } }

		public float ScreenDensity { get { return Screen.dpi; } }
		public string ScreenOrientation { get { return Screen.width >= Screen.height ? "Landscape" : "Portrait"; } }
		public int ScreenHeight { get { return Screen.height; } }
		public int ScreenWidth { get { return Screen.width; } }
		// The screen has no cut-outs here: the adjusted (safe) size is the whole screen.
		public int ScreenAdjustedHeight { get { return Screen.height; } }
		public int ScreenAdjustedWidth { get { return Screen.width; } }
		public EdgeInsets SafeAreaInsets { get { return new EdgeInsets(0f, 0f, 0f, 0f); } }
		public Rect SafeAreaRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		// The reduced width:height ratio, e.g. "4:3".
		public string AspectRatioType
		{
			get
			{
				int a = Screen.width, b = Screen.height;
				while (b != 0) { int r = a % b; a = b; b = r; }
				return a == 0 ? "0:0" : (Screen.width / a) + ":" + (Screen.height / a);
			}
		}

		public string UrlScheme { get { return string.Empty; } } // none registered
		public string VendorId { get { return SystemInfo.deviceUniqueIdentifier; } }
		public string AndroidDeviceArchitecture { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public string AndroidBoard { get { return string.Empty; } } // not an Android board

		public bool isParentalLockVisible { get { return false; } }
		public bool isParentsWebViewVisible { get { return false; } }
		public bool isWebViewVisible { get { return false; } }

		public void PlayIntroMovie(string filename)
		{
			Controller.Instance.Record("PlayIntroMovie", filename);
		}

		public void PlayMovie(string path, Color backgroundColor, float startTime, VideoAspectMode aspect, bool isStreamingAsset)
		{
			Controller.Instance.Record("PlayMovie", path, backgroundColor, startTime, aspect, isStreamingAsset);
		}

		public void PlayMovieWithProperties(string path, Color backgroundColor, float startTime, VideoAspectMode aspect, bool isStreamingAsset,
		                                    bool closeButton, bool closeOnTouch, bool closeOnFinish, bool showMediaControls)
		{
			Controller.Instance.Record("PlayMovieWithProperties", path, backgroundColor, startTime, aspect, isStreamingAsset,
			                           closeButton, closeOnTouch, closeOnFinish, showMediaControls);
		}

		public void OpenWebView(string url)
		{
			Controller.Instance.Record("OpenWebView", url);
		}

		public void OpenNativeWebView(string url)
		{
			Controller.Instance.Record("OpenNativeWebView", url);
		}

		public void OpenParentsWebView(string url, bool animated)
		{
			Controller.Instance.Record("OpenParentsWebView", url, animated);
		}

		public void CloseWebView()
		{
			Controller.Instance.Record("CloseWebView");
		}

		public void SendDetailsToCrashLytics(string details)
		{
			Controller.Instance.Record("SendDetailsToCrashLytics", details);
		}

		public void SetUseAnimatedAutorotation(bool useAnimatedAutorotation)
		{
			Controller.Instance.Record("SetUseAnimatedAutorotation", useAnimatedAutorotation);
		}
	}
}
