// Stand-in for MelreDor.Controller, the publisher's ads/analytics/promo SDK (a native plug-in with a Unity object).
// One persistent object (a second one in a later scene removes itself). Analytics events are recorded in
// Analytics.Events; the GUI, movie and web-view calls are recorded in Calls; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelreDor
{
	public class Controller : MonoBehaviour
	{
		public delegate void WebNavigationCallback(string url);
		public delegate void DeferOpenWebCallback(string url);

		public static Controller Instance;

		public event Action OnPromoWebViewWillAppear;
		public event Action OnPromoWebViewDidDisappear;
		public event Action OnParentsWebViewWillAppear;
		public event Action OnParentsWebViewDidDisappear;
		public event Action OnWebViewWillAppear;
		public event Action OnWebViewDidDisappear;
		public event WebNavigationCallback OnWebNavigation;
		public event DeferOpenWebCallback DeferOpenWebView;

		public readonly Analytics Analytics = new Analytics();
		public readonly Native Native = new Native();
		public readonly Promo Promo = new Promo();
		public readonly TelvelixPlatform.ProductInfo ProductInfo = new TelvelixPlatform.ProductInfo();

		// "Name(arg, ...)" for each GUI, movie and web-view call, in order.
		public readonly List<string> Calls = new List<string>();

		// No movie is ever played here.
		public bool IsVideoPlaying { get { return false; } }

		void Awake()
		{
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void OnApplicationStart()
		{
			Record("OnApplicationStart");
		}

		public void ShowGUI(bool animated, bool hidePromo)
		{
			Record("ShowGUI", animated, hidePromo);
		}

		public void HideGUI(bool animated)
		{
			Record("HideGUI", animated);
		}

		internal void Record(string call, params object[] args)
		{
			Calls.Add(call + "(" + string.Join(", ", args) + ")");
		}
	}
}
