/*
 * Template model that adds base templates and its own fields to SitecoreItem, and adds both lists
 * to the inherited serialization. Each list is stored as a count plus one entry per element, named
 * with the list name and index, such as FieldsCount, Fields_0 and Fields_1. The deserialization
 * constructor reads these back after the base constructor has restored the item values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
  [Serializable]
  public class SitecoreTemplate : SitecoreItem, System.Runtime.Serialization.ISerializable
  {
    public List<SitecoreTemplate> BaseTemplates { get; set; }

    public List<SitecoreField> Fields { get; set; }

    public SitecoreTemplate()
    {
      Fields = new List<SitecoreField>();
      BaseTemplates = new List<SitecoreTemplate>();
    }

    /// <summary>
    /// The base entries are written first, so the list names used here must not collide with names
    /// used by SitecoreItem.
    /// </summary>
    public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
    {
      base.GetObjectData( info, context );
      SerializeList( info, "BaseTemplates", BaseTemplates );
      SerializeList( info, "Fields", Fields );
    }

    private void SerializeList<TList>( System.Runtime.Serialization.SerializationInfo info, string listName, TList list )
      where TList : System.Collections.IList
    {
      info.AddValue( listName + "Count", list.Count );
      for( var i = 0; i != list.Count; i++ )
      {
        info.AddValue( listName + "_" + i, list[i] );
      }
    }

    protected SitecoreTemplate( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
      : base( info, context )
    {
      var version = info.GetInt32( "_ObjectVersion" );
      BaseTemplates = new List<SitecoreTemplate>();
      DeserializeList( info, "BaseTemplates", BaseTemplates );
      Fields = new List<SitecoreField>();
      DeserializeList( info, "Fields", Fields );
    }

    /// <summary>
    /// Elements are read as object and added through the non-generic IList, so each one must
    /// already be of the list's element type.
    /// </summary>
    private void DeserializeList<TList>( System.Runtime.Serialization.SerializationInfo info, string listName, TList list )
      where TList : System.Collections.IList
    {
      var count = info.GetInt32( listName + "Count" );
      for( var i = 0; i != count; i++ )
      {
        list.Add( info.GetValue( listName + "_" + i, typeof( object ) ) );
      }
    }
  }
}
