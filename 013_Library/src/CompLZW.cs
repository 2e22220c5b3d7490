/*
 * Compresses a byte array with LZW coding and restores it. CompIn grows the current byte string
 * while CompTableIn still knows it, then writes the code of the longest known prefix through
 * BitStreamIn as low-bit-first codes that start at 9 bits and widen up to 12. Code 256 clears the
 * table and 257 ends the stream. CompOut reads the codes back with BitStreamOut, rebuilds the
 * table one entry behind the writer and gathers the strings in CompBuffer. If the packed form
 * would not be shorter than the input, CompIn returns a plain copy instead.
 */
using System;
using System.Collections;

namespace Library
{
  public class CompLZW
  {
    #region CompIn

    /// <summary>
    /// A fixed-size bit writer in which dpos counts bits. A write past dlen bytes throws, which
    /// CompIn uses to give up on compression.
    /// </summary>
    protected class BitStreamIn
    {
      public int    dlen;
      public byte[] data;
      public int    dpos;

      public BitStreamIn(int dmax)
      {
        dlen = dmax;
        data = new byte[dlen];

        // Put ORs bits in, so every byte must start at zero.
        for (int i = 0; i < dlen; i++)
          data[i] = 0;

        dpos = 0;
      }

      public void Put(int bits, int r)
      {
        int pos = dpos >> 3;
        int end = (dpos + bits - 1) >> 3;

        if (end < dlen)
        {
          // Keeps the low bits of r, shifts them to the offset inside byte pos, and ORs them over
          // bytes pos to end, low byte first. For example, dpos 9 and bits 9 give pos 1, end 2 and
          // a shift of 1.
          r = (r & (0x00FFFFFF >> (24 - bits))) << (dpos & 7);

          for (int i = pos; i <= end; i++)
          {
            data[i] |= (byte)(r & 0x000000FF);
            r >>= 8;
          }

          dpos += bits;
        }
        else
          throw new Exception("Library.CompLZW.BitStreamIn - Bit stream overflow");
      }

      public byte[] Copy()
      {
        byte[] cp = null;

        if (dpos > 0)
        {
          // Rounds the bit count up to whole bytes, so 18 bits give 3.
          int sz = ((dpos - 1) >> 3) + 1;
          cp = new byte[sz];
          Array.Copy(data, 0, cp, 0, sz);
        }
        else
          cp = new byte[0];

        return cp;
      }
    }

    protected class CompWord
    {
      public int    dlen;
      public byte[] data;

      public CompWord(byte d)
      {
        dlen    = 1;
        data    = new byte[dlen];
        data[0] = d;
      }

      /// <summary>
      /// Copies word and appends d after it.
      /// </summary>
      public CompWord(byte d, CompWord word)
      {
        int len = word.dlen;
        dlen = 1 + len;
        data = new byte[dlen];
        Array.Copy(word.data, 0, data, 0, len);
        data[len] = d;
      }

      public bool IsMatch(CompWord word)
      {
        bool ok = true;

        if (dlen != word.dlen)
          ok = false;
        else
        {
          // Index 0 is skipped because ItemFind only compares words on a chain keyed by their
          // first byte, so that byte already agrees.
          for (int i = 1; i < dlen; i++)
          {
            if (data[i] != word.data[i])
            {
              ok = false;
              break;
            }
          }
        }

        return ok;
      }
    }

    /// <summary>
    /// tlink[b] for a byte b holds the newest code whose word starts with b, and each later
    /// tlink[c] holds the next older code with that first byte. Every such chain ends in -1.
    /// </summary>
    protected class CompTableIn
    {
      public ArrayList tword;
      public ArrayList tlink;
      public int       bsize;

      public CompTableIn()
      {
        tword = new ArrayList();
        tlink = new ArrayList();
        Reset();
      }

      public void ItemAdd(CompWord word)
      {
        int code = tword.Count;
        tword.Add(word);
        int hash = word.data[0];
        // Pushes the new code onto the head of its first-byte chain.
        tlink.Add(tlink[hash]);
        tlink[hash] = code;

        // Adding code 512 raises 9 bits to 10, so the next code written, possibly 512 itself,
        // fits.
        if (code == (1 << bsize))
          bsize++;
      }

      public int ItemFind(CompWord word)
      {
        int code = word.data[0];

        // Single bytes are their own code. Longer words walk their first-byte chain and give -1
        // when absent.
        if (word.dlen > 1)
        {
          do
          {
            code = (int)tlink[code];
          }
          while ((code != -1) && (!((CompWord)tword[code]).IsMatch(word)));
        }

        return code;
      }

      public void Reset()
      {
        tword.Clear();
        tlink.Clear();

        for (int i = 0; i < 256; i++)
        {
          tword.Add(new CompWord((byte)i));
          tlink.Add(-1);
        }

        tword.Add(null);
        tlink.Add(null);
        tword.Add(null);
        tlink.Add(null);
        bsize = 9;
      }
    }

    public static byte[] CompIn(byte[] data)
    {
      byte[] cdata = null;

      int dlen = data.Length;

      if (dlen > 0)
      {
        try
        {
          // Capacity is one byte under the input, so output that is not smaller overflows Put and
          // ends in the catch. A one-byte input fails on the first Put.
          BitStreamIn bits = new BitStreamIn(dlen - 1);
          CompTableIn tabl = new CompTableIn();
          bits.Put(tabl.bsize, 256);
          CompWord word = null;
          int code = -1;

          for (int i = 0; i < dlen; i++)
          {
            byte b = data[i];

            if (word == null)
              word = new CompWord(b);
            else
              word = new CompWord(b, word);

            int tcode = tabl.ItemFind(word);

            if (tcode != -1)
              code = tcode;
            else
            {
              // Emits the longest match, stores it plus b as a new entry, and restarts the match
              // from b alone.
              bits.Put(tabl.bsize, code);
              tabl.ItemAdd(word);

              // The table is full after code 4095. A clear code at the 12-bit width makes the
              // reader reset at the same point.
              if (tabl.tword.Count == 4096)
              {
                bits.Put(tabl.bsize, 256);
                tabl.Reset();
              }

              word = new CompWord(b);
              code = (int)b;
            }
          }

          if (code != -1)
            bits.Put(tabl.bsize, code);

          bits.Put(tabl.bsize, 257);
          cdata = bits.Copy();
        }
        catch
        {
          // Any failure, overflow included, gives back an unchanged copy of the input.
          cdata = new byte[dlen];
          Array.Copy(data, 0, cdata, 0, dlen);
        }
      }
      else
        cdata = new byte[0];

      return cdata;
    }

    #endregion

    #region CompOut

    protected class BitStreamOut
    {
      /// <summary>
      /// Mirrors Put by gathering bytes end down to pos, dropping the dpos&amp;7 low bits and
      /// masking to bits. dpos only moves on success.
      /// </summary>
      public static int Get(int bits, byte[] data, int dlen, ref int dpos)
      {
        int r = 0;

        int pos = dpos >> 3;
        int end = (dpos + bits - 1) >> 3;

        if (end < dlen)
        {
          for (int i = end; i >= pos; i--)
            r = (r << 8) | data[i];

          r = (r >> (dpos & 7)) & (0x00FFFFFF >> (24 - bits));
          dpos += bits;
        }
        else
          throw new Exception("Library.CompLZW.BitStreamOut - Bit stream overflow");

        return r;
      }
    }

    protected class CompBuffer
    {
      public int    dlen;
      public byte[] data;
      public int    dpos;

      public CompBuffer()
      {
        dlen = 1;
        data = new byte[dlen];
        dpos = 0;
      }

      public void Append(CompWord word)
      {
        // Doubles capacity from 1 until the word fits after the dpos bytes in use.
        while ((dpos + word.dlen) > dlen)
        {
          dlen <<= 1;
          byte[] newdat = new byte[dlen];
          Array.Copy(data, 0, newdat, 0, dpos);
          data = newdat;
        }

        Array.Copy(word.data, 0, data, dpos, word.dlen);
        dpos += word.dlen;
      }

      public byte[] Copy()
      {
        byte[] cp = null;

        if (dpos > 0)
        {
          cp = new byte[dpos];
          Array.Copy(data, 0, cp, 0, dpos);
        }
        else
          cp = new byte[0];

        return cp;
      }
    }

    protected class CompTableOut
    {
      public ArrayList tword;
      public int       bsize;

      public CompTableOut()
      {
        tword = new ArrayList();
        Reset();
      }

      public void ItemAdd(CompWord word)
      {
        tword.Add(word);
        // The reader learns each entry one code after the writer makes it. So it widens when its
        // count reaches 512, which is when the writer has just added code 512.
        int code = tword.Count;

        if (code == (1 << bsize))
          bsize++;
      }

      public CompWord ItemGet(int code)
      {
        CompWord word = null;

        // A code at or past Count gives null, which CompOut reads as the entry not yet made.
        if (code < tword.Count)
          word = (CompWord)tword[code];

        return word;
      }

      public void Reset()
      {
        tword.Clear();

        for (int i = 0; i < 256; i++)
          tword.Add(new CompWord((byte)i));

        tword.Add(null);
        tword.Add(null);
        bsize = 9;
      }
    }

    public static byte[] CompOut(byte[] data)
    {
      byte[] udata = null;

      int dlen = data.Length;

      if (dlen > 0)
      {
        CompTableOut    tabl = new CompTableOut();
        CompBuffer      buff = new CompBuffer();
        CompWord        word = null;
        byte            pchr = 0;
        int             boff = 0;
        bool            keep = true;

        do
        {
          // A missing end code makes Get throw on overflow rather than read past the data.
          // Right after a widening, the end code may still be at the old width, since the writer
          // adds nothing after its last data code.
          int peek = boff;
          // peek is a separate cursor, so boff only moves when the normal width is read.
          int code;
          if (tabl.tword.Count == (1 << (tabl.bsize - 1)) && BitStreamOut.Get(tabl.bsize - 1, data, dlen, ref peek) == 257)
            code = 257;
          else
            code = BitStreamOut.Get(tabl.bsize, data, dlen, ref boff);

          if (code == 257)
            keep = false;
          else if (code == 256)
          {
            // With word null, the first code after a clear adds no entry, just as the writer
            // starts fresh.
            tabl.Reset();
            word = null;
            pchr = 0;
          }
          else
          {
            CompWord next = tabl.ItemGet(code);

            // This is the code the writer made from the previous word plus that word's first byte,
            // which pchr still holds. For example, word "ab" gives "aba".
            if (next == null)
              next = new CompWord(pchr, word);

            buff.Append(next);
            pchr = (byte)next.data[0];

            // Adds the previous word plus the first byte of this one, the entry the writer made
            // when it emitted the previous code.
            if (word != null)
              tabl.ItemAdd(new CompWord(pchr, word));

            word = next;
          }
        }
        while (keep);

        udata = buff.Copy();
      }
      else
        udata = new byte[0];

      return udata;
    }

    #endregion
  }
}
