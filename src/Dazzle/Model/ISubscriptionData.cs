/*
 * Key-based holder of single string values and string lists, passed into IResource.Subscribe and
 * returned by it; Items gives entries as key and list pairs.
 */
using System.Collections.Generic;

namespace Dazzle.Model {
    public interface ISubscriptionData
    {
        string GetValue(string key);
        void SetValue(string key, string value);
        IEnumerable<string> GetList(string key);
        void SetList(string key, IEnumerable<string> value);

        IEnumerable<KeyValuePair<string, IEnumerable<string>>> Items { get; }
    }

}
