// Stand-in for Mono.Android's Android.App.Application: the app's process-wide object, created by the launcher before
// the activity, which tells the registered lifecycle callbacks about its activities.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public class Application : Android.Content.Context
	{
		static Application current;
		readonly List<IActivityLifecycleCallbacks> lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

		/// <summary>
		/// The JNI handle and ownership arguments are ignored; the new instance just becomes the
		/// one that Context returns.
		/// </summary>
		protected Application(IntPtr javaReference, JniHandleOwnership transfer)
		{
			current = this;
		}

		public static Android.Content.Context Context
		{
			get { return current; }
		}

		public virtual void OnCreate()
		{
		}

		public virtual void OnTerminate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			lifecycleCallbacks.Add(callback);
		}

		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			lifecycleCallbacks.Remove(callback);
		}

		internal static void DispatchActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			if (current != null)
				foreach (var callback in current.lifecycleCallbacks.ToArray())
					callback.OnActivityCreated(activity, savedInstanceState);
		}

		/// <summary>
		/// Started and resumed are reported together here, while Android reports them as separate
		/// lifecycle steps.
		/// </summary>
		internal static void DispatchActivityStarted(Activity activity)
		{
			if (current != null)
				foreach (var callback in current.lifecycleCallbacks.ToArray())
				{
					callback.OnActivityStarted(activity);
					callback.OnActivityResumed(activity);
				}
		}

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}
}
