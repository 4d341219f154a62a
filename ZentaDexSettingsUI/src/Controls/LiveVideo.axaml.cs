/*
 * Shows one camera's live picture by repeatedly fetching still shots from a ZentaDexService on a
 * DispatcherTimer, and lets the user zoom and pan it. Setting ServerService, Camera or
 * VideoEnabled stops polling and restarts it, and it only restarts when a service, a non-negative
 * camera and the enabled flag are all present. Each timer tick awaits LoadStillShot, which sets
 * the status message and swaps in the new bitmap. On the first frame it fits the container to the
 * image's aspect ratio, and on later frames it applies PresetInfo. Zoom and pan go through
 * UpdateVideo, which clamps the view, applies a render transform and writes the view back out as
 * the comma-separated PresetInfo string. Static fields shared by every instance track the single
 * camera whose frame rate is overridden on the server.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZentaDex.Settings;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.Controls
{
    public partial class LiveVideo : UserControl
    {
        /// <summary>
        /// Raised from AdjustContainerSize after the container has been fitted to the image,
        /// carrying the new container width and height.
        /// </summary>
        public event EventHandler<VideoSizeChangedEventArgs> VideoSizeChanged;

        /// <summary>
        /// Each tick stops this timer while a frame loads, then restarts it with whatever is left
        /// of the frame interval.
        /// </summary>
        private readonly DispatcherTimer videoUpdateTimer;

        ZentaDexService serverService;
        /// <summary>
        /// frameInterval is in milliseconds between frames; 33 gives about 30 frames per second.
        /// </summary>
        int camera, frameInterval = 33;
        bool videoEnabled, videoPaused, withMotion;
        int[] motion;

        public ZentaDexService ServerService
        {
            set
            {
                // Any change restarts polling, so frames for the old value stop before frames for
                // the new one begin.
                if (serverService != value)
                {
                    StopVideo();
                    SetAndRaise(ServerServiceProperty, ref serverService, value);
                    StartVideo();
                }
            }
        }
        public int Camera
        {
            set
            {
                if (camera != value)
                {
                    StopVideo();
                    SetAndRaise(CameraProperty, ref camera, value);
                    StartVideo();
                }
            }
        }
        public bool VideoEnabled
        {
            set
            {
                if (videoEnabled != value)
                {
                    StopVideo();
                    SetAndRaise(VideoEnabledProperty, ref videoEnabled, value);
                    StartVideo();
                }
            }
        }
        public bool VideoPaused
        {
            get { return videoPaused; }
            set
            {
                if (videoPaused != value)
                    SetAndRaise(VideoPausedProperty, ref videoPaused, value);
            }
        }
        /// <summary>
        /// Only read on the next still-shot request, so no restart is needed.
        /// </summary>
        public bool WithMotion
        {
            set
            {
                SetAndRaise(WithMotionProperty, ref withMotion, value);
            }
        }
        public int [] Motion
        {
            get { return motion; }
            set
            {
                SetAndRaise(MotionProperty, ref motion, value);
            }
        }
        public int MaxFPS
        {
            set
            {
                if (value > 0)
                {
                    // Example: MaxFPS 15 gives 1000 / 15 = 66.67, rounded to 67 ms. MaxFPS 1 gives
                    // 1000 ms, which UpdateOverrideFPS treats as needing no override. Zero or
                    // negative values are ignored.
                    frameInterval = (int)Math.Round(1000.0 / value);
                    // activeCamera is -1 while stopped, and in that case the call releases any
                    // existing override instead of setting one.
                    UpdateOverrideFPS(activeCamera, frameInterval, serverService);
                }
            }
        }

        double scale = 1.0;
        bool zoomEnabled, showZoom;

        public bool ZoomEnabled
        {
            set
            {
                // Turning zoom off resets the view. UpdateVideo, which also rewrites PresetInfo,
                // runs only if the view was actually zoomed.
                if (!value)
                {
                    bool zoomed = scale > 1.0;
                    scale = 1.0;
                    translateX = translateY = 0;
                    if (zoomed) UpdateVideo(0, 0, 0);
                }
                SetAndRaise(ZoomEnabledProperty, ref zoomEnabled, value);
            }
        }
        public bool ShowZoom
        {
            set
            {
                ZoomLabel.IsVisible = value;
                SetAndRaise(ShowZoomProperty, ref showZoom, value);
            }
        }

        string presetInfo;
        public string PresetInfo
        {
            get { return presetInfo; }
            set
            {
                SetAndRaise(PresetInfoProperty, ref presetInfo, value);
            }
        }

        /// <summary>
        /// Write-only CLR properties register a getter that returns a constant, because they have
        /// no getter to read the field from.
        /// </summary>
        public static readonly DirectProperty<LiveVideo, ZentaDexService> ServerServiceProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, ZentaDexService>(nameof(ServerService), o => null, (o, v) => o.ServerService = v, null, BindingMode.OneWay);
        public static readonly DirectProperty<LiveVideo, int> CameraProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, int>(nameof(Camera), o => -1, (o, v) => o.Camera = v, 0, BindingMode.OneWay);
        public static readonly DirectProperty<LiveVideo, bool> VideoEnabledProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, bool>(nameof(VideoEnabled), o => false, (o, v) => o.VideoEnabled = v, false, BindingMode.OneWay);
        public static readonly DirectProperty<LiveVideo, bool> VideoPausedProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, bool>(nameof(VideoPaused), o => false, (o, v) => o.VideoPaused = v, false, BindingMode.OneWay);
        public static readonly DirectProperty<LiveVideo, bool> WithMotionProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, bool>(nameof(WithMotion), o => false, (o, v) => o.WithMotion = v, false, BindingMode.OneWay);
        /// <summary>
        /// OneWayToSource: the control pushes motion data from each still shot out to the bound
        /// source and accepts nothing back.
        /// </summary>
        public static readonly DirectProperty<LiveVideo, int[]> MotionProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, int[]>(nameof(Motion), o => o.Motion, null, null, BindingMode.OneWayToSource);
        public static readonly DirectProperty<LiveVideo, bool> ZoomEnabledProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, bool>(nameof(ZoomEnabled), o => false, (o, v) => o.ZoomEnabled = v, false, BindingMode.OneWay);
        public static readonly DirectProperty<LiveVideo, bool> ShowZoomProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, bool>(nameof(ShowZoom), o => true, (o, v) => o.ShowZoom = v, false, BindingMode.OneWay);
        /// <summary>
        /// TwoWay: a bound value is applied by LoadPreset on a later frame, and UpdateVideo writes
        /// the current view back out through this property.
        /// </summary>
        public static readonly DirectProperty<LiveVideo, string> PresetInfoProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, string>(nameof(PresetInfo), o => o.PresetInfo, (o, v) => o.PresetInfo = v, null, BindingMode.TwoWay);
        public static readonly DirectProperty<LiveVideo, int> MaxFPSProperty =
            AvaloniaProperty.RegisterDirect<LiveVideo, int>(nameof(MaxFPS), o => 1, (o, v) => o.MaxFPS = v, 0, BindingMode.OneWay);

        /// <summary>
        /// The static fields are shared by every LiveVideo: the camera currently overridden on the
        /// server (-1 for none), its frame interval, and a reentrancy flag guarded by the lock.
        /// </summary>
        static int currentOverrideFPSCamera = -1;
        /// <summary>
        /// The camera being polled, or -1 when stopped. LoadStillShot compares against it to
        /// discard frames that arrive after a switch.
        /// </summary>
        int activeCamera = -1;
        static readonly object updateOverrideFPSLock = new object();
        static bool inUpdateOverrideFPS = false;
        static int currentOverrideCameraFrameInterval = 33;

        public LiveVideo()
        {
            InitializeComponent();
            // The same handlers are attached to ZoomLabel so that dragging and the wheel still
            // work while the pointer is over the label.
            Video.PointerWheelChanged += Video_PointerWheelChanged;
            Video.PointerPressed += Video_PointerPressed;
            Video.PointerReleased += Video_PointerReleased;
            Video.PointerMoved += Video_PointerMoved;
            ZoomLabel.PointerWheelChanged += Video_PointerWheelChanged;
            ZoomLabel.PointerPressed += Video_PointerPressed;
            ZoomLabel.PointerReleased += Video_PointerReleased;
            ZoomLabel.PointerMoved += Video_PointerMoved;
            videoUpdateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(frameInterval), DispatcherPriority.Normal, VideoUpdateTimer_Tick);
        }

        bool Validate()
        {
            // A precondition for polling. A null service, a negative camera or disabled video
            // keeps the timer stopped.
            return serverService != null && camera >= 0 && videoEnabled;
        }

        void StartVideo()
        {
            // Clears any running state first, so a restart never stacks on top of an active
            // session.
            StopVideo();
            if (Validate())
            {
                Message.Text = VigilLocalization.GetString("IDS_WAITING_FOR_VIDEO", "Waiting for Video", false, true, false, false);
                videoUpdateTimer.Start();
                activeCamera = camera;
            }
        }
        void StopVideo()
        {
            // Does nothing when polling is already stopped.
            if (activeCamera >= 0)
            {
                activeCamera = -1;
                videoUpdateTimer.Stop();
                Video.Source = null;
                Message.Text = "";
                // Reset so that the first frame after the next start refits the container.
                videoLoaded = false;
                // activeCamera is already -1 here, so this asks UpdateOverrideFPS to release the
                // server's frame-rate override.
                UpdateOverrideFPS(activeCamera, frameInterval, serverService);
            }
        }

        async Task LoadStillShot()
        {
            if (!Validate()) return;
            // Captured before the await so that a frame requested for an earlier camera is not
            // shown if the camera changes meanwhile.
            int stillShotCamera = activeCamera;
            UpdateOverrideFPS(stillShotCamera, frameInterval, serverService);

            // Requests the container size times the zoom scale, so zoomed views get more pixels;
            // it uses the control bounds until the container has a size. Example: an 800x450
            // container at 3x asks for 2400x1350, and with an original size of 1920x1080 both
            // values are replaced by 1920x1080.
            int width = (int)(Container.Width > 0 ? (Container.Width * scale) : Bounds.Width),
                height = (int)(Container.Height > 0 ? (Container.Height * scale) : Bounds.Height);
            if ((originalWidth > 0 && width > originalWidth) || (originalHeight > 0 && height > originalHeight))
            {
                width = originalWidth;
                height = originalHeight;
            }
            Support.GetStillShotResponse response = null;
            if (serverService != null)
                response = await serverService.GetStillShot(camera, width, height, 50, withMotion);

            // A null response leaves the current picture and message unchanged.
            if (response == null) return;
            // The message is chosen in this order: authentication failure, blank camera, then
            // generic signal loss, with the reconnect time appended when it is positive.
            if (response.SignalLoss)
            {
                if (response.AuthFailed)
                    Message.Text = VigilLocalization.GetString("IDS_INVALID_USER_OR_PASSWORD", "Invalid User/Password", false, false, false, false);
                else if (response.SoftwareSignalLoss)
                    Message.Text = VigilLocalization.GetString("IDS_BLANK_CAMERA_DETECTED", "Blank Camera Detected", false, false, false, false);
                else
                {
                    Message.Text = VigilLocalization.GetString("IDS_SIGNAL_LOSS", "Signal Loss", false, false, false, false);
                    if (response.ReconnectTime > 0)
                        Message.Text += $"{Environment.NewLine}{VigilLocalization.GetString("IDS_RECONNECTING", "Reconnecting", false, true, false, false)}{response.ReconnectTime}";
                }
            }
            else if ((response.ImageBytes?.Length ?? 0) > 10 || response.NotCapturing)
            {
                Message.Text = "";
            }
            // The shade covers the video whenever any message text is present.
            Shade.IsVisible = !string.IsNullOrEmpty(Message.Text);

            // The image is replaced only if the camera polled is still the one that was requested.
            if (response.ImageBytes?.Length > 10 && stillShotCamera == activeCamera)
            {
                using (var ms = new System.IO.MemoryStream(response.ImageBytes))
                {
                    Video.Source = new Bitmap(ms);
                    if (withMotion) Motion = response.Motion;
                    originalWidth = response.OriginalWidth;
                    originalHeight = response.OriginalHeight;
                    // The first frame fits the container to the image's aspect ratio; later frames
                    // apply any changed PresetInfo.
                    if (!videoLoaded)
                    {
                        AdjustContainerSize();
                        videoLoaded = true;
                    }
                    else LoadPreset();
                }
            }
        }

        /// <summary>
        /// The last preset string applied or produced by UpdateVideo, so that an unchanged preset
        /// is not reapplied on every frame.
        /// </summary>
        string lastLoadedPreset;

        /// <summary>
        /// Fields 1 to 3 are top, left and zoom percent; fields 4 and 5 must parse but are ignored;
        /// the optional fields 6 and 7 are width and height and default to the original size. A
        /// null string or fewer than six fields resets the view, and a parse failure in fields 1 to
        /// 5 leaves the view unchanged. Example: "0,100,200,50,960,540,1920,1080" on a 640x360
        /// container gives scale 2, translateX 200/1920*640*2 = 133.3 and translateY 100/1080*360*2
        /// = 66.7.
        /// </summary>
        private void LoadPreset()
        {
            if (lastLoadedPreset == presetInfo) return;

            string[] parts = presetInfo?.Split(',');
            if (parts == null || parts.Length < 6)
            {
                scale = 1.0;
                translateY = translateX = 0;
                UpdateVideo(0, 0, 0);
            }
            else if (int.TryParse(parts[1], out int top) && int.TryParse(parts[2], out int left) &&
                int.TryParse(parts[3], out int zoom) &&
                int.TryParse(parts[4], out int _) && int.TryParse(parts[5], out int _))
            {
                if (!(parts.Length >= 7 && int.TryParse(parts[6], out int width))) width = originalWidth;
                if (!(parts.Length >= 8 && int.TryParse(parts[7], out int height))) height = originalHeight;

                // A zoom, width or height of zero or less falls back to the unzoomed view.
                if (zoom > 0 && width > 0 && height > 0)
                {
                    scale = 100.0 / zoom;
                    translateX = left / (double)width * Container.Bounds.Width * scale;
                    translateY = top / (double)height * Container.Bounds.Height * scale;
                }
                else
                {
                    scale = 1.0;
                    translateY = translateX = 0;
                }
                UpdateVideo(0, 0, 0);
            }
        }

        private void UpdateVideo(double deltaScale, double deltaX, double deltaY)
        {
            // Scale stays between 1 and 25. Each wheel step changes it by 0.1.
            scale = Math.Min(25, Math.Max(1.0, scale + deltaScale));
            double containerOuterWidth = Container.Bounds.Width * scale, containerInnerWidth = Container.Bounds.Width,
                containerOuterHeight = Container.Bounds.Height * scale, containerInnerHeight = Container.Bounds.Height;

            // Panning is limited to half the overflow. Example: a 640-wide container at scale 2 is
            // 1280 wide outside, so |translateX| is at most 320.
            double maxTranslateXChange = (containerOuterWidth - containerInnerWidth) / 2.0,
                maxTranslateYChange = (containerOuterHeight - containerInnerHeight) / 2.0;
            if (scale > 1.0)
            {
                translateX += deltaX;
                translateY += deltaY;
                Video.Cursor = new Cursor(StandardCursorType.SizeAll);
                ZoomLabel.Text = $"Zoom {scale:0.0}X";
            }
            else
            {
                // At scale 1 the picture fills the container, so any pan offset is dropped.
                translateX = translateY = 0.0;
                Video.Cursor = new Cursor(StandardCursorType.Arrow);
                ZoomLabel.Text = "";
            }

            if (Math.Abs(translateX) > maxTranslateXChange) translateX = maxTranslateXChange * (translateX < 0.0 ? -1 : 1);
            if (Math.Abs(translateY) > maxTranslateYChange) translateY = maxTranslateYChange * (translateY < 0.0 ? -1 : 1);

            Video.RenderTransform = new TransformGroup()
            {
                Children = new Transforms 
                {
                    new ScaleTransform(scale, scale),
                    new TranslateTransform(translateX, translateY)
                }
            };

            // Despite their names, left and top hold the visible width and height in source
            // pixels. Example: scale 2 on a 1920x1080 source gives 960 and 540, with zoom 100 / 2
            // = 50.
            var left = (int)Math.Round(1 / scale * originalWidth);
            var top = (int)Math.Round(1 / scale * originalHeight);
            var zoom = (int)Math.Round(100.0 / scale);
            // Converts the on-screen offset to source pixels. Example: translateX 320 on a
            // 640-wide container at scale 2 gives 320/1280*1920 = 480.
            var imageLeft = (int)Math.Round(translateX / (Container.Bounds.Width * scale) * originalWidth);
            var imageTop = (int)Math.Round(translateY / (Container.Bounds.Height * scale) * originalHeight);
            // Setting lastLoadedPreset to the same string keeps LoadPreset from reapplying the
            // view this method has just written.
            PresetInfo = lastLoadedPreset = $"0,{imageTop},{imageLeft},{zoom},{left},{top},{originalWidth},{originalHeight}";
        }

        private async void VideoUpdateTimer_Tick(object sender, EventArgs e)
        {
            // A paused tick returns without stopping the timer, so ticks keep arriving until
            // polling resumes.
            if (videoPaused) return;
            videoUpdateTimer.Stop();
            DateTime start = DateTime.UtcNow;
            await LoadStillShot();
            // The next tick waits only for what remains of the frame interval, with a minimum of 1
            // ms. Example: with a 33 ms interval, a 20 ms load waits 13 ms and a 50 ms load waits
            // 1 ms.
            videoUpdateTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(1, frameInterval - (DateTime.UtcNow - start).TotalMilliseconds));
            videoUpdateTimer.Start();
        }

        // mouse-related variables
        bool mouseDown = false;
        Point lastMousePoint;
        double translateX, translateY;
        int originalWidth, originalHeight;
        bool videoLoaded;

        // mouse-related methods
        private void Video_PointerMoved(object sender, PointerEventArgs e)
        {
            // Dragging pans only while the left button is held and zoom is enabled. Deltas are
            // measured in Container coordinates and applied through UpdateVideo's clamping.
            if (mouseDown && zoomEnabled)
            {
                Point currentPoint = e.GetPosition(Container);
                UpdateVideo(0, currentPoint.X - lastMousePoint.X, currentPoint.Y - lastMousePoint.Y);
                lastMousePoint = currentPoint;
            }
        }

        private void Video_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (e.InitialPressMouseButton == MouseButton.Left)
                mouseDown = false;
        }

        private void Video_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                lastMousePoint = e.GetPosition(Container);
                mouseDown = true;
            }
        }

        private void Video_PointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            if (zoomEnabled)
            {
                // The wheel moves scale by a fixed 0.1 per event, whatever the size of the delta.
                UpdateVideo(e.Delta.Y > 0 ? 0.1 : -0.1, 0, 0);
            }
        }

        /// <summary>
        /// Letterboxes the container inside its parent. Example: a 1920x1080 image (ratio 1.78) in
        /// an 800x600 parent (ratio 1.33) is wider than the parent, giving 800x450. A zero,
        /// infinite or NaN ratio leaves the size unchanged.
        /// </summary>
        private void AdjustContainerSize()
        {
            if (Video.Source != null)
            {
                var parent = Container.GetVisualParent();
                if (parent != null)
                {
                    var ratio = Video.Source.Size.Width / Video.Source.Size.Height;
                    var parentRatio = parent.Bounds.Width / parent.Bounds.Height;
                    if (!double.IsNormal(ratio) || !double.IsNormal(parentRatio)) return;
                    double width, height;
                    if (ratio > parentRatio)
                    {
                        width = parent.Bounds.Width;
                        height = width / ratio;
                    }
                    else
                    {
                        height = parent.Bounds.Height;
                        width = height * ratio;
                    }
                    Container.Width = width;
                    Container.Height = height;

                    VideoSizeChanged?.Invoke(this, new VideoSizeChangedEventArgs { Width = Container.Width, Height = Container.Height });
                }
            }
        }

        /// <summary>
        /// A call that arrives while another is awaiting the server returns at once and is skipped,
        /// not queued. An existing override is released when the camera changes or the interval
        /// reaches 1000 ms, and a new one is set for a camera of 0 or more with an interval below
        /// 1000 ms. With a null server, the tracked state still changes without calling the server.
        /// The parameters shadow the instance fields of the same names.
        /// </summary>
        private async void UpdateOverrideFPS(int camera, int frameInterval, ZentaDexService server)
        {
            lock (updateOverrideFPSLock)
            {
                if (inUpdateOverrideFPS) return;
                inUpdateOverrideFPS = true;
            }

            if (currentOverrideFPSCamera != camera || currentOverrideCameraFrameInterval != frameInterval)
            {
                // Example: camera 2 is overridden and the call brings camera 3 at 33 ms, so camera
                // 2 is released here and camera 3 is overridden below. A later call with camera 3
                // at 1000 ms releases camera 3 and sets nothing.
                if (currentOverrideFPSCamera >= 0 && (currentOverrideFPSCamera != camera || frameInterval >= 1000))
                {
                    if (server != null)
                        await server.OverrideFrameRate(currentOverrideFPSCamera, false);
                    currentOverrideFPSCamera = -1;
                }
                if (currentOverrideFPSCamera != camera && camera >= 0 && frameInterval < 1000)
                {
                    if (server != null)
                        await server.OverrideFrameRate(camera, true);
                    currentOverrideFPSCamera = camera;
                }
                currentOverrideCameraFrameInterval = frameInterval;
            }

            lock (updateOverrideFPSLock)
                inUpdateOverrideFPS = false;
        }

        public class VideoSizeChangedEventArgs : EventArgs
        {
            public double Height { get; set; }
            public double Width { get; set; }
        }
    }
}
