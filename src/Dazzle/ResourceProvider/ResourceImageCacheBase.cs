using System;
using System.Drawing;
using System.Xml;
using Dazzle.DB;

namespace Dazzle.ResourceProvider
{
    /// <summary>
    /// A resource whose details (icons, file types) come from its store when first needed. Its
    /// icons are kept in the on-disk ImageFileCache, so they outlive the program.
    /// </summary>
    public abstract class ResourceImageCacheBase : ResourceBase
    {
        /// <summary>
        /// The details a store can give; the same bit values as the stores' own flags.
        /// </summary>
        [Flags]
        public enum Details : uint
        {
            Icon16 = 2,
            Icon32 = 4,
            Icon48 = 8,
            Icon256 = 16,
        }

        protected ResourceImageCacheBase()
        {
        }

        protected ResourceImageCacheBase(XmlElement e) : base(e)
        {
        }

        /// <summary>
        /// The details that are known.
        /// </summary>
        protected Details DetailsGot { get; private set; }

        /// <summary>
        /// The details asked of the store, whether or not it had them; they are not asked again.
        /// </summary>
        protected Details DetailsAttempted { get; private set; }

        /// <summary>
        /// The ImageFileCache key of one of the resource's images.
        /// </summary>
        protected abstract string iconKey(Details type);

        /// <summary>
        /// Asks the store for the details; the store notes what it checked and what it got.
        /// </summary>
        protected abstract void Provider_GetDetails(Details getFromNetwork, bool allowCredUI);

        protected void NoteDetailsGot(Details d)
        {
            DetailsGot |= d;
        }

        protected void NoteCheckedFromNetwork(Details d)
        {
            DetailsAttempted |= d;
        }

        /// <summary>
        /// Asks the store for those of the details that are neither known nor asked before.
        /// </summary>
        protected void GetDetails(Details d, bool allowCredUI)
        {
            var missing = d & ~(DetailsGot | DetailsAttempted);
            if (missing != 0)
                Provider_GetDetails(missing, allowCredUI);
        }

        /// <summary>
        /// Keeps the image in the cache as a PNG file.
        /// </summary>
        protected void CacheImage(Details type, Image image)
        {
            ImageFileCache.Put(iconKey(type), image);
            NoteDetailsGot(type);
            NotifyPropertyChanged("ImageFile" + type.ToString().Substring("Icon".Length));
        }

        public override string ImageFile16 { get { return ImageFile(Details.Icon16); } protected set { } }

        public override string ImageFile32 { get { return ImageFile(Details.Icon32); } protected set { } }

        public override string ImageFile48 { get { return ImageFile(Details.Icon48); } protected set { } }

        public override string ImageFile256 { get { return ImageFile(Details.Icon256); } protected set { } }

        /// <summary>
        /// The cached image, fetched from the store first when it is not in the cache yet; null when
        /// the store has none.
        /// </summary>
        string ImageFile(Details type)
        {
            var file = ImageFileCache.Get(iconKey(type));
            if (file != null)
                return file;
            try
            {
                GetDetails(type, false);
            }
            catch (Exception ex)
            {
                Tracer.Icon.UninterestingError(ex, "Cannot get {0} of {1}", type, RID);
            }
            return ImageFileCache.Get(iconKey(type));
        }
    }
}
