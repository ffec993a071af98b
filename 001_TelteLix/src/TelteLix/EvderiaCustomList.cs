using System.Windows.Forms;

namespace TelteLix
{
    /// <summary>
    /// Implemented by controls that take the wheel events of the panel that scrolls them.
    /// </summary>
    public interface IScrollPanelChild
    {
        void CustomMouseWheel(MouseEventArgs e);
    }

    /// <summary>
    /// A scrolling list of item controls, one under the other. It remembers the item last
    /// clicked, which its context menu acts on.
    /// </summary>
    public class EvderiaCustomList : FlowLayoutPanel
    {
        public Control ClickedItem;

        public EvderiaCustomList()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            BackColor = System.Drawing.Color.White;
        }

        public void AddControl(Control item)
        {
            item.Width = ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            Controls.Add(item);
            hookItem(item, item);
        }

        public void RemoveControl(Control item)
        {
            if (ClickedItem == item)
                ClickedItem = null;
            Controls.Remove(item);
            item.Dispose();
        }

        /// <summary>
        /// A click anywhere on the item or on one of its parts selects the item, and the list's
        /// context menu opens there too.
        /// </summary>
        private void hookItem(Control item, Control part)
        {
            part.MouseDown += delegate { ClickedItem = item; };
            part.ContextMenuStrip = ContextMenuStrip;
            foreach (Control child in part.Controls)
                hookItem(item, child);
        }
    }
}
