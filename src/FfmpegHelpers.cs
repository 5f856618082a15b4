/*
 * Provides FFmpeg.AutoGen interop helpers. They build and invert rational time bases, format
 * timestamps as text, and turn negative FFmpeg return codes into exceptions that carry the
 * av_strerror message. They also print the hardware device types and codec hardware configurations
 * that the loaded libraries report. Placeholder and format text comes from
 * ResourceStrings.LookupString. GetSampleFormatName reads the SampleFormatInfo table and picks the
 * name variant that matches the host's byte order.
 */
using System;
using FFmpeg.AutoGen;

internal static class FfmpegHelpers {
  /// <summary>
  /// One tick in this base is one microsecond, so a timestamp of 2500000 here means 2.5 seconds.
  /// </summary>
  public static AVRational MicrosecondTimeBase() => new AVRational { num = 1, den = 1000000 };

  /// <summary>
  /// Swaps the two parts, so 1/25 becomes 25/1.
  /// </summary>
  public static AVRational InvertRational(AVRational rational) => new AVRational { num = rational.den, den = rational.num };

  internal static string FormatTimestamp(long timestamp) {
    // AV_NOPTS_VALUE marks an unset timestamp, so it gets a looked-up placeholder instead of its
    // raw number.
    if (timestamp == ffmpeg.AV_NOPTS_VALUE) return ResourceStrings.LookupString(-139092569);
    return timestamp.ToString();
  }

  /// <summary>
  /// Casting the numerator first forces floating division, so 1/1000000 yields 1e-6 rather than
  /// integer 0.
  /// </summary>
  public static unsafe double RationalToDouble(AVRational* rational) => (double) rational->num / rational->den;

  public static unsafe string FormatTimeWithBase(long timestamp, in AVRational timeBase) {
    // RationalToDouble needs an address, so the readonly reference is pinned here. Unlike the
    // pointer overload, this one has no AV_NOPTS_VALUE check and uses default number formatting.
    fixed (AVRational* pointer = &timeBase) {
      return (RationalToDouble(pointer) * timestamp).ToString();
    }
  }

  public static unsafe string FormatTimeWithBase(long timestamp, AVRational* timeBase) {
    // Like FormatTimestamp, this overload treats AV_NOPTS_VALUE as the missing value.
    // Other values are formatted with a looked-up format string.
    if (timestamp == ffmpeg.AV_NOPTS_VALUE) return ResourceStrings.LookupString(-139092569);
    // With base 1/90000, a timestamp of 90000 becomes 1.0 before the looked-up format is applied.
    return (RationalToDouble(timeBase) * timestamp).ToString(ResourceStrings.LookupString(-139092557));
  }

  public static unsafe string FormatErrorMessage(int error) {
    int bufferSize = 1024;
    byte* buffer = stackalloc byte[bufferSize];
    // av_strerror writes a null-terminated message into the 1024-byte stack buffer, and
    // PtrToStringAnsi reads it up to that terminator.
    ffmpeg.av_strerror(error, buffer, (ulong) bufferSize);
    return System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr) buffer) ?? string.Empty;
  }

  /// <summary>
  /// Written as an extension so FFmpeg calls can be chained. Nonnegative results such as counts or
  /// indexes pass through unchanged, while any negative code becomes an ApplicationException with
  /// its message.
  /// </summary>
  public static int ThrowIfNegative(this int result) {
    if (result < 0) throw new System.ApplicationException(FormatErrorMessage(result));
    return result;
  }

  public static unsafe string PtrToString(byte* text) => System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new System.IntPtr(text)) ?? string.Empty;

  public static unsafe void WriteFrameData(byte* data, int lineSize, int width, int height, string fileName) {
  }

  public static void PrintHardwareDeviceTypes() {
    AVHWDeviceType type = AVHWDeviceType.AV_HWDEVICE_TYPE_NONE;
    // Each call returns the type after the one passed in, so starting from NONE and stopping when
    // NONE returns visits every registered type once.
    while ((type = ffmpeg.av_hwdevice_iterate_types(type)) != AVHWDeviceType.AV_HWDEVICE_TYPE_NONE)
      System.Console.WriteLine(ffmpeg.av_hwdevice_get_type_name(type) ?? string.Empty);
  }

  public static unsafe void PrintCodecHardwareConfigs() {
    // This is opaque cursor state for av_codec_iterate. It must start null and is passed by
    // address so each call advances it.
    void* iterator = null;
    while (true) {
      AVCodec* codec = ffmpeg.av_codec_iterate(&iterator);
      if (codec == null) break;
      System.Console.WriteLine(PtrToString(codec->name) + ResourceStrings.LookupString(-139098975) + PtrToString(codec->long_name) + ResourceStrings.LookupString(-139098967));
      AVCodecHWConfig* config = null;
      int index = 0;
      // avcodec_get_hw_config returns null past the last index, which ends the inner loop.
      while ((config = ffmpeg.avcodec_get_hw_config(codec, index)) != null) {
        // Only configs with the lowest methods bit set are printed; in FFmpeg that bit is
        // AV_CODEC_HW_CONFIG_METHOD_HW_DEVICE_CTX.
        if ((config->methods & 1) == 1)
          System.Console.WriteLine(string.Format(ResourceStrings.LookupString(-139092548), config->pix_fmt, config->device_type, ffmpeg.av_codec_is_decoder(codec), ffmpeg.av_codec_is_encoder(codec)));
        ++index;
      }
    }
  }

  /// <summary>
  /// On a match it returns 0 and sets name. For any format not in the table, such as a planar one,
  /// name stays empty and it returns AVERROR(EINVAL), which ThrowIfNegative would turn into an
  /// exception.
  /// </summary>
  public static int GetSampleFormatName(out string name, AVSampleFormat format) {
    name = string.Empty;
    foreach (FfmpegHelpers.SampleFormatInfo info in FfmpegHelpers.SampleFormatInfo.All) {
      if (info.Format == format) {
        name = BitConverter.IsLittleEndian ? info.LittleEndianName : info.BigEndianName;
        return 0;
      }
    }
    return ffmpeg.AVERROR(ffmpeg.EINVAL);
  }

  /// <summary>
  /// Holds one row per packed sample format. The U8 row uses the same name for both byte orders
  /// because single bytes have no order.
  /// </summary>
  public sealed class SampleFormatInfo {
    public AVSampleFormat Format;
    public string BigEndianName = string.Empty;
    public string LittleEndianName = string.Empty;
    public static FfmpegHelpers.SampleFormatInfo[] All;

    /// <summary>
    /// The static constructor fills All on first use of the type, before GetSampleFormatName scans
    /// it.
    /// </summary>
    static SampleFormatInfo() => FfmpegHelpers.SampleFormatInfo.All = new FfmpegHelpers.SampleFormatInfo[5] {
      new FfmpegHelpers.SampleFormatInfo {
        Format = AVSampleFormat.AV_SAMPLE_FMT_U8,
        BigEndianName = ResourceStrings.LookupString(-139092674),
        LittleEndianName = ResourceStrings.LookupString(-139092674)
      },
      new FfmpegHelpers.SampleFormatInfo {
        Format = AVSampleFormat.AV_SAMPLE_FMT_S16,
        BigEndianName = ResourceStrings.LookupString(-139092665),
        LittleEndianName = ResourceStrings.LookupString(-139092653)
      },
      new FfmpegHelpers.SampleFormatInfo {
        Format = AVSampleFormat.AV_SAMPLE_FMT_S32,
        BigEndianName = ResourceStrings.LookupString(-139092641),
        LittleEndianName = ResourceStrings.LookupString(-139092629)
      },
      new FfmpegHelpers.SampleFormatInfo {
        Format = AVSampleFormat.AV_SAMPLE_FMT_FLT,
        BigEndianName = ResourceStrings.LookupString(-139092617),
        LittleEndianName = ResourceStrings.LookupString(-139092605)
      },
      new FfmpegHelpers.SampleFormatInfo {
        Format = AVSampleFormat.AV_SAMPLE_FMT_DBL,
        BigEndianName = ResourceStrings.LookupString(-139092593),
        LittleEndianName = ResourceStrings.LookupString(-139092581)
      }
    };
  }
}
