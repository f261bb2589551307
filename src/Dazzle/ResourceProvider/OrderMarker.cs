using System;

namespace Dazzle.ResourceProvider {
  public class OrderMarker : IComparable<OrderMarker>, IComparable {
    private readonly string value;

    const char zerochar = '0';
    const char oneChar = '1';
    const string Symbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    static char highChar;
    static char midChar;

    static OrderMarker() {
      ResetSetHighChar();
    }

    /// <summary>
    /// The character must be in Symbols; with the default 'z' (index 61) midChar becomes
    /// Symbols[30], 'U'.
    /// </summary>
    public static void SetHighChar(char c) {
      highChar = c;
      int hci = Symbols.IndexOf(c);
      midChar = Symbols[hci / 2];
    }

    /// <summary>
    /// '|' sorts after every Symbols character under ordinal comparison, so this marker follows all
    /// generated keys.
    /// </summary>
    public static OrderMarker Infinity => new OrderMarker("|");

    public static void ResetSetHighChar() {
      SetHighChar('z');
    }

    /// <summary>
    /// Callers must not pass the last symbol, or the index runs past the end; GenNext avoids this
    /// only while highChar is 'z'.
    /// </summary>
    private static char NextChar(char c) {
      return Symbols[Symbols.IndexOf(c) + 1];
    }

    /// <summary>
    /// Rounds up: '0' and '2' give '1', '0' and '1' give '1', so the result can equal c2. A c2 past
    /// every symbol, such as Infinity's '|', counts as the place after the last one.
    /// </summary>
    private static char MidChar(char c1, char c2) {
      int i1 = Symbols.IndexOf(c1);
      int i2 = Symbols.IndexOf(c2);
      if (i2 < 0) i2 = Symbols.Length;
      int diff = (i2 - i1 + 1) / 2;
      int mi = diff + i1;
      return mi < Symbols.Length ? Symbols[mi] : c2;
    }

    /// <summary>
    /// Increments the last character; at highChar it appends '1' instead, e.g. "az" becomes "az1",
    /// which still sorts after "az".
    /// </summary>
    private static string GenNext(string order) {
      int len = order.Length - 1;
      char lastChar = order[len];
      if (lastChar == highChar) {
        return order + oneChar;
      } else {
        return order.Substring(0, len) + NextChar(lastChar);
      }
    }

    /// <summary>
    /// Expects o1 to sort before o2; equal inputs return o1 unchanged.
    /// </summary>
    private static string Between(string o1, string o2) {
      int l1 = o1.Length;
      int l2 = o2.Length;
      string propagate="";
      if (o1 == o2) {
        return o1;
      }
      int i = 0;
      while (true) {
        // Both ran out with every character equal: they differ only by trailing zeros, like "1"
        // and "10", and nothing fits between them.
        if (i >= l1 && i >= l2) {
          return o1;
        }
        char c1;
        if (i < l1) {
          c1 = o1[i];
        } else {
          // Past the end of o1, so implicitly c1 is zero
          c1 = zerochar;
          // Records the implicit zeros past o1's end so they are written out when the key is
          // extended.
          propagate = propagate + zerochar;
        }
        char c2 = (i < l2) ? o2[i] : zerochar;
        if (c1 != c2) {
          // Insert c here
          char c = MidChar(c1, c2);
          // If c == c2 and we're at the end of c2, we have to
          // march forward c1 until there is room to insert something
          // between o1 and o2 without running over the end
          if (c != c2 || i != l2 - 1) {
            if (i < l1) {
              return o1.Substring(0, i) + c;
            } else if (i == l1) {
              return o1 + c;
            } else {
              return o1 + propagate + c;
            }
          } else {
            // Scan forward till we find a non-high character to insert
            // OR when we run out of digits in o1, then we start
            // incrementing zero
            i++;
            while (true) {
              if (i < l1) {
                c1 = o1[i];
              } else {
                c1 = zerochar;
              }
              if (c1 != highChar) {
                // Here we are fine because the insertion is
                // before the end of o1
                if (i < l1) {
                  // o1's prefix is kept up to a position below highChar and bumped toward highChar
                  // there, so the result stays above o1 yet below o2.
                  return o1.Substring(0, i) + MidChar(c1, highChar);
                } else if (i == l1) {
                  return o1 + midChar;
                } else {
                  return o1 + propagate + midChar;
                }
              }
              i++;
            }
          }
        }
        i++;
      }
    }

    public OrderMarker(string value) {
      this.value = value;
    }

    public string Text => value;

    public override string ToString() { return value; }

    /// <summary>
    /// Plain ordinal comparison where a prefix sorts first; a null other compares as equal, unlike
    /// Equals, which returns false.
    /// </summary>
    public int CompareTo(OrderMarker other) {
      if (other == null)
        return 0;
      string s1 = value;
      string s2 = other.value;
      for (int i = 0;; i++) {
        if (s1.Length == i) {
          if (s2.Length == i) {
            return 0;
          }
          else {
            return -1;
          }
        } else if (s2.Length == i) {
          return 1;
        }
        else {
          int r = (s1[i].CompareTo(s2[i]));
          if (r != 0) {
            return r;
          }
        }
      }
    }

    public int CompareTo(object obj) {
      return CompareTo(obj as OrderMarker);
    }

    public static OrderMarker Zero => new OrderMarker(zerochar.ToString());

    public OrderMarker Next => new OrderMarker(GenNext(value));

    public static OrderMarker Between(OrderMarker a, OrderMarker b) {
      return new OrderMarker(Between(a.value, b.value));
    }

    public override bool Equals(object obj) {
      return Equals(obj as OrderMarker);
    }

    public bool Equals(OrderMarker other) {
      if (other == null) {
        return false;
      }
      return this.value == other.value;
    }

    public override int GetHashCode() {
      return this.value.GetHashCode();
    }
  }
}
