using System.Collections.Generic;
using System.ComponentModel;

namespace Dazzle.Model
{
  /// <summary>
  /// A file or folder of the documents view: the root of the tree or an item of the documents
  /// account. Actions that do not apply to the item do nothing.
  /// </summary>
  public interface IFileOrFolder : INotifyPropertyChanged
  {
    string Name { get; }
    bool IsCurrentFolder { get; set; }
    bool IsSearchResult { get; set; }
    object ImageFile48 { get; }
    string ToolTipText { get; }

    /// <summary>
    /// The path of the local copy; null when there is none.
    /// </summary>
    string LocalPath { get; }
    bool IsFolder { get; }
    bool IsRoot { get; }
    bool IsSubscribed { get; }
    bool IsDeletable { get; }
    bool IsShareable { get; }
    bool IsSendable { get; }
    bool IsHomeDir { get; }
    bool IsNew { get; }
    bool IsWritable { get; }
    bool ShowsWritableIcon { get; }
    ICollection<IFileOrFolder> Contents { get; }
    ListState EnumerationState { get; set; }
    IFileOrFolder Parent { get; }

    void MakeFocused();
    void Refresh();
    void Send(object ownerWindow);
    void InviteToFolder(object ownerWindow);
    void Delete();
    void CopyLink();
    void Subscribe();
    void Unsubscribe();
    void OpenWith();

    /// <summary>
    /// Fetches a local copy of the file and returns its path; null or empty when that fails.
    /// </summary>
    string Download();
  }
}
