/*
 * Holds a text with its link as two public strings set at construction.
 */
namespace GenericProjectCloner
{
    public class LinkItem
    {
        public string Text = "";
        public string Link = "";
        public LinkItem(string text, string link)
        {
            this.Text = text;
            this.Link = link;
        }
    }
}
