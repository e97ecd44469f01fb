using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Runtime;

[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DAbbreviations))]
namespace VellaVo.C3DTools
{
    /// <summary>
    /// LISP entry points for reading and changing the drawing's left and right abbreviation text,
    /// and for reapplying description keys.
    /// </summary>
    class C3DAbbreviations
    {
        /// <summary>
        /// Add LISP functions via Autodesk AutoCAD/C3D lisp functions
        /// </summary>
        /// <param name="resBuf"></param>
        /// <returns>True for success, false in all other cases</returns>
        [LispFunction("smApplyDescKeys")]
        public static bool smApplyDescKeys(ResultBuffer resBuf)
        {
            bool bResult = false;

            CivilDocument civDoc = CivilApplication.ActiveDocument;
            using (Transaction AcTransaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
            try{
            
                Array resbufArray = resBuf.AsArray();
                // The first argument is the point number. Convert.ToUInt32 throws on a negative
                // value, and that lands in the catch below.
                uint PointNum = System.Convert.ToUInt32(((TypedValue)resbufArray.GetValue(0)).Value);
                ObjectId PointId = civDoc.CogoPoints.GetPointByPointNumber(PointNum);
                
                //Cast to the typed object
                CogoPoint civpoint = PointId.GetObject(OpenMode.ForWrite) as CogoPoint;

                // Any failure in this block is caught and gives false, such as missing arguments,
                // a bad number or an object that is not a CogoPoint.
                civpoint.ApplyDescriptionKeys();

                bResult = true;
                }
            catch (System.Exception)
            {
                bResult = false;
                return bResult;
                         
                } 
        
            finally
            {
                // Commit runs on every path, including after the return in the catch.
                AcTransaction.Commit();
            }
                    }
            return bResult;
        }
        /// <summary>
        /// Add LISP functions via Autodesk AutoCAD/C3D lisp functions.
        /// We need to support multiple calls in a short period of time
        /// to be able to modify the abbreviations.
        /// </summary>
        /// <param name="resBuf"></param>
        /// <returns>The left and right abbreviation strings stored as a result buffer.</returns>
        [LispFunction("smOffAbbGet")]
        public ResultBuffer smOffAbbGet(ResultBuffer resBuf)
        {
            //Declare and intialize an editor object for use in message output
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            //Hold our array of things to return.
            ResultBuffer rb = new ResultBuffer();

            //Set defaults
            string strLeft = "LT";
            string strRight = "RT";

                CivilDocument civDoc = CivilApplication.ActiveDocument;


                // These overwrite the defaults above; the argument buffer is never read, so any
                // arguments are ignored.
                strLeft = civDoc.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Left;
                strRight = civDoc.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Right;;

                //Resultbuffer size declaration  
                rb.Add(new TypedValue((int)LispDataType.Text, strLeft));
                // LISP receives a two-item list in the order left, right.
                rb.Add(new TypedValue((int)LispDataType.Text, strRight));

            return rb;

        }

        /// <summary>
        /// Add LISP functions via Autodesk AutoCAD/C3D lisp functions
        /// </summary>
        /// <param name="resbuf"></param>
        /// <returns></returns>
        [LispFunction("smOffAbbSet")]
        public bool smOffAbbSet(ResultBuffer resbuf)
        {
            //Declare and intialize an editor object for use in message output
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer rbRetVals = new ResultBuffer();
            bool bRet = false;

            if ((resbuf == null))
            {
                ed.WriteMessage("\n; error too few arguments: left, right ");
                return false;
            }
            else
            {
                //Convert result buffer to an array.
                Array resbufArray = resbuf.AsArray();
                // Exactly two arguments are required: left, then right.
                if (resbufArray.Length < 2)
                {
                    ed.WriteMessage("\n; error too few arguments: left, right ");
                    return false;
                }
                else if (resbufArray.Length > 2)
                {
                    ed.WriteMessage("\n; error too many arguments: left, right ");
                    return false;
                }
            }

            //Convert result buffer to a TypedValue array.
            TypedValue[] rbvArray = resbuf.AsArray();

            //Check the value types
            for (int index = 0; index < 2; index++)
            {
                // Both arguments must be LISP strings; a number is rejected rather than converted.
                if (rbvArray[index].TypeCode != (int)LispDataType.Text)
                {
                    ed.WriteMessage("\nInvalid argument. All arguments at not strings. ");
                    return false;
                }
            }

            string strLeft = Convert.ToString(rbvArray[0].Value);
            string strRight = Convert.ToString(rbvArray[1].Value);

            //Start the Autodesk AutoCAD transaction so you'll have a valid ObjectId
            using (Transaction AcTransaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    //Always use current drawing as reference (not global file reference)
                    CivilDocument civDoc = CivilApplication.ActiveDocument;

                    // If the Left assignment succeeds and the Right one throws, Left stays changed
                    // and is still committed by the finally below.
                    civDoc.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Left = strLeft;
                    civDoc.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Right = strRight;

                    bRet = true;
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage(("Exception Message is  : " + ex.Message.ToString()));
                }

                finally
                {
                     // Commits whether or not the settings were written; bRet alone reports
                     // success.
                     AcTransaction.Commit();
                }
                return bRet;
            }

        }
    } // ends abbreviation class

} // ends namespace
