// Stand-in for the ToastNotifications and ToastNotifications.Messages libraries (not on the package
// feed): only the members the fax client calls. A toast is a small borderless window in a corner of
// its parent window that closes itself when its lifetime is over; a notifier keeps at most the
// given number of toasts open and closes the oldest to make room.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace ToastNotifications
{
    public class NotifierConfiguration
    {
        public WindowPositionProvider PositionProvider { get; set; }
        public TimeAndCountBasedLifetimeSupervisor LifetimeSupervisor { get; set; }
        public Dispatcher Dispatcher { get; set; }
    }

    public class Notifier : IDisposable
    {
        private const double ToastWidth = 250;
        private const double ToastHeight = 60;
        private readonly NotifierConfiguration _configuration = new NotifierConfiguration();
        private readonly List<Window> _toasts = new List<Window>();

        public Notifier(Action<NotifierConfiguration> configureAction)
        {
            configureAction(_configuration);
        }

        internal void Show(string message, Brush background)
        {
            (_configuration.Dispatcher ?? Dispatcher.CurrentDispatcher).Invoke(() =>
            {
                TimeAndCountBasedLifetimeSupervisor lifetime = _configuration.LifetimeSupervisor;
                if (lifetime != null && _toasts.Count >= lifetime.MaximumNotificationCount.Count)
                {
                    _toasts[0].Close();
                }

                Window toast = new Window
                {
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = true,
                    Width = ToastWidth,
                    Height = ToastHeight,
                    Background = background,
                    Content = new TextBlock { Text = message, Foreground = Brushes.White, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap }
                };
                Point position = _configuration.PositionProvider.GetPosition(ToastWidth, ToastHeight, _toasts.Count);
                toast.Left = position.X;
                toast.Top = position.Y;
                toast.Closed += (s, e) => _toasts.Remove(toast);
                _toasts.Add(toast);
                toast.Show();

                if (lifetime != null)
                {
                    DispatcherTimer timer = new DispatcherTimer { Interval = lifetime.NotificationLifetime };
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        toast.Close();
                    };
                    timer.Start();
                }
            });
        }

        /// <summary>Closes the toasts that are still open.</summary>
        public void Dispose()
        {
            (_configuration.Dispatcher ?? Dispatcher.CurrentDispatcher).Invoke(() =>
            {
                foreach (Window toast in _toasts.ToArray())
                {
                    toast.Close();
                }
            });
        }
    }
}

namespace ToastNotifications.Position
{
    /// <summary>
    /// Only TopRight is defined in this stub; the library's enum also names the other corners.
    /// </summary>
    public enum Corner
    {
        TopRight
    }

    public class WindowPositionProvider
    {
        private readonly Window _parentWindow;
        private readonly double _offsetX;
        private readonly double _offsetY;

        /// <summary>
        /// The corner argument is not stored in this stub, so toasts always stack down from the top
        /// right, whereas the library places them at the corner it is given.
        /// </summary>
        public WindowPositionProvider(Window parentWindow, Corner corner, double offsetX, double offsetY)
        {
            _parentWindow = parentWindow;
            _offsetX = offsetX;
            _offsetY = offsetY;
        }

        /// <summary>
        /// Where the toast number <paramref name="index"/> goes: under the ones open before it, at the
        /// top right of the parent window, or of the screen's work area when there is no visible parent.
        /// </summary>
        internal Point GetPosition(double width, double height, int index)
        {
            Rect area = _parentWindow != null && _parentWindow.IsVisible
                ? new Rect(_parentWindow.Left, _parentWindow.Top, _parentWindow.ActualWidth, _parentWindow.ActualHeight)
                : SystemParameters.WorkArea;
            return new Point(area.Right - width - _offsetX, area.Top + _offsetY + index * (height + 5));
        }
    }
}

namespace ToastNotifications.Lifetime
{
    public class MaximumNotificationCount
    {
        internal int Count { get; private set; }

        public static MaximumNotificationCount FromCount(int count)
        {
            return new MaximumNotificationCount { Count = count };
        }
    }

    public class TimeAndCountBasedLifetimeSupervisor
    {
        internal TimeSpan NotificationLifetime { get; private set; }
        internal MaximumNotificationCount MaximumNotificationCount { get; private set; }

        public TimeAndCountBasedLifetimeSupervisor(TimeSpan notificationLifetime, MaximumNotificationCount maximumNotificationCount)
        {
            NotificationLifetime = notificationLifetime;
            MaximumNotificationCount = maximumNotificationCount;
        }
    }
}

namespace ToastNotifications.Messages
{
    public static class NotifierExtensions
    {
        public static void ShowSuccess(this Notifier notifier, string message)
        {
            notifier.Show(message, Brushes.SeaGreen);
        }

        public static void ShowError(this Notifier notifier, string message)
        {
            notifier.Show(message, Brushes.Firebrick);
        }
    }
}
