/*
 * Provides two AutoLISP functions that write or read the label position of a Civil 3D COGO point
 * chosen by its point number. Each one checks the LISP argument list by count and type first. A
 * bad argument prints a message through the active editor and returns false or null. Only then
 * does it open a transaction on the working database and look the number up in the active Civil
 * document's point collection. Exceptions raised inside that transaction are printed to the
 * command line and not passed back to LISP.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Runtime;

[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DCOGOPoints))]
namespace VellaVo.C3DTools
{
    class C3DCOGOPoints
    {
        /// <summary>
        /// Add LISP functions via Autodesk AutoCAD/C3D lisp functions.
        /// </summary>
        /// <param name="resBuf"></param>
        /// <returns></returns>
        [LispFunction("smSetPointLocation")]
        public bool smSetPointLocation(ResultBuffer resBuf)
        {
            //Declare and intialize an editor object for use in message output
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // Holds the result
            bool bRet = false;

            // A LISP call with no arguments arrives as a null buffer, so the count checks below
            // cannot run on it.
            if ((resBuf == null))
            {
                ed.WriteMessage("\n; error too few arguments: COGO Point number, x double, y double ");
                return false;
            }
            else
            {
                //Convert result buffer to an array.
                Array resbufArray = resBuf.AsArray();
                // Exactly three values are required, in the order point number, x, y.
                if (resbufArray.Length < 3)
                {
                    ed.WriteMessage("\n; error too few arguments: COGO Point number, x double, y double ");
                    return false;
                }
                else if (resbufArray.Length > 3)
                {
                    ed.WriteMessage("\n; error too many arguments: COGO Point number, x double, y double ");
                    return false;
                }
            }

            //Convert result buffer to a TypedValue array.
            TypedValue[] rbvArray = resBuf.AsArray();

            //Check the value types
            object objPointNum = null;
            // The point number may come as a 16-bit integer, a 32-bit integer or a real such as
            // 12.0. The boxed value is kept as an object and converted once inside the
            // transaction.
            if (rbvArray[0].TypeCode == (int)LispDataType.Int16)
            {
                objPointNum = (short)rbvArray[0].Value;
            }
            else if (rbvArray[0].TypeCode == (int)LispDataType.Int32)
            {
                objPointNum = (int)rbvArray[0].Value;
            }
            else if (rbvArray[0].TypeCode == (int)LispDataType.Double)
            {
                objPointNum = (double)rbvArray[0].Value;
            }
            else
            {
                ed.WriteMessage("\nInvalid argument. COGO Point number. ");
                return false;
            }

            // x and y must be LISP reals; an integer such as 100 is rejected here, so callers pass
            // 100.0.
            if (rbvArray[1].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. x not a double. ");
                return false;
            }
            if (rbvArray[2].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. y not a double. ");
                return false;
            }

            //Declare stuff
            Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acadDB = acadDoc.Database;

            double x = (double)rbvArray[1].Value;
            double y = (double)rbvArray[2].Value;
            // The caller gives no elevation, so the target position is always at Z = 0.
            Point3d pt = new Point3d(x, y, 0);

            try
            {
            using (Transaction AcTransaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {

                // Convert.ToUInt32 rounds a real to the nearest whole number, with halves going to
                // the even one: 12.5 gives 12 and 13.5 gives 14. A negative or too-large value
                // throws OverflowException, which the outer catch prints, and the method returns
                // false.
                uint CPNUM = System.Convert.ToUInt32(objPointNum);

                CogoPointCollection CPC = CivilApplication.ActiveDocument.CogoPoints;

                // An unknown number prints a message and leaves bRet false. The transaction is
                // still committed, with nothing changed.
                if (CPC.Contains(CPNUM))
                {
                    ObjectId PtId = CPC.GetPointByPointNumber(CPNUM);
                    CogoPoint pCompHere = (CogoPoint)AcTransaction.GetObject(PtId, OpenMode.ForWrite);

                    // Only the label is moved. The point's own coordinates are not written.
                    pCompHere.ResetLabelLocation();
                    pCompHere.LabelLocation = pt;

                    bRet = true;
                }
                else
                {
                    ed.WriteMessage("\nError: Point number " + CPNUM + " not found. ");
                }

                // Committing happens only on the normal path. If an exception escapes the block,
                // the using statement disposes the transaction uncommitted, so the label change is
                // not kept.
                AcTransaction.Commit();
            }
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage(("Exception Message is  : " + ex.Message.ToString()));
            }
        return bRet;
        }

        /// <summary>
        /// Add LISP functions via Autodesk AutoCAD/C3D lisp functions.
        /// </summary>
        /// <param name="resBuf"></param>
        /// <returns></returns>
        [LispFunction("smGetPointLocation")]
        public ResultBuffer smGetPointLocation(ResultBuffer resBuf)
        {
                        //Declare and intialize an editor object for use in message output
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // Hold our array of things to return
            ResultBuffer rb = new ResultBuffer();

            // Here too a missing argument list arrives as null. The function then returns null,
            // which LISP sees as nil.
            if ((resBuf == null))
            {
                ed.WriteMessage("\n; error too few arguments: COGO Point number. ");
                return null;
            }
            else
            {
                //Convert result buffer to an array.
                Array resbufArray = resBuf.AsArray();
                // More than one argument is rejected. The single value is the point number,
                // accepted in the same three numeric forms as in smSetPointLocation.
                if (resbufArray.Length > 1)
                {
                    ed.WriteMessage("\n; error too many arguments: COGO Point number. ");
                    return null;
                }
            }


            //Convert result buffer to a TypedValue array.
            TypedValue[] rbvArray = resBuf.AsArray();

            //Check the value types
            object objPointNum = null;
            if (rbvArray[0].TypeCode == (int)LispDataType.Int16)
            {
                objPointNum = (short)rbvArray[0].Value;
            }
            else if (rbvArray[0].TypeCode == (int)LispDataType.Int32)
            {
                objPointNum = (int)rbvArray[0].Value;
            }
            else if (rbvArray[0].TypeCode == (int)LispDataType.Double)
            {
                objPointNum = (double)rbvArray[0].Value;
            }
            else
            {
                ed.WriteMessage("\nInvalid argument. COGO Point number. ");
                return null;
            }

            //Declare stuff
            Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acadDB = acadDoc.Database;

            try
            {
            using (Transaction AcTransaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {

                // This uses the same rounding and overflow behaviour as in smSetPointLocation. An
                // overflow is caught below, and the empty buffer is returned.
                uint CPNUM = System.Convert.ToUInt32(objPointNum);

                CogoPointCollection CPC = CivilApplication.ActiveDocument.CogoPoints;

                // If the number is not found, only the message is printed. rb stays empty and is
                // returned as is, not as null.
                if (CPC.Contains(CPNUM))
                {
                    ObjectId PtId = CPC.GetPointByPointNumber(CPNUM);
                    // The point is opened for read only, because nothing is modified. The commit
                    // below just ends the transaction.
                    CogoPoint pCompHere = (CogoPoint)AcTransaction.GetObject(PtId, OpenMode.ForRead);

                    Point3d pt = pCompHere.LabelLocation;

                    double x = pt.X;
                    double y = pt.Y;

                    // The result is always three reals, x, y and 0.0. The Z is fixed at zero
                    // rather than read from the label. A label at (1000.5, 2000.25) returns
                    // (1000.5 2000.25 0.0).
                    rb.Add(new TypedValue((int)LispDataType.Double, x));
                    rb.Add(new TypedValue((int)LispDataType.Double, y));
                    rb.Add(new TypedValue((int)LispDataType.Double, 0.0));
                }
                else
                {
                    ed.WriteMessage("\nError: Point number " + CPNUM + " not found. ");
                }

                AcTransaction.Commit();
            }
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage(("Exception Message is  : " + ex.Message.ToString()));
            }
        // On success rb holds the three coordinates. When the point is not found or an exception
        // is caught, rb is empty.
        return rb;
        }
    }

} // ends namespace
