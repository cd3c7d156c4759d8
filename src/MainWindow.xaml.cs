/*
 * Sizes and centres the window for the screen it opens on, keeps a clip rectangle equal to the
 * window size, and opens the first page once the menu loads. Window_Loaded converts between Screen
 * pixels and WPF units with the DPI transform, and Window_SizeChanged updates the clip after later
 * resizes. Menu_Loaded reads App.LaunchParameters and App.ClientInfo to add, refresh or open a
 * launch-supplied app, or shows the session list. Ctrl+Shift+Alt+D toggles the logger's UI.
 */
using System.Windows;
using System.Windows.Input;
using Screen = System.Windows.Forms.Screen;

namespace FenreVo
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow(this) is this window itself, so the shortcut handler hears key presses
            // that bubble up to it.
            var window = GetWindow(this);
            window.KeyDown += Window_KeyPress;

            // get screen
            var currentScreen = Screen.FromPoint(new System.Drawing.Point((int)window.Left, (int)window.Top));
            // Bounds are in device pixels, while Left, Top, Width and Height are
            // device-independent units; the DPI factors below convert between them.
            var screen = currentScreen.Bounds;
            // Built only from primary-screen metrics, whatever screen the window is on, and kept
            // free of the usable height below.
            var extraHeight = SystemParameters.PrimaryScreenHeight - SystemParameters.FullPrimaryScreenHeight - SystemParameters.WindowCaptionHeight;

            // get dpi scaling
            var source = PresentationSource.FromVisual(this);
            // Factor 1 leaves sizes unscaled when there is no presentation source; otherwise M11
            // and M22 give pixels per unit, e.g. 1.5 at 150% scaling.
            double dpiWidthFactor = 1;
            double dpiHeightFactor = 1;
            if (source != null)
            {
                dpiWidthFactor = source.CompositionTarget.TransformToDevice.M11;
                dpiHeightFactor = source.CompositionTarget.TransformToDevice.M22;
            }

            // set size
            if (screen.Width >= 1920 * dpiWidthFactor && screen.Height >= 1080 * dpiHeightFactor)
            {
                // Screens of at least 1920x1080 units get a centred 1440x900 window: with X 0,
                // width 2880 and factor 1.5, Left = 1440 / 1.5 - 720 = 240.
                Width = 1440;
                Height = 900;
                Left = ((screen.X + screen.Width / 2) * (1 / dpiWidthFactor)) - (Width / 2);
                Top = ((screen.Y + screen.Height / 2) * (1 / dpiHeightFactor)) - (Height / 2);
            }

            // A window larger than the screen is shrunk to fit and moved to that screen's left or
            // top edge.
            if (Width * dpiWidthFactor > screen.Width)
            {
                Width = screen.Width / dpiWidthFactor;
                Left = screen.X / dpiWidthFactor;
            }
            if (Height * dpiHeightFactor > screen.Height - extraHeight)
            {
                Height = (screen.Height - extraHeight) * (1 / dpiHeightFactor);
                Top = screen.Y / dpiHeightFactor;
            }

            // set window mask
            ClipRectangle.Rect = new Rect(0, 0, Width, Height);

            // log
            Logger.Log("Window size: " + Width + "x" + Height);
        }

        private void Window_KeyPress(object sender, KeyEventArgs e)
        {
            // Only the left-hand modifiers count; pressing D with the right-hand Ctrl, Shift or
            // Alt does nothing.
            if (e.Key == Key.D && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                Logger.ToggleUi();
            }
        }

        private async void Menu_Loaded(object sender, RoutedEventArgs e)
        {
            // when launched with startup parameters, check if app exists
            if (App.LaunchParameters?.AppShortId != null)
            {
                Logger.Log("Startup AppId: " + App.LaunchParameters.AppShortId);
                OBVIRIOApp app = App.ClientInfo.Apps.Find((existing) => { return existing.ShortId == App.LaunchParameters.AppShortId; });

                // if app doesn't exist, try to add it
                if (app == null)
                {
                    Logger.Log("Adding app " + App.LaunchParameters.AppShortId);
                    var addResult = await OBVIRIOApps.TryAdd(App.LaunchParameters.AppShortId, App.LaunchParameters.AppPwd);
                    // A failed add leaves app null, which leads to the warning and the session
                    // list below.
                    app = addResult.Success ? addResult.AppState.OBVIRIOApp : null;
                }
                // if app exists, update it
                else
                {
                    Logger.Log("App " + App.LaunchParameters.AppShortId + " already exists");
                    // Any status other than 200 skips the refresh, and the stored app is still
                    // opened as it is.
                    var appResult = await Api.Get<OBVIRIOApp>("app/" + app._Id, app.Jwt);
                    if (appResult.Status == 200)
                    {
                        app.Update(appResult.JsonObject);
                        App.SaveClientInfo();
                    }
                }

                // show session page
                if (app != null)
                {
                    var page = (Components.SessionPage)Components.Menu.NavigateTo(Views.PageType.Session, false);
                    page.Load(app);
                }

                // show error message
                else
                {
                    Components.Menu.NavigateTo(Views.PageType.SessionList, false);
                    Components.Notifications.Show(Components.NotificationType.Warning, "OBVIRIO App nicht verfügbar", "Es wurde keine OBVIRIO App gefunden.");
                }
            }

            // normal startup
            else
            {
                Components.Menu.NavigateTo(Views.PageType.SessionList, false);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Window_Loaded sets the clip only once, so each resize has to reset it.
            ClipRectangle.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
        }
    }
}
