/*
 * Supplies a story viewer with the current news item's title and text and its category's large
 * icon. It returns empty text, or a null image, when nothing is set.
 */
#region References
using System.Drawing;
using RalleNix.Interfaces;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using System.Windows.Forms;
#endregion

namespace RalleNix.Handler_Support
{
	public class StoryHandler : ISupportStoryViewer 
	{
        protected NewsItem story;
        public CategoryItem Category;
		
		#region Properties

        public NewsItem Story
        {
            get { return story; } 
            set 
            { 
                story = value;
                // Assigning a story marks it as read.
                story.ReadStory = true;
            }
        }

		#endregion

		public StoryHandler()
		{
		}

		public Image GetStoryImage () 
		{
			if (Category != null)
				return Utility.LoadImage (Category.LargeIconName);

			return null ;
		}

		public string GetStoryTitle () 
		{ 
            if (Story != null)
                return Story.Title;

	        return string.Empty ;
		}
		
		public string GetStoryText ()
		{
			string strText = string.Empty;
			
		    if (Story != null)
            {
                try
                {
                    // The text is the timestamp, a carriage return, then the story; if reading the
                    // timestamp throws, a warning is logged and the story alone is returned.
                    strText = Story.Timestamp + "\r";
		        }
				catch
				{
					Logger.global.warning("StoryHandler.GetStoryText catch{}");
				}
		
                strText += Story.Story;
            }

            return strText;
		}
	}
}
