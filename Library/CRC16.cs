/*
 * Computes a 16-bit checksum one byte at a time from a 256-entry lookup table, keeping the running
 * value in the public CRC field. Start loads 0xffff and Stop inverts the low 16 bits. DoData and
 * DoText only update the running value, so several buffers can be fed between one Start and Stop,
 * while DoFile runs the whole sequence itself.
 */
namespace Library {
using System.IO;
using System.Text;

public class CRC16	{

private static int[]	Table	=	{
					0, 8464, 16928, 25392, 33856, 42320, 50784, 59248,
					2177, 10641, 19105, 27569, 36033, 44497, 52961, 61425,
					12562, 4098, 29490, 21026, 46418, 37954, 63346, 54882,
					14739, 6275, 31667, 23203, 48595, 40131, 65523, 57059,
					25124, 17204, 8196, 276, 58980, 51060, 42052, 34132,
					27301, 19381, 10373, 2453, 61157, 53237, 44229, 36309,
					21302, 29222, 4374, 12294, 55158, 63078, 38230, 46150,
					23479, 31399, 6551, 14471, 57335, 65255, 40407, 48327,
					50248, 58712, 34408, 42872, 16392, 24856, 552, 9016,
					52425, 60889, 36585, 45049, 18569, 27033, 2729, 11193,
					62810, 54346, 46970, 38506, 28954, 20490, 13114, 4650,
					64987, 56523, 49147, 40683, 31131, 22667, 15291, 6827,
					42604, 34684, 58444, 50524, 8748, 828, 24588, 16668,
					44781, 36861, 60621, 52701, 10925, 3005, 26765, 18845,
					38782, 46702, 54622, 62542, 4926, 12846, 20766, 28686,
					40959, 48879, 56799, 64719, 7103, 15023, 22943, 30863,
					34961, 43393, 51889, 60321, 3281, 11713, 20209, 28641,
					32784, 41216, 49712, 58144, 1104, 9536, 18032, 26464,
					47491, 39059, 64419, 55987, 15811, 7379, 32739, 24307,
					45314, 36882, 62242, 53810, 13634, 5202, 30562, 22130,
					60085, 52133, 43157, 35205, 28405, 20453, 11477, 3525,
					57908, 49956, 40980, 33028, 26228, 18276, 9300, 1348,
					56231, 64183, 39303, 47255, 24551, 32503, 7623, 15575,
					54054, 62006, 37126, 45078, 22374, 30326, 5446, 13398,
					19673, 28105, 3833, 12265, 51353, 59785, 35513, 43945,
					17496, 25928, 1656, 10088, 49176, 57608, 33336, 41768,
					32203, 23771, 16363, 7931, 63883, 55451, 48043, 39611,
					30026, 21594, 14186, 5754, 61706, 53274, 45866, 37434,
					12029, 4077, 27869, 19917, 43709, 35757, 59549, 51597,
					9852, 1900, 25692, 17740, 41532, 33580, 57372, 49420,
					8175, 16127, 24015, 31967, 39855, 47807, 55695, 63647,
					5998, 13950, 21838, 29790, 37678, 45630, 53518, 61470
					};

/// <summary>
/// Running checksum; after Start it stays within 16 bits, because each step XORs a table entry
/// below 65536 with the value shifted right by 8.
/// </summary>
public			int		CRC;




public CRC16()	{

CRC = 0;
}




public void Start()	{

CRC = 0xffff;
}




public void Stop()	{

CRC = CRC ^ 0xffff;
}




public void DoData(byte[] data)	{

DoData(data, data.Length);
}




public void DoData(byte[] data, int dlen)	{

int		i;

// The byte is XORed into the low 8 bits to pick a table entry, which is XORed with the value
// shifted down one byte; e.g. from 0xffff, byte 0x00 picks Table[255] = 61470 (0xF01E), giving
// 0xF01E ^ 0x00FF = 0xF0E1. A dlen above data.Length throws IndexOutOfRangeException.
for (i = 0; i < dlen; i++)
	CRC = Table[((int) data[i] ^ CRC) & 0xff] ^ (CRC >> 8);
}




public void DoText(string text)	{

byte[]		buff;
System.Text.UTF8Encoding cv = new System.Text.UTF8Encoding();

// UTF-8 encoding, so a non-ASCII character feeds two or more bytes.
buff = cv.GetBytes(text);
DoData(buff, buff.Length);
}




public void DoFile(string fname)	{

FileStream	f;
byte[]		d;
int			l;

Start();
// With no such file nothing is fed, so CRC ends as 0xffff ^ 0xffff = 0.
if (System.IO.File.Exists(fname))	{
	f = new FileStream(fname, FileMode.Open, FileAccess.Read);
	try	{
		l = (int) f.Length;
		d = new byte[l];
		f.Read(d, 0, l);
		}
	finally	{
		f.Close();
		}
	DoData(d, l);
	}
Stop();
}




}
}
