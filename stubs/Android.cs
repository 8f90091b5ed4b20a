// Stand-in for the Android host: Unity's Java bridge (AndroidJavaObject, AndroidJavaRunnable), the
// game's activity and the AndroidNativeFunctions plug-in. The activity logs and records each call;
// its answers come back as the real one sends them, by the host calling the named method of the
// named object (UnitySendMessage). android.os.StatFs answers from the disk of its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public delegate void AndroidJavaRunnable();

public class AndroidJavaObject : IDisposable {
    internal const string activityClass = "UnityPlayerActivity";
    const int blockSize = 4096;
    readonly string className;
    readonly object[] constructorArgs;

    public AndroidJavaObject(string className, params object[] args) {
        this.className = className;
        constructorArgs = args;
    }

    public void Call(string methodName, params object[] args) {
        if (className != activityClass) {
            throw new InvalidOperationException("No method " + methodName + " in " + className);
        }
        if (methodName == "runOnUiThread") {
            ((AndroidJavaRunnable)args[0])();
            return;
        }
        string call = methodName + "(" + string.Join(", ", args.Select(a => a is bool ? a.ToString().ToLower() : a)) + ")";
        AndroidNativeFunctions.calls.Add(call);
        Console.WriteLine("Android: " + call);
    }

    public T Call<T>(string methodName, params object[] args) {
        if (className != "android.os.StatFs") {
            throw new InvalidOperationException("No method " + methodName + " in " + className);
        }
        long freeBlocks = new DriveInfo(Path.GetFullPath((string)constructorArgs[0])).AvailableFreeSpace / blockSize;
        switch (methodName) {
            case "getBlockSize":
            case "getBlockSizeLong":
                return (T)Convert.ChangeType(blockSize, typeof(T));
            case "getAvailableBlocks":
                return (T)Convert.ChangeType(Math.Min(freeBlocks, int.MaxValue), typeof(T));
            case "getAvailableBlocksLong":
                return (T)Convert.ChangeType(freeBlocks, typeof(T));
            default:
                throw new InvalidOperationException("No method " + methodName + " in " + className);
        }
    }

    // No Java reference is held here to release.
    public void Dispose() {
    }
}

public static class AndroidNativeFunctions {
    public static readonly AndroidJavaObject currentActivity = new AndroidJavaObject(AndroidJavaObject.activityClass);

    /// <summary>The calls made to the activity, "Name(args)", in order.</summary>
    public static readonly List<string> calls = new List<string>();

    /// <summary>The stand-in device's API level.</summary>
    public static int deviceSDK = 28;

    public static DeviceInfo GetDeviceInfo() {
        return new DeviceInfo { SDK = deviceSDK };
    }

    public class DeviceInfo {
        public int SDK;
    }
}
