using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Forms;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

[assembly: CommandClass(typeof(LorreZo.SMTables))]
namespace LorreZo
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class SMTables
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        //*************************************************************************************
        // Create super linked table from Excel
        //**************************************************************************************
        [CommandMethod("SMTables", "SMLinkedTable", "SMLT", CommandFlags.Modal, null, "SMART", "linked_table")]
        public static void SDRTLinkedTable()
        {
            //Initialize variables
            HelpProvider help = new HelpProvider();
            help.HelpFileName = SMDefaults.SMHelpGetFileName();
            SMTools.SMGetVar();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            if (ExcelTools.IsExcelOpen() == false)
            {
                ed.WriteMessage("\nWarning! Microsoft Excel not open. Open it and restart command. ");
                System.Console.Beep();
            }
            else
            {

                SMCreateTableStyle();

                ObjectId textStyleId = db.Textstyle;
                ObjectId stTableId = db.Tablestyle;
                string textStyle = "Standard";
                string tableStyle = SMTools.SMGetDwg("LinkedTableTableStyle", "LorreZo");
                object osmode = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("OSMODE");
                int ludt = db.Luprec;
                string initTextSZ = SMString.SMRToS(0.1, 0, ludt);
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    TextStyleTableRecord tsRec = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForRead);
                    textStyle = tsRec.Name;
                    tr.Commit();
                    tr.Dispose();
                }

                AutoCADTablesForm form = new AutoCADTablesForm(textStyle, initTextSZ, tableStyle, db);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
                if (form.bOK == true)
                {
                    ed.WriteMessage("\nCreate linked table. ");

                    string filename = form.filename;
                    if (File.Exists(filename))
                    {
                        ed.WriteMessage("\nTable created from file \"{0}\".", filename);

                        PromptPointResult PPR = ed.GetPoint("\nSpecify table insertion point: ");
                        if (PPR.Status != PromptStatus.OK) return;
                        Autodesk.AutoCAD.Geometry.Point3d pt1 = PPR.Value;
                        Autodesk.AutoCAD.Geometry.Point3d ipt = SMPoints.SMXYZ2XY(pt1);
                        PromptDistanceOptions PDO = new PromptDistanceOptions("\nSpecify table height limit or <Enter for none>: ");
                        PDO.BasePoint = PPR.Value;
                        PDO.UseBasePoint = true;
                        PDO.AllowZero = false;
                        PDO.AllowNegative = false;
                        PDO.AllowNone = true;
                        db.Orthomode = true;
                        SMTools.SMOsmode(0, false);
                        PromptDoubleResult PDR = ed.GetDistance(PDO);
                        double dist;
                        if (PDR.Status == PromptStatus.None)
                        {
                            dist = -1.0;
                        }
                        else
                        {
                            dist = PDR.Value;
                        }
                        if (PDR.Status == PromptStatus.OK || PDR.Status == PromptStatus.None)
                        {
                            SMModifyTableStyle();

                            ObjectId tableId = SMCreateLinkedTable(filename, ipt, dist);
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nCannot find file \"{0}\".", filename);
                    }
                }
                form.Dispose();
                form = null;

                SMTools.SMSetVar();
            }
        }

        //*************************************************************************************
        // Update linked table from external Excel file
        //**************************************************************************************
        [CommandMethod("SMTables", "SMLinkedTableUpdate", "SMLTU", CommandFlags.Modal, null, "SMART", "linked_table")]
        public static void SDRTLinkedTableUpdate()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            if (ExcelTools.IsExcelOpen() == false)
            {
                ed.WriteMessage("\nWarning! Microsoft Excel not open. Open it and restart command. ");
                System.Console.Beep();
            }
            else
            {
                String appName = "LorreZo_LinkedTable";
                string uFormatType = "1";
                string uExcelTitle = "1";
                string uExcelTextHeight = "0.1";
                string uExcelHeader = "1";
                string uTitle = "1";
                string uTitleStandard = "Standard";
                string uTitleHeight = "0.1";
                string uHeader = "1";
                string uHeaderStandard = "Standard";
                string uHeaderHeight = "0.1";
                string uDataStandard = "Standard";
                string uDataHeight = "0.1";
                string uColorBackground = "0";
                string uColorBorder = "0";
                string uColorText = "0";
                string uMinWidth = "0";
                double tableScale = 1;
                int fontSize = 10;
                Dictionary<int, double> ttLKUp = SMFontSizeLookUp();
                double textFactor = 1.0;
                ObjectId titleTextId = db.Textstyle;
                ObjectId headerTextId = db.Textstyle;
                ObjectId dataTextId = db.Textstyle;
                string textString;
                string errorMessage = "";
                int sucObs = 0;
                int failObs = 0;
                int tableCounter = 1;

                ed.WriteMessage("\nUpdate LorreZo Linked Tables. ");

                ObjectIdCollection ids = SMObjects.GetAllEntities("ACAD_TABLE");
                ObjectIdCollection updatedIds = new ObjectIdCollection();

                if (ids.Count == 0)
                {
                    ed.WriteMessage("\nNo AutoCAD tables found in the drawing. ");
                }
                else
                {
                    int tableTotalCounter = ids.Count;
                    if (tableTotalCounter == 1)
                    {
                        ed.WriteMessage("\nProcessing 1 AutoCAD table. \n");
                    }
                    else if (1 < tableTotalCounter)
                    {
                        ed.WriteMessage("\nProcessing {0} AutoCAD tables. \n", tableTotalCounter);
                    }
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in ids)
                    {
                        //Get the linked table
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction Tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                DBObject ob;
                                ob = (DBObject)Tr.GetObject(id, OpenMode.ForRead);
                                Autodesk.AutoCAD.DatabaseServices.Table tableToModify = (Autodesk.AutoCAD.DatabaseServices.Table)ob;
                                if (tableToModify != null)
                                {
                                    ResultBuffer rb = SMEED.SMGetXData(tableToModify, appName);
                                    if (rb != null)
                                    {
                                        string cycleMessage = "\rProcessing table " + tableCounter + " of " + tableTotalCounter + " ";
                                        SMTools.SMLoadCycle(cycleMessage);

                                        int maxRow = tableToModify.Rows.Count;
                                        int maxCol = tableToModify.Columns.Count;

                                        //Read the table options from the extended entity data
                                        errorMessage = "\nError: Didn't get Extended Entity Data. ";
                                        uFormatType = (string)SMEED.SMResultBufferGetValueAt(rb, 1);
                                        uExcelTitle = (string)SMEED.SMResultBufferGetValueAt(rb, 2);
                                        uExcelTextHeight = (string)SMEED.SMResultBufferGetValueAt(rb, 4);
                                        uExcelHeader = (string)SMEED.SMResultBufferGetValueAt(rb, 5);
                                        uTitle = (string)SMEED.SMResultBufferGetValueAt(rb, 2);
                                        uTitleStandard = (string)SMEED.SMResultBufferGetValueAt(rb, 3);
                                        uTitleHeight = (string)SMEED.SMResultBufferGetValueAt(rb, 4);
                                        uHeader = (string)SMEED.SMResultBufferGetValueAt(rb, 5);
                                        uHeaderStandard = (string)SMEED.SMResultBufferGetValueAt(rb, 6);
                                        uHeaderHeight = (string)SMEED.SMResultBufferGetValueAt(rb, 7);
                                        uDataStandard = (string)SMEED.SMResultBufferGetValueAt(rb, 8);
                                        uDataHeight = (string)SMEED.SMResultBufferGetValueAt(rb, 9);
                                        uColorBackground = (string)SMEED.SMResultBufferGetValueAt(rb, 10);
                                        uColorBorder = (string)SMEED.SMResultBufferGetValueAt(rb, 11);
                                        uColorText = (string)SMEED.SMResultBufferGetValueAt(rb, 12);
                                        uMinWidth = (string)SMEED.SMResultBufferGetValueAt(rb, 13);
                                        string fontString = (string)SMEED.SMResultBufferGetValueAt(rb, 14);
                                        fontSize = System.Convert.ToInt32(fontString);
                                        string scaleString = (string)SMEED.SMResultBufferGetValueAt(rb, 15);
                                        tableScale = System.Convert.ToDouble(scaleString);
                                        tableToModify.UpgradeOpen();

                                        //Reset the states of the cells
                                        for (int row = 0; row < maxRow; row++)
                                        {
                                            for (int col = 0; col < maxCol; col++)
                                            {
                                                tableToModify.Cells[row, col].State = Autodesk.AutoCAD.DatabaseServices.CellStates.ContentModifiedAfterUpdate;
                                                tableToModify.Cells[row, col].State = Autodesk.AutoCAD.DatabaseServices.CellStates.FormatModifiedAfterUpdate;
                                                tableToModify.Cells[row, col].ClearStyleOverrides();
                                            }
                                        }

                                        //Update AutoCAD table from database link
                                        errorMessage = "\nError: Didn't update data in linked table. ";
                                        ObjectId dbLinkId = tableToModify.Cells[0, 0].DataLink;
                                        Autodesk.AutoCAD.DatabaseServices.DataLink dLink = (Autodesk.AutoCAD.DatabaseServices.DataLink)Tr.GetObject(dbLinkId, OpenMode.ForWrite);
                                        dLink.Update(UpdateDirection.SourceToData, UpdateOption.None);
                                        tableToModify.UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.None);

                                        double dataTSZ = 0.1;
                                        double headerTSZ = 0.1;
                                        double titleTSZ = 0.1;
                                        double excelTSZ = 0.1;
                                        double sizeFactor = 1.0;

                                        //Split the connection string into file, sheet and range
                                        errorMessage = "\nError: Didn't get connect string information. ";
                                        textString = dLink.ConnectionString;
                                        System.Collections.Generic.List<string> splitS = SMString.SMStr2Lst(textString, "!");
                                        string filename = splitS[0];
                                        string sheetname = "";
                                        if (2 <= splitS.Count) sheetname = splitS[1];
                                        string range = "";
                                        if (3 <= splitS.Count) range = splitS[2];

                                        //Table colors
                                        errorMessage = "\nError: Didn't create background colors variables. ";
                                        Autodesk.AutoCAD.Colors.Color dataBGColor = tableToModify.BackgroundColor(RowType.DataRow);
                                        Autodesk.AutoCAD.Colors.Color headerBGColor = tableToModify.BackgroundColor(RowType.HeaderRow);
                                        Autodesk.AutoCAD.Colors.Color titleBGColor = tableToModify.BackgroundColor(RowType.TitleRow);
                                        Autodesk.AutoCAD.Colors.Color dataGridColor = tableToModify.GridColor(GridLineType.AllGridLines, RowType.DataRow);
                                        Autodesk.AutoCAD.Colors.Color headerGridColor = tableToModify.GridColor(GridLineType.AllGridLines, RowType.HeaderRow);
                                        Autodesk.AutoCAD.Colors.Color titleGridColor = tableToModify.GridColor(GridLineType.AllGridLines, RowType.TitleRow);

                                        //Text heights
                                        errorMessage = "\nError: Didn't create text height variables. ";
                                        if (uFormatType == "1")
                                        {
                                            excelTSZ = System.Convert.ToDouble(uExcelTextHeight);
                                            excelTSZ = excelTSZ * tableScale;
                                            double fontSZDouble = ttLKUp[fontSize];
                                            textFactor = excelTSZ / fontSZDouble;
                                            sizeFactor = textFactor * 1.125;
                                        }
                                        else
                                        {
                                            dataTSZ = System.Convert.ToDouble(uDataHeight);
                                            sizeFactor = dataTSZ * 12.0;
                                            headerTSZ = System.Convert.ToDouble(uHeaderHeight);
                                            titleTSZ = System.Convert.ToDouble(uTitleHeight);

                                            //Font data
                                            TextStyleTable textTable = (TextStyleTable)Tr.GetObject(
                                                db.TextStyleTableId, OpenMode.ForRead);
                                            if (textTable.Has(uDataStandard) == true)
                                            {
                                                dataTextId = textTable[uDataStandard];
                                            }
                                            if (textTable.Has(uHeaderStandard) == true)
                                            {
                                                headerTextId = textTable[uHeaderStandard];
                                            }
                                            if (textTable.Has(uTitleStandard) == true)
                                            {
                                                titleTextId = textTable[uTitleStandard];
                                            }
                                        }

                                        //Excel column and row sizes
                                        errorMessage = "\nError: Didn't get Excel column and row data. ";
                                        ArrayList colSizes = new ArrayList();
                                        ArrayList rowSizes = new ArrayList();
                                        ExcelTools.GetExcelSheetSizes(filename, sheetname, range, out colSizes, out rowSizes);

                                        //Colors and borders of the cells
                                        errorMessage = "\nError: Didn't update table format to options. ";
                                        for (int row = 0; row < maxRow; row++)
                                        {
                                            for (int col = 0; col < maxCol; col++)
                                            {
                                                tableToModify.Cells[row, col].State = Autodesk.AutoCAD.DatabaseServices.CellStates.ContentModifiedAfterUpdate;
                                                tableToModify.Cells[row, col].State = Autodesk.AutoCAD.DatabaseServices.CellStates.FormatModifiedAfterUpdate;

                                                Autodesk.AutoCAD.Colors.Color cellColor = tableToModify.Cells[row, col].BackgroundColor;
                                                GridPropertyParameter gBottom = tableToModify.GetGridProperty(row, col, GridLineType.HorizontalBottom);
                                                GridPropertyParameter gTop = tableToModify.GetGridProperty(row, col, GridLineType.HorizontalTop);
                                                GridPropertyParameter gLeft = tableToModify.GetGridProperty(row, col, GridLineType.VerticalLeft);
                                                GridPropertyParameter gRight = tableToModify.GetGridProperty(row, col, GridLineType.VerticalRight);
                                                if ((row == 0 && uTitle == "1" && uFormatType == "0") || (row == 0 && uExcelTitle == "1" && uFormatType == "1"))
                                                {
                                                    // Title row
                                                    if (gBottom.Color.ColorIndex == titleGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gTop.Color.ColorIndex == titleGridColor.ColorIndex && col == 0) gTop.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gLeft.Color.ColorIndex == titleGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gRight.Color.ColorIndex == titleGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                                    SMSetLinkedTableBGC(row, col, uColorBackground, tableToModify, cellColor, titleBGColor);

                                                    //Check for colored borders
                                                    if (uColorBorder == "1")
                                                    {
                                                        gBottom.Color = titleGridColor;
                                                        gTop.Color = titleGridColor;
                                                        gLeft.Color = titleGridColor;
                                                        gRight.Color = titleGridColor;
                                                    }
                                                }
                                                else if ((row == 0 && uHeader == "1" && uTitle == "0" && uFormatType == "0") || (row == 0 && uExcelHeader == "1" && uExcelTitle == "0" && uFormatType == "1"))
                                                {
                                                    // Header in the first row
                                                    if (gBottom.Color.ColorIndex == headerGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gTop.Color.ColorIndex == headerGridColor.ColorIndex && col == 0) gTop.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gLeft.Color.ColorIndex == headerGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gRight.Color.ColorIndex == headerGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                                    SMSetLinkedTableBGC(row, col, uColorBackground, tableToModify, cellColor, headerBGColor);

                                                    //Check for colored borders
                                                    if (uColorBorder == "1")
                                                    {
                                                        gBottom.Color = headerGridColor;
                                                        gTop.Color = headerGridColor;
                                                        gLeft.Color = headerGridColor;
                                                        gRight.Color = headerGridColor;
                                                    }
                                                }
                                                else if ((row == 1 && uHeader == "1" && uTitle == "1" && uFormatType == "0") || (row == 1 && uExcelHeader == "1" && uExcelTitle == "1" && uFormatType == "1"))
                                                {
                                                    // Header in the second row
                                                    if (gBottom.Color.ColorIndex == headerGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gLeft.Color.ColorIndex == headerGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gRight.Color.ColorIndex == headerGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                                    SMSetLinkedTableBGC(row, col, uColorBackground, tableToModify, cellColor, headerBGColor);

                                                    //Check for colored borders
                                                    if (uColorBorder == "1")
                                                    {
                                                        gBottom.Color = headerGridColor;
                                                        gTop.Color = headerGridColor;
                                                        gLeft.Color = headerGridColor;
                                                        gRight.Color = headerGridColor;
                                                    }
                                                }
                                                else
                                                {
                                                    // Data rows
                                                    if (gBottom.Color.ColorIndex == dataGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gTop.Color.ColorIndex == dataGridColor.ColorIndex && col == 0 && row == 0) gTop.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gLeft.Color.ColorIndex == dataGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                                    if (gRight.Color.ColorIndex == dataGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                                    SMSetLinkedTableBGC(row, col, uColorBackground, tableToModify, cellColor, dataBGColor);

                                                    //Check for colored borders
                                                    if (uColorBorder == "1")
                                                    {
                                                        gBottom.Color = dataGridColor;
                                                        gTop.Color = dataGridColor;
                                                        gLeft.Color = dataGridColor;
                                                        gRight.Color = dataGridColor;
                                                    }
                                                }
                                                tableToModify.SetGridProperty(row, col, GridLineType.HorizontalBottom, gBottom);
                                                tableToModify.SetGridProperty(row, col, GridLineType.HorizontalTop, gTop);
                                                tableToModify.SetGridProperty(row, col, GridLineType.VerticalLeft, gLeft);
                                                tableToModify.SetGridProperty(row, col, GridLineType.VerticalRight, gRight);

                                                SMTools.SMLoadCycle(cycleMessage);
                                            }
                                        }

                                        //Change the column width and row height
                                        if (colSizes.Count != 0)
                                        {
                                            for (int col = 0; col < maxCol; col++)
                                            {
                                                double colDbl = (double)colSizes[col];
                                                if (uFormatType == "1")
                                                {
                                                    colDbl = colDbl * excelTSZ;
                                                }
                                                else
                                                {
                                                    colDbl = colDbl * dataTSZ;
                                                }
                                                tableToModify.Columns[col].Width = colDbl;
                                            }
                                        }
                                        else
                                        {
                                            for (int col = 0; col < maxCol; col++)
                                            {
                                                double colDbl = tableToModify.Columns[col].Width;
                                                colDbl = colDbl * sizeFactor;
                                                tableToModify.Columns[col].Width = colDbl;
                                            }
                                        }
                                        if (rowSizes.Count != 0 && uMinWidth == "0")
                                        {
                                            for (int row = 0; row < maxRow; row++)
                                            {
                                                double rwDb = (double)rowSizes[row];
                                                if (uFormatType == "1")
                                                {
                                                    rwDb = rwDb * excelTSZ;
                                                }
                                                else
                                                {
                                                    rwDb = rwDb * dataTSZ;
                                                }
                                                tableToModify.Rows[row].Height = rwDb;
                                            }
                                        }
                                        if (uFormatType == "1")
                                        {
                                            tableToModify.GenerateLayout();
                                        }

                                        //Set the table format values
                                        errorMessage = "\nError: Didn't change the table format values. ";
                                        if (uFormatType == "1")
                                        {
                                            string originalTextSt = "";
                                            string newTextSt = "";
                                            int textIndex = 0;

                                            //Loop through each cell
                                            for (int row = 0; row < maxRow; row++)
                                            {
                                                double rowHeightSt = tableToModify.Rows[row].Height;
                                                for (int col = 0; col < maxCol; col++)
                                                {
                                                    double cellTextZero = tableToModify.Cells[row, col].TextHeight.Value;
                                                    double cellTextZeroNew;
                                                    if (cellTextZero < excelTSZ * 0.7)
                                                    {
                                                        cellTextZeroNew = cellTextZero * textFactor;
                                                    }
                                                    else
                                                    {
                                                        cellTextZeroNew = cellTextZero;
                                                    }

                                                    //Remove Escape Codes if option is selected
                                                    if (uColorText == "1")
                                                    {
                                                        textString = tableToModify.Cells[row, col].TextString;
                                                        if (textString != "")
                                                        {
                                                            textIndex = textString.IndexOf(";\\c");
                                                            if (textIndex != -1)
                                                            {
                                                                originalTextSt = textString.Substring(1, textIndex);
                                                                textString = textString.Substring(textIndex + 1);
                                                                textIndex = textString.IndexOf(";");
                                                                if (textIndex != -1)
                                                                {
                                                                    newTextSt = textString.Substring(textIndex + 1);
                                                                    textString = originalTextSt + newTextSt;
                                                                }
                                                            }
                                                            tableToModify.Cells[row, col].TextString = textString;
                                                        }
                                                    }

                                                    //Scale the text
                                                    if (0.0 < cellTextZeroNew)
                                                    {
                                                        tableToModify.Cells[row, col].TextHeight = cellTextZeroNew;
                                                    }

                                                    SMTools.SMLoadCycle(cycleMessage);
                                                }
                                                tableToModify.Rows[row].Height = rowHeightSt;
                                            }
                                        }
                                        else
                                        {
                                            int textIndex = 0;

                                            //Loop through each cell
                                            for (int row = 0; row < maxRow; row++)
                                            {
                                                double rowHeightSt = tableToModify.Rows[row].Height;
                                                for (int col = 0; col < maxCol; col++)
                                                {
                                                    textString = tableToModify.Cells[row, col].TextString;
                                                    if (textString != "")
                                                    {
                                                        //Remove Escape Codes if option is selected
                                                        if (uColorText == "1")
                                                        {
                                                            textIndex = textString.IndexOf(";\\c");
                                                            if (textIndex != -1)
                                                            {
                                                                textString = textString.Substring(textIndex + 1);
                                                            }
                                                            textIndex = textString.IndexOf(";");
                                                            if (textIndex != -1)
                                                            {
                                                                textString = textString.Substring(textIndex + 1);
                                                            }
                                                            tableToModify.Cells[row, col].TextString = textString;
                                                        }
                                                        else
                                                        {
                                                            textIndex = textString.IndexOf(";");
                                                            if (textIndex != -1)
                                                            {
                                                                textString = textString.Substring(textIndex + 1);
                                                                tableToModify.Cells[row, col].TextString = textString;
                                                            }
                                                        }
                                                    }

                                                    //Scale the text
                                                    if (row == 0 && uTitle == "1")
                                                    {
                                                        tableToModify.Cells[row, col].TextHeight = titleTSZ;
                                                        tableToModify.Cells[row, col].TextStyleId = titleTextId;
                                                    }
                                                    else if (row == 0 && uHeader == "1" && uTitle == "0")
                                                    {
                                                        tableToModify.Cells[row, col].TextHeight = headerTSZ;
                                                        tableToModify.Cells[row, col].TextStyleId = headerTextId;
                                                    }
                                                    else if (row == 1 && uHeader == "1" && uTitle == "1")
                                                    {
                                                        tableToModify.Cells[row, col].TextHeight = headerTSZ;
                                                        tableToModify.Cells[row, col].TextStyleId = headerTextId;
                                                    }
                                                    else
                                                    {
                                                        tableToModify.Cells[row, col].TextHeight = dataTSZ;
                                                        tableToModify.Cells[row, col].TextStyleId = dataTextId;
                                                    }

                                                    SMTools.SMLoadCycle(cycleMessage);
                                                }
                                                tableToModify.Rows[row].Height = rowHeightSt;
                                            }
                                        }

                                        //Convert column width to minimum width based on text
                                        errorMessage = "\nError: Didn't change minimum width values. ";
                                        if (uMinWidth == "1")
                                        {
                                            for (int col = 0; col < maxCol; col++)
                                            {
                                                double stringLen = 0.0;
                                                double colWid = tableToModify.Columns[col].Width;
                                                double strWid = 0.0;
                                                //Collect the text string length
                                                for (int row = 0; row < maxRow; row++)
                                                {
                                                    CellRange cR = tableToModify.Cells[row, col].GetMergeRange();
                                                    int mergeWidth = cR.RightColumn - cR.LeftColumn;
                                                    if (mergeWidth == 0)
                                                    {
                                                        //Get textstring
                                                        string boldString = tableToModify.GetTextString(row, col, 0, Autodesk.AutoCAD.DatabaseServices.FormatOption.IgnoreMtextFormat);
                                                        double text_sz = tableToModify.Cells[row, col].TextHeight.Value;
                                                        ObjectId textstyle = tableToModify.Cells[row, col].TextStyleId.Value;
                                                        Point2d newStringLen = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(textstyle, boldString, text_sz);
                                                        strWid = newStringLen.X + text_sz;
                                                        if (stringLen < strWid)
                                                        {
                                                            stringLen = strWid;
                                                        }
                                                    }
                                                    SMTools.SMLoadCycle(cycleMessage);
                                                }
                                                if (colWid < stringLen)
                                                {
                                                    stringLen = colWid;
                                                }
                                                //Set column width
                                                tableToModify.Columns[col].Width = stringLen;
                                            }
                                        }

                                        updatedIds.Add(id);
                                        sucObs++;
                                    }
                                    else
                                    {
                                        failObs++;
                                    }
                                }
                                // Commit the transaction
                                Tr.Commit();
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception Ex)
                            {
                                ed.WriteMessage("\nException: {0}", Ex.Message);
                            }
                            catch
                            {
                                ed.WriteMessage(errorMessage);
                            }
                            finally
                            {
                                ed.WriteMessage("\r");
                                Tr.Dispose();
                            }
                        }
                        tableCounter++;
                    }
                    //Move tables to regen metadata
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in updatedIds)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d ptM1 = new Autodesk.AutoCAD.Geometry.Point3d();
                        Autodesk.AutoCAD.Geometry.Point3d ptM2 = new Autodesk.AutoCAD.Geometry.Point3d();
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction Tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                Autodesk.AutoCAD.DatabaseServices.Table tableToMove = (Autodesk.AutoCAD.DatabaseServices.Table)Tr.GetObject(id, OpenMode.ForRead);
                                ptM1 = tableToMove.Position;
                                ptM2 = SMPoints.PolarPoint(ptM1, 0, 0.01);
                                Tr.Commit();
                            }
                            catch
                            {
                                ed.WriteMessage("\nError: Moving tables. ");
                            }
                        }
                        // Move table and back
                        SMTools.SMMove(id, ptM1, ptM2);
                        SMTools.SMMove(id, ptM2, ptM1);
                    }
                    //Display summary of operations
                    if (failObs == 1)
                    {
                        ed.WriteMessage("\n1 table is not a LorreZo linked table. ");
                    }
                    else if (1 < failObs)
                    {
                        ed.WriteMessage("\n{0} tables are not LorreZo linked tables. ", failObs);
                    }
                    if (sucObs == 1)
                    {
                        ed.WriteMessage("\n1 LorreZo linked table updated. ");
                    }
                    else if (1 < sucObs)
                    {
                        ed.WriteMessage("\n{0} LorreZo linked tables updated. ", sucObs);
                    }
                }
            }
        }

        //*************************************************************************************
        // Create table style for linked tables
        //**************************************************************************************
        public static ObjectId SMCreateTableStyle()
        {
            // Initialize objects
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            ObjectId tId = ObjectId.Null;
            double horizScale = SMTools.SMGetDwg("HorizScale", 1.0);

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.TransactionManager.StartTransaction())
            {
                string textStyleSt = "Standard";
                ObjectId textStyleId = ObjectId.Null;

                // Open TableStyle dictionary
                DBDictionary tsStyleDict = (DBDictionary)tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead);

                // Get the object ids of text styles
                textStyleId = SMTools.GetTextStyleId(textStyleSt);

                // Check for existing style
                if (tsStyleDict.Contains("LorreZo") == true)
                {
                    tId = (ObjectId)tsStyleDict.GetAt("LorreZo");
                }
                else
                {
                    TableStyle newTStyle = new TableStyle();
                    newTStyle.SetColor(Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 256), (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    newTStyle.SetTextHeight(horizScale * 0.1, (Int32)RowType.TitleRow);
                    newTStyle.SetTextHeight(horizScale * 0.1, (Int32)RowType.HeaderRow);
                    newTStyle.SetTextHeight(horizScale * 0.1, (Int32)RowType.DataRow);
                    newTStyle.SetTextStyle(textStyleId, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    newTStyle.SetAlignment(CellAlignment.MiddleCenter, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    newTStyle.SetGridColor(Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, 0), (Int32)GridLineType.AllGridLines, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    newTStyle.SetGridLineWeight(LineWeight.ByBlock, (Int32)GridLineType.AllGridLines, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    newTStyle.VerticalCellMargin = (horizScale * 0.1) * 0.25;
                    newTStyle.HorizontalCellMargin = (horizScale * 0.1) * 0.25;
                    newTStyle.Description = "LorreZo Table Style";
                    tId = newTStyle.PostTableStyleToDatabase(db, "LorreZo");
                    tr.AddNewlyCreatedDBObject(newTStyle, true);
                }
                tr.Commit();
            }
            return tId;
        }

        //*************************************************************************************
        // Modify table style for linked tables
        //**************************************************************************************
        public static ObjectId SMModifyTableStyle()
        {
            // Initialize objects
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            ObjectId tId = ObjectId.Null;
            double horizScale = SMTools.SMGetDwg("HorizScale", 1.0);

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Open TableStyle dictionary
                DBDictionary tsStyleDict = (DBDictionary)tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead);

                // Check for existing style
                if (tsStyleDict.Contains("LorreZo") == true)
                {
                    tId = (ObjectId)tsStyleDict.GetAt("LorreZo");
                    DBObject dbOb = tr.GetObject(tId, OpenMode.ForWrite);
                    TableStyle oldTStyle = (TableStyle)dbOb;
                    oldTStyle.SetTextHeight(horizScale * 0.1, (Int32)RowType.TitleRow);
                    oldTStyle.SetTextHeight(horizScale * 0.1, (Int32)RowType.HeaderRow);
                    oldTStyle.SetTextHeight(horizScale * 0.1, (Int32)RowType.DataRow);
                    oldTStyle.SetAlignment(CellAlignment.MiddleCenter, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    oldTStyle.SetGridColor(Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, 0), (Int32)GridLineType.AllGridLines, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    oldTStyle.SetGridLineWeight(LineWeight.ByBlock, (Int32)GridLineType.AllGridLines, (Int32)RowType.TitleRow | (Int32)RowType.HeaderRow | (Int32)RowType.DataRow);
                    oldTStyle.VerticalCellMargin = (horizScale * 0.1) * 0.25;
                    oldTStyle.HorizontalCellMargin = (horizScale * 0.1) * 0.25;
                    oldTStyle.Description = "LorreZo Table Style";
                }
                else
                {
                    tId = SMCreateTableStyle();
                }
                tr.Commit();
            }
            return tId;
        }

        //*************************************************************************************
        // Create a dictionary for the font size codes
        //**************************************************************************************
        public static Dictionary<int, double> SMFontSizeLookUp()
        {
            Dictionary<int, double> ttSZDict = new Dictionary<int, double>(93);
            int dictCounter = 8;
            ArrayList ttSZOld = new ArrayList(new double[]
            {
                0.06944444,
                0.09722222,
                0.09722222,
                0.11111111,
                0.11111111,
                0.125,
                0.13888889,
                0.15277778,
                0.15277778,
                0.16666667,
                0.18055556,
                0.19444444,
                0.19444444,
                0.20833333,
                0.22222222,
                0.23611111,
                0.23611111,
                0.25,
                0.26388889,
                0.27777778,
                0.27777778,
                0.29166667,
                0.30555556,
                0.31944444,
                0.31944444,
                0.33333333,
                0.34722222,
                0.36111111,
                0.36111111,
                0.375,
                0.38888889,
                0.40277778,
                0.40277778,
                0.41666667,
                0.43055556,
                0.44444444,
                0.44444444,
                0.45833333,
                0.47222222,
                0.48611111,
                0.48611111,
                0.5,
                0.51388889,
                0.52777778,
                0.52777778,
                0.54166667,
                0.55555556,
                0.56944444,
                0.56944444,
                0.58333333,
                0.59722222,
                0.61111111,
                0.61111111,
                0.625,
                0.63888889,
                0.65277778,
                0.65277778,
                0.66666667,
                0.68055556,
                0.69444444,
                0.69444444,
                0.70833333,
                0.72222222,
                0.73611111,
                0.73611111,
                0.75,
                0.76388889,
                0.77777778,
                0.77777778,
                0.79166667,
                0.80555556,
                0.81944444,
                0.81944444,
                0.83333333,
                0.84722222,
                0.86111111,
                0.86111111,
                0.875,
                0.88888889,
                0.90277778,
                0.90277778,
                0.91666667,
                0.93055556,
                0.94444444,
                0.94444444,
                0.95833333,
                0.97222222,
                0.98611111,
                0.98611111,
                1.0,
                1.01388889,
                1.02777778,
                1.02777778
            });
            foreach (double ttSZ in ttSZOld)
            {
                ttSZDict.Add(dictCounter, ttSZ);
                dictCounter++;
            }
            return ttSZDict;
        }

        //*************************************************************************************
        // Create linked table from Excel
        //**************************************************************************************
        public static ObjectId SMCreateLinkedTable(
            string filename,
            Autodesk.AutoCAD.Geometry.Point3d iPt,
            double dist
            )
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            ObjectId tableId = ObjectId.Null;

            Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.TransactionManager.StartTransaction();

            //Register the application name
            string appName = "LorreZo_LinkedTable";
            SMEED.SMRegApp(appName);

            //Create a data link
            Autodesk.AutoCAD.DatabaseServices.DataLink dLink = new Autodesk.AutoCAD.DatabaseServices.DataLink();

            //Font sizes
            Dictionary<int, double> ttLKUp = SMFontSizeLookUp();

            int ludt = SMTools.SMGetDwg("LinkedTableFontSize", 10);
            double textFactor = 1.0;
            int lum = db.Luprec;
            double tablescale = SMTools.SMGetDwg("HorizScale", 1.0);
            string uTUnits = SMTools.SMGetDwg("UnitType", "1");
            string uFilename = "";
            bool checktitle = SMTools.SMGetDwg("LinkedTableExcelTitleChecked", true);
            bool checkheader = SMTools.SMGetDwg("LinkedTableExcelHeaderChecked", true);
            bool checkWidth = SMTools.SMGetDwg("LinkedTableColumnsMinimized", false);
            bool checkAutoheader = SMTools.SMGetDwg("LinkedTableAutoCADTitleChecked", true);
            bool checkAutoCADHeader = SMTools.SMGetDwg("LinkedTableAutoCADHeaderChecked", true);
            bool checktype = SMTools.SMGetDwg("LinkedTableFormatType", true);
            string selectradio = SMTools.SMGetDwg("LinkedTableType", "Range");
            string sheetname = SMTools.SMGetDwg("LinkedTableSheetName", "");
            string rangename = SMTools.SMGetDwg("LinkedTableRange", "");
            string nrangename = SMTools.SMGetDwg("LinkedTableNamedRange", "");
            string colorBackground = SMTools.SMGetDwg("LinkedTableColorBackground", "0");
            string colorBorder = SMTools.SMGetDwg("LinkedTableColorBorder", "0");
            string colorText = SMTools.SMGetDwg("LinkedTableColorText", "0");
            ObjectId tableStyleId = ObjectId.Null;
            string tableStyle = SMTools.SMGetDwg("LinkedTableTableStyle", "LorreZo");
            DBDictionary tsStyleDict = (DBDictionary)tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead);
            if (tsStyleDict.Contains(tableStyle) == true)
            {
                tableStyleId = (ObjectId)tsStyleDict.GetAt(tableStyle);
            }
            else
            {
                tableStyleId = db.Tablestyle;
            }

            string titleTextString = "";
            string headerTextString = "";
            string dataTextString = "";
            string excelTextHeightString = "";
            string titleTextHeightString = "";
            string headerTextHeightString = "";
            string dataTextHeightString = "";
            ObjectId titleTextId = db.Textstyle;
            ObjectId headerTextId = db.Textstyle;
            ObjectId dataTextId = db.Textstyle;
            ObjectId oId = ObjectId.Null;
            double rowSize = 0.1;
            double dataTSZ = 0.1;
            double headerTSZ = 0.1;
            double titleTSZ = 0.1;
            double excelTSZ = 0.1;
            double sizeFactor = 1.0;
            string textString = "";
            string filterString = "";
            string errorMessage = "";
            Autodesk.AutoCAD.DatabaseServices.Table tb = new Autodesk.AutoCAD.DatabaseServices.Table();
            Autodesk.AutoCAD.Colors.Color dataBGColor = new Autodesk.AutoCAD.Colors.Color();
            Autodesk.AutoCAD.Colors.Color headerBGColor = new Autodesk.AutoCAD.Colors.Color();
            Autodesk.AutoCAD.Colors.Color titleBGColor = new Autodesk.AutoCAD.Colors.Color();
            Autodesk.AutoCAD.Colors.Color dataGridColor = new Autodesk.AutoCAD.Colors.Color();
            Autodesk.AutoCAD.Colors.Color headerGridColor = new Autodesk.AutoCAD.Colors.Color();
            Autodesk.AutoCAD.Colors.Color titleGridColor = new Autodesk.AutoCAD.Colors.Color();
            ed.WriteMessage("\nCreating Datalink information. ");

            try
            {
                try
                {
                    errorMessage = "\nError: Didn't change the table style values. ";
                    using (tr)
                    {
                        //Table style colors
                        TableStyle tStyle = (TableStyle)tr.GetObject(tableStyleId, OpenMode.ForRead);
                        titleBGColor = tStyle.BackgroundColor(RowType.TitleRow);
                        headerBGColor = tStyle.BackgroundColor(RowType.HeaderRow);
                        dataBGColor = tStyle.BackgroundColor(RowType.DataRow);
                        dataGridColor = tStyle.GridColor(GridLineType.AllGridLines, RowType.DataRow);
                        headerGridColor = tStyle.GridColor(GridLineType.AllGridLines, RowType.HeaderRow);
                        titleGridColor = tStyle.GridColor(GridLineType.AllGridLines, RowType.TitleRow);

                        //Dialog values
                        errorMessage = "\nError: Didn't get dialog values. ";
                        oId = db.Textstyle;
                        TextStyleTableRecord tsRec = (TextStyleTableRecord)tr.GetObject(oId, OpenMode.ForRead);
                        string textStyleSt = tsRec.Name;
                        string initTextSZ = SMString.SMRToS(0.1, 0, lum);
                        titleTextString = SMTools.SMGetDwg("LinkedTableTitleTextStyle", textStyleSt);
                        headerTextString = SMTools.SMGetDwg("LinkedTableHeaderTextStyle", textStyleSt);
                        dataTextString = SMTools.SMGetDwg("LinkedTableDataTextStyle", textStyleSt);
                        excelTextHeightString = SMTools.SMGetDwg("LinkedTableExcelTextHeight", initTextSZ);
                        titleTextHeightString = SMTools.SMGetDwg("LinkedTableTitleTextHeight", initTextSZ);
                        headerTextHeightString = SMTools.SMGetDwg("LinkedTableHeaderTextHeight", initTextSZ);
                        dataTextHeightString = SMTools.SMGetDwg("LinkedTableDataTextHeight", initTextSZ);

                        if (checktype == true)
                        {
                            excelTSZ = System.Convert.ToDouble(excelTextHeightString);
                            excelTSZ *= tablescale;
                            double fontSZDouble = ttLKUp[ludt];
                            textFactor = excelTSZ / fontSZDouble;
                            sizeFactor = textFactor * 1.125;
                        }
                        else
                        {
                            //Font data
                            TextStyleTable tsTable = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                            if (tsTable.Has(dataTextString) == true)
                            {
                                dataTextId = tsTable[dataTextString];
                                tsRec = (TextStyleTableRecord)tr.GetObject(dataTextId, OpenMode.ForRead);
                                dataTSZ = tsRec.TextSize;
                                if (dataTSZ <= 0.0)
                                {
                                    dataTSZ = System.Convert.ToDouble(dataTextHeightString) * tablescale;
                                }
                                sizeFactor = dataTSZ * 12.0;
                            }
                            else
                            {
                                tsRec = (TextStyleTableRecord)tr.GetObject(dataTextId, OpenMode.ForWrite);
                                dataTSZ = tsRec.TextSize;
                                if (dataTSZ <= 0.0)
                                {
                                    dataTSZ = System.Convert.ToDouble(dataTextHeightString) * tablescale;
                                }
                                sizeFactor = dataTSZ * 12.0;
                            }
                            if (tsTable.Has(headerTextString) == true)
                            {
                                headerTextId = tsTable[headerTextString];
                                tsRec = (TextStyleTableRecord)tr.GetObject(headerTextId, OpenMode.ForRead);
                                headerTSZ = tsRec.TextSize;
                                if (headerTSZ <= 0.0)
                                {
                                    headerTSZ = System.Convert.ToDouble(headerTextHeightString) * tablescale;
                                }
                            }
                            else
                            {
                                tsRec = (TextStyleTableRecord)tr.GetObject(dataTextId, OpenMode.ForWrite);
                                headerTSZ = tsRec.TextSize;
                                if (headerTSZ <= 0.0)
                                {
                                    headerTSZ = System.Convert.ToDouble(headerTextHeightString) * tablescale;
                                }
                            }
                            if (tsTable.Has(titleTextString) == true)
                            {
                                titleTextId = tsTable[titleTextString];
                                tsRec = (TextStyleTableRecord)tr.GetObject(titleTextId, OpenMode.ForRead);
                                titleTSZ = tsRec.TextSize;
                                if (titleTSZ <= 0.0)
                                {
                                    titleTSZ = System.Convert.ToDouble(titleTextHeightString) * tablescale;
                                }
                            }
                            else
                            {
                                tsRec = (TextStyleTableRecord)tr.GetObject(dataTextId, OpenMode.ForWrite);
                                titleTSZ = tsRec.TextSize;
                                if (titleTSZ <= 0.0)
                                {
                                    titleTSZ = System.Convert.ToDouble(titleTextHeightString) * tablescale;
                                }
                            }
                        }

                        // Find a unique name for this linked table data
                        errorMessage = "\nError: Didn't create datalink. ";
                        Autodesk.AutoCAD.DatabaseServices.DataLinkManager dLinkMan = db.DataLinkManager;
                        ObjectId existID = ObjectId.Null;
                        double f = 1.0;
                        do
                        {
                            uFilename = "LorreZoLink" + SMString.SMRToS(f, 0, 0);
                            f = f + 1.0;
                            existID = dLinkMan.GetDataLink(uFilename);
                        } while (existID != ObjectId.Null);

                        //Excel column and row sizes
                        ArrayList colSizes = new ArrayList();
                        ArrayList rowSizes = new ArrayList();
                        ExcelTools.GetExcelSheetSizes(filename, sheetname, rangename, out colSizes, out rowSizes);

                        if (existID == ObjectId.Null)
                        {
                            dLink.DataAdapterId = "AcExcel";
                            dLink.Name = uFilename;
                            dLink.Description = "LorreZo General Datalink";

                            if ((selectradio == "Entire") && ("" == sheetname))
                            {
                                filterString = filename;
                            }
                            else if ((selectradio == "Entire") && ("" != sheetname))
                            {
                                filterString = filename + "!" + sheetname;
                            }
                            else if ((selectradio == "Range") && ("" == sheetname))
                            {
                                filterString = filename;
                            }
                            else if ((selectradio == "Range") && ("" != sheetname) && (("" == rangename)))
                            {
                                filterString = filename + "!" + sheetname;
                            }
                            else if ((selectradio == "Range") && (("" != sheetname)) && (("" != rangename)))
                            {
                                filterString = filename + "!" + sheetname + "!" + rangename;
                            }
                            else if ((selectradio == "Named") && (("" == sheetname)))
                            {
                                filterString = filename;
                            }
                            else if ((selectradio == "Named") && (("" != sheetname)) && (("" == nrangename)))
                            {
                                filterString = filename + "!" + sheetname;
                            }
                            else if ((selectradio == "Named") && (("" != sheetname)) && (("" != nrangename)))
                            {
                                filterString = filename + "!" + sheetname + "!" + nrangename;
                            }

                            dLink.ConnectionString = filterString;

                            dLink.DataLinkOption = Autodesk.AutoCAD.DatabaseServices.DataLinkOption.PersistCache;

                            // Add to database
                            existID = dLinkMan.AddDataLink(dLink);
                            tr.AddNewlyCreatedDBObject(dLink, true);
                        }

                        //Table object
                        errorMessage = "\nError: Didn't create linked table. ";
                        BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                        //Setup the table
                        tb.TableStyle = tableStyleId;
                        tb.Position = iPt;

                        //Connect the table to the datalink
                        tb.Cells[0, 0].DataLink = existID;

                        //Make the table the appropriate size
                        tb.GenerateLayout();

                        //Add the table to the database
                        ms.AppendEntity(tb);
                        tr.AddNewlyCreatedDBObject(tb, true);

                        int maxRow = tb.Rows.Count;
                        int maxCol = tb.Columns.Count;
                        ed.WriteMessage("\n");

                        //Reset the states of the cells
                        for (int row = 0; row < maxRow; row++)
                        {
                            for (int col = 0; col < maxCol; col++)
                            {
                                tb.Cells[row, col].State = Autodesk.AutoCAD.DatabaseServices.CellStates.ContentModifiedAfterUpdate;
                                tb.Cells[row, col].State = Autodesk.AutoCAD.DatabaseServices.CellStates.FormatModifiedAfterUpdate;

                                //Get appropriate color based on selection
                                Autodesk.AutoCAD.Colors.Color cellColor = tb.Cells[row, col].BackgroundColor;
                                GridPropertyParameter gBottom = tb.GetGridProperty(row, col, GridLineType.HorizontalBottom);
                                GridPropertyParameter gTop = tb.GetGridProperty(row, col, GridLineType.HorizontalTop);
                                GridPropertyParameter gLeft = tb.GetGridProperty(row, col, GridLineType.VerticalLeft);
                                GridPropertyParameter gRight = tb.GetGridProperty(row, col, GridLineType.VerticalRight);
                                if (((row == 0) && (checkAutoheader == true && checktype == false)) || ((row == 0) && (checktitle == true && checktype == true)))
                                {
                                    // Title row
                                    if (gBottom.Color.ColorIndex == titleGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gTop.Color.ColorIndex == titleGridColor.ColorIndex && col == 0) gTop.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gLeft.Color.ColorIndex == titleGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gRight.Color.ColorIndex == titleGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                    SMSetLinkedTableBGC(row, col, colorBackground, tb, cellColor, titleBGColor);

                                    //Check for colored borders
                                    if (colorBorder == "1")
                                    {
                                        gBottom.Color = titleGridColor;
                                        gTop.Color = titleGridColor;
                                        gLeft.Color = titleGridColor;
                                        gRight.Color = titleGridColor;
                                    }
                                }
                                else if (((row == 0) && (checkAutoCADHeader == true && checkAutoheader == false && checktype == false)) || ((row == 0) && (checkheader == true && checktitle == false && checktype == true)))
                                {
                                    // Header in the first row
                                    if (gBottom.Color.ColorIndex == headerGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gTop.Color.ColorIndex == headerGridColor.ColorIndex && col == 0) gTop.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gLeft.Color.ColorIndex == headerGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gRight.Color.ColorIndex == headerGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                    SMSetLinkedTableBGC(row, col, colorBackground, tb, cellColor, headerBGColor);

                                    //Check for colored borders
                                    if (colorBorder == "1")
                                    {
                                        gBottom.Color = headerGridColor;
                                        gTop.Color = headerGridColor;
                                        gLeft.Color = headerGridColor;
                                        gRight.Color = headerGridColor;
                                    }
                                }
                                else if (((row == 1) && (checkAutoCADHeader == true && checkAutoheader == true) && checktype == false) || ((row == 1) && (checkheader == true && checktitle == true) && checktype == true))
                                {
                                    // Header in the second row
                                    if (gBottom.Color.ColorIndex == headerGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gLeft.Color.ColorIndex == headerGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gRight.Color.ColorIndex == headerGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                    SMSetLinkedTableBGC(row, col, colorBackground, tb, cellColor, headerBGColor);

                                    //Check for colored borders
                                    if (colorBorder == "1")
                                    {
                                        gBottom.Color = headerGridColor;
                                        gTop.Color = headerGridColor;
                                        gLeft.Color = headerGridColor;
                                        gRight.Color = headerGridColor;
                                    }
                                }
                                else
                                {
                                    // Data Rows Colored
                                    if (gBottom.Color.ColorIndex == dataGridColor.ColorIndex) gBottom.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gTop.Color.ColorIndex == dataGridColor.ColorIndex && col == 0 && row == 0) gTop.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gLeft.Color.ColorIndex == dataGridColor.ColorIndex && col == 0) gLeft.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
                                    if (gRight.Color.ColorIndex == dataGridColor.ColorIndex) gRight.Visibility = Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

                                    SMSetLinkedTableBGC(row, col, colorBackground, tb, cellColor, dataBGColor);

                                    //Check for colored borders
                                    if (colorBorder == "1")
                                    {
                                        gBottom.Color = dataGridColor;
                                        gTop.Color = dataGridColor;
                                        gLeft.Color = dataGridColor;
                                        gRight.Color = dataGridColor;
                                    }
                                }
                                tb.SetGridProperty(row, col, GridLineType.HorizontalBottom, gBottom);
                                tb.SetGridProperty(row, col, GridLineType.HorizontalTop, gTop);
                                tb.SetGridProperty(row, col, GridLineType.VerticalLeft, gLeft);
                                tb.SetGridProperty(row, col, GridLineType.VerticalRight, gRight);

                                SMTools.SMLoadCycle("\rProcessing table: ");
                            }
                        }

                        //Change the column width and row height
                        if (colSizes.Count != 0)
                        {
                            for (int col = 0; col < maxCol; col++)
                            {
                                double colDbl = (double)colSizes[col];
                                if (checktype == true)
                                {
                                    colDbl = colDbl * excelTSZ;
                                }
                                else
                                {
                                    colDbl = colDbl * dataTSZ;
                                }
                                tb.Columns[col].Width = colDbl;
                            }
                        }
                        else
                        {
                            for (int col = 0; col < maxCol; col++)
                            {
                                double colDbl = tb.Columns[col].Width;
                                colDbl = colDbl * sizeFactor;
                                tb.Columns[col].Width = colDbl;
                            }
                        }
                        if (rowSizes.Count != 0 && checkWidth == false)
                        {
                            for (int row = 0; row < maxRow; row++)
                            {
                                rowSize = (double)rowSizes[row];
                                if (checktype == true)
                                {
                                    rowSize = rowSize * excelTSZ;
                                }
                                else
                                {
                                    rowSize = rowSize * dataTSZ;
                                }
                                tb.Rows[row].Height = rowSize;
                            }
                        }
                        //Generate layout before setting text height
                        tb.GenerateLayout();

                        //Set the table format values
                        errorMessage = "\nError: Didn't change the table format values. ";
                        if (checktype == true)
                        {
                            tb.IsTitleSuppressed = !checktitle;
                            tb.IsHeaderSuppressed = !checkheader;
                            string originalTextSt = "";
                            string newTextSt = "";
                            int originalStIntert = 0;

                            //Loop through each cell
                            for (int row = 0; row < maxRow; row++)
                            {
                                double rowHeightStDbl = tb.Rows[row].Height;
                                for (int col = 0; col < maxCol; col++)
                                {
                                    double cellTextZero = tb.Cells[row, col].TextHeight.Value;
                                    double cellTextZeroNew = cellTextZero * textFactor;

                                    //Remove Escape Codes if option is selected
                                    if (colorText == "1")
                                    {
                                        textString = tb.Cells[row, col].TextString;
                                        if (textString != "")
                                        {
                                            originalStIntert = textString.IndexOf(";\\c");
                                            if (originalStIntert != -1)
                                            {
                                                originalTextSt = textString.Substring(1, originalStIntert);
                                                textString = textString.Substring(originalStIntert + 1);
                                                originalStIntert = textString.IndexOf(";");
                                                if (originalStIntert != -1)
                                                {
                                                    newTextSt = textString.Substring(originalStIntert + 1);
                                                    textString = originalTextSt + newTextSt;
                                                }
                                            }
                                            tb.Cells[row, col].TextString = textString;
                                        }
                                    }

                                    //Scale the text
                                    if (0.0 < cellTextZeroNew)
                                    {
                                        tb.Cells[row, col].TextHeight = cellTextZeroNew;
                                    }

                                    SMTools.SMLoadCycle("\rProcessing table: ");
                                }
                                tb.Rows[row].Height = rowHeightStDbl;
                            }
                        }
                        else
                        {
                            tb.IsTitleSuppressed = !checkAutoheader;
                            tb.IsHeaderSuppressed = !checkAutoCADHeader;

                            int originalStIntert = 0;
                            //Loop through each cell
                            for (int row = 0; row < maxRow; row++)
                            {
                                double rowHeightStr = tb.Rows[row].Height;
                                for (int col = 0; col < maxCol; col++)
                                {
                                    textString = tb.Cells[row, col].TextString;
                                    if (textString != "")
                                    {
                                        //Remove Escape Codes if option is selected
                                        if (colorText == "1")
                                        {
                                            originalStIntert = textString.IndexOf(";\\c");
                                            if (originalStIntert != -1)
                                            {
                                                textString = textString.Substring(originalStIntert + 1);
                                            }
                                            originalStIntert = textString.IndexOf(";");
                                            if (originalStIntert != -1)
                                            {
                                                textString = textString.Substring(originalStIntert + 1);
                                            }
                                            tb.Cells[row, col].TextString = textString;
                                        }
                                        else
                                        {
                                            originalStIntert = textString.IndexOf(";");
                                            if (originalStIntert != -1)
                                            {
                                                textString = textString.Substring(originalStIntert + 1);
                                                tb.Cells[row, col].TextString = textString;
                                            }
                                        }
                                    }

                                    //Scale the text
                                    if ((row == 0) && (checkAutoheader == true))
                                    {
                                        tb.Cells[row, col].TextHeight = titleTSZ;
                                        tb.Cells[row, col].TextStyleId = titleTextId;
                                    }
                                    else if ((row == 0) && (checkAutoCADHeader == true && checkAutoheader == false))
                                    {
                                        tb.Cells[row, col].TextHeight = headerTSZ;
                                        tb.Cells[row, col].TextStyleId = headerTextId;
                                    }
                                    else if ((row == 1) && (checkAutoCADHeader == true && checkAutoheader == true))
                                    {
                                        tb.Cells[row, col].TextHeight = headerTSZ;
                                        tb.Cells[row, col].TextStyleId = headerTextId;
                                    }
                                    else
                                    {
                                        tb.Cells[row, col].TextHeight = dataTSZ;
                                        tb.Cells[row, col].TextStyleId = dataTextId;
                                    }

                                    SMTools.SMLoadCycle("\rProcessing table: ");
                                }
                                tb.Rows[row].Height = rowHeightStr;
                            }
                        }

                        //Minimize column width to match contents
                        errorMessage = "\nError: Didn't change minimum width values. ";
                        if (checkWidth == true)
                        {
                            for (int col = 0; col < maxCol; col++)
                            {
                                double stringLen = 0.0;
                                double colWid = tb.Columns[col].Width;
                                double strWid = 0.0;
                                CellRange cR;
                                //Collect the text string length
                                for (int row = 0; row < maxRow; row++)
                                {
                                    cR = tb.Cells[row, col].GetMergeRange();
                                    int mergeWidth = cR.RightColumn - cR.LeftColumn;
                                    if (mergeWidth == 0)
                                    {
                                        //Get textstring
                                        textString = tb.GetTextString(row, col, 0, Autodesk.AutoCAD.DatabaseServices.FormatOption.IgnoreMtextFormat);
                                        rowSize = tb.Cells[row, col].TextHeight.Value;
                                        oId = tb.Cells[row, col].TextStyleId.Value;
                                        Point2d newStringLen = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(oId, textString, rowSize);
                                        strWid = newStringLen.X + rowSize;
                                        if (stringLen < strWid)
                                        {
                                            stringLen = strWid;
                                        }
                                    }
                                    SMTools.SMLoadCycle("\rProcessing table: ");
                                }

                                //Convert column width to minimum width based on text
                                if (colWid < stringLen)
                                {
                                    stringLen = colWid;
                                }
                                //Set column width
                                tb.Columns[col].Width = stringLen;
                            }
                        }

                        //Table breaks
                        errorMessage = "\nError: Didn't change table break values. ";
                        tb.BreakEnabled = true;
                        tb.BreakOptions |= Autodesk.AutoCAD.DatabaseServices.TableBreakOptions.RepeatTopLabels;
                        tb.BreakOptions |= Autodesk.AutoCAD.DatabaseServices.TableBreakOptions.AllowManualPositions;
                        tb.BreakOptions |= Autodesk.AutoCAD.DatabaseServices.TableBreakOptions.AllowManualHeights;
                        tb.SetBreakSpacing(tablescale * 0.25);
                        if (0.0 < dist)
                        {
                            tb.SetBreakHeight(0, dist);
                        }
                        else
                        {
                            tb.SetBreakHeight(0, tb.Width + (sizeFactor * 1000));
                        }

                        //Transform table to UCS
                        Autodesk.AutoCAD.Geometry.Matrix3d currUCSMatrix = ed.CurrentUserCoordinateSystem;
                        Autodesk.AutoCAD.Geometry.CoordinateSystem3d ucs = currUCSMatrix.CoordinateSystem3d;
                        tb.TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d.Rotation(SMTools.SMVT0, ucs.Zaxis, iPt));

                        //Create Extended Entity Data
                        Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer();
                        rb = SMEED.SMResultBufferAdd(rb, 1001, appName);
                        rb = SMEED.SMResultBufferAdd(rb, 1000, checktype);
                        if (checktype == true)
                        {
                            rb = SMEED.SMResultBufferAdd(rb, 1000, checktitle);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, "");
                            rb = SMEED.SMResultBufferAdd(rb, 1000, excelTextHeightString);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, checkheader);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, "");
                            rb = SMEED.SMResultBufferAdd(rb, 1000, "");
                            rb = SMEED.SMResultBufferAdd(rb, 1000, "");
                            rb = SMEED.SMResultBufferAdd(rb, 1000, "");
                        }
                        else
                        {
                            rb = SMEED.SMResultBufferAdd(rb, 1000, checkAutoheader);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, titleTextString);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, SMString.SMRToS(titleTSZ, 0, lum));
                            rb = SMEED.SMResultBufferAdd(rb, 1000, checkAutoCADHeader);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, headerTextString);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, SMString.SMRToS(headerTSZ, 0, lum));
                            rb = SMEED.SMResultBufferAdd(rb, 1000, dataTextString);
                            rb = SMEED.SMResultBufferAdd(rb, 1000, SMString.SMRToS(dataTSZ, 0, lum));
                        }
                        rb = SMEED.SMResultBufferAdd(rb, 1000, colorBackground);
                        rb = SMEED.SMResultBufferAdd(rb, 1000, colorBorder);
                        rb = SMEED.SMResultBufferAdd(rb, 1000, colorText);
                        rb = SMEED.SMResultBufferAdd(rb, 1000, checkWidth);
                        rb = SMEED.SMResultBufferAdd(rb, 1000, System.Convert.ToString(ludt));
                        rb = SMEED.SMResultBufferAdd(rb, 1000, SMString.SMRToS(tablescale, 0, 2));

                        tb.XData = rb;

                        tableId = tb.ObjectId;
                        tr.Commit();
                    }
                    ed.Regen();
                }
                catch
                {
                    ed.WriteMessage(errorMessage);
                    ed.WriteMessage("\n");
                }
            }
            finally
            {
                ed.WriteMessage("\r");
                tr.Dispose();
            }
            return tableId;
        }

        //*************************************************************************************
        // Set linked table background colors
        //**************************************************************************************
        public static void SMSetLinkedTableBGC(
            int i,
            int j,
            string colorBackground,
            Autodesk.AutoCAD.DatabaseServices.Table tb,
            Color clrBrdr,
            Autodesk.AutoCAD.Colors.Color color
            )
        {
            if ((colorBackground == "0") && (clrBrdr == null))
            {
                tb.Cells[i, j].BackgroundColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, 257);
            }
            else if ((colorBackground == "0") && (clrBrdr.ColorIndex == 7))
            {
                tb.Cells[i, j].BackgroundColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, 257);
            }
            else if (colorBackground == "1")
            {
                tb.Cells[i, j].BackgroundColor = color;
            }
            else if (colorBackground == "2")
            {
                tb.Cells[i, j].IsBackgroundColorNone = true;
            }
        }

        internal SMTables()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("LorreZo.SMTables", typeof(SMTables).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string SMLT
        {
            get
            {
                return ResourceManager.GetString("SMLT", resourceCulture);
            }
        }

        internal static string SMLTU
        {
            get
            {
                return ResourceManager.GetString("SMLTU", resourceCulture);
            }
        }
    }
}
