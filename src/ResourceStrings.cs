/*
 * Returns strings by integer id from an embedded manifest resource and caches them in a concurrent
 * dictionary. The first uncached read opens the stream, reads a header and derives a session key
 * from constructor entropy, ResourceKeyPart.Value and an iterator. Each entry is then found at an
 * offset computed from its id and that key, and its bytes are transformed, optionally decompressed
 * and decoded to text. The constructor and ReadString both inspect the calling stack frame and
 * fold the outcome into callerFlags and state, which decide whether the real text or a fallback is
 * returned. Once the cache reaches a fixed size, the reader and keys are released.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class ResourceStrings {
  /// <summary>
  /// Holds this assembly's public key token, or null if there is none. It is XORed into payload
  /// bytes and cleared when the reader closes.
  /// </summary>
  private static byte[] tokenKey;
  /// <summary>
  /// Set by the static constructor according to the caller's kind, and later tested in ReadString
  /// when state is adjusted.
  /// </summary>
  private static CallerFlags callerFlags;
  private static ResourceStrings.ResourceStreamReader reader;
  /// <summary>
  /// Derived once when the reader is opened and reused afterwards. It is also XORed into per-entry
  /// key bytes.
  /// </summary>
  private static int sessionKey;
  /// <summary>
  /// Doubles as the lock object that guards reader, the keys and state.
  /// </summary>
  private static ConcurrentDictionary<int, string> strings;
  /// <summary>
  /// Accumulated by the static constructor, then read and zeroed when the session key is derived.
  /// </summary>
  private static int entropy;
  /// <summary>
  /// Built from the caller checks and compared against an expected value that selects real text or
  /// a fallback.
  /// </summary>
  private static int state;
  /// <summary>
  /// Gives the per-entry key length when no shared key exists; -1 means each entry stores its own
  /// length.
  /// </summary>
  private static short keyLength;
  /// <summary>
  /// A single key used for every entry when the header's first short decodes to a nonzero length.
  /// </summary>
  private static byte[] sharedKey;

  /// <summary>
  /// NoInlining keeps this as a distinct stack frame, so the frame offsets used in the caller
  /// inspection stay fixed.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  static ResourceStrings() {
    int baseValue = -2001508847;
    int skip;
    int offset = baseValue + -1899827661;
    ResourceStrings.strings = new ConcurrentDictionary<int, string>();
    skip = 2;
    int mix;
    // Skips two frames and takes frame 0 of that trace; if it is missing, it falls back to frame 1
    // of a full trace.
    StackTrace stackTrace = new StackTrace(skip, false);
    skip -= 2;
    StackFrame frame = stackTrace.GetFrame(skip);
    int frameIndex = skip;
    if (frame == null) {
      stackTrace = new StackTrace();
      frameIndex = 1;
      frame = stackTrace.GetFrame(frameIndex);
    }
    mix = -~-~-~~-~(-1711984100 - baseValue + offset) ^ ~-~-~-(-~~-~((-1945595827 ^ baseValue) - offset));
    MethodBase method = frame?.GetMethod();
    if (frame != null) mix ^= ~-~-(-~~-~-~(1904231847 + baseValue ^ offset));
    Type callerType = method?.DeclaringType;
    // There are three cases: a RuntimeMethodHandle caller sets Reflection, a frame with no
    // declaring type is tested with IsTrustedCaller, and any other type sets Trusted. Each case
    // folds a different term into mix.
    if (callerType == typeof (RuntimeMethodHandle)) {
      mix ^= (baseValue ^ 1614465266) + offset + skip;
      ResourceStrings.callerFlags |= CallerFlags.Reflection;
    } else if (callerType == (Type) null) {
      if (ResourceStrings.IsTrustedCaller(stackTrace, frameIndex)) {
        ResourceStrings.callerFlags |= CallerFlags.Trusted;
        mix ^= ~-(-~~-~-~(1899846766 - baseValue ^ offset)) - skip;
      } else {
        ResourceStrings.callerFlags = CallerFlags.Untrusted | ResourceStrings.callerFlags;
        mix ^= -~-~-~~-~((baseValue ^ -1614371426) - offset);
      }
    } else {
      mix ^= -~-~~-(-~~(baseValue + 1607854024 + offset)) - skip;
      ResourceStrings.callerFlags |= CallerFlags.Trusted;
    }
    // This is added rather than assigned, so the value persists until ReadString consumes it.
    ResourceStrings.entropy += mix;
  }

  /// <summary>
  /// Checks the cache first; a miss goes to ReadString with store set, so the result is cached
  /// unless the entry is flagged otherwise.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string LookupString(int id) {
    string value;
    if (ResourceStrings.strings.TryGetValue(id, out value))
      return value;
    return ResourceStrings.ReadString(id, true);
  }

  /// <summary>
  /// The outer loop repeats only when an entry redirects to another id. On that second pass the
  /// cache is checked first, because another thread may have stored the target meanwhile.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private static string ReadString(int id, bool store) {
    int seedA = -1110608507;
    int seedB = 1642836648 - seedA;
    int key;
    string result = null;
    byte[] payload;
    byte[] cipherKey;
    byte[] keyBytes;
    int header;
    int length;
    int currentState;
    int expectedState;
    int stateTag;
    bool retry = false;
    while (true) {
      if (retry && ResourceStrings.strings.TryGetValue(id, out result))
        return result;
      retry = true;
      // Work happens under the lock because each read moves the shared stream's position and may
      // initialise the key fields.
      lock (ResourceStrings.strings) {
        // Runs only while no reader exists: it opens the resource, checks the caller, reads the
        // header and derives sessionKey; later calls take the else branch.
        if (ResourceStrings.reader == null) {
          Assembly executingAssembly = Assembly.GetExecutingAssembly();
          ResourceStrings.state |= -429303264 + seedA - seedB;
          StringBuilder nameBuilder = new StringBuilder();
          int part = (seedA ^ 1994610860) + seedB;
          // The resource name is assembled from shifted bytes of computed integers, and the order
          // of the shifts determines the name.
          nameBuilder.Append((char) (byte) (part >> 8)).Append((char) (byte) (part >> 16)).Append((char) (byte) (part >> 24)).Append((char) (byte) part);
          part = -918675487 - seedA - seedB;
          nameBuilder.Append((char) (byte) (part >> 8)).Append((char) (byte) (part >> 24)).Append((char) (byte) (part >> 16)).Append((char) (byte) part);
          part = -444688242 + seedA + seedB;
          nameBuilder.Append((char) (byte) (part >> 24)).Append((char) (byte) (part >> 8)).Append((char) (byte) part).Append((char) (byte) (part >> 16));
          Stream resourceStream = executingAssembly.GetManifestResourceStream(nameBuilder.ToString());
          int skip = 2;
          StackTrace stackTrace = new StackTrace(skip, false);
          ResourceStrings.state ^= 1642830314 - seedA ^ seedB | skip;
          skip -= 2;
          StackFrame frame = stackTrace.GetFrame(skip);
          int frameIndex = skip;
          if (frame == null) {
            stackTrace = new StackTrace();
            frameIndex = 1;
            frame = stackTrace.GetFrame(frameIndex);
          }
          MethodBase method = frame != null ? frame.GetMethod() : (MethodBase) null;
          ResourceStrings.state ^= skip + (-1642836520 + seedA + seedB);
          Type callerType = (object) method != null ? method.DeclaringType : (Type) null;
          if (frame == null)
            ResourceStrings.state ^= (seedA ^ 434954323) - seedB;
          bool suspicious = callerType == typeof (RuntimeMethodHandle);
          ResourceStrings.state ^= seedA + -430913538 ^ seedB;
          if (!suspicious) {
            suspicious = callerType == (Type) null;
            if (suspicious) {
              if (ResourceStrings.IsTrustedCaller(stackTrace, frameIndex))
                suspicious = false;
              else
                ResourceStrings.state ^= 431132917 - seedA + seedB;
            }
          }
          if (suspicious == (stackTrace != null))
            ResourceStrings.state = 32 ^ ResourceStrings.state;
          ResourceStrings.state ^= (433267468 ^ seedA) - seedB | skip + 1;
          ResourceStrings.reader = new ResourceStrings.ResourceStreamReader(resourceStream);
          // The header's first short is XOR-masked. Zero means per-entry keys, whose length comes
          // from the next short; nonzero is the shared key's length, and that key is read at once.
          short headerKeyLength = (short) (ResourceStrings.reader.ReadInt16() ^ (short) ~-~-(-~~-~(430887984 - seedA + seedB)));
          if (headerKeyLength == 0)
            ResourceStrings.keyLength = (short) (ResourceStrings.reader.ReadInt16() ^ (short) (-~-~-~~-~((seedA ^ 433289094) - seedB)));
          else
            ResourceStrings.sharedKey = ResourceStrings.reader.ReadBytes(headerKeyLength);
          AssemblyName assemblyName = ResourceStrings.GetAssemblyName(executingAssembly);
          ResourceStrings.tokenKey = ResourceStrings.GetPublicKeyToken(assemblyName);
          key = ResourceStrings.entropy;
          key ^= 699047771 + seedA ^ seedB;
          // Zeroing entropy means it feeds only this one derivation.
          ResourceStrings.entropy = 0;
          key ^= (int) (uint) ResourceKeyPart.Value();
          key ^= -1344450328 - seedA - seedB;
          int mixInput = key ^ (seedA ^ -1975637917) + seedB;
          int mix = mixInput * (seedA + -430918647 ^ seedB) % ((403242645 ^ seedA) - seedB);
          int step = -430913583 + seedA ^ seedB;
          // The iterator's values are mixed into mix, and Cleanup in finally releases it even if
          // MoveNext throws.
          ITypedIterator<int> iterator = ((IIterable<int>) new Iterators.TransformIterator((-433277090 ^ seedA) + seedB) { Input = mix }).GetEnumerator();
          try {
            while (iterator.MoveNext()) {
              int value = iterator.Current;
              mix ^= value - step;
              step -= 3 + mix >> 8;
            }
          } finally {
            if (iterator != null) iterator.Cleanup();
          }
          key ^= (-431530356 + seedA ^ seedB) + -~~-(-~~-(-~~(1642836342 - seedA - seedB)));
          key ^= -~~-(-~-~~(-1284866957 + seedA + seedB));
          key += mix;
          ResourceStrings.state = ResourceStrings.state & 1911271962 - seedA - seedB ^ (seedA ^ -433280796) + seedB;
          ResourceStrings.sessionKey = key;
          if (((int) ResourceStrings.callerFlags & -~~-(-~~-(-~~(-1642836658 + seedA ^ seedB)))) == 0)
            ResourceStrings.state = 430957596 - seedA + seedB;
        } else {
          key = ResourceStrings.sessionKey;
        }
        // When state holds one particular value, a three-character fallback is returned without
        // touching the stream.
        if (ResourceStrings.state == (seedA + -430890732 ^ seedB)) {
          char[] fallback = new char[3];
          fallback[0] = (char) (430913722 - seedA + seedB);
          fallback[1] = '0';
          fallback[2] = (char) (seedA ^ 433277182 ^ seedB);
          return new string(fallback);
        }
        // The offset depends only on the id and the session key, so an id maps to the same
        // position for the whole session.
        int position = id ^ -549077430 + seedA + seedB ^ key;
        position ^= (2065272331 ^ seedA) - seedB;
        ResourceStrings.reader.GetStream().Position = (long) position;
        if (ResourceStrings.sharedKey != null) {
          cipherKey = ResourceStrings.sharedKey;
        } else {
          short cipherKeyLength;
          // With keyLength -1, each entry stores its key length just before the key, masked with
          // the position.
          if (ResourceStrings.keyLength == -1)
            cipherKeyLength = (short) (ResourceStrings.reader.ReadInt16() ^ (-430927583 + seedA ^ seedB) ^ position);
          else
            cipherKeyLength = ResourceStrings.keyLength;
          if (cipherKeyLength == 0) {
            cipherKey = (byte[]) null;
          } else {
            cipherKey = ResourceStrings.reader.ReadBytes(cipherKeyLength);
            // Each key byte is XORed with one byte of sessionKey in turn: index 0 uses bits 0 to
            // 7, index 3 uses bits 24 to 31, and index 4 wraps back to bits 0 to 7.
            for (int index = 0; index != cipherKey.Length; ++index)
              cipherKey[index] ^= (byte) (ResourceStrings.sessionKey >> ((index & 3) << 3));
          }
        }
        length = ResourceStrings.reader.ReadInt32() ^ position ^ ~-(-~~-(-~~-~((seedA ^ -1416912748) - seedB))) ^ key;
        // One particular length value marks a redirect. The next four bytes, reordered and
        // combined with a key-derived value, become the new id, and the loop restarts.
        if (length == (430913634 - seedA ^ seedB)) {
          byte[] redirect = ResourceStrings.reader.ReadBytes(4);
          id = (seedA ^ -1942433610) - seedB ^ key;
          id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
          continue;
        }
        expectedState = -432455648 + seedA ^ seedB;
        currentState = ResourceStrings.state;
        header = length;
        stateTag = currentState - 12;
        // The mask keeps the payload size, while header still holds the upper bits that are tested
        // below as flags.
        length &= 699349089 - seedA + seedB;
        payload = ResourceStrings.reader.ReadBytes(length);
        keyBytes = ResourceStrings.tokenKey;
      }
      break;
    }
    bool isAnsi = (header & (-967784546 + seedA ^ seedB)) != 0;
    bool isCompressed = (header & -504647000 - seedA - seedB) != 0;
    bool noCache = (header & -569094824 + seedA + seedB) != 0;
    byte[] data = payload;
    // Reads cipherKey bytes 0 to 2, so a null or shorter key would fail here. The generator
    // advances on even indexes, and each 16-bit output supplies its low byte to that index and its
    // high byte to the next.
    byte keyByte = cipherKey[1];
    int dataLength = data.Length;
    byte previous = (byte) (dataLength + 11 ^ 7 + keyByte);
    uint generator = (cipherKey[0] | (uint) cipherKey[2] << 8) + ((uint) previous << 3);
    ushort pad = 0;
    for (int index = 0; index < dataLength; index++) {
      if ((index & 1) == 0) {
        generator = generator * (uint) (1642787939 - seedA ^ seedB) + (uint) ((-507177947 ^ seedA) + seedB);
        pad = (ushort) (generator >> 16);
      }
      byte padByte = (byte) pad;
      pad >>= 8;
      byte current = data[index];
      // Each output byte mixes the key byte, the previous input byte and a pad byte. previous
      // takes the original input byte, so bytes must be processed strictly in order.
      data[index] = (byte) (keyByte ^ current ^ 3 + previous ^ padByte);
      previous = current;
    }
    // The extra XOR runs when token presence and the state mismatch disagree. Token bytes cycle
    // through index & 7 and are rotated left by 3 bits, so 0x81 becomes 0x0C.
    if ((keyBytes != null) != (currentState != expectedState)) {
      for (int index = 0; index < length; index++) {
        byte tokenByte = keyBytes[7 & index];
        tokenByte = (byte) (tokenByte << 3 | tokenByte >> 5);
        data[index] = (byte) (data[index] ^ tokenByte);
      }
    }
    int textLength;
    byte[] text;
    if (!isCompressed) {
      textLength = length;
      text = data;
    } else {
      // A compressed entry begins with its decompressed size in bytes ordered 1, 0, 3, 2 from most
      // significant down, and the compressed data starts at offset 4.
      textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
      text = new byte[textLength];
      ResourceStrings.Decompress(data, 4, text);
    }
    // The ANSI path widens each byte to one char; every other entry is decoded as UTF-16LE through
    // Encoding.Unicode.
    if (isAnsi && stateTag == expectedState - 12) {
      char[] chars = new char[textLength];
      for (int index = 0; index < textLength; index++)
        chars[index] = (char) text[index];
      result = new string(chars);
    } else {
      result = Encoding.Unicode.GetString(text, 0, text.Length);
    }
    stateTag += (-430913577 + seedA ^ seedB) + (stateTag & 3) << 5;
    // stateTag and the expected tag go through the same transform. If they differ, the text is
    // replaced by a number formatted with a one-character format string.
    if (stateTag != expectedState - 12 + (1642836775 - seedA - seedB + (expectedState - 12 & 3) << 5)) {
      int fallbackValue = length + id ^ (-431816234 + seedA ^ seedB) ^ stateTag & 430914927 - seedA + seedB;
      StringBuilder formatBuilder = new StringBuilder();
      int formatChar = seedA + -430913546 - seedB;
      formatBuilder.Append((char) (byte) formatChar);
      result = fallbackValue.ToString(formatBuilder.ToString());
    }
    // Results not flagged as uncached are interned and stored. When the cache reaches a fixed
    // count, the reader is closed and the keys dropped, so a later miss reopens the resource
    // through the first-call branch.
    if (!noCache & store) {
      result = string.Intern(result);
      ResourceStrings.strings[id] = result;
      if (ResourceStrings.strings.Count == (-433275588 ^ seedA) + seedB) {
        lock (ResourceStrings.strings) {
          if (ResourceStrings.reader != null) {
            ResourceStrings.reader.CloseStream();
            ResourceStrings.reader = null;
            ResourceStrings.sharedKey = null;
            ResourceStrings.tokenKey = null;
          }
        }
      }
    }
    return result;
  }

  private static AssemblyName GetAssemblyName(Assembly assembly) {
    // If GetName throws, the name is rebuilt by parsing FullName.
    try {
      return assembly.GetName();
    } catch {
      return new AssemblyName(assembly.FullName);
    }
  }

  private static byte[] GetPublicKeyToken(AssemblyName assemblyName) {
    byte[] publicKeyToken = assemblyName.GetPublicKeyToken();
    // An empty token is normalised to null, so callers need only a null test.
    if (publicKeyToken != null && publicKeyToken.Length == 0)
      publicKeyToken = (byte[]) null;
    return publicKeyToken;
  }

  /// <summary>
  /// Passes if the frame after frameIndex belongs to an assembly whose 8-byte public key token has
  /// specific first and last bytes. Failing that, it scans later frames and passes on the first one
  /// declared in this assembly, returning false when frames run out.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private static bool IsTrustedCaller(StackTrace stackTrace, int frameIndex) {
    StackFrame frame = stackTrace.GetFrame(frameIndex = frameIndex + 1);
    Assembly assembly = frame != null ? frame.GetMethod()?.DeclaringType?.Assembly : (Assembly) null;
    if (assembly != (Assembly) null) {
      AssemblyName assemblyName = ResourceStrings.GetAssemblyName(assembly);
      byte[] publicKeyToken = ResourceStrings.GetPublicKeyToken(assemblyName);
      if (publicKeyToken != null && publicKeyToken.Length == 8 && (int) publicKeyToken[0] == 183 && (int) publicKeyToken[7] == 137)
        return true;
    }
    while (true) {
      frame = stackTrace.GetFrame(frameIndex = frameIndex + 1);
      if (frame == null)
        return false;
      assembly = frame.GetMethod()?.DeclaringType?.Assembly;
      if (assembly != (Assembly) null && assembly == typeof (ResourceStrings).Assembly)
        return true;
    }
  }

  /// <summary>
  /// Decompresses a byte stream in which each flag byte governs the next eight items: a clear bit
  /// copies one literal byte, and a set bit reads a two-byte back-reference. For 0x0C 0x05, count
  /// is (12&gt;&gt;2)+3 = 6 and distance is 0x0C05 &amp; 1023 = 5, so 6 bytes are copied from 5
  /// back. Overlapping copies repeat a pattern, and a reference reaching before the start stops
  /// decoding, leaving the rest zero.
  /// </summary>
  private static void Decompress(byte[] input, int offset, byte[] output) {
    int outputPosition = 0;
    int sourcePosition;
    int flags = 0;
    int bit = 128;
    int outputLength = output.Length;
    while (outputPosition < outputLength) {
      // bit starts at 128, so the first shift reaches 256 and loads the first flag byte before any
      // item is read.
      if ((bit <<= 1) == 256) {
        bit = 1;
        flags = input[offset++];
      }
      if ((flags & bit) != 0) {
        int count = (input[offset] >> 2) + 3;
        int distance = (input[offset] << 8 | input[offset + 1]) & 1023;
        offset += 2;
        sourcePosition = outputPosition - distance;
        if (sourcePosition < 0)
          return;
        while (--count >= 0 && outputPosition < outputLength)
          output[outputPosition++] = output[sourcePosition++];
      } else {
        output[outputPosition++] = input[offset++];
      }
    }
  }

  /// <summary>
  /// Reads little-endian integers through a 4-byte scratch buffer. The stream's position is set
  /// directly by ReadString through GetStream.
  /// </summary>
  private sealed class ResourceStreamReader {
    private Stream stream;
    private byte[] buffer;

    public ResourceStreamReader(Stream stream) {
      this.stream = stream;
      this.buffer = new byte[4];
    }

    public Stream GetStream() => this.stream;

    public short ReadInt16() {
      this.Fill(2);
      return (short) ((uint) this.buffer[0] | (uint) this.buffer[1] << 8);
    }

    public int ReadInt32() {
      this.Fill(4);
      return (int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16 | (int) this.buffer[3] << 24;
    }

    private static void ThrowEndOfStream() => throw new EndOfStreamException();

    /// <summary>
    /// Loops because Stream.Read may return fewer bytes than asked; a zero return means end of
    /// stream and throws EndOfStreamException.
    /// </summary>
    private void Fill(int count) {
      int read = 0;
      if (count == 1) {
        int value = this.stream.ReadByte();
        if (value == -1)
          ResourceStrings.ResourceStreamReader.ThrowEndOfStream();
        this.buffer[0] = (byte) value;
      } else {
        int chunk;
        do {
          chunk = this.stream.Read(this.buffer, read, count - read);
          if (chunk == 0)
            ResourceStrings.ResourceStreamReader.ThrowEndOfStream();
          read += chunk;
        } while (read < count);
      }
    }

    public void CloseStream() {
      Stream stream = this.stream;
      // The field is cleared before Close, so the reader is unusable afterwards even if Close
      // throws.
      this.stream = (Stream) null;
      stream?.Close();
      this.buffer = (byte[]) null;
    }

    /// <summary>
    /// Unlike Fill, a short read here is not an error: the array is trimmed to the bytes actually
    /// read.
    /// </summary>
    public byte[] ReadBytes(int count) {
      if (count < 0)
        throw new ArgumentOutOfRangeException();
      byte[] result = new byte[count];
      int index = 0;
      int read;
      do {
        read = this.stream.Read(result, index, count);
        if (read != 0) {
          index += read;
          count -= read;
        } else
          break;
      } while (count > 0);
      if (index != result.Length) {
        byte[] trimmed = new byte[index];
        Buffer.BlockCopy((Array) result, 0, (Array) trimmed, 0, index);
        result = trimmed;
      }
      return result;
    }
  }
}
