using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Dazzle
{
  /// <summary>
  /// The names raised by one change: a property and the properties derived from it, each once.
  /// </summary>
  public struct PropertyChangeBlock
  {
    internal List<string> Names;
  }

  /// <summary>
  /// Base of the model objects: raises PropertyChanged for a property and, through
  /// OnPropertyChanges, for the properties that derive from it, and dumps itself for diagnostics.
  /// </summary>
  public abstract class ObservableBase : INotifyPropertyChanged, IDbDump
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged([CallerMemberName] string name = null)
    {
      var block = new PropertyChangeBlock();
      NotifyPropertyChanged(ref block, name);
      foreach (var changed in block.Names)
        NotifyPropertyChanged_NoCheck(changed);
    }

    /// <summary>
    /// Sets the field and raises PropertyChanged, when the value changes.
    /// </summary>
    protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return;
      field = value;
      NotifyPropertyChanged(name);
    }

    /// <summary>
    /// Adds name to the block unless it is there already, then lets the subclass add the names
    /// that derive from it.
    /// </summary>
    protected void NotifyPropertyChanged(ref PropertyChangeBlock block, string name)
    {
      if (block.Names == null)
        block.Names = new List<string>();
      if (block.Names.Contains(name))
        return;
      block.Names.Add(name);
      OnPropertyChanges(ref block, name);
    }

    protected virtual void OnPropertyChanges(ref PropertyChangeBlock block, string name)
    {
    }

    /// <summary>
    /// Raises the event at once, outside any change block.
    /// </summary>
    protected void NotifyPropertyChanged_NoCheck(string name)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(name));
    }

    protected static bool Eq(string changed, string name)
    {
      return changed == name;
    }

    public virtual void DbDumpChild(XmlElement parent, string options)
    {
      DbDumpSelf(parent.AppendChild(GetType().Name), options);
    }

    public virtual void DbDumpSelf(XmlElement self, string options)
    {
    }
  }
}
