/*
 * Declares a sequential, ANSI-string interop struct, plus enums for four rotation steps and power
 * or lock-screen states.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
struct MyLCDPlayData
{
    public long processSN;
    public String fileName;
    public long sendTime;
}

public enum RotateDir
{
    DirNormal = 0,
    Dir90Deg = 1,
    Dir180Deg = 2,
    Dir270Deg = 3
}

public enum PowerState
{
    pw_suspend = 1,
    pw_resume = 2,
    pw_shutdown = 3,
    pw_lockScreen = 4,
    pw_unlockScreen = 5
}
