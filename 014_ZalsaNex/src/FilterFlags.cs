/*
 * Bit flags stored in a 16-bit integer, where Online sets the lowest bit.
 */
using System;

namespace ZalsaNex
{
	[Flags]
	public enum FilterFlags : System.Int16
	{
		None = 0,
		Online = 0x0001
	}
}
