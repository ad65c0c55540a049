// Stand-in for the NotifyClient tray icon library of Windows Mobile, handing on to the tray icon
// of System.Windows.Forms.
using System;

namespace NotifyClient
{
    public class NotifyIcon
    {
        private System.Windows.Forms.NotifyIcon mIcon = new System.Windows.Forms.NotifyIcon();

        public event EventHandler Click
        {
            add { mIcon.Click += value; }
            remove { mIcon.Click -= value; }
        }

        public System.Drawing.Icon Icon
        {
            get { return mIcon.Icon; }
            set { mIcon.Icon = value; }
        }

        public void Add()
        {
            mIcon.Visible = true;
        }

        public void Remove()
        {
            mIcon.Visible = false;
        }
    }
}
