/*
 * Declares category callback signatures: change and selection pass the category as an untyped
 * object, and the more callback passes only its sender.
 */
using System.Windows.Forms;


using RalleNix.Interfaces;
using RalleNix.Controls;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Controls
{
    #region Event Definitions
    public delegate void CategoryChanged(object sender, object category);
    public delegate void CategorySelected(object sender, object category);
    public delegate void CategoryMore(object sender);
    #endregion
}
