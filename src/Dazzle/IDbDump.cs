using System.Xml;

namespace Dazzle
{
  /// <summary>
  /// Writes an object's state into a diagnostic XML dump: DbDumpChild adds the object's own
  /// element under parent, DbDumpSelf fills an element that already stands for it.
  /// </summary>
  public interface IDbDump
  {
    void DbDumpChild(XmlElement parent, string options);
    void DbDumpSelf(XmlElement self, string options);
  }
}
