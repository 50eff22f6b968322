// Stand-in for the MaterialDesignThemes package's Snackbar and SnackbarMessageQueue: each message
// queued shows on the Snackbar that holds the queue for a few seconds, one after another.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty =
            DependencyProperty.Register(nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
                new PropertyMetadata(null, (d, e) => { if (e.NewValue != null) ((SnackbarMessageQueue)e.NewValue).snackbar = (Snackbar)d; }));

        static Snackbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
        }

        public Snackbar()
        {
            Visibility = Visibility.Collapsed;
        }

        public SnackbarMessageQueue MessageQueue
        {
            get { return (SnackbarMessageQueue)GetValue(MessageQueueProperty); }
            set { SetValue(MessageQueueProperty, value); }
        }
    }

    public class SnackbarMessageQueue
    {
        internal Snackbar snackbar;
        private readonly Queue<object> messages = new Queue<object>();

        public void Enqueue(object content)
        {
            messages.Enqueue(content);
            // Only the first message starts the loop; later ones wait for it.
            if (messages.Count == 1)
            {
                ShowMessages();
            }
        }

        private async void ShowMessages()
        {
            while (messages.Count > 0)
            {
                snackbar.Content = messages.Peek();
                snackbar.Visibility = Visibility.Visible;
                await Task.Delay(TimeSpan.FromSeconds(3));
                messages.Dequeue();
            }
            snackbar.Visibility = Visibility.Collapsed;
        }
    }
}
