/*
 * Defines GenFlag, passed to LuaCallCSharp; its GCOptimize value is marked obsolete.
 */
using System;

namespace XLua
{
	public enum GenFlag
	{
		No,
		[Obsolete("use GCOptimizeAttribute instead", false)]
		GCOptimize
	}
}
