/*
 * Reads, writes and checks a fixed-size file header: the signature bytes, then a major and a minor
 * version byte. Setting Signature fixes the header length at the signature's measured size plus 2,
 * and Read always uses that length.
 */
namespace Library {
using System;
using System.IO;

public class FileHead	{

private string		text;
private int			tlen, dlen;

public byte			VerMajor, VerMinor;




public FileHead(string Signature, byte VerMajor, byte VerMinor)	{

this.Signature = Signature;
this.VerMajor = VerMajor;
this.VerMinor = VerMinor;
}




public string Signature	{
set	{
	text = value;
	tlen = ByteStream.Measure(text);
	/* header data length */
	dlen = (tlen + (1 + 1));
	}
get	{
	return text;
	}
}




public int Length	{
get	{
	return dlen;
	}
}




public void Read(FileStream f)	{

int				fpos;
byte[]			data = new byte[dlen];

if (f.Read(data, 0, dlen) == dlen)
	{
	fpos = 0;
	// The read signature is assumed to be as long as the current one.
	text = ByteStream.GetString(data, ref fpos, tlen);
	VerMajor = ByteStream.GetByte(data, ref fpos);
	VerMinor = ByteStream.GetByte(data, ref fpos);
	}
else	{
	throw (new System.Exception("Library.FileHead - Cannot read file header"));
	}
}




public void Write(FileStream f)	{

int				fpos;
byte[]			data = new byte[dlen];

fpos = 0;
ByteStream.PutString(data, ref fpos, tlen, text);
ByteStream.PutByte(data, ref fpos, VerMajor);
ByteStream.PutByte(data, ref fpos, VerMinor);

f.Write(data, 0, dlen);
}




public void Test(FileStream f)	{

FileHead		test;

// The copy gives Read the same length; the stream ends up past the header.
test = new FileHead(Signature, VerMajor, VerMinor);
test.Read(f);
int iz = String.Compare(test.Signature, Signature);
if (iz == 0)	{
	/* signatures match, check versions */
	if (test.VerMajor > VerMajor || (test.VerMajor == VerMajor && test.VerMinor > VerMinor))	{
		throw (new System.Exception("Library.FileHead - Invalid file version"));
		}
	}
else	{
	throw (new System.Exception("Library.FileHead - Invalid file signature"));
	}
}




}
}
