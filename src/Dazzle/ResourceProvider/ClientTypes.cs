/*
 * Holds an ordered list of client-type names, such as the ica30, rdp and rade values declared
 * below, and converts it to and from comma-separated text. Parse and the public Add skip
 * duplicates. ToInstallerClientTypes maps the generic rade entry to its offline or online form,
 * and ToExtensionClientTypes joins that mapped list with commas. Equals compares entries in order,
 * so two lists holding the same names in a different order are not equal.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dazzle.ResourceProvider
{

    /// <summary>
    /// Add is hidden with new rather than overridden, so code that holds this object as
    /// List&lt;string&gt; or IList&lt;string&gt; reaches the base Add and can insert duplicates.
    /// </summary>
    public class ClientTypes : List<string>
    {
        public const string Ica = "ica30";
        public const string Rdp = "rdp";
        public const string Rade = "rade";
        public const string GotoMeeting = "g2m";
        public const string GotoWebinar = "g2w";
        public const string GotoTraining = "g2t";
        public const string Content = "content";
        public const string RadeOffline = "radeOffline";
        public const string RadeOnline = "radeOnline";

        public const string Android = "application/android";
	public const string iOS = "application/ios";

        public ClientTypes(IEnumerable<string> types)
        {
            if (types != null)
            {
                foreach (string type in types)
                {
                    // base.Add is called directly, so duplicates in the input are kept; a null
                    // sequence gives an empty list.
                    base.Add(type);
                }
            }
        }

        public ClientTypes(string type)
        {
            // A null argument is stored as a null entry.
            base.Add(type);
        }

        public ClientTypes()
        {
        }

        public new void Add(string type)
        {
            if (!Contains(type))
            {
                base.Add(type);
            }
        }

        public string ToExtensionClientTypes(bool supportsOffline)
        {
            IList<string> installerClients = ToInstallerClientTypes(supportsOffline);
            return ListToCommaSeperatedString(installerClients);
        }

        /// <summary>
        /// Works on a copy, so this list keeps its rade entry. Example: [ica30, rade] with
        /// supportOffline true gives [ica30, radeOffline]; with false it gives [ica30, radeOnline].
        /// </summary>
        public IList<string> ToInstallerClientTypes(bool supportOffline)
        {
            List<string> types = new List<string>(this);
            for (int i = 0; i < types.Count; i++)
            {
                if (types[i] == Rade)
                {
                    if (supportOffline)
                    {
                        types[i] = RadeOffline;
                    }
                    else
                    {
                        types[i] = RadeOnline;
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Splits on commas, trims each token and drops empty ones, so " ica30, rdp,,rdp" gives
        /// [ica30, rdp]. A null string throws from Split.
        /// </summary>
        public static ClientTypes Parse(string s)
        {
            ClientTypes types = new ClientTypes();
            string[] tokens = s.Split(new char[] { ',' });
            foreach (string token in tokens)
            {
                string trimmedToken = token.Trim();
                if (!String.IsNullOrEmpty(trimmedToken))
                {
                    types.Add(trimmedToken);
                }
            }
            return types;
        }
        private static string ListToCommaSeperatedString(IList<string> str)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < str.Count; i++)
            {
                if (i != 0)
                {
                    builder.Append(',');
                }
                builder.Append(str[i]);
            }
            return builder.ToString();
        }

        
        public override string ToString()
        {
            return String.Join(",", this);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ClientTypes);
        }

        public bool Equals(ClientTypes other)
        {
            if (other == null)
            {
                return false;
            }
            if (this.Count != other.Count)
            {
                return false;
            }
            for (int i = 0; i < this.Count; i++ )
            {
                if (this[i] != other[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// OR-ing the element hashes ignores order, so lists that are equal under Equals always get
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (string type in this)
            {
                hashCode |= type.GetHashCode();
            }
            return hashCode;
        }
    }
}
