using System;
using System.Drawing;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// The story a StoryViewerControl shows: title, text and an optional image.
    /// </summary>
    public interface ISupportStoryViewer
    {
        Image GetStoryImage();
        string GetStoryTitle();
        string GetStoryText();
    }
}
