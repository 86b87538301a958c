/*
 * Holds a category's id, title and image, which are set only in the constructor and then read back
 * through the three ISupportCategoriesControl properties.
 */
using System.Drawing;
using RalleNix.Interfaces;

namespace RalleNix.Controls
{
    class CategoryControlItem : ISupportCategoriesControl
    {
        private string ID = string.Empty;
        private string Title = string.Empty;
        private Image Image;
        /// <summary>
        /// Stores the arguments as given, with no null checks, so a null title or image comes
        /// straight back out of the getters.
        /// </summary>
        public CategoryControlItem(string id, string title, Image img)
        {
            ID = id;
            Title = title;
            Image = img;
        }

        public string CategoryID
        {
            get { return ID; }
        }

        public string CategoryTitle
        {
            get { return Title; }
        }

        public Image CategoryImage
        {
            get { return Image; }
        }

    }
}
