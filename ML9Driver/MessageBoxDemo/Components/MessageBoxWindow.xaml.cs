/*
 * Shows a modal message box whose result reaches the caller through a callback. Show sets the text
 * and button labels, hides Cancel for OK-only boxes, picks a placement, registers the box and
 * blocks in ShowDialog. Only the OK button changes the result, so a box closed any other way
 * reports Cancel, including a close from the MESSAGEBOXCLOSE handler.
 */
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MessageBoxDemo.Components
{
    /// <summary>
    /// MessageBoxWindow 消息框窗口
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public enum ButtonType
        {
            OK,
            OKCancel
        }

        public enum MessageBoxType
        {
            Info,
            Success,
            Warning,
            Error,
            Ask
        }

        // The open boxes, closed together when a device page posts MESSAGEBOXCLOSE on its way back.
        private static readonly List<MessageBoxWindow> openBoxes = new List<MessageBoxWindow>();

        static MessageBoxWindow()
        {
            CZNotification.Add("MESSAGEBOXCLOSE", obj =>
            {
                // Iterates over a copy because each Close raises Window_Closed, which removes that
                // box from openBoxes while the loop is still running.
                foreach (MessageBoxWindow box in openBoxes.ToArray())
                {
                    box.Close();
                }
            });
        }

        private Action<MessageBoxResult> callback;

        /// <summary>
        /// Stays Cancel unless btn_ok_Click runs, so closing from the title bar or by notification
        /// reports Cancel.
        /// </summary>
        private MessageBoxResult result = MessageBoxResult.Cancel;

        public MessageBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the box until it is answered or closed; callback gets OK on confirm, else Cancel.
        /// </summary>
        public void Show(string messageBoxText, string caption, MessageBoxType type, ButtonType button, Action<MessageBoxResult> callback, string confirmName, string cannelName)
        {
            this.Title = caption;
            this.txt_message.Text = messageBoxText;
            if (!string.IsNullOrEmpty(confirmName))
            {
                this.btn_ok.Content = confirmName;
            }
            if (!string.IsNullOrEmpty(cannelName))
            {
                this.btn_cancel.Content = cannelName;
            }
            this.btn_cancel.Visibility = button == ButtonType.OKCancel ? Visibility.Visible : Visibility.Collapsed;
            this.callback = callback;

            Window owner = Application.Current.MainWindow;
            // WPF rejects a window as its own owner, and a hidden owner gives no useful position,
            // so either case falls back to centring on screen.
            if (owner != null && owner != this && owner.IsVisible)
            {
                this.Owner = owner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // Registered before ShowDialog, which blocks until close; Window_Closed removes it
            // again.
            openBoxes.Add(this);
            this.ShowDialog();
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.OK;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            openBoxes.Remove(this);
            callback?.Invoke(result);
        }
    }
}
