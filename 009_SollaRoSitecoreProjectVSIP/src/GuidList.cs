/*
 * Holds the GUIDs the package uses, once as string constants for places that need compile-time
 * values such as attribute arguments, and once as parsed Guid values for the command sets, project
 * factory and item node.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP
{
    static class GuidList
    {
        public const string guidSitecoreProjectPkgString = "13e38988-d2fc-45c9-9706-6407149984a5";
		public const string guidSitecoreProjectCmdSetString = "9b4aaab3-adc6-4998-8bb2-2ce26331fad2";
		public const string guidSitecoreProjectCmdSet2String = "48DA0396-9984-4079-9ADB-543D760ACCBB";
		public const string guidSitecoreProjectFactoryString = "CAA73BB0-EF22-4d79-A57E-DF67B3BA9C80";
        /// <summary>
        /// Same value as the Guid attribute on SyncWithSitecoreToolWindow.
        /// </summary>
        public const string guidToolWindowPersistanceString = "9fecd4d0-96e7-4db1-aa1d-0ab78d72f094";

		public const string guidSitecoreItemNodeString = "6877B9B0-CDF7-4ff2-BC09-9608387B37F2";

        public const string guidOptionsPageString = "DCB94B6D-CB6E-48a8-A444-C3E0E1E3FA40";

		/// <summary>
		/// Parsed during type initialization, so a malformed string above makes the first access to
		/// any of these Guid fields throw.
		/// </summary>
		public static readonly Guid guidSitecoreProjectCmdSet = new Guid(guidSitecoreProjectCmdSetString);
		public static readonly Guid guidSitecoreProjectCmdSet2 = new Guid(guidSitecoreProjectCmdSet2String);
        public static readonly Guid guidSitecoreProjectFactory = new Guid(guidSitecoreProjectFactoryString);

		public static readonly Guid guidSitecoreItemNode = new Guid(guidSitecoreItemNodeString);
    };
}
