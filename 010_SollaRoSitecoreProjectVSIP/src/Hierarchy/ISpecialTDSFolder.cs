/*
 * Folder node contract with a VirtualUrl and an integer-keyed SetProperty returning an Int32.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.Hierarchy {
	internal interface ISpecialTDSFolder {
		String VirtualUrl { get; set; }
		Int32 SetProperty(Int32 propid, Object value);
	}
}
