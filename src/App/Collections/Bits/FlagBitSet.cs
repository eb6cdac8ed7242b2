/*
 * Stores a fixed number of bits packed 32 per int. A bit index is split into a word (index >> 5)
 * and a bit within that word (index & 31). It supports single-bit operations, whole-word writes, a
 * range test, in-place reversal and a text dump.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
namespace App.Collections.Bits
{
    [LicenseProvider(typeof(AsnLicensing.LicenseFileProvider))] 
 internal sealed class FlagBitSet
 {
  internal int[] Bits;
  internal int Size;
  internal int GetSize()
  {
   return Size;
  }
  internal FlagBitSet(int size)
  {
   LicenseManager.Validate(typeof(FlagBitSet));
   LicenseSupport.Bootstrapper.Ensure();
   // A size below 1 is rejected, so the set always has at least one word.
   if (size < 1)
   {
    throw new
   System.ArgumentException(Resources2.StringTable.Get(26472));
   }
   Size = size;
   Bits = MakeArray(size);
  }

  internal bool IsSet(int index)
  {
   return !((Bits[index >> 5] & (1 << (index & 31))) == 0);
  }
  internal void Set(int index)
  {
   Bits[index >> 5] |= 1 << (index & 31);
  }
  internal void Flip(int index)
  {
   Bits[index >> 5] ^= 1 << (index & 31);
  }
  /// <summary>
  /// The index is a bit index, and the whole word containing it is overwritten with word.
  /// </summary>
  internal void SetWord(int index, int word)
  {
   Bits[index >> 5] = word;
  }
  internal void Clear()
  {
   int length = Bits.Length;
   for (int i = 0; i < length; i++)
   {
    Bits[i] = 0;
   }

  }
  /// <summary>
  /// Tests whether every bit in the half-open range [start, end) equals value, and an empty range
  /// returns true. For start=3 and end=40, end becomes 39. Word 0 is then checked on bits 3–31 and
  /// word 1 on bits 0–7.
  /// </summary>
  internal bool IsRangeSet(int start,
   int end,
   bool value)
  {
   if (end < start)
   {
    throw new System.ArgumentException();
   }
   if (end == start)
   {
    return true;
   }
   end--;
   int firstWord = start >> 5;
   int lastWord = end >> 5;
   for (int i = firstWord; i <= lastWord; i++)
   {
    int firstBit = i > firstWord ? 0 : (start & 31);
    int lastBit = i < lastWord ? 31 : (end & 31);
    int mask;
    if (firstBit == 0 && lastBit == 31)
    {
     // A full word needs the all-ones mask, which is -1 as an int.
     mask = -1;
    }

    else
    {
     mask = 0;
     for (int j = firstBit; j <= lastBit; j++)
     {
      mask |= 1 << j;
     }

    }

    if ((Bits[i] & mask) != (value ? mask : 0))
    {
     return false;
    }

   }

   return true;
  }
  /// <summary>
  /// Returns the live backing array, not a copy, so changes to it alter the set.
  /// </summary>
  internal int[] GetWords()
  {
   return Bits;
  }
  /// <summary>
  /// Bit i of the new array takes bit Size-1-i of the old one. Only the first Size bits are moved.
  /// </summary>
  internal void Reverse()
  {
   int[] reversed = new int[Bits.Length];
   for (int size = Size, i = 0; i < size; i++)
   {
    if (IsSet(size - i - 1))
    {
     reversed[i >> 5] |= 1 << (i & 31);
    }

   }

   Bits = reversed;
  }
  private static int[] MakeArray(int size)
  {
   // This is the word count rounded up, so size 33 gives 2 words.
   int count = size >> 5;
   if ((size & 31) != 0)
   {
    count++;
   }

   return new int[count];
  }
  public override string ToString()
  {
   System.Text.StringBuilder result = new
   System.Text.StringBuilder(Size);
   for (int i = 0; i < Size; i++)
   {
    // A space is written before every group of eight bits, including the first.
    if ((i & 7) == 0)
    {
     result.Append(' ');
    }

    result.Append(IsSet(i) ? 'X' :
    '.');
   }

   return result.ToString();
  }

  static FlagBitSet()
  {
   Startup.Initializer.Initialize();
  }
 }
}
