namespace TorbeNix.Droid
{
    /// <summary>
    /// One tile of the attach popup in ConversationActivity: its label and its icon.
    /// </summary>
    public class FileOptionsGridItem
    {
        public string itemName;
        public int imageResourceId;

        public FileOptionsGridItem(string itemName, int imageResourceId)
        {
            this.itemName = itemName;
            this.imageResourceId = imageResourceId;
        }
    }
}
