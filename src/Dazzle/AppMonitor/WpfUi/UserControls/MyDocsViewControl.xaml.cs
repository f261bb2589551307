/*
 * Shows the current folder's documents as tiles and handles opening files, flying into and out of
 * folders, and entering or leaving shared folders, with animations throughout. LazyInit runs from
 * both Loaded and LayoutUpdated. It keeps looking until it finds the tile panel, its scroller and
 * the view model, then wires the scroll-snapping timer and the mouse and scroll handlers.
 * Navigation methods share state through the view model's CurrentDocsFolder and MyDocuments, plus
 * the _ShowingShare flag and topFolderPos. RealScrollChanged and FakeScrollChanged keep two scroll
 * viewers in proportion, using preventLoop to stop them from driving each other endlessly.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using Dazzle.CustomMessageBox;
using Dazzle.AppMonitor.WpfUi.WpfUtils;
using DM = Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.UserControls
{
    /// <summary>
    /// Interaction logic for MyDocsViewControl.xaml
    /// </summary>
    public partial class MyDocsViewControl : DazzleUserControl
    {
        /// <summary>
        /// Height of one tile row. Snap targets, the centering margin in DoResize, the faded-edge
        /// bands and the top margin that makes room for the folder header are all derived from it.
        /// </summary>
        private const double rowHeight = 148.0;
        private const double marginLeft = 25.0;
        private const double marginTop = 0.0;

        /// <summary>
        /// Holds the most recently constructed control, because the constructor overwrites it each
        /// time.
        /// </summary>
        public static MyDocsViewControl instance;
        /// <summary>
        /// LazyInit runs on every layout pass, so this flag ensures OnLogoClicked is subscribed to
        /// LogoClicked only once.
        /// </summary>
        private bool m_addedLogoClicked = false;

        /// <summary>
        /// Works as a one-shot stepping timer. Each tick stops it and scrolls to autoScrollTo. The
        /// ScrollChanged that follows calls ExtendScroll, which computes the next step and restarts
        /// the timer. Scrolling therefore moves in small steps until the offset lands on a row
        /// boundary.
        /// </summary>
        private DispatcherTimer autoScrollTimer = new DispatcherTimer();
        /// <summary>
        /// This is the offset for the next timer tick, at most 6 px away, not the final row
        /// boundary.
        /// </summary>
        private double autoScrollTo;

        private VirtualizingTilePanel tilePanel;

        private ScrollViewer scroller;
        /// <summary>
        /// Opacity mask built once by ShowFadedEdges. stop1 and stop4 are the two stops whose color
        /// is animated between transparent and black.
        /// </summary>
        private LinearGradientBrush omask;
        private GradientStop stop1, stop4;
        /// <summary>
        /// Set while the left button is held on the scroller. During that time ExtendScroll still
        /// computes targets but does not start the timer, so a thumb drag isn't fought.
        /// Scroller_MouseUp starts the timer again.
        /// </summary>
        private bool scrollerMouseDown = false;
        /// <summary>
        /// Starts as NaN, which compares unequal to every value, so the first DoResize always
        /// applies a margin.
        /// </summary>
        private double currentTargetMargin = double.NaN;

        private readonly TimeSpan openFolderAnimationTime = TimeSpan.FromMilliseconds(600);
        private readonly TimeSpan closeFolderAnimationTime = TimeSpan.FromMilliseconds(600);
        /// <summary>
        /// Window-relative position of the tile last opened from a root-level folder. FlyToClose
        /// flies the folder back here and uses its Y for nested levels.
        /// </summary>
        private Point topFolderPos;
        /// <summary>
        /// True from OpenShare until CloseShare completes. It changes how FlyToClose behaves when
        /// it returns to the root.
        /// </summary>
        private bool _ShowingShare = false;
        /// <summary>
        /// Set by RealScrollChanged just before it scrolls the fake scroller, so the
        /// FakeScrollChanged that follows is skipped once instead of scrolling the real scroller
        /// back.
        /// </summary>
        private bool preventLoop;


        public MyDocsViewControl()
        {
            instance = this;

            // ClearDesignTimeData runs after InitializeComponent, so the loaded XAML exists when
            // it is called.
            InitializeComponent();
            ClearDesignTimeData();
            this.Loaded += new RoutedEventHandler(MyDocsViewControl_Loaded);
            this.LayoutUpdated += new EventHandler(MyDocsViewControl_LayoutUpdated);

            // The commands of the documents' context menu act on the document that they are given.
            CommandBindings.Add(new CommandBinding(UiCommands.OpenDoc, (_, e) => OpenFile((DM.IFileOrFolder)e.Parameter)));
            CommandBindings.Add(new CommandBinding(UiCommands.CopyLinkDoc, (_, e) => ((DM.IFileOrFolder)e.Parameter).CopyLink()));
            // Both send commands call the item's own Send, so files and folders take the same path
            // here.
            CommandBindings.Add(new CommandBinding(UiCommands.SendFileDoc, (_, e) => ((DM.IFileOrFolder)e.Parameter).Send(ViewModel.Window)));
            CommandBindings.Add(new CommandBinding(UiCommands.SendFolderDoc, (_, e) => ((DM.IFileOrFolder)e.Parameter).Send(ViewModel.Window)));
            CommandBindings.Add(new CommandBinding(UiCommands.ShareFolderDoc, (_, e) => ((DM.IFileOrFolder)e.Parameter).InviteToFolder(ViewModel.Window)));
        }

        /// <summary>
        /// LayoutUpdated fires after every layout pass. DoResize returns early when the computed
        /// margin hasn't changed, so the margin animation is not restarted on each pass.
        /// </summary>
        void MyDocsViewControl_LayoutUpdated(object sender, EventArgs e)
        {
            LazyInit();
            if (scroller != null)
            {
                // Only reached once the scroller is found. LazyInit finds the scroller only after
                // tilePanel, so DoResize can rely on tilePanel being set.
                DoResize(new Size(scroller.ActualWidth, scroller.ActualHeight));
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Each step runs only while its target is still missing, so
        /// handlers are attached once.
        /// </summary>
        private void LazyInit()
        {
            if (tilePanel == null)
                tilePanel = XAMLUtils.GetChildrenByType(this, typeof(VirtualizingTilePanel))
                    .FirstOrDefault() as VirtualizingTilePanel;

            if (tilePanel != null && scroller == null)
            {
                // The nearest ScrollViewer above the tile panel, searched no higher than this
                // control.
                scroller = (ScrollViewer)XAMLUtils.GetAncestor(tilePanel, typeof(ScrollViewer), this);

                // 20 ms per tick with steps of at most 6 px gives snap scrolling of roughly 300 px
                // per second at most.
                autoScrollTimer.Interval = TimeSpan.FromMilliseconds(20);
                autoScrollTimer.Tick += (_, __) =>
                {
                    // Stopping first makes each Start produce exactly one tick. Edges are faded on
                    // every tick, and ExtendScroll turns them back on while motion continues.
                    autoScrollTimer.Stop();
                    ShowFadedEdges(false);
                    scroller.ScrollToVerticalOffset(autoScrollTo);
                };
                scroller.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(Scroller_MouseDown);
                scroller.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(Scroller_MouseUp);
                // Covers keyboard and shift-wheel scrolling as well as the timer's own steps,
                // which is what keeps the stepping loop running.
                scroller.ScrollChanged += new ScrollChangedEventHandler(Scroller_ScrollChanged);   // need this if the user scrolls with shift+scroll or arrow keys
            }

            // Panels aren't connected to the app until they are shown once, so this check has to wait a while
            if (ViewModel != null && !m_addedLogoClicked)
            {
                ViewModel.LogoClicked += OnLogoClicked;
                m_addedLogoClicked = true;
            }
        }

        private void MyDocsViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            LazyInit();
        }

        public void ScrollToTop()
        {
            VirtualizingTilePanel panel = XAMLUtils.GetChildrenByType(IconsView, typeof(VirtualizingTilePanel))
                .FirstOrDefault() as VirtualizingTilePanel;

            panel.ScrollToTopOfView(null);
        }

        /// <summary>
        /// Removes the ContextMenu for the items(s) that were right-clicked on
        /// </summary>
        void OnContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            ResourceContextMenuHelper.RemoveContextMenu(e);
        }

        /// <summary>
        /// Adds a ContextMenu to the item(s) that were right-clicked on
        /// </summary>
        void OnPreviewRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ResourceContextMenuHelper.AttachDocContextMenu(
                Resources["ContextMenuItemStyle"] as Style, e);
        }

        /// <summary>
        /// A viewport that shrinks (negative change) snaps down and one that grows snaps up.
        /// Otherwise, moves of more than 3 px snap in the direction of travel. Smaller moves are
        /// ignored, and so is the timer's last step whenever that step is 3 px or less.
        /// </summary>
        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ViewportHeightChange != 0)
            {
                ExtendScroll(e.ViewportHeightChange < 0);
            }
            else if (e.VerticalChange > 3)
            {
                ExtendScroll(true);
            }
            else if (e.VerticalChange < -3)
            {
                ExtendScroll(false);
            }
        }

        /// <summary>
        /// Example going down from offset 300: ceil(300/148)*148 = 444, delta 144 is capped to 6,
        /// so the tick scrolls to 306. The 6 px change calls this again, and so on up to 444. There
        /// the target equals the offset, so stepping ends and the edges fade.
        /// </summary>
        private void ExtendScroll(bool down)
        {
            autoScrollTimer.Stop();
            double newTarget;
            if (down)
            {
                // Capped so the snap never aims past the bottom of the scrollable range.
                newTarget = Math.Ceiling(scroller.VerticalOffset / rowHeight) * rowHeight;
                newTarget = Math.Min(newTarget, scroller.ExtentHeight - scroller.ViewportHeight);
            }
            else
            {
                // Example going up from offset 300: floor gives 296, the 4 px step lands there,
                // and the next call finds the offset already on target.
                newTarget = Math.Floor(scroller.VerticalOffset / rowHeight) * rowHeight;
            }
            if (newTarget == scroller.VerticalOffset)
            {
                // Already on a row boundary: record it and fade the edges instead of starting
                // another step.
                autoScrollTo = newTarget;
                ShowFadedEdges(false);
                return;
            }
            ShowFadedEdges(true);

            double delta = newTarget - scroller.VerticalOffset;
            // Keeps the direction but limits each step to 6 px, so the snap plays as a short
            // scroll rather than a jump.
            delta = Math.Sign(delta) * Math.Min(Math.Abs(delta), 6.0);
            autoScrollTo = scroller.VerticalOffset + delta;
            // While the mouse is down only autoScrollTo is updated. Scroller_MouseUp later starts
            // the timer toward it.
            if (!scrollerMouseDown)
                autoScrollTimer.Start();
        }

        /// <summary>
        /// Whole rows are shown fully. The leftover band above and below them runs from transparent
        /// at the edge toward the color of stop1 or stop4, then turns black at the band's inner
        /// edge. While moving, those stops are black, so partial rows fade into view. At rest, they
        /// become transparent and the partial rows are hidden.
        /// </summary>
        private void ShowFadedEdges(bool isMoving)
        {
            if (omask == null)
            {
                omask = new LinearGradientBrush()
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };
                stop1 = new GradientStop(Colors.Transparent, 0.0);
                stop4 = new GradientStop(Colors.Transparent, 0.0);
                omask.GradientStops.Add(new GradientStop(Colors.Transparent, 0.0));
                omask.GradientStops.Add(stop1);
                omask.GradientStops.Add(new GradientStop(Colors.Black, 0.00));
                omask.GradientStops.Add(new GradientStop(Colors.Black, 0.00));
                omask.GradientStops.Add(stop4);
                omask.GradientStops.Add(new GradientStop(Colors.Transparent, 1.0));

                // find the grid inside scroller with more than one row
                // (with a MaxHeight)
                Grid innerMostGrid = XAMLUtils.GetChildrenByType(scroller, typeof(Grid))
                    .Skip(1).FirstOrDefault() as Grid;

                // apply the mask
                innerMostGrid.OpacityMask = omask;
            }

            // Example: height 500 holds 3 rows (444 px), fraction 0.888, so newMask is 0.056. That
            // gives a 28 px band at the top and the bottom. The offsets are recomputed on every
            // call because the height can change.
            double viewportHeight = scroller.ActualHeight;
            double rowsHeight = Math.Floor(viewportHeight / rowHeight) * rowHeight;
            double rowsFraction = rowsHeight / viewportHeight;
            double newMask = (1 - rowsFraction) / 2.0;

            omask.GradientStops[1].Offset = newMask;
            omask.GradientStops[2].Offset = newMask;
            omask.GradientStops[3].Offset = 1 - newMask;
            omask.GradientStops[4].Offset = 1 - newMask;

            if (isMoving)
            {
                // jump directly to black
                var colorAnim = new ColorAnimation(Colors.Black, TimeSpan.Zero, FillBehavior.HoldEnd);
                var colorAnimClock = colorAnim.CreateClock();
                stop1.ApplyAnimationClock(GradientStop.ColorProperty, colorAnimClock);

                var colorAnim2 = new ColorAnimation(Colors.Black, TimeSpan.Zero, FillBehavior.HoldEnd);
                var colorAnimClock2 = colorAnim2.CreateClock();
                stop4.ApplyAnimationClock(GradientStop.ColorProperty, colorAnimClock2);
            }
            else
            {
                // fade smoothly to transparent
                var colorAnim = new ColorAnimation(Colors.Transparent, TimeSpan.FromMilliseconds(300), FillBehavior.HoldEnd);
                var colorAnimClock = colorAnim.CreateClock();
                stop1.ApplyAnimationClock(GradientStop.ColorProperty, colorAnimClock);

                var colorAnim2 = new ColorAnimation(Colors.Transparent, TimeSpan.FromMilliseconds(300), FillBehavior.HoldEnd);
                var colorAnimClock2 = colorAnim2.CreateClock();
                stop4.ApplyAnimationClock(GradientStop.ColorProperty, colorAnimClock2);
            }
        }

        /// <summary>
        /// Centers whole rows vertically by giving the tile panel equal top and bottom margins.
        /// Example: height 500 yields 444 px of rows and 28 px margins. The change animates over
        /// 300 ms and holds at the end.
        /// </summary>
        private void DoResize(Size newSize)
        {
            Thickness original = tilePanel.Margin;
            double rowsHeight = Math.Floor(newSize.Height / rowHeight) * rowHeight;
            double newTopBottom = (newSize.Height - rowsHeight) / 2.0;
            if (newTopBottom == currentTargetMargin)
                return;

            // Left and right are carried over from the panel's current margin, so only the
            // vertical margins change.
            Thickness newMargin = new Thickness(original.Left, newTopBottom, original.Right, newTopBottom);
            currentTargetMargin = newTopBottom;

            var t = TimeSpan.FromMilliseconds(300);
            var anim = new ThicknessAnimation(newMargin, t, FillBehavior.HoldEnd);
            var ac = anim.CreateClock();
            tilePanel.ApplyAnimationClock(MarginProperty, ac);
        }

        private void Scroller_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                scrollerMouseDown = true;
        }

        private void Scroller_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                scrollerMouseDown = false;

                // Starts the snap that was held back during the press, aiming at the target
                // computed by the last ExtendScroll.
                if (!autoScrollTimer.IsEnabled)
                    autoScrollTimer.Start();
            }
        }

        /// <summary>
        /// The clicked element's DataContext is taken as the item. Clicking the open folder's own
        /// tile goes up: a folder with no parent closes the share with animation, and any other
        /// folder flies closed. Other folders fly open and files are opened.
        /// </summary>
        private void OpenFileOrFolder(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearCurrentSearchResult();

            FrameworkElement elem = e.OriginalSource as FrameworkElement;
            if (elem != null)
            {
                DM.IFileOrFolder doc = (DM.IFileOrFolder)elem.DataContext;

                if (doc == ViewModel.CurrentDocsFolder)
                {
                    if (ViewModel.CurrentDocsFolder.Parent == null)
                        CloseShare(true);
                    else
                        FlyToClose();
                }
                else if (doc.IsFolder)
                {
                    FlyToOpen(doc);
                }
                else
                {
                    OpenFile(doc);
                }
            }
        }

        /// <summary>
        /// With no local path, the file is downloaded first and the returned path is used. An empty
        /// result shows the general not-found message. The file is then started only if it exists
        /// on disk, otherwise a not-synced message is shown. Any exception, including one from
        /// Download, is traced and shown as the general message.
        /// </summary>
        private void OpenFile(DM.IFileOrFolder file)
        {
            string localPath = file.LocalPath;
            try
            {
                if (string.IsNullOrEmpty(localPath))
                {
                    // download it
                    DB.Tracer.UI.Trace("Attempting to download " + file.Name);
                    localPath = file.Download();
                    if (string.IsNullOrEmpty(localPath))
                    {
                        DB.Tracer.UI.Trace("Download failed.");
                        CustomMessageBox.MessageBoxProvider.Show(WpfAppPickerRes.Resource.MyDocsViewControl_FileNotFoundTitle, WpfAppPickerRes.Resource.MyDocsViewControl_FileNotFoundGeneral, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                DB.Tracer.UI.Trace("Starting local path: " + localPath);

                if (File.Exists(localPath))
                {
                    // Process.Start with a path opens the file with its associated application.
                    // The using disposes the returned Process handle straight away.
                    using (System.Diagnostics.Process.Start(localPath)) { }
                }
                else
                {
                    CustomMessageBox.MessageBoxProvider.Show(WpfAppPickerRes.Resource.MyDocsViewControl_FileNotFoundTitle, WpfAppPickerRes.Resource.MyDocsViewControl_NotSyncedMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                DB.Tracer.UI.Trace("OpenFile exception:\n{0}", e.ToString());
                CustomMessageBox.MessageBoxProvider.Show(WpfAppPickerRes.Resource.MyDocsViewControl_FileNotFoundTitle, WpfAppPickerRes.Resource.MyDocsViewControl_FileNotFoundGeneral, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BackFolder(object sender, RoutedEventArgs e)
        {
            FlyToClose();
        }

        /// <summary>
        /// Compares each element's DataContext to the folder by reference and looks only at
        /// elements currently in the panel's Children. It returns null when none match.
        /// </summary>
        private FrameworkElement FindChild(DM.IFileOrFolder folder)
        {
            foreach (var obj in tilePanel.Children)
            {
                FrameworkElement elem = obj as FrameworkElement;
                if (elem != null && elem.DataContext == folder)
                {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// Focuses the folder, then flies a copy of its tile along an arc to the header corner
        /// while the contents fade out and the header folders slide away. When the vertical motion
        /// finishes, postFly switches the view model to the folder and fades the contents back in.
        /// A failure in MakeFocused, or a tile that can't be found, ends the call without
        /// animating.
        /// </summary>
        internal void FlyToOpen(DM.IFileOrFolder folder)
        {
            ViewModel.ClearCurrentSearchResult();

            if (!folder.IsFolder)
                return;
            try
            {
                folder.MakeFocused();
            }
            catch (Exception)
            {
                return;
            }

            FrameworkElement found = FindChild(folder);
            if (found == null)
                return;

            // position of folder to open
            Point position = tilePanel.GetActualPosition(folder);

            // position relative to whole window
            Point gposition = tilePanel.TransformToAncestor(LayoutRoot).Transform(position);
            // The flying copy starts exactly over the original tile, in LayoutRoot coordinates.
            FlyFolderTranslateTransform.SetValue(TranslateTransform.XProperty, gposition.X);
            FlyFolderTranslateTransform.SetValue(TranslateTransform.YProperty, gposition.Y);

            ViewModel.FlyFolder = folder;
            FlyFolder.Visibility = System.Windows.Visibility.Visible;

            // prepare animations
            // ----------------

            Point cornerPos = new Point(54, -9);

            PathFigure mainPathFigure = new PathFigure();
            mainPathFigure.StartPoint = new Point(gposition.X, gposition.Y);

            // Arc radii are the distance to the corner, clamped at zero because Size rejects
            // negative values. Example: a tile at (400, 300) gives radii (346, 309).
            double w = gposition.X - cornerPos.X;
            double h = gposition.Y - cornerPos.Y;
            if (w < 0) w = 0;
            if (h < 0) h = 0;
            var arcSegment = new ArcSegment(
                cornerPos,
                new Size(w, h),
                0,
                false,
                SweepDirection.Counterclockwise,
                false);

            mainPathFigure.Segments.Add(arcSegment);

            PathGeometry mainPathGeometry = new PathGeometry();
            mainPathGeometry.Figures.Add(mainPathFigure);

            DoubleAnimationUsingPath animationX = new DoubleAnimationUsingPath();
            animationX.PathGeometry = mainPathGeometry;
            animationX.Duration = openFolderAnimationTime;
            animationX.Source = PathAnimationSource.X;
            // The X and Y clocks follow the same path geometry with the same duration, so together
            // they trace one arc.
            var clockX = animationX.CreateClock();

            DoubleAnimationUsingPath animationY = new DoubleAnimationUsingPath();
            animationY.PathGeometry = mainPathGeometry;
            animationY.Duration = openFolderAnimationTime;
            animationY.Source = PathAnimationSource.Y;
            var clockY = animationY.CreateClock();

            // FillBehavior.Stop returns the opacity to its base value when the animation ends.
            // postFly then replaces it with a 0-to-1 fade.
            DoubleAnimation animationFade = new DoubleAnimation(1.0, 0.1, openFolderAnimationTime, FillBehavior.Stop);
            var clockFade = animationFade.CreateClock();

            var marginAnimation = new System.Windows.Media.Animation.ThicknessAnimation(new Thickness(-40, 0, 0, 0), openFolderAnimationTime, FillBehavior.Stop);
            var clockMargin = marginAnimation.CreateClock();

            var opacityAnimation = new DoubleAnimation(0.0, openFolderAnimationTime, FillBehavior.Stop);
            var clockOpacity = opacityAnimation.CreateClock();


            // after animations:
            // -----------------
            EventHandler postFly = null;
            postFly = (_, __) =>
            {
                // set the container's location
                ContentsContainer.Margin = new Thickness(ContentsContainer.Margin.Left, rowHeight, 0, 0);

                HeaderFolderContainer.Visibility = Visibility.Visible;
                ViewModel.CurrentDocsFolder = folder;
                ViewModel.MyDocuments = folder.Contents;
                // Removes itself so the handler runs only once for this clock.
                clockY.Completed -= postFly;

                FlyFolder.Visibility = Visibility.Hidden;

                // make ContentsContainer visible again
                var fader = new DoubleAnimation(0.0, 1.0, openFolderAnimationTime, FillBehavior.Stop);
                var clockf = fader.CreateClock();
                ContentsContainer.ApplyAnimationClock(Grid.OpacityProperty, clockf);
            };
            // Completion is tracked on the Y clock only. X shares its duration, so both finish
            // together.
            clockY.Completed += postFly;

            // Recorded only for folders opened from the root, which is the position FlyToClose
            // returns root-level folders to.
            if (folder.Parent.IsRoot)
            {
                topFolderPos = gposition;
            }

            // ----------------
            found.Visibility = Visibility.Collapsed;

            FlyFolderTranslateTransform.ApplyAnimationClock(TranslateTransform.XProperty, clockX);
            FlyFolderTranslateTransform.ApplyAnimationClock(TranslateTransform.YProperty, clockY);
            ContentsContainer.ApplyAnimationClock(Grid.OpacityProperty, clockFade);
            HeaderFolders.ApplyAnimationClock(Canvas.MarginProperty, clockMargin);
            HeaderFolders.ApplyAnimationClock(Canvas.OpacityProperty, clockOpacity);
        }

        /// <summary>
        /// Jumps without animation to the folder holding the result: the result itself if it is a
        /// folder, otherwise its parent. For a file it then scrolls that file into view. Root shows
        /// no header and no top margin, while other folders show the header and a one-row margin.
        /// </summary>
        internal void FlyToSearchResult(DM.IFileOrFolder result, DM.IFileOrFolder resultParent)
        {
            DM.IFileOrFolder folder, file;
            if (result.IsFolder)
            {
                folder = result;
                file = null;
            }
            else
            {
                folder = resultParent;
                file = result;
            }

            // Change the level instantly, fly to the file instantly
            if (folder.IsRoot)
            {
                ViewModel.CurrentDocsFolder = folder;
                ViewModel.MyDocuments = ViewModel.CurrentDocsFolder.Contents;
                HeaderFolderContainer.Visibility = Visibility.Hidden;
                ContentsContainer.Margin = new Thickness(ContentsContainer.Margin.Left, 0, 0, 0);
            }
            else
            {
                ViewModel.CurrentDocsFolder = folder;
                ViewModel.MyDocuments = ViewModel.CurrentDocsFolder.Contents;
                HeaderFolderContainer.Visibility = Visibility.Visible;
                ContentsContainer.Margin = new Thickness(ContentsContainer.Margin.Left, rowHeight, 0, 0);
            }

            if (file != null && tilePanel != null)
                tilePanel.ScrollToTopOfView(file);
        }

        /// <summary>
        /// Goes up one level. The contents fade to 0.1, the flying copy moves back toward the
        /// parent's tile, and when the fade ends postFly switches the view model to the parent.
        /// </summary>
        internal void FlyToClose()
        {
            ViewModel.ClearCurrentSearchResult();

            if (ViewModel.CurrentDocsFolder.Parent == null)   // already at the top.
                return;

            try
            {
                // If the parent can't be focused, the view moves up to it and tries again from
                // there. Example: at C under B under A, a failure on B makes B current and retries
                // with A. This stops at a folder with no parent.
                ViewModel.CurrentDocsFolder.Parent.MakeFocused();
            }
            catch (Exception)
            {
                ViewModel.CurrentDocsFolder = ViewModel.CurrentDocsFolder.Parent;
                FlyToClose();   // try again
                return;
            }

            var f = new DoubleAnimation(1.0, 0.1, closeFolderAnimationTime, FillBehavior.Stop);
            var clockF = f.CreateClock();

            var tmAnim = new ThicknessAnimation(new Thickness(-30, 0, 0, 0), new Thickness(0, 0, 0, 0), closeFolderAnimationTime, FillBehavior.Stop);
            var clockTM = tmAnim.CreateClock();

            var opAnim = new DoubleAnimation(0, 1.0, closeFolderAnimationTime, FillBehavior.Stop);
            var clockOP = opAnim.CreateClock();

            EventHandler postFly = null;
            // Runs when the 600 ms fade ends. It restores opacity with a short fade, moves
            // CurrentDocsFolder up and loads its contents. At the root it either closes a showing
            // share or removes the header margin, and it hides the header and the flying copy.
            postFly =
                (_, ___) =>
                {
                    var fader = new DoubleAnimation(0.1, 1.0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop);
                    var clockf = fader.CreateClock();
                    ContentsContainer.ApplyAnimationClock(Grid.OpacityProperty, clockf);

                    if (ViewModel.CurrentDocsFolder.Parent == null)
                        return;

                    ViewModel.CurrentDocsFolder = ViewModel.CurrentDocsFolder.Parent;
                    ViewModel.MyDocuments = ViewModel.CurrentDocsFolder.Contents;

                    if (ViewModel.CurrentDocsFolder.IsRoot)
                    {
                        if (_ShowingShare)
                            CloseShare();
                        else
                            ContentsContainer.Margin = new Thickness(ContentsContainer.Margin.Left, 0, 0, 0);

                        HeaderFolderContainer.Visibility = Visibility.Hidden;
                        ContentsContainer.Background = Brushes.Transparent;
                        FlyFolder.Visibility = Visibility.Hidden;
                    }

                    ScrollToTop();
                    // Removes itself so the handler runs only once for this clock.
                    clockF.Completed -= postFly;    // bug fix: Completed is happening multiple times
                };
            clockF.Completed += postFly;

            ContentsContainer.ApplyAnimationClock(Grid.OpacityProperty, clockF);

            // Returning to the root hides the header at once rather than after the fade.
            if (ViewModel.CurrentDocsFolder.Parent.IsRoot)
            {
                HeaderFolderContainer.Visibility = Visibility.Hidden;
            }

            // The fly is skipped only when a share is showing and its parent is the root; in that
            // case postFly closes the share instead.
            if (!_ShowingShare || !ViewModel.CurrentDocsFolder.Parent.IsRoot)
            {
                // Where we fly to depends on whether we're showing the root directory, or just a nested folder
                Point cornerPos = new Point(54, -9);
                Point destination;
                bool isRoot;
                if (ViewModel.CurrentDocsFolder.Parent.IsRoot)
                {
                    destination = topFolderPos;
                    isRoot = true;
                }
                else
                {
                    // Nested levels have no tile position to return to, so they use the control's
                    // horizontal center at the height of topFolderPos.
                    destination = new Point(ActualWidth / 2, topFolderPos.Y);
                    isRoot = false;

                    // make the FlyFolder disappear later
                    var fadeSwitcher = new DoubleAnimation(0.0, TimeSpan.FromMilliseconds(150), FillBehavior.Stop);
                    var clock3 = fadeSwitcher.CreateClock();
                    EventHandler clock3Done = null;
                    clock3Done = (_, __) =>
                    {
                        FlyFolder.Visibility = Visibility.Hidden;
                        clock3.Completed -= clock3Done;
                    };
                    clock3.Completed += clock3Done;
                    FlyFolder.ApplyAnimationClock(Grid.OpacityProperty, clock3);
                }

                // Position FlyFolder on top of current folder. It'll shrink away to the position of the target folder.
                FlyFolderTranslateTransform.SetValue(TranslateTransform.XProperty, cornerPos.X);
                FlyFolderTranslateTransform.SetValue(TranslateTransform.YProperty, cornerPos.Y);

                ViewModel.FlyFolder = ViewModel.CurrentDocsFolder;
                FlyFolder.Visibility = Visibility.Visible;

                // prepare animations

                PathFigure mainPathFigure = new PathFigure();
                mainPathFigure.StartPoint = cornerPos;

                double w = destination.X - cornerPos.X;
                double h = destination.Y - cornerPos.Y;
                if (w < 0) w = 0;
                if (h < 0) h = 0;
                var arcSegment = new ArcSegment(
                    destination,
                    new Size(w, h),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    false);

                mainPathFigure.Segments.Add(arcSegment);

                PathGeometry mainPathGeometry = new PathGeometry();
                mainPathGeometry.Figures.Add(mainPathFigure);

                var cx = new DoubleAnimationUsingPath()
                {
                    PathGeometry = mainPathGeometry,
                    Duration = closeFolderAnimationTime,
                    Source = PathAnimationSource.X,
                }.CreateClock();

                var cy = new DoubleAnimationUsingPath()
                {
                    PathGeometry = mainPathGeometry,
                    Duration = closeFolderAnimationTime,
                    Source = PathAnimationSource.Y,
                }.CreateClock();
                // The arc movement is applied only when returning to the root.
                if (isRoot)
                {
                    FlyFolderTranslateTransform.ApplyAnimationClock(TranslateTransform.XProperty, cx);
                    FlyFolderTranslateTransform.ApplyAnimationClock(TranslateTransform.YProperty, cy);
                }
            }

            // hide the header
            if (!ViewModel.CurrentDocsFolder.Parent.IsRoot)
            {
                HeaderFolders.ApplyAnimationClock(Canvas.MarginProperty, clockTM);
                HeaderFolders.ApplyAnimationClock(Canvas.OpacityProperty, clockOP);
            }
        }

        /// <summary>
        /// The handler is invoked directly with null arguments rather than attached to an event. It
        /// makes the share current, shows the header, moves this control 300 px right on a linen
        /// background, and fades and slides it in. After the slide it scrolls to itemToScrollTo
        /// when one is given.
        /// </summary>
        internal void OpenShare(DM.IFileOrFolder share, DM.IFileOrFolder itemToScrollTo)
        {
            EventHandler showShare = null;
            showShare = (_, __) =>
            {
                ViewModel.CurrentDocsFolder = share;
                ViewModel.MyDocuments = share.Contents;

                // show folder stuff
                HeaderFolderContainer.Visibility = Visibility.Visible;
                ContentsContainer.Margin = new Thickness(0, rowHeight, 0, 0);

                // we are now showing a share
                _ShowingShare = true;

                // move the root of this doc browser +300px to the right
                Margin = new Thickness(300 + 0, 0.0, 0, -64.0);

                // show the linen background
                Linen.Visibility = Visibility.Visible;

                // fade in 
                var fader = new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(300), FillBehavior.Stop);
                var clock1 = fader.CreateClock();
                ApplyAnimationClock(Grid.OpacityProperty, clock1);

                var translater = new DoubleAnimation(-100.0, 0.0, TimeSpan.FromMilliseconds(300), FillBehavior.Stop);
                var clock2 = translater.CreateClock();
                EventHandler doneFadeIn = null;
                doneFadeIn = (_x, _y) =>
                {
                    // The slide uses FillBehavior.Stop, so X returns to its base value afterward.
                    // Setting the base to 0 fixes the final position.
                    RootTranslate.X = 0.0;
                    if (itemToScrollTo != null && tilePanel != null)
                        tilePanel.ScrollToTopOfView(itemToScrollTo);
                    clock2.Completed -= doneFadeIn;
                };
                RootTranslate.ApplyAnimationClock(TranslateTransform.XProperty, clock2);
                clock2.Completed += doneFadeIn;
            };
            showShare.Invoke(null, null);
        }

        public void CloseShare()
        {
            CloseShare(false);
        }

        /// <summary>
        /// Does nothing unless a share is showing. With animate, the control slides left by its own
        /// width over 300 ms before the layout is reset. Without it, the reset runs at once and
        /// clock2 stays null, so no unsubscription is attempted.
        /// </summary>
        public void CloseShare(bool animate)
        {
            ViewModel.ClearCurrentSearchResult();

            if (_ShowingShare)
            {
                AnimationClock clock2 = null;
                EventHandler doneFadeOut = null;
                doneFadeOut = (_x, _y) =>
                {
                    RootTranslate.X = 0.0;
                    _ShowingShare = false;
                    // Reloads the contents of CurrentDocsFolder as it stands, because this method
                    // doesn't change which folder is current.
                    ViewModel.MyDocuments = ViewModel.CurrentDocsFolder.Contents;

                    // hide folder stuff
                    HeaderFolderContainer.Visibility = Visibility.Hidden;
                    ContentsContainer.Margin = new Thickness(0, 0, 0, 0);

                    // move the root of this doc browser back to where it belongs
                    Margin = new Thickness(0.0, 0.0, 0, 0);

                    // hide the linen background
                    this.Background = Brushes.Transparent;
                    ContentsContainer.Background = Brushes.Transparent;
                    Linen.Visibility = Visibility.Collapsed;

                    if (clock2 != null)
                    {
                        clock2.Completed -= doneFadeOut;
                    }
                };
                if (animate)
                {
                    clock2 = new DoubleAnimation(0.0, -(this.ActualWidth), TimeSpan.FromMilliseconds(300), FillBehavior.Stop).CreateClock();
                    clock2.Completed += doneFadeOut;
                    RootTranslate.ApplyAnimationClock(TranslateTransform.XProperty, clock2);
                }
                else
                {
                    doneFadeOut(null, null);
                }
            }
        }

        /// <summary>
        /// Acts on the currently open folder, not on a clicked item. Without a current folder it
        /// only writes a trace.
        /// </summary>
        internal void SendFolder(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearCurrentSearchResult();
            if (ViewModel.CurrentDocsFolder == null)
            {
                DB.Tracer.UI.Trace("No CurrentDocsFolder?");
                return;
            }

            ViewModel.CurrentDocsFolder.Send(ViewModel.Window);
        }

        internal void InviteToFolder(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearCurrentSearchResult();
            if (ViewModel.CurrentDocsFolder == null)
            {
                DB.Tracer.UI.Trace("No CurrentDocsFolder?");
                return;
            }

            ViewModel.CurrentDocsFolder.InviteToFolder(ViewModel.Window);
        }

        /// <summary>
        /// A subscribed item directly under the root that isn't the home directory is unsubscribed
        /// after a warning. Any other item is deleted after a standard message box whose default is
        /// Cancel. The Parent null check comes before Parent.IsRoot is read.
        /// </summary>
        internal void DeleteDoc(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearCurrentSearchResult();

            FrameworkElement elem = e.OriginalSource as FrameworkElement;
            if (elem != null)
            {
                MessageBoxResult result;

                var doc = (DM.IFileOrFolder)elem.DataContext;

                if (doc.IsSubscribed && !doc.IsHomeDir && doc.Parent != null && doc.Parent.IsRoot)
                {
                    result = CustomMessageBox.MessageBoxProvider.Show(
                        WpfAppPickerRes.Resource.MyDocsViewControl_UnsubscribeTitle,
                        string.Format(WpfAppPickerRes.Resource.MyDocsViewControl_UnsubscribeMessage, doc.Name),
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning);

                    if (result == MessageBoxResult.OK)
                    {
                        doc.Unsubscribe();
                        // Only the unsubscribe path refreshes here; Delete is called without a
                        // refresh in this method.
                        ViewModel.RefreshDocs(true); // 'True' to force a refresh, but if Unsubscribe fails, we just end up reloading the data
                    }
                } 
                else
                {
                    result = MessageBox.Show(
                        string.Format(WpfAppPickerRes.Resource.MyDocsViewControl_DeleteMessage, doc.Name),
                        WpfAppPickerRes.Resource.MyDocsViewControl_DeleteTitle,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning, MessageBoxResult.Cancel);

                    if (result == MessageBoxResult.OK)
                    {
                        doc.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// this scrolls the custom DoubleScrollViewer based on the default scroll viewer. It uses its offsets to accomodate the extra height of the 
        /// end of the list. In case that height is smaller than the viewport of the main content scroll viewer, the toppart scroller is hidden.
        /// </summary>
        private void RealScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Both scrollers are found by name among the named children of the nearest Grid above
            // the real scroller. Without "FakeScroll" nothing happens.
            var realScroller = (ScrollViewer)sender;
            var grid = (FrameworkElement)XAMLUtils.GetAncestor(realScroller, typeof(Grid));

            var fakeScroller = XAMLUtils.FindChildrenWithProperty(grid, FrameworkElement.NameProperty)
                                                     .FirstOrDefault(c => c.Name == "FakeScroll") as ScrollViewer;
            if (fakeScroller == null)
            {
                return;
            }

            // the extent and viewportheight of the fake scroller, which behaves as the real master
            var extent = fakeScroller.ExtentHeight;
            var viewport = fakeScroller.ViewportHeight;

            // clumps containers trying to showing a lot of content (mostly for search)
            if (e.ExtentHeightChange != 0)
            {
                var contents = XAMLUtils.FindChildrenWithProperty(grid, FrameworkElement.NameProperty)
                            .FirstOrDefault(c => c.Name == "FakeContents") as Grid;
                
                if (contents != null)
                {
                    // The fake contents take the real extent, clamped to MaxHeight, and that
                    // clamped height becomes the extent used below.
                    contents.Height = extent = Math.Min(e.ExtentHeight, contents.MaxHeight);
                }
            }

            // hides scroller when the viewport of the main scroller is higher than the extent of the real content
            if (realScroller.ViewportHeight >= realScroller.ExtentHeight)
            {
                fakeScroller.Visibility = Visibility.Collapsed;
            }
            else
            {
                fakeScroller.Visibility = Visibility.Visible;
            }

            // calculates the offset
            var targetOffset = (e.VerticalOffset / (e.ExtentHeight - e.ViewportHeight) * (extent - viewport));

            // there are weird cases where double.naN is calculated, making the upper 'patched' scrollviewer's scroll dissapear
            if (fakeScroller.VerticalOffset != targetOffset && !double.IsNaN(targetOffset))
            {
                // avoids cyclic scrolling
                preventLoop = true;
                fakeScroller.ScrollToVerticalOffset(targetOffset);
            }
        }

        /// <summary>
        /// this scrolls the default scroll viewer based on the custom DoubleScrollViewer and its offsets. 
        /// </summary>
        private void FakeScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // avoids cyclic scrolling
            if (preventLoop)
            {
                preventLoop = false;
                return;
            }

            var fakeScroller = (ScrollViewer)sender;
            var fakeGrid = (FrameworkElement)XAMLUtils.GetAncestor(fakeScroller, typeof(Grid));

            // searchs the FakeScroller horizontal scrollviewer
            var realScroller = XAMLUtils.FindChildrenWithProperty(fakeGrid, FrameworkElement.NameProperty)
                                                  .FirstOrDefault(c => c.Name == "RealScroll") as ScrollViewer;
            if (realScroller == null)
            {
                return;
            }

            // calculates the offset
            var fraction = (e.VerticalOffset / (e.ExtentHeight - e.ViewportHeight));


            var targetOffset = (realScroller.ExtentHeight - realScroller.ViewportHeight) * fraction;
            
            // there are weird cases where double.naN is calculated, making the upper 'patched' scrollviewer's scroll dissapear
            if (realScroller.VerticalOffset != targetOffset && !double.IsNaN(targetOffset))
            {
                realScroller.ScrollToVerticalOffset(targetOffset);
            }
        }

        /// <summary>
        /// Subscribed once in LazyInit. It only clears the current search result, and only while
        /// the view type is Docs.
        /// </summary>
        private void OnLogoClicked(object sender, EventArgs e)
        {
            // If the user is watching search results scroll up to the top-level of the menu (but don't scroll while viewing an application)
            if (ViewModel.ViewType == ViewType.Docs)
                ViewModel.ClearCurrentSearchResult();
        }
    }
}
