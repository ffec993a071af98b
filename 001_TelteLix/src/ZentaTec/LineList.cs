using System.Collections.Generic;

namespace ZentaTec
{
    /// <summary>
    /// The LogBox's lines and their total height in pixels; a change of height is reported to
    /// ListChangedHandlers.
    /// </summary>
    public class LineList
    {
        public delegate void ListChangedHandler(LineList list, int NewHeight);
        public event ListChangedHandler ListChangedHandlers;

        private List<TextLine> items = new List<TextLine>();
        public List<TextLine> Items
        {
            get { return items; }
        }
        private int height;
        public int Height
        {
            get { return height; }
            set
            {
                height = value;
                if (ListChangedHandlers != null)
                    ListChangedHandlers(this, height);
            }
        }

        public void Add(TextLine line)
        {
            Items.Add(line);
            Height += line.Height;
        }
    }

    internal class ItemsInView
    {
    }

    internal class SelectedControls
    {
    }
}
