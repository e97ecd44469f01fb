using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

[assembly: CommandClass(typeof(LorreZo.SMEED))]
namespace LorreZo
{
    /// <summary>
    /// The GXD command plus helpers to register an application name and to build, filter and read
    /// XData buffers.
    /// </summary>
    class SMEED
    {
        //List XData
        [CommandMethod("GXD")]
        public static void GetXData()
        {
            Document doc =
                Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptEntityOptions optEO = new PromptEntityOptions("\nSelect entity: ");
            PromptEntityResult resultEr = ed.GetEntity(optEO);
            // A cancelled or failed pick ends the command without a message.
            if (resultEr.Status == PromptStatus.OK)
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    DBObject obj = tr.GetObject(resultEr.ObjectId, OpenMode.ForRead);
                    // XData is null when the entity carries none. The buffer returned is disposed
                    // after listing.
                    ResultBuffer rb = obj.XData;
                    if (rb == null)
                        ed.WriteMessage("\nEntity does not have XData attached.");
                    else
                    {
                        int index = 0;
                        foreach (TypedValue tv in rb)
                        {
                            ed.WriteMessage(
                                "\nTypedValue {0} - type: {1}, value: {2}",
                                index++, tv.TypeCode, tv.Value);
                        }
                        rb.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Adds regAppName to the RegAppTable if it is absent. It must be registered before XData
        /// under that name is assigned. The table is upgraded to write only when a record has to be
        /// added.
        /// </summary>
        public static void SMRegApp(string regAppName)//For example: SM_DATA
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                RegAppTable rat =
                  (RegAppTable)tr.GetObject(db.RegAppTableId,
                                                    OpenMode.ForRead, false);
                if (!rat.Has(regAppName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = regAppName;
                    rat.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Keeps only the group for regAppName: its 1001 entry and every following value up to the
        /// next 1001 entry. The name is compared exactly and is case-sensitive.
        /// </summary>
        public static ResultBuffer SMGetXData(DBObject obj, string regAppName)//For example: SM_DATA
        {
            ResultBuffer rb1 = obj.XData;
            ResultBuffer rb2 = new ResultBuffer();
            if (rb1 != null)
            {
                bool write_data = false;

                foreach (TypedValue tv in rb1)
                {
                    // See if this is our starting data
                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName &&
                        tv.Value.ToString() == regAppName)
                    {
                        rb2.Add(new TypedValue((int)tv.TypeCode, tv.Value));
                        write_data = true;
                    }
                    else  // Otherwise see if we're still in our data
                    {
                        if (write_data)
                        {
                            if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)  // Now we're done
                                break;
                            else
                                rb2.Add(new TypedValue((int)tv.TypeCode, tv.Value));
                        }
                    }
                }
                rb1.Dispose();
            }
            if (rb2.Equals(new ResultBuffer()))
            {
                return null;
            }
            else
            {
                return rb2;
            }
        }

        /// <summary>
        /// Appends one value converted for its group code. Codes not listed leave rb unchanged. A
        /// value of the wrong runtime type makes the cast throw, for example a boxed int passed for
        /// 1040. For 1070, values outside the short range throw OverflowException.
        /// </summary>
        public static ResultBuffer SMResultBufferAdd(ResultBuffer rb, int typeValue, object value)
        {
            if (typeValue == 1000)//Used for strings (up to 255 bytes long)
            {
                //Possible values are: True, False
                if (value.Equals(true))
                {
                    rb.Add(new TypedValue(typeValue, "1"));
                }
                else if (value.Equals(false))
                {
                    rb.Add(new TypedValue(typeValue, "0"));
                }
                else
                {
                    rb.Add(new TypedValue(typeValue, (string)value));
                }
            }
            else if (typeValue == 1001)//Registered application name (ASCII string up to 255 bytes long) for XDATA. You should register your application using the REGAPP command before you assign XDATA.
            {
                rb.Add(new TypedValue(typeValue, (string)value));
            }
            else if (typeValue == 1002)//Extended entity data control string ("{" or "}").
            {
                rb.Add(new TypedValue(typeValue, (string)value));
            }
            else if (typeValue == 1003)//Name of the layer associated with the extended entity data (ASCII string up to 255 bytes long).
            {
                rb.Add(new TypedValue(typeValue, (string)value));
            }
            else if (typeValue == 1005)//A database handle reference. Handle stored as a string.
            {
                rb.Add(new TypedValue(typeValue, (string)value));
            }
            else if (typeValue == 1010)//A Point3d
            {
                rb.Add(new TypedValue(typeValue, (Point3d)value));
            }
            else if (typeValue == 1040)//A double precision floating point value.
            {
                rb.Add(new TypedValue(typeValue, (double)value));
            }
            else if (typeValue == 1041)//The distance value is based off of the X value of a 1010 group in the extended data.
            {
                rb.Add(new TypedValue(typeValue, (double)value));
            }
            else if (typeValue == 1042)//The scale factor is based off of the X value of a 1010 group in the extended data.
            {
                rb.Add(new TypedValue(typeValue, (double)value));
            }
            else if (typeValue == 1070)//A 16-bit signed integer.
            {
                rb.Add(new TypedValue(typeValue, Convert.ToInt16(value)));
            }
            else if (typeValue == 1071)//A 32-bit signed (long) integer.
            {
                rb.Add(new TypedValue(typeValue, (int)value));
            }
            return rb;
        }

        /// <summary>
        /// Returns the value at the zero-based index, or null when rb is null or the index is past
        /// the end.
        /// </summary>
        public static object SMResultBufferGetValueAt(ResultBuffer rb, int index)
        {
            object value = null;
            if (rb != null)
            {
                // Open Xdata buffer
                int i = 0;
                foreach (TypedValue tvIm in rb)
                {
                    if (i == index)
                    {
                        value = tvIm.Value;
                    }
                    i++;
                }
            }
            return value;
        }
    }
}
