/*
 * Defines a public, byte-sized enumeration naming three marketing modes.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Android.Content.PM;
using Android.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedClasses;
using Microsoft.Xna.Framework.Media;
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using static Android.Resource;
using AndroidX.Activity;
using AndroidX.Core.SplashScreen;

namespace SharedClasses
{
    public enum MarketingModes : byte
    {
        /// <summary>
        /// The values are implicit, so Free is 0, Paid is 1 and InApp is 2, and reordering the
        /// members changes their byte values.
        /// </summary>
        Free,
        Paid,
        InApp,
    }
}
