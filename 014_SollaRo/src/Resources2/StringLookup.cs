// Stands in for the encoded string table of this assembly, which is not in the tree: every entry reads empty.
using System;

namespace Resources2
{
	internal static class StringLookup
	{
		internal static readonly Func<int, string> Lookup = index => string.Empty;
	}
}
