using System;
using System.Drawing;

namespace Maps.Data
{
    /// <summary>
    /// A map already fetched elsewhere, handed to IMappingServiceForm.MapAll: the image, its
    /// centre, and the radius and zoom that panning and zooming go on from.
    /// </summary>
    public class MapAllData
    {
        public Image MapImage;
        public double Latitude;
        public double Longitude;
        public double Radius;
        public string ID = string.Empty;
        public int Zoom;
    }
}
