/*
 * Bridges AndroidX activity results to a .NET handler, passing itself as sender along with each
 * result object.
 */
using System;
using Android.App;
using AndroidX.Activity.Result;
using Java.Lang;

namespace FaceArtAndroid.Shared;

public class ActivityResultCallback : Java.Lang.Object, IActivityResultCallback
{
    public EventHandler<Java.Lang.Object> OnActivityResultCalled;
    public void OnActivityResult(Java.Lang.Object result)
    {
        // With no handler attached, the result is silently dropped.
        OnActivityResultCalled?.Invoke(this, result);
    }
}
