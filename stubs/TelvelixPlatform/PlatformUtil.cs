// Stand-in for TelvelixPlatform.PlatformUtil: the running platform, from the engine's Application.platform.
using UnityEngine;

namespace TelvelixPlatform
{
	public static class PlatformUtil
	{
		public static Platform ActivePlatform
		{
			get
			{
				switch (Application.platform)
				{
				case RuntimePlatform.IPhonePlayer:
					return Platform.iOS;
				case RuntimePlatform.Android:
					return Platform.Android;
				default:
					return Platform.Other;
				}
			}
		}
	}
}
