using System;
using System.Drawing;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// An entry of a CategoriesControl. The ID "MORE" marks the entry that raises CategoryMore.
    /// </summary>
    public interface ISupportCategoriesControl
    {
        string CategoryID { get; }
        string CategoryTitle { get; }
        Image CategoryImage { get; }
    }
}
