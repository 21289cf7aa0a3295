/*
 * Deletes files that an earlier build produced but the current build no longer lists. Both inputs
 * are paths to text files holding one file path per line. If either list file is missing, nothing
 * is deleted and the task still succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.Build.Framework;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using Microsoft.Build.Utilities;
using Microsoft.Build.Exceptions;

namespace SollaRo.SitecoreProject.Tasks
{
	public class RemoveObsoleteFiles : Task
	{
		public RemoveObsoleteFiles()
			: base()
		{
		}



		#region Public properties
		[Required]
		public string PreviousBuildFiles { get; set; } // list of previous built files

		[Required]
		public string CurrentBuildFiles { get; set; } // list of current built files
		#endregion

		#region Task methods
		public override bool Execute()
		{
			try
			{
				if (File.Exists(this.PreviousBuildFiles) &&
					File.Exists(this.CurrentBuildFiles))
				{
					// Lines must match exactly, including case and relative form, to count as the
					// same file.
					var newBuild = new HashSet<string>(File.ReadAllLines(this.CurrentBuildFiles));
					foreach (var fname in File.ReadAllLines(this.PreviousBuildFiles))
					{
						if (!newBuild.Contains(fname))
						{
							// this file isn't needed anymore
							if (File.Exists(fname))
							{
								// delete it
								Log.LogMessage(MessageImportance.Normal, "Deleting obsolete file: {0}", fname);
								// An exception here ends the loop. Files already deleted stay
								// deleted, and the catch below logs the message.
								File.Delete(fname);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				this.Log.LogError(ex.Message);
				// Returning false reports the task as failed to MSBuild.
				return false;
			}

			return true;
		}
		#endregion
	}
}
