// Stand-in for the part of Xamarin.Android's Mono.Android that the app calls, and no more.
// Android itself cannot run here: this lets the app's own code run under Mono.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class ApplicationAttribute : Attribute
    {
    }

    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public class Application : Context
    {
        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Runs the action at once on the calling thread, whatever that thread is; Android runs it
        /// at once only on the UI thread and otherwise queues it there.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            action();
        }
    }

    public class ExpandableListActivity : Activity
    {
    }
}

namespace Android.Content
{
    public class Context
    {
        public AssetManager Assets { get; } = new AssetManager();
    }

    public class Intent
    {
        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public string GetStringExtra(string name)
        {
            string value;
            return _extras.TryGetValue(name, out value) ? value : null;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        /// <summary>
        /// The file of that name under Assets/ beside the program.
        /// </summary>
        public Stream Open(string fileName)
        {
            // Reads a plain file beside the program, where Android reads the packaged assets; a
            // missing file throws System.IO.FileNotFoundException here rather than a Java.IO
            // exception.
            return File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", fileName));
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Process
    {
        public static int MyPid()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        public static void KillProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer,
        TransferLocalRef,
        TransferGlobalRef
    }
}

namespace Android.Views
{
    public class Window
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetLayout(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class ViewGroup
    {
        public class LayoutParams
        {
            public const int MatchParent = -1;
        }
    }
}
