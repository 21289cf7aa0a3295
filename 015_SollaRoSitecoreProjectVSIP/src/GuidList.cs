/*
 * Holds fixed GUID identifiers as string constants, and for some of them a System.Guid parsed from
 * that string. The strings serve where a compile-time constant is required, such as attribute
 * arguments, and the Guid fields serve runtime comparisons. Each Guid is built from its paired
 * string, so editing the string changes both forms.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP {
    static class GuidList {
        public const string guidSitecoreProjectPkgString = "13e38988-d2fc-45c9-9706-6407149984a5";
        public const string guidSitecoreProjectCmdSetString = "9b4aaab3-adc6-4998-8bb2-2ce26331fad2";
        /// <summary>
        /// Letter case varies between these constants; Guid parsing ignores case, so it does not
        /// change the parsed value.
        /// </summary>
        public const string guidSitecoreProjectCmdSet2String = "48DA0396-9984-4079-9ADB-543D760ACCBB";
        public const string guidSitecoreProjectCmdSet3String = "CFF0B51F-B70E-4F0F-BDE6-7D803845F2E3";
        public const string guidSitecoreProjectCmdSet4String = "5C1A0AD6-AD76-4D7D-B76B-BC073213862D";
        public const string guidSitecoreProjectSitecoreRolesString = "7A3B2B39-FE37-4B94-9E7F-A25AE3107A03";

        public const string guidSitecoreProjectFactoryString = "CAA73BB0-EF22-4d79-A57E-DF67B3BA9C80";
        public const string guidToolWindowPersistanceString = "9fecd4d0-96e7-4db1-aa1d-0ab78d72f094";

        public const string guidSitecoreItemNodeString = "6877B9B0-CDF7-4ff2-BC09-9608387B37F2";

        public const string guidOptionsPageString = "DCB94B6D-CB6E-48a8-A444-C3E0E1E3FA40";
        /// <summary>
        /// These strings, like the package, tool window and options page strings, have no parsed
        /// Guid field here.
        /// </summary>
        public const string guidFieldIgnoreDuringSync = "4C2D5E44-76BC-4786-B518-CFBF10F1B126";
        public const string guidLanguageIgnoreDuringSync = "096AC45E-97EC-4883-B6F1-AB81446643A9";

        /// <summary>
        /// Parsed during type initialization; a malformed string makes the first use of GuidList
        /// throw TypeInitializationException.
        /// </summary>
        public static readonly Guid guidSitecoreProjectCmdSet = new Guid(guidSitecoreProjectCmdSetString);
        public static readonly Guid guidSitecoreProjectCmdSet2 = new Guid(guidSitecoreProjectCmdSet2String);
        public static readonly Guid guidSitecoreProjectCmdSet3 = new Guid(guidSitecoreProjectCmdSet3String);
        public static readonly Guid guidSitecoreProjectCmdSet4 = new Guid(guidSitecoreProjectCmdSet4String);
        public static readonly Guid guidSitecoreProjectSitecoreRoles = new Guid(guidSitecoreProjectSitecoreRolesString);
        public static readonly Guid guidSitecoreProjectFactory = new Guid(guidSitecoreProjectFactoryString);

        public static readonly Guid guidSitecoreItemNode = new Guid(guidSitecoreItemNodeString);

        /// <summary>
        /// This string alone carries braces, which the Guid constructor accepts without changing
        /// the value.
        /// </summary>
        public const string guidSitecoreProjectToolbarCmdSetString = "{C026A420-CE16-46AF-8D33-0FA4129C1964}";
        public static readonly System.Guid guidSitecoreProjectToolbarCmdSet = new Guid(guidSitecoreProjectToolbarCmdSetString);
    }
}
