/*
 * Models one item passed to code generation, plus the key type used for its per-language,
 * per-version field values. Both types handle their own serialization: values go into
 * SerializationInfo under fixed names with an _ObjectVersion of 1, and the protected constructors
 * read them back under the same names. Each dictionary is flattened into a count plus numbered key
 * and value entries. Parent is stored as a nested SitecoreItem, so a serialized item carries its
 * parent chain.
 */
using SollaRo.SitecoreCommon.Data.Items;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
  [Serializable]
  public class SitecoreItem: System.Runtime.Serialization.ISerializable
  {
    public Guid ID { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }

    public string Data { get; set; }

    public SitecoreItem Parent { get; set; }

    public string TemplateName { get; set; }

    public Guid TemplateId { get; set; }

    /// <summary>
    /// Field values keyed by field name only.
    /// </summary>
    public Dictionary<string, string> SitecoreFields { get; set; }

    /// <summary>
    /// Field values keyed by name, language and version, so one field can hold several values here.
    /// </summary>
    public Dictionary<FieldVersionedKey, string> AllSitecoreFields { get; set; }

    public string Namespace { get; set; }

    public bool ReferencedItem { get; set; }

    public string TDSProjectName { get; set; }

    public string TDSProjectPath { get; set; }

    public string TargetProjectName { get; set; }

    public string TargetProjectPath { get; set; }

    public Dictionary<string, string> AdditionalProperties { get; set; }

    /// <summary>
    /// All three dictionaries start empty, so callers and the template subclass can add to them
    /// without null checks.
    /// </summary>
    public SitecoreItem()
    {
      SitecoreFields = new Dictionary<string, string>();
      AllSitecoreFields = new Dictionary<FieldVersionedKey, string>();
      AdditionalProperties = new Dictionary<string, string>();
    }

    /// <summary>
    /// Dictionary key made of a field's name, language and version. Value equality lets two
    /// separately created keys find the same entry.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{Name} [{Language}-{Version}]")]
    public class FieldVersionedKey : System.Runtime.Serialization.ISerializable
    {
      public string Name { get; set; }

      public string Language { get; set; }

      public int? Version { get; set; }

      public FieldVersionedKey() { }

      public override string ToString()
      {
        // Language and version are appended only when present, giving for example "Title, en, 2"
        // or just "Title".
        return Name
          + (!string.IsNullOrEmpty( Language ) ? ", " + Language : "")
          + (Version.HasValue ? ", " + Version : "");
      }
      /// <summary>
      /// Two keys match only when name, language and version all match, using ordinal string
      /// comparison. A null Version never matches a numbered one.
      /// </summary>
      public override bool Equals( object obj )
      {
        if( obj is FieldVersionedKey )
        {
          var key = (FieldVersionedKey)obj;
          if( Name == key.Name
            && Language == key.Language
            && Version == key.Version )
          {
            return true;
          }
          else
            return false;
        }
        else
          return false;
      }

      public override int GetHashCode()
      {
        // Null and empty strings both hash to 0. This agrees with Equals, because equal keys have
        // identical parts.
        return (string.IsNullOrEmpty( Name ) ? 0 : Name.GetHashCode())
            ^ (string.IsNullOrEmpty( Language ) ? 0 : Language.GetHashCode())
            ^ (Version.HasValue ? Version.GetHashCode() : 0);
      }

      /// <summary>
      /// Writes the key as four named entries, which the protected constructor below reads back.
      /// </summary>
      public void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
      {
        info.AddValue( "_ObjectVersion", 1 );
        info.AddValue( "Name", Name );
        info.AddValue( "Language", Language );
        info.AddValue( "Version", Version );
      }

      protected FieldVersionedKey( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
      {
        var version = info.GetInt32( "_ObjectVersion" );

        Name = info.GetString( "Name" );
        Language = info.GetString( "Language" );
        // Version is read as a boxed nullable int, so a key written without a version comes back
        // with null.
        Version = (int?)info.GetValue( "Version", typeof( int? ) );
      }
    }

    /// <summary>
    /// Virtual so that SitecoreTemplate can add its lists after these entries. The names written
    /// here must match those read in the protected constructor.
    /// </summary>
    public virtual void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
    {
      info.AddValue( "_ObjectVersion", 1 );
      info.AddValue( "Data", Data );
      info.AddValue( "ID", ID );
      info.AddValue( "Name", Name );
      info.AddValue( "Namespace", Namespace );
      info.AddValue( "Parent", Parent );
      info.AddValue( "Path", Path );
      info.AddValue( "ReferencedItem", ReferencedItem );
      info.AddValue( "TargetProjectName", TargetProjectName );
      info.AddValue( "TargetProjectPath", TargetProjectPath );
      info.AddValue( "TDSProjectName", TDSProjectName );
      info.AddValue( "TDSProjectPath", TDSProjectPath );
      info.AddValue( "TemplateId", TemplateId );
      info.AddValue( "TemplateName", TemplateName );

      // Dictionaries are flattened entry by entry. For example, two AdditionalProperties give
      // AdditionalPropertiesCount = 2, then AdditionalPropertiesKey_0,
      // AdditionalPropertiesValue_0, AdditionalPropertiesKey_1 and AdditionalPropertiesValue_1.
      DictionarySerializer( info, "AdditionalProperties", AdditionalProperties );
      DictionarySerializer( info, "AllSitecoreFields", AllSitecoreFields );
      DictionarySerializer( info, "SitecoreFields", SitecoreFields );
    }

    /// <summary>
    /// The index follows the dictionary's enumeration order. The name prefix keeps the three
    /// dictionaries' entries apart within one SerializationInfo.
    /// </summary>
    private void DictionarySerializer<TDictionary>( System.Runtime.Serialization.SerializationInfo info, string dictionaryName, TDictionary dictionary )
      where TDictionary : System.Collections.IDictionary
    {
      info.AddValue( dictionaryName + "Count", dictionary.Count );
      var i = 0;
      foreach( var key in dictionary.Keys )
      {
        info.AddValue( dictionaryName + "Key_" + i, key );
        info.AddValue( dictionaryName + "Value_" + i, dictionary[key] );
        i++;
      }
    }

    /// <summary>
    /// Deserialization constructor that reads each value under the name GetObjectData wrote. If a
    /// name is missing from the stream, SerializationInfo throws.
    /// </summary>
    protected SitecoreItem( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
    {
      var version = info.GetInt32( "_ObjectVersion" );

      Data = info.GetString( "Data" );
      ID = (Guid)info.GetValue( "ID", typeof( Guid ) );
      Name = info.GetString( "Name" );
      Namespace = info.GetString( "Namespace" );
      Parent = (SitecoreItem)info.GetValue( "Parent", typeof( SitecoreItem ) );
      Path = info.GetString( "Path" );
      ReferencedItem = info.GetBoolean( "ReferencedItem" );
      TargetProjectName = info.GetString( "TargetProjectName" );
      TargetProjectPath = info.GetString( "TargetProjectPath" );
      TDSProjectName = info.GetString( "TDSProjectName" );
      TDSProjectPath = info.GetString( "TDSProjectPath" );
      TemplateId = (Guid)info.GetValue( "TemplateId", typeof( Guid ) );
      TemplateName = info.GetString( "TemplateName" );

      // Each dictionary is created here before it is filled, because the default constructor that
      // would create it does not run during deserialization.
      AdditionalProperties = new Dictionary<string, string>();
      DeserializeDictionary( info, "AdditionalProperties", AdditionalProperties );
      AllSitecoreFields = new Dictionary<FieldVersionedKey, string>();
      DeserializeDictionary( info, "AllSitecoreFields", AllSitecoreFields );
      SitecoreFields = new Dictionary<string, string>();
      DeserializeDictionary( info, "SitecoreFields", SitecoreFields );
    }

    /// <summary>
    /// Reads Count entries by index and adds them through the non-generic IDictionary, so every key
    /// and value must already have the dictionary's types.
    /// </summary>
    private void DeserializeDictionary<TDictionary>( System.Runtime.Serialization.SerializationInfo info, string dictionaryName, TDictionary dictionary )
      where TDictionary : System.Collections.IDictionary
    {
      var count = info.GetInt32( dictionaryName + "Count" );
      for( var i = 0; i != count; i++ )
      {
        var key = info.GetValue( dictionaryName + "Key_" + i, typeof( object ) );
        var value = info.GetValue( dictionaryName + "Value_" + i, typeof( object ) );
        dictionary.Add( key, value );
      }
    }

  }
}
