/*
 * Declares whether a browse control picks a file or a folder, and the property-page contract
 * exposing the project root folder, dirty marking and a removable ReplacementItem list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls {
	public enum FileSystemBrowserControlType {
		File,
		Folder
	}

	public interface ISitecoreReplacementPropertyPage {
		String GetProjectRootFolder();

		void SetIsDirty();

		List<ReplacementItem> ReplacementItems { get; }
		void RemoveReplacement(ReplacementItem replacementItem);
	}
}
