// Stand-in for AutoCAD's system variables: the ones LorreZo reads or sets, each with the type and the
// value a new drawing has (LOGINNAME: the user's login name). They are kept in the drawing.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class SystemVariables
    {
        internal static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>
        {
            ["ANGBASE"] = 0.0, ["ANGDIR"] = (short)0, ["APERTURE"] = (short)10, ["ATTDIA"] = (short)0, ["ATTMODE"] = (short)1,
            ["ATTREQ"] = (short)1, ["AUNITS"] = (short)0, ["AUPREC"] = (short)0, ["CANNOSCALE"] = "1:1", ["CANNOSCALEVALUE"] = 1.0, ["CECOLOR"] = "BYLAYER",
            ["CELTSCALE"] = 1.0, ["CLAYER"] = "0", ["CMDECHO"] = (short)1, ["CMLEADERSTYLE"] = "Standard",
            ["CTABLESTYLE"] = "Standard", ["CVPORT"] = (short)2, ["DIMALTF"] = 25.4, ["DIMSCALE"] = 1.0, ["DIMSTYLE"] = "Standard",
            ["DIMZIN"] = (short)0, ["DRAGMODE"] = (short)2, ["DWGPREFIX"] = "", ["HIGHLIGHT"] = (short)1,
            ["INSUNITS"] = (short)1, ["INSUNITSDEFSOURCE"] = (short)1, ["INSUNITSDEFTARGET"] = (short)1, ["LOGINNAME"] = System.Environment.UserName,
            ["LTSCALE"] = 1.0, ["LUNITS"] = (short)2, ["LUPREC"] = (short)4, ["MODEMACRO"] = "", ["MSLTSCALE"] = (short)1,
            ["ORTHOMODE"] = (short)0, ["OSMODE"] = (short)4133, ["PICKBOX"] = (short)3, ["PICKSTYLE"] = (short)1,
            ["PLINEWID"] = 0.0, ["PSLTSCALE"] = (short)1, ["PSTYLEMODE"] = (short)1, ["REGENMODE"] = (short)1, ["SNAPANG"] = 0.0,
            ["TEXTSIZE"] = 0.2, ["TEXTSTYLE"] = "Standard", ["TILEMODE"] = (short)1, ["UCSFOLLOW"] = (short)0,
            ["UCSORG"] = Point3d.Origin, ["UCSXDIR"] = Vector3d.XAxis, ["UCSYDIR"] = Vector3d.YAxis,
            ["PUCSORG"] = Point3d.Origin, ["PUCSXDIR"] = Vector3d.XAxis, ["PUCSYDIR"] = Vector3d.YAxis,
            ["VIEWCTR"] = Point3d.Origin, ["VIEWSIZE"] = 10.0, ["VIEWTWIST"] = 0.0,
        };
    }
}
