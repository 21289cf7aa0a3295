/*
 * Assembly-level marker, allowed once per assembly, that ValidatorDiscoverer requires before it
 * scans an assembly's exported types.
 */
using System;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public class ContainsValidatorsAttribute : Attribute
	{
		public ContainsValidatorsAttribute()
		{
		}
	}
}
