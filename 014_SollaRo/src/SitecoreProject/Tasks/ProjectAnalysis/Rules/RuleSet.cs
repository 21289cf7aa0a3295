/*
 * Holds the ordered list of rules to run; the constructor creates an empty list, so Rules is
 * non-null until it is reassigned.
 */
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules {
	/// <summary>
	/// Represents a list of rules that should be run against a project
	/// </summary>
	public class RuleSet {
		public RuleSet() {
			this.Rules = new List<Rule>();
		}
		public List<Rule> Rules {
			get { return RuleList; }
			set { RuleList = value; }
		}
		internal List<Rule> RuleList;
	}
}
