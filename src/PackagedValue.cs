/*
 * Wraps a JObject that holds a "Type" name and a "Value" token, with implicit conversions to and
 * from JObject so it can stand wherever raw JSON is expected. A new instance starts empty,
 * packages a JArray under the StringArray type, or adopts a given JObject without copying it, so
 * edits through WrapperType and Value change that same object. Equality compares type names and,
 * for StringArray, the entries in order; GetHashCode draws on the same fields.
 */
using System;
using CmnGeneral;
using Newtonsoft.Json.Linq;

namespace PdbDataModel
{
  public class PackagedValue : IEquatable<PackagedValue>
  {
    public string WrapperType {
      get {
        // The indexer returns null for a missing "Type" key, and the string cast then yields null.
        return (string)m_Obj["Type"];
      }
      set {
        m_Obj["Type"] = value == null ? null : JToken.FromObject(value);
      }
    }

    public JToken Value {
      get {
        return m_Obj["Value"];
      }
      set {
        m_Obj["Value"] = value;
      }
    }

    /// <summary>
    /// Goes through AsObject, which substitutes a new empty JObject when m_Obj is null instead of
    /// returning null.
    /// </summary>
    public static implicit operator JObject(PackagedValue pVal) { return pVal.AsObject; }
    public static implicit operator PackagedValue(JObject obj) { return new PackagedValue(obj); }

    // Constructors
    public PackagedValue(){
      m_Obj = new JObject();
    }

    public PackagedValue(JArray stringArray) {
      m_Obj = new JObject {
        ["Type"] = StringArrayType,
        ["Value"] = stringArray
      };
    }

    public PackagedValue(JObject obj) {
      // Adopts the caller's instance, so later changes on either side are visible to both.
      m_Obj = obj;
    }

    // Equality
    public override bool Equals(Object obj) {
      return obj is PackagedValue pv && Equals(pv);
    }

    public override int GetHashCode() {
      // Built from what Equals compares: the type and, for a StringArray, its entries.
      int hash = WrapperType?.GetHashCode() ?? 0;
      if (StringArrayType.Equals(WrapperType, StringComparison.Ordinal)) {
        foreach (JToken entry in (JArray)Value) {
          hash = hash * 31 + (entry.ToObject<string>()?.GetHashCode() ?? 0);
        }
      }
      return hash;
    }

    public override string ToString() {
      return m_Obj.ToString();
    }

    public bool Equals(PackagedValue other) {
      // Check that the WrapperType's match and if they do use the appropriate equality method
      string first = WrapperType;
      string second = other.WrapperType;

      // object.Equals also covers both type names being null, so two empty values compare equal
      // without looking at Value.
      var equals = object.Equals(first, second);
      if (equals) {
        if (first != null) {
          if (first.Equals(StringArrayType, StringComparison.Ordinal)) {
            // Compare all of the entries in the array
            var thisArr = (JArray)Value;
            var thatArr = (JArray)other.Value;
            // Counts are compared first so the index loop stays in range; ["a","b"] against ["a"]
            // is unequal at this step.
            equals = thisArr.Count == thatArr.Count;
            if (equals) {
              for (int iStr = 0; iStr < thisArr.Count; iStr++) {
                equals = thisArr[iStr].ToObject<string>().Equals(thatArr[iStr].ToObject<string>(), StringComparison.Ordinal);
                if (!equals)
                  break; // no point in going further
              }
            }
          } else {
            // Any type name other than StringArray makes the comparison throw, even when both
            // sides carry the same name.
            throw DebugHelp.NEW_EXCEPTION("Invalid wrapper type!");
          }
        }

      }

      return equals;
    }

    protected JObject m_Obj;

    JObject AsObject {
      get {
        if (m_Obj == null) {
          m_Obj = new JObject();
        }
        return m_Obj;
      }
      set {
        m_Obj = value;
      }
    }
    public const string StringArrayType = "StringArray";
  }
}
