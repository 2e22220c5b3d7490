/*
 * LZW compression with variable-width codes packed least-significant bit first. Codes 0-255 are
 * single bytes, 256 clears the table and 257 ends the stream. CompIn grows CompTableIn and writes
 * codes through BitStreamIn, and CompOut reads them back with BitStreamOut, rebuilding the same
 * dictionary in CompTableOut and gathering output in CompBuffer. Both sides start at 9 bits and
 * widen as their tables fill, so they must grow identically to stay aligned.
 */
namespace Library {
using System;

public class CompLZW	{

/* public methods */

public static byte[] CompIn(byte[] data)	{

byte[]				out_data;
int					data_len, data_spot, marker, cw;
BitStreamIn			bs;
CompTableIn			ct;
CompWord			gw;

out_data = null;
data_len = data.Length;
if (data_len > 0)	{
	try	{
		// Output is capped below the input size; overflowing throws and the catch returns an
		// unchanged copy, so a one-byte input is always returned as is.
		bs = new BitStreamIn(data_len - 1);
		ct = new CompTableIn();
		// Every stream opens with a clear code at 9 bits.
		bs.Put(ct.bsize, 256);
		gw = null;
		marker = -1;
		for (data_spot = 0; data_spot < data_len; data_spot++)	{
			if (gw == null)
				gw = new CompWord(data[data_spot]);
			else
				gw = new CompWord(data[data_spot], gw);
			// Single bytes always match their own code; longer words are found or yield -1.
			cw = ct.ItemFind(gw);
			if (cw != -1)
				marker = cw;
			else	{
				// Emits the code for the longest known prefix, then adds that prefix plus the new
				// byte as the next entry.
				bs.Put(ct.bsize, marker);
				ct.ItemAdd(gw);
				// Resetting at 4096 entries caps the encoder at 12-bit codes: widths grow on
				// adding entries 512, 1024 and 2048.
				if (ct.tword.Count == 4096)	{
					bs.Put(ct.bsize, 256);
					ct.Reset();
					}
				gw = new CompWord(data[data_spot]);
				marker = data[data_spot];
				}
			}
		if (marker != -1)
			bs.Put(ct.bsize, marker);
		// The end code goes out at the current width with no entry added after the last data code.
		bs.Put(ct.bsize, 257);
		out_data = bs.Copy();
		}
	catch	{
		out_data = new byte[data_len];
		Array.Copy(data, 0, out_data, 0, data_len);
		}
	}
else	{
	out_data = new byte[0];
	}

return out_data;
}




public static byte[] CompOut(byte[] data)	{

byte[]				out_data;
int					data_len, cont;
int					pos, code, last, peek;
CompBuffer			cb;
CompTableOut		ct;
CompWord			gw, cw;

out_data = null;
data_len = data.Length;
if (data_len > 0)	{
	ct = new CompTableOut();
	cb = new CompBuffer();
	gw = null; last = 0;
	pos = 0;
	cont = 1;
	do	{
		// Reader widens codes in step with the writer because CompTableOut grows bsize at the same
		// table size.
		// Right after a widening, the end code may still be at the old width, since the writer adds
		// nothing after its last data code.
		peek = pos;
		if (ct.tword.Count == (1 << (ct.bsize - 1)) && BitStreamOut.Get(ct.bsize - 1, data, data_len, ref peek) == 257)
			code = 257;
		else
			code = BitStreamOut.Get(ct.bsize, data, data_len, ref pos);
		if (code == 257)
			cont = 0;
		else if (code == 256)	{
			ct.Reset();
			gw = null;	last = 0;
			}
		else	{
			cw = ct.ItemGet(code);
			// A code not yet in the table can only be the entry being built, which is the previous
			// word plus its own first byte.
			if (cw == null)
				cw = new CompWord((byte) last, gw);
			cb.Append(cw);
			last = cw.data[0];
			if (gw != null)
				ct.ItemAdd(new CompWord((byte) last, gw));
			gw = cw;
			}
		} while (cont != 0);
	out_data = cb.Copy();
	}
else	{
	out_data = new byte[0];
	}

return out_data;
}




/* compression support */

protected class BitStreamIn	{

public		int			dlen;
public		byte[]		data;
public		int			dpos;

public BitStreamIn(int dmax)	{

int		mark;

dlen = dmax;
data = new byte[dlen];
for (mark = 0; mark < dlen; mark ++)
	data[mark] = 0;
dpos = 0;
}




/// <summary>
/// Masks r to its low bits, shifts it by the bit offset in the current byte and ORs it into each
/// byte it spans; e.g. dpos 5 with 9 bits fills the top 3 bits of byte 0 and the low 6 bits of byte
/// 1.
/// </summary>
public void Put(int bits, int r)	{

int		mark0, mark1;
int		mark;

mark0 = dpos >> 3;
mark1 = ((dpos + bits) - 1) >> 3;
if (mark1 < dlen)	{
	r = (r & (0xffffff >> (byte) (24 - bits))) << (byte) (dpos & 7);
	for (mark = mark0; mark <= mark1; mark ++)	{
		data[mark] |= (byte) (r & 0xff);
		r = r >> 8;
		}
	dpos = dpos + bits;
	}
else	{
	throw (new System.Exception("Library.CompLZW.BitStreamIn - Bit stream overflow"));
	}
}




public byte[] Copy()	{

byte[]				out_buff;
int					out_size;

if (dpos > 0)	{
	// Rounds bits up to whole bytes: dpos 13 gives 2.
	out_size = ((dpos - 1) >> 3) + 1;
	out_buff = new byte[out_size];
	Array.Copy(data, 0, out_buff, 0, out_size);
	}
else	{
	out_buff = new byte[0];
	}

return out_buff;
}




}




protected class BitStreamOut	{

/* statics */

public static int Get(int bits, byte[] data, int dlen, ref int dpos)	{

int		i;
int		m0, m1, r;

r = 0;
// Gathers the spanned bytes highest first, then shifts off the bit offset and masks; reading past
// dlen throws, and CompOut does not catch it.
m0 = dpos >> 3;
m1 = ((dpos + bits) - 1) >> 3;
if (m1 < dlen)	{
	for (i = m1; i >= m0; i--)
		r = (r << 8) | ((int) data[i] & 0xff);
	r = (r >> (byte) (dpos & 7)) & (0xffffff >> (byte) (24 - bits));
	dpos = dpos + bits;
	}
else	{
	throw (new System.Exception("Library.CompLZW.BitStreamOut - Bit stream overflow"));
	}

return r;
}




}




protected class CompWord	{

/* data */

public		int			dlen;
public		byte[]		data;

public CompWord(byte d)	{

dlen = 1;
data = new Byte[dlen];
data[0] = d;
}




public CompWord(byte d, CompWord word)	{

int				this_dlen;

this_dlen = word.dlen;
dlen = 1 + this_dlen;
data = new Byte[dlen];
Array.Copy(word.data, 0, data, 0, this_dlen);
data[this_dlen] = d;
}




/* is a match (true/false) */

public bool IsMatch(CompWord word)	{

int			i;
bool		flag;

flag = true;
if (dlen != word.dlen)
	flag = false;
else	{
	// Index 0 is skipped because ItemFind only compares words from the chain for the same first
	// byte.
	for (i = 1; i < dlen; i ++)	{
		if (data[i] != word.data[i])	{
			flag = false;
			break;
			}
		}
	}

return flag;
}




}




protected class CompBuffer	{

/* data */

public		int			dlen;
public		byte[]		data;
public		int			dpos;

public CompBuffer()	{

dlen = 1;
data = new Byte[dlen];
dpos = 0;
}




public void Append(CompWord word)	{

byte[]			old;

// Doubles capacity until the word fits.
while ((dpos + word.dlen) > dlen)	{
	dlen = dlen << 1;
	old = data;
	data = new Byte[dlen];
	Array.Copy(old, 0, data, 0, dpos);
	}
Array.Copy(word.data, 0, data, dpos, word.dlen);
dpos = dpos + word.dlen;
}




public byte[] Copy()	{

byte[]			out_data;

if (dpos > 0)	{
	out_data = new byte[dpos];
	Array.Copy(data, 0, out_data, 0, dpos);
	}
else	{
	out_data = new byte[0];
	}

return out_data;
}




}




protected class CompTableIn	{

public		System.Collections.ArrayList	tword;
public		System.Collections.ArrayList	tlink;
public		int								bsize;

public CompTableIn()	{

tword = new System.Collections.ArrayList();
tlink = new System.Collections.ArrayList();
Reset();
}




public void ItemAdd(CompWord word)	{

int			i, c;

i = tword.Count;
tword.Add(word);
c = word.data[0];
// The new entry links to the old chain head for its first byte and becomes the new head, so each
// chain lists all entries sharing that first byte.
tlink.Add(tlink[c]);
tlink[c] = i;
// i is the index just added, so adding entry 512 widens codes to 10 bits.
if (i == (1 << bsize))
	bsize++;
}




public int ItemFind(CompWord word)	{

int			i;

i = word.data[0];
if (word.dlen > 1)	{
	do	{
		// Walks the chain; -1 ends it when no entry matches.
		i = (int) tlink[i];
		}
	while (i != -1 && ((CompWord) tword[i]).IsMatch(word) == false);
	}

return i;
}




public void Reset()	{

int		i;

tword.Clear();
tlink.Clear();
for (i = 0; i < 256; i++)	{
	tword.Add(new CompWord((byte) i));
	tlink.Add(-1);
	}
tword.Add(null); tlink.Add(null);	// clear marker
tword.Add(null); tlink.Add(null);	// end marker
bsize = 9;
}




}




protected class CompTableOut	{

public		System.Collections.ArrayList	tword;
public		int								bsize;

public CompTableOut()	{

tword = new System.Collections.ArrayList();
Reset();
}




public void ItemAdd(CompWord word)	{

int				flag;

tword.Add(word);
flag = tword.Count;
// Widens once the count reaches a power of two, one entry earlier than CompTableIn because this
// table lags by one.
if (flag == (1 << bsize))
	bsize++;
}




public CompWord ItemGet(int code)	{

CompWord		word;

word = null;
if (code < tword.Count)
	word = (CompWord) tword[code];

return word;
}




public void Reset()	{

int				i;

tword.Clear();
for (i = 0; i < 256; i++)
	tword.Add(new CompWord((byte) i));
tword.Add(null);	// clear marker
tword.Add(null);	// end marker
bsize = 9;
}




}




}
}
