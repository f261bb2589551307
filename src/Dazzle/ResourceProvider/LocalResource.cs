/*
 * Models a resource that lives locally. Its provider, rid, names, playlists, display order and
 * registry key are all fixed when it is constructed, and installing it needs no download. Callers
 * never get the original image path through the image properties. The first read of any image size
 * copies that image to a temporary file, and all four sizes then return the same copy. Merging a
 * newer version takes on the newer original path, and its temporary copy when one is needed.
 */
using System.Collections.Generic;
using System.Xml;
using Dazzle.Model;

namespace Dazzle.ResourceProvider {
  public sealed class LocalResource : ResourceBase {
    private readonly string rid;
    private IProvider provider;
    private string tempImageFile;
    private string origImageFile;

    public override string ToString() {
      return "LocalResource(" + RID + ")";
    }

    /// <summary>
    /// Overload that sets the state to SubscriptionState.LogicallyGot and passes every other
    /// argument through unchanged.
    /// </summary>
    public LocalResource(IProvider provider, string rid,
                         string friendlyName, string description,
                         string imageFile, string displayOrder,
                         IEnumerable<string> playlists,
                         string regKey) :
      this(provider, rid, SubscriptionState.LogicallyGot,
		   friendlyName, description, imageFile, displayOrder, playlists,
           regKey) {
    }

    public LocalResource(IProvider provider, string rid,
                         SubscriptionState state,
                         string friendlyName, string description,
                         string imageFile, string displayOrder,
						 IEnumerable<string> playlists,
                         string regKey) {
      this.State = state;
      this.provider = provider;
      this.rid = rid;
      this.FriendlyName = friendlyName;
      this.Description = description;
      this.origImageFile = imageFile;
      // playlists must not be null, because foreach over null throws. Each entry is added to the
      // inherited Playlists collection.
      foreach (var playlist in playlists) {
        this.Playlists.Add(playlist);
      }
      this.ServerPlaylists = new List<string>();
      // A null or empty displayOrder builds no OrderMarker, so DisplayOrder keeps whatever the
      // base class provides.
      if (!string.IsNullOrEmpty(displayOrder)) {
        this.DisplayOrder = new OrderMarker(displayOrder);
      }
      this.SupportsFallbackFromOffline = false;
      this.supportsOfflineUseOverride = false;
      this.Recommended = Dazzle.Model.RecommendedMode.None;
      this.localRegistryKey = regKey;
    }

    public override void DbDumpChild(XmlElement parent, string options) {
      var elem = Utils.AppendChild(parent, "LocalResource");
      DbDumpSelf(elem, options);
    }

    public override void DbDumpSelf(XmlElement e, string options) {
      // TempImageFile is empty in the dump until an image getter or a merge has set tempImageFile.
      Utils.AppendChild(e, "OrigImageFile").InnerText = origImageFile;
      Utils.AppendChild(e, "TempImageFile").InnerText = tempImageFile;
      base.DbDumpSelf(e, options);
    }

    public override string RID { get { return rid; } }

    public override IProvider Provider { get { return provider; } }

    public override bool HaveSuitableClient => true;

    public override string ExtensionClientTypes => null;

    public override IEnumerable<string> FileExtensions => null;

    public string RawImageFile {
      get { return origImageFile; }
    }

    public override string ImageFile16 {
      get {
        CopyImageToTempOnFirstUse();
        return tempImageFile;
      }
      // Assignments are ignored, so every size always reports the shared temporary copy.
      protected set { }
    }

    public override string ImageFile32 {
      get {
        CopyImageToTempOnFirstUse();
        return tempImageFile;
      }
      protected set { }
    }

    public override string ImageFile48 {
      get {
        CopyImageToTempOnFirstUse();
        return tempImageFile;
      }
      protected set { }
    }

    public override string ImageFile256 {
      get {
        CopyImageToTempOnFirstUse();
        return tempImageFile;
      }
      protected set { }
    }

    private void CopyImageToTempOnFirstUse() {
      // The copy is made once and its path is reused afterwards. If the copy call returns null,
      // the next image read tries again.
      if (this.tempImageFile == null) {
        this.tempImageFile =
          ResourceUtils.CopyToTempImageFile(origImageFile);
      }
    }

    public override void MergeFromNewerVersion(IResource newVersion) {
      base.MergeFromNewerVersion(newVersion);
      var lnv = newVersion as LocalResource;
      if (lnv != null) {
        // Example: this instance has original a.png with copy t1, and the newer one has b.png with
        // no copy yet. The paths differ, so tempImageFile becomes null and the next getter copies
        // b.png. With the same path and an existing copy, t1 is kept.
        if (this.tempImageFile == null || 
            this.origImageFile != lnv.origImageFile) {
          this.tempImageFile = lnv.tempImageFile;
        }
        this.origImageFile = lnv.origImageFile;
      }
    }

    public override InstallerJob.Status Install(bool isInitialSubscribe, bool allowCredUI) {
      // Nothing has to be fetched, so the result is always Installed_NoDownload, whatever the
      // arguments are.
      return InstallerJob.Status.Installed_NoDownload;
    }
  }
}
