using System;

// Types that ResourceStrings.cs names. The encrypted string table itself is not in the repo, so
// these only let the reader compile; they hold no key and decode nothing.
internal static partial class ResourceStrings {
  /// <summary>
  /// What the static constructor found about the frame that first touched the class.
  /// </summary>
  [Flags]
  private enum CallerFlags {
    None = 0,
    Reflection = 1,
    Trusted = 2,
    Untrusted = 4
  }
}

/// <summary>
/// One part of the session key. Without the table there is no key to match, so the part is zero.
/// </summary>
internal static class ResourceKeyPart {
  internal static uint Value() => 0u;
}

internal interface IIterable<T> {
  ITypedIterator<T> GetEnumerator();
}

internal interface ITypedIterator<T> {
  bool MoveNext();

  T Current { get; }

  void Cleanup();
}

internal static class Iterators {
  /// <summary>
  /// Yields count values, each one the input plus its step number.
  /// </summary>
  internal sealed class TransformIterator : IIterable<int> {
    private readonly int count;

    public int Input;

    public TransformIterator(int count) {
      this.count = count;
    }

    public ITypedIterator<int> GetEnumerator() => new Cursor(count, Input);

    private sealed class Cursor : ITypedIterator<int> {
      private readonly int count;
      private readonly int input;
      private int step = -1;

      public Cursor(int count, int input) {
        this.count = count;
        this.input = input;
      }

      public int Current => input + step;

      public bool MoveNext() => ++step < count;

      public void Cleanup() => step = count;
    }
  }
}
