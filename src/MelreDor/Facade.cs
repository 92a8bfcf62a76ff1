/*
 * Static shortcuts that forward calls to the Controller singleton for web view events, analytics,
 * video playback, web views, device data and GUI visibility. The event accessors, isVideoVisible,
 * OnApplicationStart, ShowGUI and HideGUI first test Controller.Instance and do nothing, or return
 * false, when it tests false. The other methods use Controller.Instance directly, so the
 * Controller must already exist when they are called. Each event add and remove runs under one
 * shared static lock. DeviceInfo builds its dictionary on the first call and returns that same
 * dictionary on every later call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace MelreDor
{
    /// <summary>
    /// Fields and constructor arguments run in the order top, left, bottom, right, so new
    /// EdgeInsets(1, 2, 3, 4) sets left to 2 and bottom to 3.
    /// </summary>
    public struct EdgeInsets { public float top; public float left; public float bottom; public float right; public EdgeInsets (float top, float left, float bottom, float right)
    {
            this.top = top;
            this.left = left;
            this.bottom = bottom;
            this.right = right;
        }
    }

    /// <summary>
    /// Facade class for quick access to public Controller API.
    /// Please use Controller.Instance when requesting methods that are not present here.
    /// </summary>
    public class Facade
    {
        /// <summary>
        /// A single lock object shared by every event accessor, so only one subscription change to
        /// any forwarded Controller event runs at a time; it does not cover raising those events.
        /// </summary>
        static object Lock = new object ();

        /// <summary>
        /// TrackEvent prepends this to event names unless told not to, so "LevelUp" is sent as "[In
        /// App]-LevelUp".
        /// </summary>
        static string InAppPrefix = "[In App]-";

        /// <summary>
        /// The handler is attached to the Controller's event, not stored here. If
        /// Controller.Instance tests false at subscribe time, the handler is dropped silently and
        /// must be added again once the Controller exists. Removal is skipped the same way.
        /// </summary>
        public static event Action OnPromoWebViewWillAppear {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnPromoWebViewWillAppear += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnPromoWebViewWillAppear -= value;
                }
            }
        }

        public static event Action OnPromoWebViewDidDisappear {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnPromoWebViewDidDisappear += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnPromoWebViewDidDisappear -= value;
                }
            }
        }

        public static event Action OnParentsWebViewWillAppear {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnParentsWebViewWillAppear += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnParentsWebViewWillAppear -= value;
                }
            }
        }

        public static event Action OnParentsWebViewDidDisappear {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnParentsWebViewDidDisappear += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnParentsWebViewDidDisappear -= value;
                }
            }
        }

        public static event Action OnWebViewWillAppear {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnWebViewWillAppear += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnWebViewWillAppear -= value;
                }
            }
        }

        public static event Action OnWebViewDidDisappear {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnWebViewDidDisappear += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnWebViewDidDisappear -= value;
                }
            }
        }

        /// <summary>
        /// Uses the same guarded, locked forwarding as the Action events above, with the
        /// Controller's own navigation delegate type.
        /// </summary>
        public static event Controller.WebNavigationCallback OnWebNavigation {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnWebNavigation += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.OnWebNavigation -= value;
                }
            }
         }

        /// <summary>
        /// Uses the same guarded, locked forwarding, with the Controller's deferred-open delegate
        /// type.
        /// </summary>
        public static event Controller.DeferOpenWebCallback DeferOpenWebView {
            add {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.DeferOpenWebView += value;
                }
            }
            remove {
                if (Controller.Instance) {
                    lock (Lock) Controller.Instance.DeferOpenWebView -= value;
                }
            }
        }

        // Returns true when a video is shown
        public static bool isVideoVisible {
            get {
                // This reports false when no Controller exists, instead of failing, so it can be
                // polled at any time.
                if (Controller.Instance) {
                    return Controller.Instance.IsVideoPlaying;
                }
                return false;
            }
        }

        // This event must be sent by games when important things happen (missions, level ups)
        public static void TrackEvent (string eventName, bool addInAppPrefix = true) {
            // With the default true the prefix is added; pass false to send eventName exactly as
            // given.
            if (addInAppPrefix) {
                eventName = InAppPrefix + eventName;
            }
            // Unlike the event accessors, this has no Controller.Instance check.
            Controller.Instance.Analytics.TrackEvent (eventName);
        }

        /// <summary>
        /// Lazily filled cache for DeviceInfo. Nothing in this class clears it, so it keeps the
        /// values read on the first call.
        /// </summary>
        static Dictionary<string, object> deviceInfo;

        public static Dictionary<string, object> DeviceInfo () {
            // Native is read before the cache check, so Controller.Instance is used even when the
            // cached dictionary is returned.
            var native = Controller.Instance.Native;
            // Only the first call fills the dictionary. Values that can change while the app runs,
            // such as InternetConnectionType or ScreenOrientation, stay as they were at that first
            // call.
            if (deviceInfo == null) {
                deviceInfo = new Dictionary<string, object>();
                deviceInfo.Add("TotalMemory", native.TotalMemory);
                deviceInfo.Add("BundleId", native.BundleId);
                deviceInfo.Add("BundleVersion", native.BundleVersion);
                deviceInfo.Add("BundleVersionCode", native.BundleVersionCode);
                deviceInfo.Add("InternetConnectionType", native.InternetConnectionType);
                deviceInfo.Add("Language", native.Language);
                deviceInfo.Add("Locale", native.Locale);
                deviceInfo.Add("PreferredLanguages", native.PreferredLanguages);
                deviceInfo.Add("OperatingSystem", native.OperatingSystem);
                deviceInfo.Add("OperatingSystemVersion", native.OperatingSystemVersion);
                // Platform and ScreenOrientation are stored as their ToString text. Most other
                // values are stored as Native returns them.
                deviceInfo.Add("Platform", native.Platform.ToString());
                deviceInfo.Add("PlatformFeatures", native.PlatformFeatures);
                deviceInfo.Add("Region", native.Region);
                deviceInfo.Add("ScreenDensity", native.ScreenDensity);
                deviceInfo.Add("ScreenOrientation", native.ScreenOrientation.ToString());
                deviceInfo.Add("ScreenHeight", native.ScreenHeight);
                deviceInfo.Add("ScreenWidth", native.ScreenWidth);
                deviceInfo.Add("ScreenAdjustedHeight", native.ScreenAdjustedHeight);
                deviceInfo.Add("ScreenAdjustedWidth", native.ScreenAdjustedWidth);
                deviceInfo.Add("TimeZone", native.TimeZone);
                deviceInfo.Add("UrlScheme", native.UrlScheme);
                deviceInfo.Add("VendorId", native.VendorId);

                // The SDK version comes from Version.Current, not from Native.
                deviceInfo.Add("MelredorSdkVersion", Version.Current);
                deviceInfo.Add("SafeAreaInsets", native.SafeAreaInsets);
                deviceInfo.Add("SafeAreaRect", native.SafeAreaRect);
                deviceInfo.Add("AspectRatioType", native.AspectRatioType);
                deviceInfo.Add("AndroidDeviceArchitecture", native.AndroidDeviceArchitecture);
                deviceInfo.Add("AndroidBoard", native.AndroidBoard);
            }

            // Every call returns the same dictionary object, so a caller that edits it changes
            // what later callers see.
            return deviceInfo;
        }

        /// <summary>
        /// Same prefix rule as the single-argument overload; eventInfo is passed through unchanged.
        /// </summary>
        public static void TrackEvent (string eventName, Dictionary<string, object> eventInfo, bool addInAppPrefix = true) {
            if (addInAppPrefix) {
                eventName = InAppPrefix + eventName;
            }
            Controller.Instance.Analytics.TrackEvent (eventName, eventInfo);
        }

        // Builds on PlayMovie to provide better support for intros and ad movies
        public static void PlayIntroMovie (string filename) {
            Controller.Instance.Native.PlayIntroMovie (filename);
        }

        /// <summary>
        /// The Optional and DefaultParameterValue attributes give startTime 0 and aspectFit
        /// AspectFit when callers omit them. isStreamingAsset uses an ordinary default of true.
        /// </summary>
        public static void PlayMovie (string path, Color backgroundColor, 
                                      [Optional][DefaultParameterValue(0.0f)] float startTime, 
                                      [Optional][DefaultParameterValue(VideoAspectMode.AspectFit)] VideoAspectMode aspectFit,
                                      bool isStreamingAsset = true) {
            Controller.Instance.Native.PlayMovie (path, backgroundColor, startTime, aspectFit, isStreamingAsset);
        }

        /// <summary>
        /// Every value is passed straight through to Native. The defaults give a movie that closes
        /// when it finishes, with no close button, no close on touch and no media controls.
        /// </summary>
        public static void PlayMovieWithProperties (string path, Color backgroundColor, float startTime, VideoAspectMode aspect, bool isStreamingAsset, 
                                                    bool closeButton = false, bool closeOnTouch = false, bool closeOnFinish = true, bool showMediaControls = false) {
            Controller.Instance.Native.PlayMovieWithProperties (path, backgroundColor, startTime, aspect, isStreamingAsset, closeButton, closeOnTouch, closeOnFinish, showMediaControls);
        }

        // Should be used in special cases only! please open regular cross-promo links through CrossPromoView
        public static void OpenWebView (string url) {
			Controller.Instance.Native.OpenWebView (url);
		}

        public static bool IsCrossPromoEnabled(){
            // Reads Promo.IsEnabled with no check that the Controller exists.
            return Controller.Instance.Promo.IsEnabled;
        }

        // Opens the link in an external browser
        public static void OpenNativeWebView (string url) {
			Controller.Instance.Native.OpenNativeWebView (url);
		}

		// Returns true when the LockView is shown
		public static bool IsParentalLockVisible () {
			return Controller.Instance.Native.isParentalLockVisible;
		}

        public static void CloseWebView () {
            Controller.Instance.Native.CloseWebView();
        }

        public static bool IsModalOpen () {
            // True when either the parents web view or the regular web view is visible;
            // isParentalLockVisible is not part of this test.
            return (Controller.Instance.Native.isParentsWebViewVisible || Controller.Instance.Native.isWebViewVisible);
        }

		// Opens parental web view to specified url
		public static void OpenParentalLockedWebView (string url) {
            // The second argument to OpenParentsWebView is always false here; other values need a
            // direct call on Controller.Instance.Native.
            Controller.Instance.Native.OpenParentsWebView(url, false);
		}

        // Returns info about the MelreDor setup
        public static TelvelixPlatform.ProductInfo ProductInfo() {
			// Returns Controller.Instance.ProductInfo as is.
			return Controller.Instance.ProductInfo;
        }

        public static bool IsAppInstalled(string bundleID) {
            // Goes through the Analytics object, not Native.
            return Controller.Instance.Analytics.IsAppInstalled(bundleID);
        }

        public static TelvelixPlatform.Platform GetActivePlatform () {
            // Reads TelvelixPlatform.PlatformUtil directly, so this one works without a
            // Controller.
            return TelvelixPlatform.PlatformUtil.ActivePlatform;
        }

        public static void SendDetailsToCrashLytics (string str) {
			Controller.Instance.Native.SendDetailsToCrashLytics (str);
		}

		public static void SetUseAnimatedAutorotation (bool useAnimatedAutorotation) {
			// The flag is handed to Native unchanged; nothing in this class stores it.
			Controller.Instance.Native.SetUseAnimatedAutorotation (useAnimatedAutorotation);
		}

        public static void OnApplicationStart() {
            // Guarded like the event accessors, so calling this before the Controller exists does
            // nothing.
            if (Controller.Instance) {
                Controller.Instance.OnApplicationStart();
            }
        }

        public static void ShowGUI(bool animated = false, bool hidePromo = false) {
            // animated and hidePromo are forwarded unchanged. Without a Controller the call is
            // ignored.
            if (Controller.Instance) {
                Controller.Instance.ShowGUI (animated, hidePromo);
            }
        }

        public static void HideGUI (bool animated = false) {
            // Mirrors ShowGUI, but without the hidePromo option.
            if (Controller.Instance) {
                Controller.Instance.HideGUI (animated);
            }
        }
    }
}
