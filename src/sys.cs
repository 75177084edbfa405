/*
 * Declares two enumerations, Proj and Winkel, whose members take implicit values from zero in
 * declaration order.
 */
using System.Windows.Forms;

namespace KooFind
{
    public enum Proj
    {
        /// <summary>
        /// Value zero, so it is the default of an unassigned Proj.
        /// </summary>
        keine,
        UTM,
        GK3Grad,
        GK6Grad,
        Geodaetisch,
        Geozentrisch,
        MGRS,
        GEOREF,
        AT_TM,
        BMN,
        LV03,
        LV95,
        Krovak
    }
    public enum Winkel
    {
        /// <summary>
        /// Value zero, so it is the default of an unassigned Winkel.
        /// </summary>
        grad,
        gon,
        mil,
        rad,
    }
}
