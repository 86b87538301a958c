using System;
using RalleNix.Forms;
using Maps.Data;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// How another program opens the Maps form on a given place. Each call shows the form as a
    /// dialog and returns how it was left.
    /// </summary>
    public interface IMappingServiceForm
    {
        /// <summary>
        /// Maps the location in country cc at once; an empty location opens the Maps view.
        /// </summary>
        BaseForm.CommonViewType MapAddress(String location, String cc);

        /// <summary>
        /// Shows a map already fetched, ready for panning and zooming.
        /// </summary>
        BaseForm.CommonViewType MapAll(MapAllData data);

        /// <summary>
        /// Opens Directions with the location as destination (isDest) or origin.
        /// </summary>
        BaseForm.CommonViewType RouteAddress(String location, String cc, bool isDest);
    }
}
