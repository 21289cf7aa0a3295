/*
 * Relays Rocks item notifications to another loaded assembly's ItemUriManager type by reflection.
 * AttachNotifications subscribes ten static handlers. Each handler turns the event's URIs into
 * strings and invokes the public static method named for the change, and does nothing if the
 * assembly, type or method is absent. Field changes are throttled through two static fields, so a
 * burst of edits to one item is reported once per ten-second window.
 */
using Sitecore.Rocks;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Extensibility;
using System;
using System.Linq;
using System.Reflection;

namespace SollaRo.SitecoreRocks.TdsConnector.NotificationHandlers
{
    /// <summary>
    /// The attribute names AttachNotifications as the initialization method to run.
    /// </summary>
    [ExtensibilityInitialization(Init = "AttachNotifications")]
    public class ItemChanged
    {
		/// <summary>
		/// The item URI string and the time of the last forwarded field change; only
		/// Notifications_FieldChanged reads and writes them.
		/// </summary>
		private static string _lastItemSaved = null;
		private static DateTime _lastItemSavedTime = DateTime.MinValue;

		// This is so that notifications can be attached to the 
		// Sitecore Rocks events.
		public static void AttachNotifications()
        {
			// Call once: each call adds another subscription to every event.
			Notifications.ItemsSaved += Notifications_ItemsSaved;
            Notifications.FieldChanged += Notifications_FieldChanged;
            Notifications.ItemAdded += Notifications_ItemAdded;
            Notifications.ItemMoved += Notifications_ItemMoved;
            Notifications.ItemRenamed += Notifications_ItemRenamed;
            Notifications.ItemDeleted += Notifications_ItemDeleted;
            Notifications.TemplateSaved += Notifications_TemplateSaved;
            Notifications.ItemDuplicated += Notifications_ItemDuplicated;
            Notifications.VersionAdded += Notifications_VersionAdded;
            Notifications.VersionRemoved += Notifications_VersionRemoved;
		}

        /// <summary>
        /// Skips the change when the same item was forwarded less than ten seconds ago. The time is
        /// reset only when a change is forwarded, so edits at 0, 4 and 12 seconds send the first
        /// and third and drop the second.
        /// </summary>
        private static void Notifications_FieldChanged(object sender, FieldUri fieldUri, string newValue)
        {
            string itemUriString = fieldUri.ItemVersionUri.ItemUri.ToString();

            DateTime tenSecondsAgo = DateTime.Now;
            tenSecondsAgo = tenSecondsAgo.AddSeconds(-10);

            // A CompareTo result below zero means the last forwarded time is later than now minus
            // ten seconds.
            if (tenSecondsAgo.CompareTo(_lastItemSavedTime) < 0 && _lastItemSaved == itemUriString)
            {
                return;
            }

            _lastItemSavedTime = DateTime.Now;
            _lastItemSaved = itemUriString;

            MethodInfo tdsMethod = GetTdsMethod("ItemSaved");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { itemUriString });
            }
        }

        /// <summary>
        /// Reports the item of the version that remains after removal as saved.
        /// </summary>
        private static void Notifications_VersionRemoved(object sender, ItemVersionUri deletedVersionUri, ItemVersionUri newVersionUri)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemSaved");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { newVersionUri.ItemUri.ToString() });
            }
        }

        private static void Notifications_VersionAdded(object sender, ItemVersionUri itemVersionUri)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemSaved");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { itemVersionUri.ItemUri.ToString() });
            }
        }

        /// <summary>
        /// Passes the new item's version URI string, not its item URI, together with the parent's
        /// item URI.
        /// </summary>
        private static void Notifications_ItemAdded(object sender, ItemVersionUri itemVersionUri, ItemUri parentItemUri)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemAdded");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { itemVersionUri.ToString(), parentItemUri.ToString() });
            }
        }

        private static void Notifications_ItemDeleted(object sender, ItemUri itemUri)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemDeleted");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { itemUri.ToString() });
            }
        }

        /// <summary>
        /// Unlike TdsCommandSender, a missing method gives null rather than an exception, so
        /// handlers skip unknown operations without error.
        /// </summary>
        private static MethodInfo GetTdsMethod(string methodName)
        {
            Assembly tdsAssembly = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName == "SollaRo.SitecoreProject.VSIP2019, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                    a.FullName == "SollaRo.SitecoreProject.VSIP2017, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                    a.FullName == "SollaRo.SitecoreProject.VSIP2015, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                    a.FullName == "SollaRo.SitecoreProject.VSIP2013, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                    a.FullName == "SollaRo.SitecoreProject.VSIP2012, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                    a.FullName == "SollaRo.SitecoreProject.VSIP2010, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
                .FirstOrDefault();

            if (tdsAssembly != null)
            {
                Type type = tdsAssembly.GetType("SollaRo.SitecoreProject.VSIP.Utils.ItemUriManager");
                if (type != null)
                {
                    return type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);
                }
            }

            return null;
        }

        /// <summary>
        /// Looks the method up once and reports every item in the content model as saved, with one
        /// call per item.
        /// </summary>
        private static void Notifications_ItemsSaved(object sender, ContentModel contentModel)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemSaved");
            if (tdsMethod != null)
            {
                foreach (var item in contentModel.Items)
                {
                    tdsMethod.Invoke(null, new object[] { item.ItemUri.ToString() });
                }
            }
        }

        /// <summary>
        /// Passes the new item's URI first and the source item's URI second.
        /// </summary>
        private static void Notifications_ItemDuplicated(object sender, ItemUri newItemUri, ItemUri sourceItemUri)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemDuplicated");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { newItemUri.ToString(), sourceItemUri.ToString() });
            }
        }

        /// <summary>
        /// Only the template URI is passed; the template name is dropped.
        /// </summary>
        private static void Notifications_TemplateSaved(object sender, ItemUri templateUri, string templateName)
        {
            MethodInfo tdsMethod = GetTdsMethod("TemplateSaved");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { templateUri.ToString() });
            }
        }

        /// <summary>
        /// Renames are reported through ItemMoved with the item URI only; the new name is not
        /// passed on.
        /// </summary>
        private static void Notifications_ItemRenamed(object sender, ItemUri itemUri, string newName)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemMoved");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { itemUri.ToString() });
            }
        }

        /// <summary>
        /// Passes the moved item's version URI string; the new parent URI is not used.
        /// </summary>
        private static void Notifications_ItemMoved(object sender, ItemUri newParentUri, ItemVersionUri itemUri)
        {
            MethodInfo tdsMethod = GetTdsMethod("ItemMoved");
            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, new object[] { itemUri.ToString() });
            }
        }
    }
}
