/*
 * Data-contract models for a search layer entry and its field, serialized as layer, subLayer, id,
 * field, name, type and exactMatch. Each class has a typed Equals that compares every serialized
 * member, and SearchLayer hands the field comparison to SearchField.
 */
using System;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models
{
  [DataContract(Name = "layer")]
  class SearchLayer
  {
    [DataMember(Name = "subLayer", EmitDefaultValue = false)]
    public string Sublayer { get; set; }
    /// <summary>
    /// Sublayer is parsed on each read: null, empty or non-numeric text such as "a1" gives null,
    /// while "3" gives 3.
    /// </summary>
    public int? SublayerId
    {
      get
      {
        int id;
        if (int.TryParse(Sublayer, out id))
          return id;
        return null;
      }
    }

    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "field")]
    public SearchField Field { get; set; }

    public bool Equals(SearchLayer other)
    {
      return other != null 
          && Sublayer == other.Sublayer
          && Id == other.Id
          && Field.Equals(other.Field);
    }
  }
  [DataContract(Name = "field")]
  class SearchField
  {
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "type")]
    public FieldType DataType { get; set; }

    [DataMember(Name = "exactMatch")]
    public bool UseExactMatch { get; set; }

    public bool Equals(SearchField other)
    {
      return other != null 
          && Name == other.Name
          && DataType == other.DataType
          && UseExactMatch == other.UseExactMatch;
    }
  }
}
