// Stand-in for the host IDE's library Zenranix.Common: only the members that mxutil calls.
using System;

namespace Zenranix.Common
{
	[AttributeUsage(AttributeTargets.Parameter)]
	public class NotNullAttribute : Attribute
	{
	}
}
