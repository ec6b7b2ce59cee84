/*
 * Horizontal filter field: a text box with a magnifier icon that reports its text to a callback
 * only after typing pauses. Each change stamps the time, and at most one polling task runs at a
 * time. That task waits until 500 ms have passed since the latest change and then passes the
 * current text to the callback, so a burst of keystrokes produces one notification.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Threading.Tasks;

namespace MinervaCore.Framework
{
    public class FilterBox : StackLayout
    {
        private TextBox m_textBox;
     
        const int NotificationDelayMilliseconds = 500;
        private Task m_notificationTask;
        private DateTime m_lastTextChangeTime = DateTime.Now;

        private Action<string> m_onTextChanged;

        public FilterBox(Action<string> onTextChanged)
        {
            m_onTextChanged = onTextChanged;
            Orientation = Orientation.Horizontal;
            VerticalContentAlignment = VerticalAlignment.Center;
            m_textBox = new TextBox() { Style = Framework.Styles.Names.PropertyValue.ToString(), Size = new Size(150, -1), TextAlignment = TextAlignment.Left };
            m_textBox.TextChanged += OnTextBoxTextChanged;
            ImageView image = Utils.ImageViewFromBitmap(Resources.magnify, new Size(20, 20));
            Items.Add(m_textBox);
            Items.Add(image);
        }

        private void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            m_lastTextChangeTime = DateTime.Now;
            // A new task starts only when none is running; otherwise the running loop sees the
            // updated timestamp and keeps waiting.
            if (m_notificationTask == null || m_notificationTask.IsCompleted)
            {
                m_notificationTask = DelayedTextChangeNotification();
            }
        }

        private async Task DelayedTextChangeNotification()
        {
            // Polls every 100 ms; for keystrokes at 0, 200 and 400 ms, the loop ends at about 900
            // ms and the callback runs once.
            while ((DateTime.Now - m_lastTextChangeTime).TotalMilliseconds < NotificationDelayMilliseconds)
            {
                await Task.Delay(100);
            }

            if (m_onTextChanged != null)
            {
                // Reads the text at notification time, so the callback gets the latest text, not
                // the text that started the task.
                m_onTextChanged(m_textBox.Text);
            }
        }

        public string CurrentFilter
        {
            get
            {
                // Returns the live text, which can be newer than the last value sent to the
                // callback.
                return m_textBox?.Text;
            }
        }
    }
}
