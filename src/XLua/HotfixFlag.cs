/*
 * Defines combinable hotfix options as bit flags; Stateless is zero, no flags set.
 */
using System;

namespace XLua
{
	[Flags]
	public enum HotfixFlag
	{
		Stateless = 0,
		Stateful = 1,
		ValueTypeBoxing = 2,
		IgnoreProperty = 4,
		IgnoreNotPublic = 8,
		Inline = 16,
		IntKey = 32
	}
}
