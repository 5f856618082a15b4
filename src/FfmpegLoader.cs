/*
 * Finds the FFmpeg native libraries and points FFmpeg.AutoGen at them through ffmpeg.RootPath. On
 * Windows, ConfigureRootPath climbs from the current directory toward the root until the relative
 * library folder exists. Linux uses a fixed looked-up path, and any other platform throws; either
 * way errors are only logged. The two path getters build the same relative segments and differ
 * only in the last one.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

public sealed class FfmpegLoader {
  /// <summary>
  /// This is static and never reset, so a repeated ConfigureRootPath call resumes from wherever the
  /// previous climb stopped.
  /// </summary>
  private static string searchDirectory = Environment.CurrentDirectory;

  internal static void ConfigureRootPath() {
    try {
      if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
        // The architecture segment follows Environment.Is64BitProcess, so a 32-bit process gets
        // the 32-bit library folder.
        string relativePath = Path.Combine(ResourceStrings.LookupString(-139092832), ResourceStrings.LookupString(-139092817), Environment.Is64BitProcess ? ResourceStrings.LookupString(-139092797) : ResourceStrings.LookupString(-139092807));
        while (FfmpegLoader.searchDirectory != null) {
          string candidate = Path.Combine(FfmpegLoader.searchDirectory, relativePath);
          // The DLL search directory is set for every candidate, including ones that turn out not
          // to exist.
          SetDllDirectory(candidate);
          if (Directory.Exists(candidate)) {
            ffmpeg.RootPath = candidate;
            break;
          }
          // GetParent returns null at the filesystem root, which ends the loop with RootPath left
          // unchanged.
          FfmpegLoader.searchDirectory = Directory.GetParent(FfmpegLoader.searchDirectory)?.FullName;
        }
      } else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        ffmpeg.RootPath = ResourceStrings.LookupString(-139092787);
      else
        throw new NotSupportedException();
    } catch (Exception ex) {
      // Every failure is logged and swallowed, including the NotSupportedException for other
      // platforms, so callers go on without a configured RootPath.
      Diagnostics.Log.Error(ResourceStrings.LookupString(-139092758) + ex.Message);
    }
  }

  internal static string GetFfmpegLibraryPath() {
    try {
      return Path.Combine(ResourceStrings.LookupString(-139092832), ResourceStrings.LookupString(-139092817), Environment.Is64BitProcess ? ResourceStrings.LookupString(-139092797) : ResourceStrings.LookupString(-139092807), ResourceStrings.LookupString(-139092735));
    } catch (Exception ex) {
      Diagnostics.Log.Error(ResourceStrings.LookupString(-139092718) + ex.Message);
      // Unlike ConfigureRootPath, the path getters log and then rethrow.
      throw;
    }
  }

  internal static string GetFfmpegToolPath() {
    try {
      return Path.Combine(ResourceStrings.LookupString(-139092832), ResourceStrings.LookupString(-139092817), Environment.Is64BitProcess ? ResourceStrings.LookupString(-139092797) : ResourceStrings.LookupString(-139092807), ResourceStrings.LookupString(-139092693));
    } catch (Exception ex) {
      Diagnostics.Log.Error(ResourceStrings.LookupString(-139092718) + ex.Message);
      throw;
    }
  }

  /// <summary>
  /// This kernel32 import is only called from the Windows branch.
  /// </summary>
  [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", CharSet = CharSet.Auto, SetLastError = true)]
  internal static extern bool SetDllDirectory(string pathName);
}
