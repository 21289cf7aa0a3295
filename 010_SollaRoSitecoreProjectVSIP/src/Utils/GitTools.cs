/*
 * Locates a project's Git working tree and manages the .item rule in its .gitattributes. Every
 * method starts from GetGitRoot, and an empty root means the project is not under Git.
 */
using System.IO;
using System.Linq;
using System;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
	static class GitTools
	{
		public static bool IsGitProject(string projectFilePath)
		{
			return !string.IsNullOrEmpty(GetGitRoot(projectFilePath));
		}

		private static string GetGitRoot(string projectFilePath)
		{
			var ProjectFileFolder = Path.GetDirectoryName(projectFilePath);

			string folder = ProjectFileFolder;
			// Climbs parent folders until one holds a .git directory, or a .git file as in a
			// worktree or submodule: for C:\src\app\web.csproj it
			// checks C:\src\app, then C:\src, then C:\, and GetDirectoryName of the drive root
			// returns null, ending the loop.
			while (!string.IsNullOrEmpty(folder))
			{
				if (Directory.Exists(Path.Combine(folder, ".git")) || File.Exists(Path.Combine(folder, ".git")))
				{
					return folder;
				}
				folder = Path.GetDirectoryName(folder);
			}

			return "";
		}

		internal static bool IsGitAttributesCorrect(string projectFilePath)
		{
			string GitRoot = GetGitRoot(projectFilePath);
			if (File.Exists(Path.Combine(GitRoot, ".gitattributes")))
			{
				string[] lines = File.ReadAllLines(Path.Combine(GitRoot, ".gitattributes"));
				// Matches any line starting with "*.item -text", ignoring case, so "*.item -text
				// eol=lf" also counts, but an indented line does not.
				return lines.Where(x => x.ToLower().StartsWith("*.item -text")).Any();
			}
			return false;
		}

		internal static void UpdateGitAttributes(string projectFilePath)
		{
			string GitRoot = GetGitRoot(projectFilePath);
			// Appends without checking for an existing rule, so callers check
			// IsGitAttributesCorrect first to avoid duplicates; the file is created if it is
			// absent.
			File.AppendAllLines(Path.Combine(GitRoot, ".gitattributes"), new string[] { "", "", "",
				"# Do not adjust line endings on Sitecore .item files",
				"*.item -text" });
		}

		internal static bool ShowMergeToolConfigurationDialog(string projectFilePath)
		{
			if (GitTools.IsGitProject(projectFilePath))
			{
				if (SitecoreProjectPackage.TDSSolutionOptions.DontShowItemMergeConfig || UserSettings.Default.DisableGitWarnings)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		internal static string GetGitFolder(string projectFilePath)
		{
			var gitFolder = Path.Combine(GetGitRoot(projectFilePath), ".git");
			// In a worktree or submodule .git is a file, "gitdir: <folder>"; a worktree's folder
			// names the repository's shared folder in its commondir file.
			if (File.Exists(gitFolder))
			{
				gitFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(gitFolder), File.ReadAllText(gitFolder).Trim().Substring("gitdir:".Length).Trim()));
				if (File.Exists(Path.Combine(gitFolder, "commondir")))
					gitFolder = Path.GetFullPath(Path.Combine(gitFolder, File.ReadAllText(Path.Combine(gitFolder, "commondir")).Trim()));
			}
			return gitFolder;
		}
	}
}
