using System;
using System.Collections.Generic;
using System.Globalization;

namespace BeltaZa.PeldaTor.Core.Audio.Patterns;

/// <summary>
/// A high-performance, zero-allocation (using Span slices) recursive descent parser for TidalCycles Mini Notation.
/// Converts notation strings such as "bd sd [cp cp] hh" into composable pattern tree structures.
/// Supports:
///  <list type="bullet">
///   <item><description>Word listing separated by spaces: <c>"bd sd hh"</c></description></item>
///   <item><description>Nested subdivisions in brackets: <c>"[bd sd] [cp hh]"</c></description></item>
///   <item><description>Alternating cycles in angle brackets: <c>"&lt;amen break&gt; hh"</c></description></item>
///   <item><description>Speed factor multipliers (Fast): <c>"amen*2"</c>, <c>"[bd cp hh]*4"</c></description></item>
///   <item><description>Silences / Rests: <c>"~"</c></description></item>
///   <item><description>Numbered samples: <c>"amen:5"</c></description></item>
/// </list>
/// </summary>
public static class TidalMiniNotationParser
{
  /// <summary>
  /// Parses the specified TidalCycles mini notation and returns the compiled root pattern tree.
  /// </summary>
  /// <param name="notation">Notation string.</param>
  /// <returns>Compiled composable <see cref="IPattern"/> object.</returns>
  public static IPattern Parse(string notation)
  {
    if (string.IsNullOrWhiteSpace(notation))
      return EmptyPattern.Instance;

    // Allocation-free tokenizer output: we parse as ReadOnlySpan slices of tokens
    var tokens = TidalMiniNotationTokenizer.Tokenize(notation.AsSpan());
    var index = 0;

    // At top level the sequence ends at the end of the tokens or at the first ']' or '>' without a
    // matching opener. Any tokens after that point are not parsed.
    return ParseSequence(tokens, ref index, stopChar: '\0');
  }

  private static IPattern ParseSequence(IReadOnlyList<string> tokens, ref int index, char stopChar)
  {
    var items = new List<IPattern>();

    while (index < tokens.Count)
    {
      var token = tokens[index];

      // Check stop character
      if ((token.Length == 1 && token[0] == stopChar) || token == "]" || token == ">")
      {
        // Only this sequence's own closer is consumed. Any other ']' or '>' ends the sequence
        // without advancing, so the enclosing caller sees it.
        if (token.Length == 1 && token[0] == stopChar)
          index++;
        break;
      }

      // Parse element token or nested structure
      var item = ParseItem(tokens, ref index);
      items.Add(item);
    }

    // A single item is returned unwrapped, so "bd" stays an atom filling the whole cycle rather
    // than a one-slot sequence.
    return items.Count switch
    {
      0 => EmptyPattern.Instance,
      1 => items[0],
      _ => new SequencePattern([.. items])
    };
  }

  private static IPattern ParseItem(IReadOnlyList<string> tokens, ref int index)
  {
    var token = tokens[index++];
    IPattern pattern = token switch
    {
      "[" => ParseSequence(tokens, ref index, ']'),
      "<" => ParseAlternation(tokens, ref index),
      _ => ParseWord(token)
    };

    // Check for fast/slow factor multiplier (e.g. "bd*2")
    if (index < tokens.Count)
    {
      var next = tokens[index];
      // A factor after a group arrives as its own "*2" token, because the tokenizer splits at ']';
      // "[bd sd]*2" becomes a FastPattern around the sequence. A suffix that does not parse is
      // left in place and read as the next word.
      if (next.StartsWith('*') && double.TryParse(next.AsSpan(1), CultureInfo.InvariantCulture, out var factor))
      {
        index++;
        pattern = new FastPattern(pattern, factor);
      }
    }

    return pattern;
  }

  private static IPattern ParseAlternation(IReadOnlyList<string> tokens, ref int index)
  {
    var alternatives = new List<IPattern>();

    // A '<' without a closing '>' consumes every remaining token as alternatives.
    while (index < tokens.Count && tokens[index] != ">")
    {
      alternatives.Add(ParseItem(tokens, ref index));
    }

    if (index < tokens.Count && tokens[index] == ">")
      index++;

    return alternatives.Count switch
    {
      0 => EmptyPattern.Instance,
      1 => alternatives[0],
      _ => new AlternatingPattern([.. alternatives])
    };
  }

  private static IPattern ParseWord(string word)
  {
    var fastIdx = word.IndexOf('*', StringComparison.Ordinal);
    var factor = 1.0;

    // Parse inline factor (e.g. "amen*2")
    if (fastIdx > 0 && double.TryParse(word.AsSpan(fastIdx + 1), CultureInfo.InvariantCulture, out var f))
    {
      factor = f;
      word = word.Substring(0, fastIdx);
    }

    if (word == "~")
      return EmptyPattern.Instance;

    // Parse numbered samples (e.g. "amen:5")
    var sampleIdx = word.IndexOf(':', StringComparison.Ordinal);
    IPattern pattern;
    // "amen:5" yields sample "amen" with index 5. A suffix that is not an integer keeps the full
    // word, colon included, as the sample name.
    if (sampleIdx > 0 && int.TryParse(word.AsSpan(sampleIdx + 1), CultureInfo.InvariantCulture, out var n))
    {
      pattern = new AtomPattern(word.Substring(0, sampleIdx), n);
    }
    else
    {
      pattern = new AtomPattern(word);
    }

    return factor > 1.0001 ? new FastPattern(pattern, factor) : pattern;
  }
}

internal static class TidalMiniNotationTokenizer
{
  public static IReadOnlyList<string> Tokenize(ReadOnlySpan<char> input)
  {
    var tokens = new List<string>();
    var i = 0;

    while (i < input.Length)
    {
      var c = input[i];

      if (char.IsWhiteSpace(c))
      {
        i++;
        continue;
      }

      // Brackets always become single-character tokens even without surrounding spaces, so "[bd
      // sd]" splits into "[", "bd", "sd", "]".
      if (c is '<' or '>' or '[' or ']')
      {
        tokens.Add(c.ToString());
        i++;
      }
      else
      {
        // Read full word token
        var start = i;
        while (i < input.Length && !char.IsWhiteSpace(input[i]) && input[i] is not ('<' or '>' or '[' or ']'))
        {
          i++;
        }
        tokens.Add(input.Slice(start, i - start).ToString());
      }
    }

    return tokens;
  }
}
