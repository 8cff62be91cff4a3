using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Mono fixes CommonApplicationData at /usr/share. Run gives a test's body its own /usr/share: on a thread of its own
/// (a mount namespace belongs to a thread) it enters a new mount namespace and mounts an overlay on /usr/share whose
/// writes land in a temp folder; programs the body starts share that view. The real /usr/share is not touched.
/// OnSmallDisk mounts a small tmpfs the same way.
/// Needs root and overlayfs (CI runs as root); without them the test fails. Compiled into the test projects that
/// name it (tests/Shared/UsrShare).
/// </summary>
static class PrivateShare
{
    const int CLONE_NEWNS = 0x20000;
    const ulong MS_REC = 0x4000, MS_PRIVATE = 0x40000;

    [DllImport("libc", SetLastError = true)]
    static extern int unshare(int flags);

    [DllImport("libc", SetLastError = true)]
    static extern int mount(string source, string target, string type, UIntPtr flags, string data);

    public static void Run(Action body)
    {
        string dir = TestSupport.TempDir("usrshare_"), upper = Path.Combine(dir, "upper"), work = Path.Combine(dir, "work");
        Directory.CreateDirectory(upper);
        Directory.CreateDirectory(work);
        Mounted("overlay", "/usr/share", "lowerdir=/usr/share,upperdir=" + upper + ",workdir=" + work, body);
    }

    /// <summary>Runs body where folder is a tmpfs of the given size (e.g. "256k"), so a disk gets full there.</summary>
    public static void OnSmallDisk(string folder, string size, Action body)
    {
        Mounted("tmpfs", folder, "size=" + size, body);
    }

    static void Mounted(string type, string target, string data, Action body)
    {
        ExceptionDispatchInfo error = null;
        var thread = new Thread(() =>
        {
            try
            {
                if (unshare(CLONE_NEWNS) != 0 || mount(null, "/", null, (UIntPtr)(MS_REC | MS_PRIVATE), null) != 0
                    || mount(type, target, type, UIntPtr.Zero, data) != 0)
                    throw new InvalidOperationException("no private " + target + " (needs root and " + type + "), errno " + Marshal.GetLastWin32Error());
                body();
            }
            catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
        });
        thread.Start();
        thread.Join();
        error?.Throw();
    }
}
