using System;
using System.Runtime.InteropServices;

namespace Library
{
	/// <summary>
	/// Copies between unmanaged memory (such as a locked bitmap's Scan0) and managed arrays. Get
	/// returns a new array of count items read from the pointer; Put writes a whole array there.
	/// </summary>
	public class Pointer
	{
		public static Array GetInt32 (IntPtr p , int count)
		{
			int[] a = new int [count];
			Marshal.Copy (p , a , 0 , count);
			return a;
		}

		public static void PutInt32 (IntPtr p , Array a)
		{
			int[] d = (int[])a;
			Marshal.Copy (d , 0 , p , d.Length);
		}

		public static Array GetByte (IntPtr p , int count)
		{
			byte[] a = new byte [count];
			Marshal.Copy (p , a , 0 , count);
			return a;
		}

		public static void PutByte (IntPtr p , Array a)
		{
			byte[] d = (byte[])a;
			Marshal.Copy (d , 0 , p , d.Length);
		}
	}
}
