/*
 * Property-grid view of a Sitecore item node in the project tree. Most properties cast the wrapped
 * node to SitecoreItemNode and read or write that node's matching member, so the grid edits the
 * node directly. FileName and FullPath instead use the project item's Include metadata,
 * SetEditLabel and Url. String-valued settings such as excluded configurations, the code
 * generation template and the always-deployed field list open custom UITypeEditor dialogs through
 * their Editor attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Package;

namespace SollaRo.SitecoreProject.VSIP
{
    [CLSCompliant( false ), ComVisible( true ), Guid( "05590B58-97ED-4256-B5B9-616012E00559" )]
    public class SitecoreItemNodeProperties : NodeProperties
    {
        /// <summary>
        /// The node is passed to the base class and read through Node. Properties that cast it
        /// throw InvalidCastException if it is not a SitecoreItemNode.
        /// </summary>
        public SitecoreItemNodeProperties( HierarchyNode node )
            : base( node )
        {
        }

        #region properties
        /// <summary>
        /// Read-only. The node's stored SitecorePath is passed through Support.MakeSitecorePath
        /// before it is shown.
        /// </summary>
        [DisplayName( "SitecorePath" ), Description( "Path to the sitecore item on the sitecore server" ), Category( "Sitecore" )]
        public string SitecorePath
        {
            get
            {
                return Support.MakeSitecorePath( ( ( SitecoreItemNode )this.Node ).SitecorePath );
            }
        }

        /// <summary>
        /// Both the getter and the setter go straight to the node, so this object keeps no copy of
        /// the value.
        /// </summary>
        [DisplayName( "Child Item Synchronization" ), Description( "All items under this node are always included in sitecore synchronization" ), Category( "Deploy" )]
        public ChildItemSynchronizationOptions ChildItemSynchronization
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).ChildItemSynchronization;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).ChildItemSynchronization = value;
            }
        }

        [DisplayName( "Item Deployment" ), Description( "Only deploy this item if it doesn't exist in sitecore" ), Category( "Deploy" )]
        public ItemDeploymentOptions ItemDeployment
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).ItemDeployment;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).ItemDeployment = value;
            }
        }

        /// <summary>
        /// The grid edits this string through ExcludeItemFromEditor, a UITypeEditor, rather than as
        /// plain text.
        /// </summary>
        [DisplayName( "Exclude Item From" ), Description( "A list of configurations that this item is excluded from." ), Category( "Deploy" ), Editor( typeof( ExcludeItemFromEditor ), typeof( UITypeEditor ) )]
        public string ExcludeItemFrom
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).ExcludeItemFrom;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).ExcludeItemFrom = value;
            }
        }

        [SRCategory( "Misc" )]
        [LocDisplayName( "FileName" )]
        [SRDescription( "FileNameDescription" )]
        public string FileName
        {
            get
            {
                // Shows the project item's Include metadata, the path as written in the project
                // file.
                return this.Node.ItemNode.GetMetadata( ProjectFileConstants.Include );
            }
            set
            {
                // Renaming goes through the node's SetEditLabel rather than writing the Include
                // metadata directly.
                this.Node.SetEditLabel( value );
            }
        }

        [SRDescription( "FullPathDescription" )]
        [LocDisplayName( "FullPath" )]
        [SRCategory( "Misc" )]
        public string FullPath
        {
            get
            {
                // Read-only and taken from the node's Url, so it can differ from the Include value
                // shown by FileName.
                return this.Node.Url;
            }
        }

        [DisplayName( "File System Alias" )]
        [SRCategory( "Misc" )]
        [SRDescription( "Allows the name of the Sitecore item in the file system to be different than the actual item" )]
        public string Alias
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).Alias;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).Alias = value;
            }
        }

        [DisplayName( "Custom Data" ), Category( "Code Generation" )]
        [SRDescription( "Pass custom data to the template generating code for this item." )]
        public string CodeGenData
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).CodeGenData;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).CodeGenData = value;
            }
        }

        /// <summary>
        /// Edited through CodeGenTemplateEditor. The getter returns only this node's own value,
        /// with no lookup of a parent's template.
        /// </summary>
        [DisplayName( "Code Generation Template" ), Category( "Code Generation" ), Editor( typeof( CodeGenTemplateEditor ), typeof( UITypeEditor ) )]
        [SRDescription( "Specify the template to use to generate code for this item. If this is left blank, the template is inherited from the parent." )]
        public string CodeGenTemplate
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).CodeGenTemplate;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).CodeGenTemplate = value;
            }
        }

        [DisplayName( "Namespace" ), Category( "Code Generation" )]
        [SRDescription( "Specify the namespace to use for this class. This overrides the current namespace value calculated from the parent path." )]
        public string CodeGenNamespace
        {
            get
            {
                return ( ( SitecoreItemNode )this.Node ).CodeGenNamespace;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).CodeGenNamespace = value;
            }
        }

        /// <summary>
        /// List of fields to always deploy for this item
        /// </summary>
        [DisplayName( "Deploy Always Fields" ), Editor( typeof( DeployAlwaysFieldsEditor ), typeof( UITypeEditor ) )]
        [SRDescription( "List of fields to always deploy for this item" )]
        [SRCategory( "Deploy" )]
        public List<string> DeployAlwaysFields
        {
            // Hands over the node's own List reference. Changes made to the returned list through
            // the editor act on the node's list without calling the setter.
            get
            {
                return ( ( SitecoreItemNode )this.Node ).DeployAlwaysFields;
            }
            set
            {
                ( ( SitecoreItemNode )this.Node ).DeployAlwaysFields = value;
            }
        }
        #endregion
    }
}
