// Stand-in for the Android host's part at launch: it creates the application, then starts the
// launcher activity, as Android does, and no more.
using System;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using GALVAZA.Mobile;
using GALVAZA.Mobile.Activities;

namespace Android.App
{
    public static class Launcher
    {
        public static void Main()
        {
            new GALVAZAMobileApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            Start(new MainActivity { Intent = new Intent() });
        }

        /// <summary>
        /// Runs the activity's OnCreate, as Android does when it starts one.
        /// </summary>
        public static void Start(Activity activity)
        {
            typeof(Activity).GetMethod("OnCreate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(activity, new object[] { null });
        }
    }
}
