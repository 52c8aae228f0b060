// Stands in for what Xamarin.Forms' Android Forms.Init sets up on a phone: the device info (a
// 360x740 portrait phone screen at 3x), the animation ticker, the system resources (Device.Styles),
// and the platform itself (idiom Phone, RuntimePlatform Android).
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    public static class FormsPlatform
    {
        public static readonly Size ScreenSize = new Size(360, 740);

        public static void Init(MainLoop loop, string dataFolder)
        {
            Device.PlatformServices = new PlatformServices(loop, dataFolder);
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }
    }

    public sealed class HostDeviceInfo : DeviceInfo
    {
        public HostDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(FormsPlatform.ScreenSize.Width * ScalingFactor, FormsPlatform.ScreenSize.Height * ScalingFactor);

        public override Size ScaledScreenSize => FormsPlatform.ScreenSize;

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// Animation frames every 16 ms on the main loop while an animation runs.
    /// </summary>
    public sealed class HostTicker : Ticker
    {
        private readonly MainLoop _loop;
        private Timer _timer;

        public HostTicker(MainLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => _loop.PostQuiet(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// The styles behind Device.Styles' keys.
    /// </summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 24.0 } } },
                [Device.Styles.SubtitleStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 16.0 } } },
                [Device.Styles.BodyStyleKey] = new Style(typeof(Label)),
                [Device.Styles.ListItemTextStyleKey] = new Style(typeof(Label)),
                [Device.Styles.ListItemDetailTextStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 14.0 } } },
                [Device.Styles.CaptionStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 12.0 } } },
            };
        }
    }
}
