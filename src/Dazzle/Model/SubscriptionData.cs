/*
 * Stores string lists by key, keeping single values as one-element arrays and nulls as null
 * entries, so GetValue and GetList can read either kind. The copy constructor copies the entries
 * but shares their sequences.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dazzle.Model
{
  public class SubscriptionData : ISubscriptionData
  {
    readonly Dictionary<string, IEnumerable<string>> dictionary;

    public SubscriptionData()
    {
      dictionary = new Dictionary<string, IEnumerable<string>>();
    }

    public SubscriptionData(ISubscriptionData otherData)
    {
      dictionary = otherData.Items.ToDictionary(x => x.Key, x => x.Value);
    }

    public string GetValue(string key)
    {
      if (dictionary.ContainsKey(key) &&
          dictionary[key] != null)
      {
        // Returns the first element, so a list set through SetList yields its first item and an
        // empty list yields null.
        return dictionary[key].FirstOrDefault();
      }

      return null;
    }

    public void SetValue(string key, string value)
    {
      if (value != null)
      {
        // Dictionary.Add throws if the key is already present, so each key can be set only once
        // per instance.
        dictionary.Add(key, new[] { value });
      }
      else
      {
        dictionary.Add(key, null);
      }
    }

    public IEnumerable<string> GetList(string key)
    {
      if (dictionary.ContainsKey(key))
      {
        return dictionary[key];
      }

      return null;
    }

    public void SetList(string key, IEnumerable<string> value)
    {
      if (value != null)
      {
        // ToArray snapshots the caller's sequence, so later changes to it don't show here.
        dictionary.Add(key, value.ToArray());
      }
      else
      {
        dictionary.Add(key, null);
      }
    }

    public IEnumerable<KeyValuePair<string, IEnumerable<string>>> Items
    {
      get { return dictionary; }
    }
  }
}
