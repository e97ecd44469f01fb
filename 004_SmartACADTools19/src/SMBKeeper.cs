/*
 * Declares an empty class with only a parameterless constructor; it holds no state and does
 * nothing.
 */
namespace VellaVo.ACADTools
{
  #region using directives

  using Autodesk.AutoCAD.DatabaseServices;
  using Autodesk.AutoCAD.EditorInput;
  using Autodesk.AutoCAD.Geometry;

  #endregion

  public class SMBKeeper
  {
    public SMBKeeper()
    {
    }
  }
}
