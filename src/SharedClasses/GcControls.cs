/*
 * Tracks objects through weak references, recording where each one was registered by way of
 * caller-info attributes, and builds a report of the ones still alive. Add stores a WeakRef entry
 * with a running index. GetAlives walks the entries, labels textures, render targets, drawable
 * components and animations, and marks each with its disposed state. It then groups the lines,
 * copies the full report to the clipboard through PlatformSpec and drops entries whose targets
 * were collected. lstShowed persists across calls, so a later report can be limited to objects not
 * listed before.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using XNAAnimation;
using XnaUI;

namespace SharedClasses
{
    public static class GcControls
    {
        /// <summary>
        /// Weak references let the registry observe objects without keeping them from being
        /// collected.
        /// </summary>
        static List<WeakRef> WeakRefs = new List<WeakRef>();

        /// <summary>
        /// The compiler fills in the caller-info defaults at each call site, so callers normally
        /// pass only the object.
        /// </summary>
        public static void Add(object obj, [CallerFilePath] string callerFilePath = "",
                [CallerMemberName] string callerMemberName = "",
                [CallerLineNumber] int callerLineNumber = 0)
        {           
            WeakRefs.Add(new WeakRef() { Index= index++, WeakRf = new WeakReference(obj) ,
                    CallerFilePath= callerFilePath,
                    CallerMemberName= callerMemberName ,
                    CallerLineNumber= callerLineNumber });
            
        }

        /// <summary>
        /// Starts at 1 so that 0 never names a real entry, which the new-entry check in GetAlives
        /// relies on.
        /// </summary>
        static int index = 1;
        static List<int> lstShowed = new List<int>();

        public static string GetAlives(bool onlyShowNewAdded = false)
        {

            string ss = "", agood = "", abad = "", aanim = "";
            int count = 0;
            string[] info = new string[] { "IsDispose", "IsDisposing", "IsVisible", "IsEnabled", "Visible", "Enabled" };
            foreach (var item in WeakRefs)
            {
                if (item.WeakRf.IsAlive)
                {
                    bool isDisposed = false;
                    string name = item.WeakRf.Target.GetType().ToString();
                    // Keeps the text after the last backslash; with no backslash, LastIndexOf
                    // gives -1 and the whole path is kept.
                    string fileName= item.CallerFilePath.Substring(item.CallerFilePath.LastIndexOf("\\") + 1);

                    if (item.WeakRf.Target is RenderTarget2D)
                    {
                        name = "RenderTarget2d";
                        isDisposed = (item.WeakRf.Target as RenderTarget2D).IsDisposed;
                    }
                    else if (item.WeakRf.Target is Texture2D)
                    {
                        name = "Texture2D";
                        isDisposed = (item.WeakRf.Target as Texture2D).IsDisposed;
                    }
                    else if (item.WeakRf.Target is DrawableGameComponent)
                    {
                        var dx = item.WeakRf.Target as DrawableGameComponent;

                        name = "DrwablGmCmp " + name + "\n";
                        foreach (string inf in info)
                        {
                            object val = null;

                            if (val != null)
                            {
                                if (inf == "IsDisposing" && (bool)val == false)
                                {
                                    if (item.WeakRf.Target is UIButtonView)
                                    {
                                        var dd = item.WeakRf.Target as UIButtonView;
                                        dd.GetListeners();
                                    }
                                }

                                name += inf + " = " + val.ToString() + "\n";
                            }
                        }


                    }
                    else if (item.WeakRf.Target is FloatAnimation)
                        isDisposed = (item.WeakRf.Target as FloatAnimation).IsDisposed;
                    else if (item.WeakRf.Target is Vector2Animation)
                        isDisposed = (item.WeakRf.Target as Vector2Animation).IsDisposed;
                    else if (item.WeakRf.Target is Vector3Animation)
                        isDisposed = (item.WeakRf.Target as Vector3Animation).IsDisposed;
                    else if (item.WeakRf.Target is Vector4Animation)
                        isDisposed = (item.WeakRf.Target as Vector4Animation).IsDisposed;

                    // FirstOrDefault yields 0 when the index is absent, so true means the entry
                    // has not been listed before, for example index 5 on its first report. The
                    // index is recorded even when onlyShowNewAdded is false, so such a call still
                    // marks every live entry as shown.
                    bool isShwd = lstShowed.FirstOrDefault(s => s == item.Index) == 0;
                    if (isShwd)
                        lstShowed.Add(item.Index);

                    // Because && binds tighter than ||, every live entry is listed when
                    // onlyShowNewAdded is false, and only first-seen entries when it is true.
                    if (onlyShowNewAdded && isShwd ||!onlyShowNewAdded)
                    {
                        count++;

                        ss = count.ToString() + " - "+ name +" isDisposed = " + isDisposed.ToString() +" "+ fileName+" "+ item.CallerMemberName+" "+ item.CallerLineNumber+"\n";
                        // Lines for undisposed animations, disposed objects and other undisposed
                        // objects go to separate groups; the clipboard text orders them
                        // animations, then undisposed, then disposed.
                        if (name.Contains("Animation") && !isDisposed)
                            aanim+= ss;
                        else if (isDisposed)
                            agood+= ss;
                        else
                            abad+= ss;
                    }
                }
            }

            // Entries whose targets were collected are removed so the list does not keep growing
            // between reports.
            WeakRefs.RemoveAll(x => !x.WeakRf.IsAlive);

            // Integer division truncates, so 52,428,800 bytes gives 50 Mb.
            var mem = (GC.GetTotalMemory(false) / 1024 / 1024).ToString()+" Mb";

            PlatformSpec.ClipboardSetText(count.ToString() + " Element - Total Mem Usage = " + mem + "\n" + aanim + abad + agood);



            // Only the last listed entry's line is returned, or an empty string if none was
            // listed; the full report goes to the clipboard.
            return ss;
        }

        /// <summary>
        /// One registration: the weak reference, the call site that added it and its running index.
        /// </summary>
        private class WeakRef
        {
            public WeakReference WeakRf;

            public string CallerFilePath;

            public string CallerMemberName;

            public int CallerLineNumber;

            public int Index;
        }


        static object GetValueFromProb(object source, string propertyName)
        {
            return null;
        }

    }
}
