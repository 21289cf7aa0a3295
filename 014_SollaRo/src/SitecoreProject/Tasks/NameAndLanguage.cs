/*
 * Pairs a name with a language and gives the pair value equality, so two instances with equal
 * fields match as dictionary keys or set members.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks
{
	public class NameAndLanguage
	{
		public string Name;
		public string Language;
		public override bool Equals(object obj)
		{
			var other = obj as NameAndLanguage;
			if (other == null) return false;
			return (this.Name == other.Name && this.Language == other.Language);
		}

		public override int GetHashCode()
		{
			// Null fields hash as 0; because XOR is symmetric, swapped name and language values
			// hash alike, and Equals still tells them apart.
			return (this.Language == null ? 0 : this.Language.GetHashCode())
				^ (this.Name == null ? 0 : this.Name.GetHashCode());
		}
	}
}
