using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Adorner that hosts a UI control on top of an existing element -
    /// used for animation purposes. It doesn't have a Child property because
    /// an adorners children are dynamic. Instead you set SnapshotElement as the
    /// element to render (for animation).
    /// Has visual properties/translation
    /// </summary>
    public class FlyingIconAdorner : Adorner
    {
        /// <summary>
        /// The constructor adds the adorner to the layer and suspends effects, so every instance
        /// must later be passed to Detach to undo both.
        /// </summary>
        public FlyingIconAdorner(object controlContent, ControlTemplate controlTemplate,
                                 UIElement adornedElement,
                                 AdornerLayer adornerLayer) :
            base(adornedElement)
        {
            this.adornerLayer = adornerLayer;

            contentControl = new ContentControl();
            ContentControl.Content = controlContent;
            ContentControl.Template = controlTemplate;

            // Scale comes first and translation last in the group, so scaling pivots on the
            // content's own centre and the move is applied to the already scaled icon.
            contentScale = new ScaleTransform(1, 1);
            var contentSkew = new SkewTransform(0, 0);
            var contentRotation = new RotateTransform(0);
            contentTranslation = new TranslateTransform(0, 0);

            var contentGroup = new TransformGroup();
            contentGroup.Children.Add(contentScale);
            contentGroup.Children.Add(contentSkew);
            contentGroup.Children.Add(contentRotation);
            contentGroup.Children.Add(contentTranslation);

            ContentControl.RenderTransform = contentGroup;

            this.adornerLayer.Add(this);

            // This is paired with the ResumeEffects call in Detach, and suspendedEffects keeps
            // that resume from running twice.
            GraphicsGlitchAvoider.SuspendEffects();
            suspendedEffects = true;
        }

        ContentControl contentControl = null;

        /// <summary>
        /// Returns the content control that hosts the adorner
        /// </summary>
        public ContentControl ContentControl
        {
            get { return contentControl; }
        }

        /// <summary>
        /// Position for the render surface
        /// </summary>
        double left;
        double top;

        bool suspendedEffects = false;
        AdornerLayer adornerLayer = null;
        TranslateTransform contentTranslation = null;
        ScaleTransform contentScale = null;

        /// <summary>
        /// Sets the absolute position of the content element.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void SetPosition(double left, double top)
        {
            // These offsets are read by GetDesiredTransform, so the layer has to be updated for
            // the new position to take effect.
            this.left = left;
            this.top = top;

            if (adornerLayer != null)
                adornerLayer.Update(AdornedElement);
        }

        /// <summary>
        /// Sets the content position relative to the base element
        /// </summary>
        /// <param name="position"></param>
        public void SetContentPosition(Point position)
        {
            SetContentPosition(position.X, position.Y);
        }

        /// <summary>
        /// Sets the content position relative to the base element.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void SetContentPosition(double left, double top)
        {
            // This only changes the translate transform and triggers no layout pass, which suits
            // being called on every animation frame.
            if (contentTranslation != null)
            {
                contentTranslation.X = left;
                contentTranslation.Y = top;
            }
        }

        #region Required overrides for Layout Control and transform overrides

        protected override Size MeasureOverride(Size constraint)
        {
            ContentControl.Measure(constraint);
            // The scale centre is reset to half the desired size on each measure, e.g. a 48x32
            // icon scales about (24, 16), so a ScaleCenter value set earlier is overwritten at the
            // next measure.
            contentScale.CenterX = this.ContentControl.DesiredSize.Width / 2;
            contentScale.CenterY = this.ContentControl.DesiredSize.Height / 2;

            return ContentControl.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ContentControl.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // There is exactly one visual child, so the index is ignored.
            return ContentControl;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            // Applying the adorner position after the base transform makes left and top offsets
            // from the adorned element's placement in the layer.
            group.Children.Add(new TranslateTransform(left, top));
            return group;
        }

        #endregion

        #region Methods

        public void Detach()
        {
            // Because the flag is cleared first, calling Detach again never resumes effects a
            // second time.
            if (suspendedEffects)
            {
                suspendedEffects = false;
                GraphicsGlitchAvoider.ResumeEffects();
            }

            adornerLayer.Remove(this);
        }

        #endregion


        public Point ScaleCenter
        {
            get
            {
                return new Point(contentScale.CenterX, contentScale.CenterY);
            }
            set
            {
                contentScale.CenterX = value.X;
                contentScale.CenterY = value.Y;
            }
        }


        /// <summary>
        /// Takes an element and uses it to create a 'version' that
        /// can be used in an animation
        /// </summary>
        /// <param name="icon"></param>
        public static FrameworkElement SnapshotElement(FrameworkElement icon)
        {
            // The VisualBrush draws the live icon rather than a frozen bitmap, and the size is
            // taken from ActualWidth and ActualHeight, so the icon must already be laid out or the
            // copy is 0x0.
            return new Canvas()
            {
                Width = icon.ActualWidth,
                Height = icon.ActualHeight,
                Background = new VisualBrush(icon)
            };
        }
    }
}
