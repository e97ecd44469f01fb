using System;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal.Forms;
using LorreZo;

namespace LorreZo
{

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public class SMTables
  {

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    public static ObjectId SMCreateTableStyle()
    {
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = acDoc.Database;
      Editor acDocEd = acDoc.Editor;
      ObjectId iOSid = ObjectId.Null;

      double hScale = SMTools.SMGetDwg("HorizScale", 1.0);

      // Create our new table style
      using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
      {
        string sTextStyleName = "Standard";
        ObjectId tOSid = ObjectId.Null;
        tOSid = SMTools.GetTextStyleId(sTextStyleName);

        DBDictionary tsDicID = (DBDictionary)acTrans.GetObject(acCurDb.TableStyleDictionaryId, OpenMode.ForRead);

        if (tsDicID.Contains("LorreZo"))
        {
          iOSid = tsDicID.GetAt("LorreZo");
        }
        else
        {
          // Set the style properties of all the cell types
          TableStyle tsDef = new TableStyle();
          tsDef.SetColor(Color.FromColorIndex(ColorMethod.ByAci, 256), (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));
          tsDef.SetTextHeight(hScale * 0.1, (int)RowType.DataRow);
          tsDef.SetTextHeight(hScale * 0.1, (int)RowType.HeaderRow);
          tsDef.SetTextHeight(hScale * 0.1, (int)RowType.TitleRow);

          // Text Style
          tsDef.SetTextStyle(tOSid, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));
          tsDef.SetAlignment(CellAlignment.MiddleCenter, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));

          // Create Grid
          tsDef.SetGridColor(Color.FromColorIndex(ColorMethod.ByBlock, 0), (int)GridLineType.AllGridLines, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));
          tsDef.SetGridLineWeight(LineWeight.ByBlock, 0x3F, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));

          // Set table style variables
          tsDef.VerticalCellMargin = hScale * 0.1 * 0.25;
          tsDef.HorizontalCellMargin = hScale * 0.1 * 0.25;
          tsDef.Description = "LorreZo Table Style";

          //Create new table style
          iOSid = tsDef.PostTableStyleToDatabase(acCurDb, "LorreZo");
          acTrans.AddNewlyCreatedDBObject(tsDef, true);
        }

        acTrans.Commit();
      }

      return iOSid;
    }

    public static ObjectId SMModifyTableStyle()
    {
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = acDoc.Database;
      Editor acDocEd = acDoc.Editor;
      ObjectId iOSid = ObjectId.Null;

      double hScale = SMTools.SMGetDwg("HorizScale", 1.0);

      // Modify our new table style
      using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
      {
        DBDictionary tsDicID = (DBDictionary)acTrans.GetObject(acCurDb.TableStyleDictionaryId, OpenMode.ForRead);

        // Open the Table style for write and update its contents
        if (tsDicID.Contains("LorreZo"))
        {
          iOSid = tsDicID.GetAt("LorreZo");
          DBObject doOBJ = acTrans.GetObject(iOSid, OpenMode.ForWrite);
          TableStyle tsDef = (TableStyle)doOBJ;

          // Set the style properties of all the cell types
          tsDef.SetTextHeight(hScale * 0.1, (int)RowType.DataRow);
          tsDef.SetTextHeight(hScale * 0.1, (int)RowType.HeaderRow);
          tsDef.SetTextHeight(hScale * 0.1, (int)RowType.TitleRow);
          tsDef.SetAlignment(CellAlignment.MiddleCenter, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));
          tsDef.SetGridColor(Color.FromColorIndex(ColorMethod.ByBlock, 0), (int)GridLineType.AllGridLines, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));
          tsDef.SetGridLineWeight(LineWeight.ByBlock, 0x3F, (int)(RowType.DataRow | RowType.TitleRow | RowType.HeaderRow));

          // Set table style variables
          tsDef.VerticalCellMargin = hScale * 0.1 * 0.25;
          tsDef.HorizontalCellMargin = hScale * 0.1 * 0.25;
          tsDef.Description = "LorreZo Table Style";
        }
        else
        {
          iOSid = SMCreateTableStyle();
        }

        acTrans.Commit();
      }

      return iOSid;
    }

    public static System.Collections.Generic.Dictionary<int, double> SMFontSizeLookUp()
    {
      System.Collections.Generic.Dictionary<int, double> faSizAr = new System.Collections.Generic.Dictionary<int, double>(0x5D);
      int i = 8;
      System.Collections.ArrayList fontSizes = new System.Collections.ArrayList
                ( new double[]{
        0.06944444, 0.09722222, 0.09722222, 0.11111111, 0.11111111,
        0.125     , 0.13888889, 0.15277778, 0.15277778, 0.16666667,
        0.18055556, 0.19444444, 0.19444444, 0.20833333, 0.22222222,
        0.23611111, 0.23611111, 0.25      , 0.26388889, 0.27777778,
        0.27777778, 0.29166667, 0.30555556, 0.31944444, 0.31944444,
        0.33333333, 0.34722222, 0.36111111, 0.36111111, 0.375     ,
        0.38888889, 0.40277778, 0.40277778, 0.41666667, 0.43055556,
        0.44444444, 0.44444444, 0.45833333, 0.47222222, 0.48611111,
        0.48611111, 0.5       , 0.51388889, 0.52777778, 0.52777778,
        0.54166667, 0.55555556, 0.56944444, 0.56944444, 0.58333333,
        0.59722222, 0.61111111, 0.61111111, 0.625     , 0.63888889,
        0.65277778, 0.65277778, 0.66666667, 0.68055556, 0.69444444,
        0.69444444, 0.70833333, 0.72222222, 0.73611111, 0.73611111,
        0.75      , 0.76388889, 0.77777778, 0.77777778, 0.79166667,
        0.80555556, 0.81944444, 0.81944444, 0.83333333, 0.84722222,
        0.86111111, 0.86111111, 0.875     , 0.88888889, 0.90277778,
        0.90277778, 0.91666667, 0.93055556, 0.94444444, 0.94444444,
        0.95833333, 0.97222222, 0.98611111, 0.98611111, 1.0       ,
        1.01388889, 1.02777778, 1.02777778});

      foreach (double fs in fontSizes)
      {
        faSizAr.Add(i, fs);
        i++;
      }

      return faSizAr;
    }

    public static ObjectId SMCreateLinkedTable(string filename, Point3d iPt, double dist)
    {
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = acDoc.Database;
      Editor acDocEd = acDoc.Editor;
      ObjectId objectID = ObjectId.Null;

      // Start a transaction
      Transaction acTrans = acDoc.TransactionManager.StartTransaction();

      // Create our extended entity data app registration
      string eedRegApp = "LorreZo_LinkedTable";
      SMEED.SMRegApp(eedRegApp);

      // Create a link between the Excel worksheet and the Table object
      // We define an object derived from DataLink class
      DataLink dLink = new DataLink();

      // Create a lookup table of font sizes
      System.Collections.Generic.Dictionary<int, double> faSizAr = SMTables.SMFontSizeLookUp();
      int defaultLinkTableFontSize = SMTools.SMGetDwg("LinkedTableFontSize", 10);

      //ratio is to transform excel values into Autocad values
      double ratio = 1.0;
      int luprec = acCurDb.Luprec;
      double hScale = SMTools.SMGetDwg("HorizScale", 1.0);
      string UnitType = SMTools.SMGetDwg("UnitType", "1");
      string wbname = "";

      //Initialize items from the table in the dialog box
      bool tTitle = SMTools.SMGetDwg("LinkedTableExcelTitleChecked", true);
      bool tHead = SMTools.SMGetDwg("LinkedTableExcelHeaderChecked", true);
      bool mwOpt = SMTools.SMGetDwg("LinkedTableColumnsMinimized", false);
      bool atTitle = SMTools.SMGetDwg("LinkedTableAutoCADTitleChecked", true);
      bool atHead = SMTools.SMGetDwg("LinkedTableAutoCADHeaderChecked", true);
      bool ftOpt = SMTools.SMGetDwg("LinkedTableFormatType", true);
      string cLT = SMTools.SMGetDwg("LinkedTableType", "Range");
      string cLTSN = SMTools.SMGetDwg("LinkedTableSheetName", "");
      string cLTR = SMTools.SMGetDwg("LinkedTableRange", "");
      string cLTNR = SMTools.SMGetDwg("LinkedTableNamedRange", "");
      string bgOpt = SMTools.SMGetDwg("LinkedTableColorBackground", "0");
      string tBDRC = SMTools.SMGetDwg("LinkedTableColorBorder", "0");
      string tTXTC = SMTools.SMGetDwg("LinkedTableColorText", "0");
      ObjectId tOSid = ObjectId.Null;
      string stableName = SMTools.SMGetDwg("LinkedTableTableStyle", "LorreZo");

      // Check for table style and apply existing standard table style
      DBDictionary tsDicID = (DBDictionary)acTrans.GetObject(acCurDb.TableStyleDictionaryId, OpenMode.ForRead);

      if (tsDicID.Contains(stableName))
        tOSid = tsDicID.GetAt(stableName);
      else
        tOSid = acCurDb.Tablestyle;

      string stTTextStyle = "";
      string stHTextStyle = "";
      string stDTextStyle = "";
      string stETextHeight = "";
      string stTtextHeight = "";
      string stHtextHeight = "";
      string stDtextHeight = "";
      ObjectId tShPtsid = acCurDb.Textstyle;
      ObjectId tApPtsid = acCurDb.Textstyle;
      ObjectId tOShPtsid = acCurDb.Textstyle;
      ObjectId tOSOPid = ObjectId.Null;

      double lTcheight = 0.1;
      double lHcheight = 0.1;
      double lcheight = 0.1;
      double sheetTextHeight = 0.1;
      double textHeight = 0.1;
      double tWidth = 1.0;
      string cellText = "";
      string connString = "";

      // Create error variable for transaction errors
      string sTranError = "";

      Table aTable = new Table();
      Color tableDataBGC = new Color();
      Color tableHeadBGC = new Color();
      Color tableTitleBGC = new Color();
      Color tableDataBRDC = new Color();
      Color tableHeadBRDC = new Color();
      Color tableTitleBRDC = new Color();

      acDocEd.WriteMessage("\nCreating Datalink information. ");
      try
      {
        sTranError = "\nError: Didn't change the table style values. ";
        using (acTrans)
        {
          // Colors of the table style
          TableStyle tsDef = (TableStyle)acTrans.GetObject(tOSid, OpenMode.ForRead);
          tableTitleBGC = tsDef.BackgroundColor(RowType.TitleRow);
          tableHeadBGC = tsDef.BackgroundColor(RowType.HeaderRow);
          tableDataBGC = tsDef.BackgroundColor(RowType.DataRow);
          tableDataBRDC = tsDef.GridColor(GridLineType.AllGridLines, RowType.DataRow);
          tableHeadBRDC = tsDef.GridColor(GridLineType.AllGridLines, RowType.HeaderRow);
          tableTitleBRDC = tsDef.GridColor(GridLineType.AllGridLines, RowType.TitleRow);

          // Text styles and heights from the dialog values
          sTranError = "\nError: Didn't get dialog values. ";
          tOSOPid = acCurDb.Textstyle;
          TextStyleTableRecord textStyle = (TextStyleTableRecord)acTrans.GetObject(tOSOPid, OpenMode.ForRead);
          string sTextStyleName = textStyle.Name;
          string dataStr = SMString.SMRToS(0.1, 0, luprec);
          stTTextStyle = SMTools.SMGetDwg("LinkedTableTitleTextStyle", sTextStyleName);
          stHTextStyle = SMTools.SMGetDwg("LinkedTableHeaderTextStyle", sTextStyleName);
          stDTextStyle = SMTools.SMGetDwg("LinkedTableDataTextStyle", sTextStyleName);
          stETextHeight = SMTools.SMGetDwg("LinkedTableExcelTextHeight", dataStr);
          stTtextHeight = SMTools.SMGetDwg("LinkedTableTitleTextHeight", dataStr);
          stHtextHeight = SMTools.SMGetDwg("LinkedTableHeaderTextHeight", dataStr);
          stDtextHeight = SMTools.SMGetDwg("LinkedTableDataTextHeight", dataStr);

          if (ftOpt)
          {
            textHeight = Convert.ToDouble(stETextHeight);
            textHeight *= hScale;
            double sheetTextHeight1 = faSizAr[defaultLinkTableFontSize];
            ratio = textHeight / sheetTextHeight1;
            tWidth = textHeight * 12.0;
            tWidth = ratio * 1.125;
          }
          else
          {
            TextStyleTable textStyleTable = (TextStyleTable)acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead);

            // Data text style and height
            if (textStyleTable.Has(stDTextStyle))
            {
              tOShPtsid = textStyleTable[stDTextStyle];
              textStyle = (TextStyleTableRecord)acTrans.GetObject(tOShPtsid, OpenMode.ForRead);
            }
            else
            {
              textStyle = (TextStyleTableRecord)acTrans.GetObject(tOShPtsid, OpenMode.ForWrite);
            }
            lHcheight = textStyle.TextSize;
            if (lHcheight <= 0.0)
              lHcheight = Convert.ToDouble(stDtextHeight) * hScale;
            tWidth = lHcheight * 12.0;

            // Header text style and height
            if (textStyleTable.Has(stHTextStyle))
            {
              tApPtsid = textStyleTable[stHTextStyle];
              textStyle = (TextStyleTableRecord)acTrans.GetObject(tApPtsid, OpenMode.ForRead);
            }
            else
            {
              textStyle = (TextStyleTableRecord)acTrans.GetObject(tOShPtsid, OpenMode.ForWrite);
            }
            lcheight = textStyle.TextSize;
            if (lcheight <= 0.0)
              lcheight = Convert.ToDouble(stHtextHeight) * hScale;

            // Title text style and height
            if (textStyleTable.Has(stTTextStyle))
            {
              tShPtsid = textStyleTable[stTTextStyle];
              textStyle = (TextStyleTableRecord)acTrans.GetObject(tShPtsid, OpenMode.ForRead);
            }
            else
            {
              textStyle = (TextStyleTableRecord)acTrans.GetObject(tOShPtsid, OpenMode.ForWrite);
            }
            sheetTextHeight = textStyle.TextSize;
            if (sheetTextHeight <= 0.0)
              sheetTextHeight = Convert.ToDouble(stTtextHeight) * hScale;
          }

          // Find an unused data link name
          sTranError = "\nError: Didn't create datalink. ";
          DataLinkManager dlManager = acCurDb.DataLinkManager;
          ObjectId iNwOSid = ObjectId.Null;
          double linkNum = 1.0;
          do
          {
            wbname = "LorreZoLink" + SMString.SMRToS(linkNum, 0, 0);
            linkNum++;
            iNwOSid = dlManager.GetDataLink(wbname);
          } while (iNwOSid != ObjectId.Null);

          System.Collections.ArrayList colWidths = new System.Collections.ArrayList();
          System.Collections.ArrayList rowHeights = new System.Collections.ArrayList();
          ExcelTools.GetExcelSheetSizes(filename, cLTSN, cLTR, out colWidths, out rowHeights);

          if (iNwOSid == ObjectId.Null)
          {
            dLink.DataAdapterId = "AcExcel";
            dLink.Name = wbname;
            dLink.Description = "LorreZo General Datalink";

            // Build the connection string from file, sheet and range
            if (cLT == "Entire" && "" == cLTSN)
              connString = filename;
            else if (cLT == "Entire" && "" != cLTSN)
              connString = filename + "!" + cLTSN;
            else if (cLT == "Range" && "" == cLTSN)
              connString = filename;
            else if (cLT == "Range" && "" != cLTSN && "" == cLTR)
              connString = filename + "!" + cLTSN;
            else if (cLT == "Range" && "" != cLTSN && "" != cLTR)
              connString = string.Concat(filename, "!", cLTSN, "!", cLTR);
            else if (cLT == "Named" && "" == cLTSN)
              connString = filename;
            else if (cLT == "Named" && "" != cLTSN && "" == cLTNR)
              connString = filename + "!" + cLTSN;
            else if (cLT == "Named" && "" != cLTSN && "" != cLTNR)
              connString = string.Concat(filename, "!", cLTSN, "!", cLTNR);

            dLink.ConnectionString = connString;
            dLink.DataLinkOption = DataLinkOption.PersistCache;
            iNwOSid = dlManager.AddDataLink(dLink);
            acTrans.AddNewlyCreatedDBObject(dLink, true);
          }

          //Create the table!
          sTranError = "\nError: Didn't create linked table. ";
          BlockTable bt = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
          BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
          aTable.TableStyle = tOSid;
          aTable.Position = iPt;
          aTable.SetDataLink(0, 0, iNwOSid, true);
          aTable.GenerateLayout();

          //Add the new object to the database
          btr.AppendEntity(aTable);
          acTrans.AddNewlyCreatedDBObject(aTable, true);

          int iTotRows = aTable.NumRows;
          int iTotCols = aTable.NumColumns;
          int i = 0;
          int j = 0;
          acDocEd.WriteMessage("\n");

          for (i = 0; i < iTotRows; i++)
            for (j = 0; j < iTotCols; j++)
            {
              //Get the row and cell states, and BG colors working
              aTable.SetCellState(i, j, CellStates.FormatReadOnly);
              aTable.SetCellState(i, j, CellStates.FormatModifiedAfterUpdate);

              Color cBGC = aTable.BackgroundColor(i, j);
              GridPropertyParameter gTstr = aTable.GetGridProperty(i, j, GridLineType.HorizontalBottom);
              GridPropertyParameter gLstr = aTable.GetGridProperty(i, j, GridLineType.HorizontalTop);
              GridPropertyParameter gBstr = aTable.GetGridProperty(i, j, GridLineType.VerticalLeft);
              GridPropertyParameter gRstr = aTable.GetGridProperty(i, j, GridLineType.VerticalRight);

              //Option Block code
              if ((i == 0 && atTitle && !ftOpt) || (i == 0 && tTitle && ftOpt))
              {
                if (gTstr.Color.ColorIndex == tableTitleBRDC.ColorIndex) gTstr.Visibility = Visibility.Invisible;
                if (gLstr.Color.ColorIndex == tableTitleBRDC.ColorIndex && j == 0) gLstr.Visibility = Visibility.Invisible;
                if (gBstr.Color.ColorIndex == tableTitleBRDC.ColorIndex && j == 0) gBstr.Visibility = Visibility.Invisible;
                if (gRstr.Color.ColorIndex == tableTitleBRDC.ColorIndex) gRstr.Visibility = Visibility.Invisible;
                // Make sure to clear unsaved back ground forground colors
                SMSetLinkedTableBGC(i, j, bgOpt, aTable, cBGC, tableTitleBGC);
                if (tBDRC == "1")
                {
                  gTstr.Color = tableTitleBRDC;
                  gLstr.Color = tableTitleBRDC;
                  gBstr.Color = tableTitleBRDC;
                  gRstr.Color = tableTitleBRDC;
                }
              }
              else if ((i == 0 && atHead && !atTitle && !ftOpt) || (i == 0 && tHead && !tTitle && ftOpt))
              {
                if (gTstr.Color.ColorIndex == tableHeadBRDC.ColorIndex) gTstr.Visibility = Visibility.Invisible;
                if (gLstr.Color.ColorIndex == tableHeadBRDC.ColorIndex && j == 0) gLstr.Visibility = Visibility.Invisible;
                if (gBstr.Color.ColorIndex == tableHeadBRDC.ColorIndex && j == 0) gBstr.Visibility = Visibility.Invisible;
                if (gRstr.Color.ColorIndex == tableHeadBRDC.ColorIndex) gRstr.Visibility = Visibility.Invisible;
                // Make sure to clear unsaved back ground forground colors
                SMSetLinkedTableBGC(i, j, bgOpt, aTable, cBGC, tableHeadBGC);
                if (tBDRC == "1")
                {
                  gTstr.Color = tableHeadBRDC;
                  gLstr.Color = tableHeadBRDC;
                  gBstr.Color = tableHeadBRDC;
                  gRstr.Color = tableHeadBRDC;
                }
              }
              else if ((i == 1 && atHead && atTitle && !ftOpt) || (i == 1 && tHead && tTitle && ftOpt))
              {
                if (gTstr.Color.ColorIndex == tableHeadBRDC.ColorIndex) gTstr.Visibility = Visibility.Invisible;
                if (gBstr.Color.ColorIndex == tableHeadBRDC.ColorIndex && j == 0) gBstr.Visibility = Visibility.Invisible;
                if (gRstr.Color.ColorIndex == tableHeadBRDC.ColorIndex) gRstr.Visibility = Visibility.Invisible;
                // Make sure to clear unsaved back ground forground colors
                SMSetLinkedTableBGC(i, j, bgOpt, aTable, cBGC, tableHeadBGC);
                if (tBDRC == "1")
                {
                  gTstr.Color = tableHeadBRDC;
                  gLstr.Color = tableHeadBRDC;
                  gBstr.Color = tableHeadBRDC;
                  gRstr.Color = tableHeadBRDC;
                }
              }
              else
              {
                if (gTstr.Color.ColorIndex == tableDataBRDC.ColorIndex) gTstr.Visibility = Visibility.Invisible;
                if (gLstr.Color.ColorIndex == tableDataBRDC.ColorIndex && j == 0 && i == 0) gLstr.Visibility = Visibility.Invisible;
                if (gBstr.Color.ColorIndex == tableDataBRDC.ColorIndex && j == 0) gBstr.Visibility = Visibility.Invisible;
                if (gRstr.Color.ColorIndex == tableDataBRDC.ColorIndex) gRstr.Visibility = Visibility.Invisible;
                SMSetLinkedTableBGC(i, j, bgOpt, aTable, cBGC, tableDataBGC);
                // Make sure to clear unsaved back ground forground colors
                if (tBDRC == "1")
                {
                  gTstr.Color = tableDataBRDC;
                  gLstr.Color = tableDataBRDC;
                  gBstr.Color = tableDataBRDC;
                  gRstr.Color = tableDataBRDC;
                }
              }

              // Commit the settings
              aTable.SetGridProperty(i, j, GridLineType.HorizontalBottom, gTstr);
              aTable.SetGridProperty(i, j, GridLineType.HorizontalTop, gLstr);
              aTable.SetGridProperty(i, j, GridLineType.VerticalLeft, gBstr);
              aTable.SetGridProperty(i, j, GridLineType.VerticalRight, gRstr);
              SMTools.SMLoadCycle("\rProcessing table: ");
            }

          //Set the Column Widths and Row Heights
          if (colWidths.Count != 0)
          {
            for (j = 0; j < iTotCols; j++)
            {
              double colWidth = (double)colWidths[j];
              if (ftOpt) colWidth *= textHeight; else colWidth *= lHcheight;
              aTable.SetColumnWidth(j, colWidth);
            }
          }
          else
          {
            for (j = 0; j < iTotCols; j++)
            {
              double colWidth = aTable.ColumnWidth(j);
              colWidth *= tWidth;
              aTable.SetColumnWidth(j, colWidth);
            }
          }

          if (rowHeights.Count != 0 && !mwOpt)
          {
            for (i = 0; i < iTotRows; i++)
            {
              lTcheight = (double)rowHeights[i];
              if (ftOpt) lTcheight *= textHeight; else lTcheight *= lHcheight;
              aTable.SetRowHeight(i, lTcheight);
            }
          }

          aTable.GenerateLayout();

          //Apply table format styles
          sTranError = "\nError: Didn't change the table format values. ";

          if (ftOpt)
          {
            aTable.IsTitleSuppressed = !tTitle;
            aTable.IsHeaderSuppressed = !tHead;
            string tmpLeadStr = "";
            string tmpTrailStr = "";
            int iLeadFound = 0;
            for (i = 0; i < iTotRows; i++)
            {
              //Set row heights
              double iTHeight = aTable.RowHeight(i);

              for (j = 0; j < iTotCols; j++)
              {
                //Update the textheight
                lTcheight = aTable.GetTextHeight(i, j, 0);
                textHeight = lTcheight * ratio;

                if (tTXTC == "1")
                {
                  cellText = aTable.GetTextString(i, j, 0);
                  if (cellText != "")
                  {
                    iLeadFound = cellText.IndexOf(";\\c");
                    if (iLeadFound != -1)
                    {
                      tmpLeadStr = cellText.Substring(1, iLeadFound);
                      cellText = cellText.Substring((iLeadFound + 1));
                      iLeadFound = cellText.IndexOf(";");
                      if (iLeadFound != -1)
                      {
                        tmpTrailStr = cellText.Substring((iLeadFound + 1));
                        cellText = tmpLeadStr + tmpTrailStr;
                      }
                    }
                    aTable.SetTextString(i, j, cellText);
                  }
                }

                aTable.SetTextHeight(i, j, textHeight);
                SMTools.SMLoadCycle("\rProcessing table: ");
              }
              aTable.SetRowHeight(i, iTHeight);
            }
          }
          else
          {
            //Use AutoCAD options exactly
            aTable.IsTitleSuppressed = !atTitle;
            aTable.IsHeaderSuppressed = !atHead;
            int iLeadFound = 0;
            for (i = 0; i < iTotRows; i++)
            {
              double iTHeight = aTable.RowHeight(i);
              for (j = 0; j < iTotCols; j++)
              {
                cellText = aTable.GetTextString(i, j, 0);

                //Get the inner text string
                if (cellText != "")
                {
                  if (tTXTC == "1")
                  {
                    iLeadFound = cellText.IndexOf(";\\c");
                    if (iLeadFound != -1)
                    {
                      cellText = cellText.Substring((iLeadFound + 1));
                    }
                    iLeadFound = cellText.IndexOf(";");
                    if (iLeadFound != -1)
                    {
                      cellText = cellText.Substring((iLeadFound + 1));
                    }
                    aTable.SetTextString(i, j, cellText);
                  }
                  else
                  {
                    iLeadFound = cellText.IndexOf(";");
                    if (iLeadFound != -1)
                    {
                      cellText = cellText.Substring((iLeadFound + 1));
                      aTable.SetTextString(i, j, cellText);
                    }
                  }
                }

                if (i == 0 && atTitle)
                {
                  aTable.SetTextHeight(i, j, sheetTextHeight);
                  aTable.SetTextStyle(i, j, tShPtsid);
                }
                else if (i == 0 && atHead && !atTitle)
                {
                  aTable.SetTextHeight(i, j, lcheight);
                  aTable.SetTextStyle(i, j, tApPtsid);
                }
                else if (i == 1 && atHead && atTitle)
                {
                  aTable.SetTextHeight(i, j, lcheight);
                  aTable.SetTextStyle(i, j, tApPtsid);
                }
                else
                {
                  aTable.SetTextHeight(i, j, lHcheight);
                  aTable.SetTextStyle(i, j, tOShPtsid);
                }
                SMTools.SMLoadCycle("\rProcessing table: ");
              }
              aTable.SetRowHeight(i, iTHeight);
            }
          }

          //Set minimum column widths after TextStyle and TextHeights set
          sTranError = "\nError: Didn't change minimum width values. ";
          if (mwOpt)
          {
            for (j = 0; j < iTotCols; j++)
            {
              double tWidtha = 0, cWidth = aTable.ColumnWidth(j), tWidthb = 0;
              for (i = 0; i < iTotRows; i++)
              {
                CellRange iMC = aTable.GetMergeRange(i, j);
                int iDiff = iMC.RightColumn - iMC.LeftColumn;
                if (iDiff == 0)
                {
                  //get width and height of cell text
                  cellText = aTable.GetTextString(i, j, 0, FormatOption.IgnoreMtextFormat);
                  lTcheight = aTable.GetTextHeight(i, j, 0);
                  tOSOPid = aTable.GetTextStyleId(i, j, 0);
                  Point2d ptText = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(tOSOPid, cellText, lTcheight);
                  tWidthb = ptText.X + lTcheight;
                  if (tWidtha < tWidthb) tWidtha = tWidthb;
                }
                SMTools.SMLoadCycle("\rProcessing table: ");
              }
              if (cWidth < tWidtha) tWidtha = cWidth;
              aTable.SetColumnWidth(j, tWidtha);
            }
          }

          //Set the Breaking tools
          sTranError = "\nError: Didn't change table break values. ";
          aTable.BreakEnabled = true;
          aTable.BreakOptions |= TableBreakOptions.RepeatTopLabels;
          aTable.BreakOptions |= TableBreakOptions.AllowManualPositions;
          aTable.BreakOptions |= TableBreakOptions.AllowManualHeights;
          aTable.SetBreakSpacing(hScale * 0.25);
          if (0.0 < dist)
          {
            aTable.SetBreakHeight(0, dist);
          }
          else
          {
            aTable.SetBreakHeight(0, aTable.Width + (tWidth * 1000.0));
          }

          //Transform the table to the current UCS
          Matrix3d UCSMatrix = acDocEd.CurrentUserCoordinateSystem;
          CoordinateSystem3d cUCSMatrix3d = UCSMatrix.CoordinateSystem3d;
          aTable.TransformBy(Matrix3d.Rotation(SMTools.SMVT0, cUCSMatrix3d.Zaxis, iPt));

          //Add extended entity tags
          ResultBuffer rbTag = new ResultBuffer();
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1001, eedRegApp);
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, ftOpt);
          if (ftOpt)
          {
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, tTitle);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, "");
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, stETextHeight);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, tHead);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, "");
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, "");
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, "");
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, "");
          }
          else
          {
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, atTitle);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, stTTextStyle);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, SMString.SMRToS(sheetTextHeight, 0, luprec));
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, atHead);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, stHTextStyle);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, SMString.SMRToS(lcheight, 0, luprec));
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, stDTextStyle);
            rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, SMString.SMRToS(lHcheight, 0, luprec));
          }
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, bgOpt);
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, tBDRC);
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, tTXTC);
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, mwOpt);
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, Convert.ToString(defaultLinkTableFontSize));
          rbTag = SMEED.SMResultBufferAdd(rbTag, 1000, SMString.SMRToS(hScale, 2, 2));
          aTable.XData = rbTag;
          objectID = aTable.ObjectId;
          acTrans.Commit();
        }
      }
      catch
      {
        acDocEd.WriteMessage(sTranError);
      }
      finally
      {
        acDocEd.WriteMessage("\r");
        acTrans.Dispose();
      }

      acDocEd.Regen();

      return objectID;
    }

    public static void SMSetLinkedTableBGC(int i, int j, string colorBackground, Table tb, Color clrBrdr, Color color)
    {

      if ((colorBackground == "0") && (clrBrdr.ColorIndex == 7))
      {
        tb.SetBackgroundColor(i, j, Color.FromColorIndex(ColorMethod.None, 257));
      }
      else if (colorBackground == "1")
      {
        tb.SetBackgroundColor(i, j, color);
      }
      else if (colorBackground == "2")
      {
        tb.SetBackgroundColorNone(i, j, true);
      }

    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal SMTables()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(resourceMan, null))
        {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LorreZo.SMTables", typeof(SMTables).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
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

    [CommandMethod("SMTables", "SMLinkedTable", "SMLT", CommandFlags.Modal, null, "SMART", "linked_table")]
    public static void SDRTLinkedTable()
    {
      HelpProvider sdrtHelpProvider = new HelpProvider();
      sdrtHelpProvider.HelpFileName = SMDefaults.SMHelpGetFileName();
      SMTools.SMGetVar();

      // Get the drawing editor
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = acDoc.Database;
      Editor acDocEd = acDoc.Editor;

      //Determine Excel Linked Table file version
      if (!ExcelTools.IsExcelOpen())
      {
        acDocEd.WriteMessage("\nWarning! Microsoft Excel not open. Open it and restart command. ");
        System.Console.Beep();
        return;
      }

      // This is to create a Table Style name to store this table
      SMTables.SMCreateTableStyle();

      // Get the text style and table style of the drawing
      ObjectId aOTextStyleID = acCurDb.Textstyle;
      ObjectId aOTableStyleID = acCurDb.Tablestyle;
      string sTextStyleName = "Standard";
      string tName = SMTools.SMGetDwg("LinkedTableTableStyle", "LorreZo");

      object osMsg = Application.GetSystemVariable("OSMODE");
      int luprec = acCurDb.Luprec;
      string dataStr = SMString.SMRToS(0.1, 0, luprec);

      using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
      {
        TextStyleTableRecord textStyle = (TextStyleTableRecord)acTrans.GetObject(aOTextStyleID, OpenMode.ForRead);
        sTextStyleName = textStyle.Name;
        acTrans.Commit();
      }

      AutoCADTablesForm linkedTableForm = new AutoCADTablesForm(sTextStyleName, dataStr, tName, acCurDb);

      // Modal dialog box for which the user selects various options
      Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(linkedTableForm);
      if (linkedTableForm.bOK == true)
      {
        acDocEd.WriteMessage("\nCreate linked table. ");
        string filename = linkedTableForm.filename;

        // Locate the file
        if (File.Exists(filename))
        {
          acDocEd.WriteMessage("\nTable created from file \"{0}\".", filename);

          //Pick a Anchor point
          PromptPointResult prPoint = acDocEd.GetPoint("\nSpecify table insertion point: ");
          if (prPoint.Status != PromptStatus.OK) return;

          Point3d iPt = prPoint.Value;    //3d point value
          Point3d iScreenPt = SMPoints.SMXYZ2XY(iPt); //2d point value

          //Height limit tool
          PromptDistanceOptions prDO = new PromptDistanceOptions("\nSpecify table height limit or <Enter for none>: ");
          prDO.BasePoint = prPoint.Value;
          prDO.UseBasePoint = true;
          prDO.AllowZero = false;
          prDO.AllowNegative = false;
          prDO.AllowNone = true;
          acCurDb.Orthomode = true;
          SMTools.SMOsmode(0, false);

          PromptDoubleResult prDist = acDocEd.GetDistance(prDO);
          double dist;
          if (prDist.Status == PromptStatus.None)
          {
            dist = -1.0;
          }
          else
          {
            dist = prDist.Value;
          }

          //A TableStyle is needed: create a custom one or modify an existing one
          SMTables.SMModifyTableStyle();

          // Create a linked table
          ObjectId objectID = SMTables.SMCreateLinkedTable(filename, iScreenPt, dist);
        }
        else
        {
          acDocEd.WriteMessage("\nCannot find file \"{0}\".", filename);
        }

      }

      // Dispose of the dialog box
      linkedTableForm.Dispose();
      linkedTableForm = null;

      SMTools.SMSetVar();

    }

    [CommandMethod("SMTables", "SMLinkedTableUpdate", "SMLTU", CommandFlags.Modal, null, "SMART", "linked_table")]
    public static void SDRTLinkedTableUpdate()
    {
      // Get the drawing editor
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = acDoc.Database;
      Editor ed = acDoc.Editor;

      //Determine Excel Linked Table file version
      if (!ExcelTools.IsExcelOpen())
      {
        ed.WriteMessage("\nWarning! Microsoft Excel not open. Open it and restart command. ");
        System.Console.Beep();
        return;
      }

      //Default values
      string eedRegApp = "LorreZo_LinkedTable";
      string linkOptFormat = "1";
      string linkOptTitle = "1";
      string asTableFontSize = "0.1";
      string linkOptHead = "1";
      string linkOptTitleData = "1";
      string asTableTextStyle = "Standard";
      string asTableFontSizeData = "0.1";
      string linkOptHeadData = "1";
      string asHeaderTextStyle = "Standard";
      string asHeaderFontSize = "0.1";
      string asDataTextStyle = "Standard";
      string asDataFontSize = "0.1";
      string colorOptBackground = "0";
      string colorOptColorBorders = "0";
      string colorOptColorText = "0";
      string linkOptMinWidth = "0";
      double hScale = 1.0;
      int tFS = 10;
      // Create a lookup table of font sizes and get the current text style
      System.Collections.Generic.Dictionary<int, double> faSizAr = SMTables.SMFontSizeLookUp();
      double ratio = 1.0;
      ObjectId aOTextStyleID = acCurDb.Textstyle;
      ObjectId aOTextStyleID1 = acCurDb.Textstyle;
      ObjectId aOTextStyleID2 = acCurDb.Textstyle;
      ObjectId aOTableStyleID;
      string wbname;
      string cellText;

      // Declare variables for transaction
      string sTranError = "";
      ed.WriteMessage("\nUpdate LorreZo Linked Tables. ");

      double lTcheight = 0.1;
      double cHeight = 0.1;
      double lHcheight = 0.1;
      double lcheight = 0.1;
      double textHeight = 0.1;
      double tWidth = 1.0;
      int j = 0;
      int k = 0;
      int numTables = 0;
      int numLinkedTables = 0;
      int numAcadTables = 0;
      int tableNum = 1;
      // Get the list of all tables in the model space
      ObjectIdCollection iOIDC = SMObjects.GetAllEntities("ACAD_TABLE");
      // A list of linked tables
      ObjectIdCollection moveList = new ObjectIdCollection();
      if (iOIDC.Count == 0)
      {
        ed.WriteMessage(string.Concat("\nNo AutoCAD tables found in the drawing. "));
      }
      else
      {
        numTables = iOIDC.Count;
        if (numTables == 1)
        {
          ed.WriteMessage(string.Concat("\nProcessing 1 AutoCAD table. \n"));
        }
        else if (numTables > 1)
        {
          ed.WriteMessage(string.Concat("\nProcessing ", numTables, " AutoCAD tables. \n"));
        }
        foreach (ObjectId iOID in iOIDC)
        {
          using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
          {
            try
            {
              DBObject doOBJ = acTrans.GetObject(iOID, OpenMode.ForRead);
              Table aTable = (Table)doOBJ;
              if (aTable != null)
              {
                //Check linked table extended entity data
                ResultBuffer rbOut = SMEED.SMGetXData(aTable, eedRegApp);
                if (rbOut != null)
                {
                  SMTools.SMLoadCycle("\rProcessing table " + tableNum + " of " + numTables + " ");
                  int iTRS = aTable.NumRows;
                  int iTCS = aTable.NumColumns;
                  sTranError = "\nError: Didn't get Extended Entity Data. ";
                  linkOptFormat = (string)SMEED.SMResultBufferGetValueAt(rbOut, 1);
                  linkOptTitle = (string)SMEED.SMResultBufferGetValueAt(rbOut, 2);
                  asTableFontSize = (string)SMEED.SMResultBufferGetValueAt(rbOut, 4);
                  linkOptHead = (string)SMEED.SMResultBufferGetValueAt(rbOut, 5);
                  linkOptTitleData = (string)SMEED.SMResultBufferGetValueAt(rbOut, 2);
                  asTableTextStyle = (string)SMEED.SMResultBufferGetValueAt(rbOut, 3);
                  asTableFontSizeData = (string)SMEED.SMResultBufferGetValueAt(rbOut, 4);
                  linkOptHeadData = (string)SMEED.SMResultBufferGetValueAt(rbOut, 5);
                  asHeaderTextStyle = (string)SMEED.SMResultBufferGetValueAt(rbOut, 6);
                  asHeaderFontSize = (string)SMEED.SMResultBufferGetValueAt(rbOut, 7);
                  asDataTextStyle = (string)SMEED.SMResultBufferGetValueAt(rbOut, 8);
                  asDataFontSize = (string)SMEED.SMResultBufferGetValueAt(rbOut, 9);
                  colorOptBackground = (string)SMEED.SMResultBufferGetValueAt(rbOut, 10);
                  colorOptColorBorders = (string)SMEED.SMResultBufferGetValueAt(rbOut, 11);
                  colorOptColorText = (string)SMEED.SMResultBufferGetValueAt(rbOut, 12);
                  linkOptMinWidth = (string)SMEED.SMResultBufferGetValueAt(rbOut, 13);
                  tFS = Convert.ToInt32((string)SMEED.SMResultBufferGetValueAt(rbOut, 14));
                  hScale = Convert.ToDouble((string)SMEED.SMResultBufferGetValueAt(rbOut, 15));

                  // Make it writable
                  aTable.UpgradeOpen();

                  //Remove cell formats
                  for (j = 0; j < iTRS; j++)
                    for (k = 0; k < iTCS; k++)
                    {
                      aTable.SetCellState(j, k, CellStates.FormatReadOnly);
                      aTable.SetCellState(j, k, CellStates.FormatModifiedAfterUpdate);
                      aTable.RemoveAllOverrides(j, k);
                    }

                  //Update cell data
                  sTranError = "\nError: Didn't update data in linked table. ";
                  ObjectId oldLink = aTable.GetDataLink(0, 0);
                  DataLink aLink = (DataLink)acTrans.GetObject(oldLink, OpenMode.ForWrite);
                  aLink.Update(UpdateDirection.SourceToData, UpdateOption.None);
                  aTable.UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.None);

                  lTcheight = 0.1;
                  cHeight = 0.1;
                  lHcheight = 0.1;
                  lcheight = 0.1;
                  textHeight = 0.1;
                  tWidth = 1.0;

                  //Get spreadsheet file information
                  sTranError = "\nError: Didn't get connect string information. ";
                  wbname = aLink.ConnectionString;
                  System.Collections.Generic.List<string> aConStrArray = SMString.SMStr2Lst(wbname, "!");
                  string legacyFileName = aConStrArray[0];
                  string workSheetName = "";
                  if (aConStrArray.Count >= 2) { workSheetName = aConStrArray[1]; }
                  string namedRange = "";
                  if (aConStrArray.Count >= 3) { namedRange = aConStrArray[2]; }
                  sTranError = "\nError: Didn't create background colors variables. ";
                  Color tableDataBGC = aTable.BackgroundColor(RowType.DataRow);
                  Color tableHeadBGC = aTable.BackgroundColor(RowType.HeaderRow);
                  Color tableTitleBGC = aTable.BackgroundColor(RowType.TitleRow);
                  Color tableDataBRDC = aTable.GridColor(GridLineType.AllGridLines, RowType.DataRow);
                  Color tableHeadBRDC = aTable.GridColor(GridLineType.AllGridLines, RowType.HeaderRow);
                  Color tableTitleBRDC = aTable.GridColor(GridLineType.AllGridLines, RowType.TitleRow);
                  sTranError = "\nError: Didn't create text height variables. ";
                  if (linkOptFormat == "1")
                  {
                    textHeight = Convert.ToDouble(asTableFontSize);
                    textHeight *= hScale;
                    double sheetTextHeight1 = faSizAr[tFS];
                    ratio = textHeight / sheetTextHeight1;
                    tWidth = textHeight * 12.0;
                    tWidth = ratio * 1.125;
                  }
                  else
                  {
                    cHeight = Convert.ToDouble(asDataFontSize);
                    tWidth = cHeight * 12.0;
                    lHcheight = Convert.ToDouble(asHeaderFontSize);
                    lcheight = Convert.ToDouble(asTableFontSizeData);
                    TextStyleTable textStyleTable = (TextStyleTable)acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead);
                    if (textStyleTable.Has(asDataTextStyle))
                      aOTextStyleID2 = textStyleTable[asDataTextStyle];
                    if (textStyleTable.Has(asHeaderTextStyle))
                      aOTextStyleID1 = textStyleTable[asHeaderTextStyle];
                    if (textStyleTable.Has(asTableTextStyle))
                      aOTextStyleID = textStyleTable[asTableTextStyle];
                  }
                  sTranError = "\nError: Didn't get Excel column and row data. ";
                  System.Collections.ArrayList iSWidth = new System.Collections.ArrayList();
                  System.Collections.ArrayList iSHeight = new System.Collections.ArrayList();

                  ExcelTools.GetExcelSheetSizes(legacyFileName, workSheetName, namedRange, out iSWidth, out iSHeight);
                  sTranError = "\nError: Didn't update table format to options. ";

                  for (j = 0; j < iTRS; j++)
                    for (k = 0; k < iTCS; k++)
                    {
                      aTable.SetCellState(j, k, CellStates.FormatReadOnly);
                      aTable.SetCellState(j, k, CellStates.FormatModifiedAfterUpdate);

                      //Get Original Database Values for Empty Cells
                      Color cBGC = aTable.BackgroundColor(j, k);
                      GridPropertyParameter gTstr = aTable.GetGridProperty(j, k, GridLineType.HorizontalBottom);
                      GridPropertyParameter gLstr = aTable.GetGridProperty(j, k, GridLineType.HorizontalTop);
                      GridPropertyParameter gBstr = aTable.GetGridProperty(j, k, GridLineType.VerticalLeft);
                      GridPropertyParameter gRstr = aTable.GetGridProperty(j, k, GridLineType.VerticalRight);

                      if ((j == 0 && linkOptTitleData == "1" && linkOptFormat == "0") || (j == 0 && linkOptTitle == "1" && linkOptFormat == "1"))
                      {
                        if (gTstr.Color.ColorIndex == tableTitleBRDC.ColorIndex)
                          gTstr.Visibility = Visibility.Invisible;
                        if (gLstr.Color.ColorIndex == tableTitleBRDC.ColorIndex && k == 0)
                          gLstr.Visibility = Visibility.Invisible;
                        if (gBstr.Color.ColorIndex == tableTitleBRDC.ColorIndex && k == 0)
                          gBstr.Visibility = Visibility.Invisible;
                        if (gRstr.Color.ColorIndex == tableTitleBRDC.ColorIndex)
                          gRstr.Visibility = Visibility.Invisible;
                        // Make sure to clear unsaved back ground forground colors
                        SMSetLinkedTableBGC(j, k, colorOptBackground, aTable, cBGC, tableTitleBGC);
                        if (colorOptColorBorders == "1")
                        {
                          gTstr.Color = tableTitleBRDC;
                          gLstr.Color = tableTitleBRDC;
                          gBstr.Color = tableTitleBRDC;
                          gRstr.Color = tableTitleBRDC;
                        }
                      }
                      else if ((j == 0 && linkOptHeadData == "1" && linkOptTitleData == "0" && linkOptFormat == "0") || (j == 0 && linkOptHead == "1" && linkOptTitle == "0" && linkOptFormat == "1"))
                      {
                        if (gTstr.Color.ColorIndex == tableHeadBRDC.ColorIndex)
                          gTstr.Visibility = Visibility.Invisible;
                        if (gLstr.Color.ColorIndex == tableHeadBRDC.ColorIndex && k == 0)
                          gLstr.Visibility = Visibility.Invisible;
                        if (gBstr.Color.ColorIndex == tableHeadBRDC.ColorIndex && k == 0)
                          gBstr.Visibility = Visibility.Invisible;
                        if (gRstr.Color.ColorIndex == tableHeadBRDC.ColorIndex)
                          gRstr.Visibility = Visibility.Invisible;
                        // Make sure to clear unsaved back ground forground colors
                        SMSetLinkedTableBGC(j, k, colorOptBackground, aTable, cBGC, tableHeadBGC);
                        if (colorOptColorBorders == "1")
                        {
                          gTstr.Color = tableHeadBRDC;
                          gLstr.Color = tableHeadBRDC;
                          gBstr.Color = tableHeadBRDC;
                          gRstr.Color = tableHeadBRDC;
                        }
                      }
                      else if ((j == 1 && linkOptHeadData == "1" && linkOptTitleData == "1" && linkOptFormat == "0") || (j == 1 && linkOptHead == "1" && linkOptTitle == "1" && linkOptFormat == "1"))
                      {
                        if (gTstr.Color.ColorIndex == tableHeadBRDC.ColorIndex)
                          gTstr.Visibility = Visibility.Invisible;
                        if (gBstr.Color.ColorIndex == tableHeadBRDC.ColorIndex && k == 0)
                          gBstr.Visibility = Visibility.Invisible;
                        if (gRstr.Color.ColorIndex == tableHeadBRDC.ColorIndex)
                          gRstr.Visibility = Visibility.Invisible;
                        // Make sure to clear unsaved back ground forground colors
                        SMSetLinkedTableBGC(j, k, colorOptBackground, aTable, cBGC, tableHeadBGC);
                        if (colorOptColorBorders == "1")
                        {
                          gTstr.Color = tableHeadBRDC;
                          gLstr.Color = tableHeadBRDC;
                          gBstr.Color = tableHeadBRDC;
                          gRstr.Color = tableHeadBRDC;
                        }
                      }
                      else
                      {
                        if (gTstr.Color.ColorIndex == tableDataBRDC.ColorIndex)
                          gTstr.Visibility = Visibility.Invisible;
                        if (gLstr.Color.ColorIndex == tableDataBRDC.ColorIndex && k == 0 && j == 0)
                          gLstr.Visibility = Visibility.Invisible;
                        if (gBstr.Color.ColorIndex == tableDataBRDC.ColorIndex && k == 0)
                          gBstr.Visibility = Visibility.Invisible;
                        if (gRstr.Color.ColorIndex == tableDataBRDC.ColorIndex)
                          gRstr.Visibility = Visibility.Invisible;
                        SMSetLinkedTableBGC(j, k, colorOptBackground, aTable, cBGC, tableDataBGC);
                        // Make sure to clear unsaved back ground forground colors
                        if (colorOptColorBorders == "1")
                        {
                          gTstr.Color = tableDataBRDC;
                          gLstr.Color = tableDataBRDC;
                          gBstr.Color = tableDataBRDC;
                          gRstr.Color = tableDataBRDC;
                        }

                      }

                      // Commit the settings
                      aTable.SetGridProperty(j, k, GridLineType.HorizontalBottom, gTstr);
                      aTable.SetGridProperty(j, k, GridLineType.HorizontalTop, gLstr);
                      aTable.SetGridProperty(j, k, GridLineType.VerticalLeft, gBstr);
                      aTable.SetGridProperty(j, k, GridLineType.VerticalRight, gRstr);
                      SMTools.SMLoadCycle("\rProcessing table " + tableNum + " of " + numTables + " ");
                    }

                  //Update values if data was getting from the spreadsheet
                  if (iSWidth.Count != 0)
                  {
                    for (k = 0; k < iTCS; k++)
                    {
                      double colWidth = (double)iSWidth[k];
                      if (linkOptFormat == "1")
                      {
                        colWidth *= textHeight;
                      }
                      else
                      {
                        colWidth *= cHeight;
                      }
                      aTable.SetColumnWidth(k, colWidth);
                    }
                  }
                  else
                  {
                    for (k = 0; k < iTCS; k++)
                    {
                      double colWidth = aTable.ColumnWidth(k);
                      colWidth *= tWidth;
                      aTable.SetColumnWidth(k, colWidth);
                    }
                  }

                  //Update rows if data was getting from the spreadsheet and mw was off
                  if (iSHeight.Count != 0 && linkOptMinWidth == "0")
                  {
                    for (j = 0; j < iTRS; j++)
                    {
                      lTcheight = (double)iSHeight[j];
                      if (linkOptFormat == "1")
                      {
                        lTcheight *= textHeight;
                      }
                      else
                      {
                        lTcheight *= cHeight;
                      }
                      aTable.SetRowHeight(j, lTcheight);
                    }
                  }

                  if (linkOptFormat == "1")
                  {
                    aTable.GenerateLayout();
                  }

                  sTranError = "\nError: Didn't change the table format values. ";
                  if (linkOptFormat == "1")
                  {
                    string tmpLeadStr = "";
                    string tmpTrailStr = "";
                    int iLeadFound = 0;
                    for (j = 0; j < iTRS; j++)
                    {
                      //Adjust row heights
                      double iTHeight = aTable.RowHeight(j);

                      for (k = 0; k < iTCS; k++)
                      {
                        lTcheight = aTable.GetTextHeight(j, k, 0);
                        if (lTcheight < textHeight * 0.7)
                          cHeight = lTcheight * ratio;
                        else
                          cHeight = lTcheight;

                        if (colorOptColorText == "1")
                        {
                          cellText = aTable.GetTextString(j, k, 0);
                          if (cellText != "")
                          {
                            iLeadFound = cellText.IndexOf(";\\c");
                            if (iLeadFound != -1)
                            {
                              tmpLeadStr = cellText.Substring(1, iLeadFound);
                              cellText = cellText.Substring((iLeadFound + 1));
                              iLeadFound = cellText.IndexOf(";");
                              if (iLeadFound != -1)
                              {
                                tmpTrailStr = cellText.Substring(iLeadFound + 1);
                                cellText = tmpLeadStr + tmpTrailStr;
                              }
                            }
                            aTable.SetTextString(j, k, cellText);
                          }
                        }
                        aTable.SetTextHeight(j, k, cHeight);
                        SMTools.SMLoadCycle("\rProcessing table " + tableNum + " of " + numTables + " ");
                      }
                      aTable.SetRowHeight(j, iTHeight);
                    }
                  }
                  else
                  {
                    int iLeadFound = 0;

                    for (j = 0; j < iTRS; j++)
                    {
                      //Adjust row heights
                      double iTHeight = aTable.RowHeight(j);

                      for (k = 0; k < iTCS; k++)
                      {

                        cellText = aTable.GetTextString(j, k, 0);
                        if (cellText != "")
                        {
                          if (colorOptColorText == "1")
                          {
                            iLeadFound = cellText.IndexOf(";\\c");
                            if (iLeadFound != -1)
                            {
                              cellText = cellText.Substring((iLeadFound + 1));
                            }
                            iLeadFound = cellText.IndexOf(";");
                            if (iLeadFound != -1)
                            {
                              cellText = cellText.Substring((iLeadFound + 1));
                            }
                            aTable.SetTextString(j, k, cellText);
                          }
                          else
                          {
                            iLeadFound = cellText.IndexOf(";");
                            if (iLeadFound != -1)
                            {
                              cellText = cellText.Substring((iLeadFound + 1));
                              aTable.SetTextString(j, k, cellText);
                            }
                          }
                        }
                        //First line of table can be set to different sizes
                        if (j == 0 && linkOptTitleData == "1")
                        {
                          aTable.SetTextHeight(j, k, lcheight);
                          aTable.SetTextStyle(j, k, aOTextStyleID);
                        }
                        else if (j == 0 && linkOptHeadData == "1" && linkOptTitleData == "0")
                        {
                          aTable.SetTextHeight(j, k, lHcheight);
                          aTable.SetTextStyle(j, k, aOTextStyleID1);
                        }
                        else if (j == 1 && linkOptHeadData == "1" && linkOptTitleData == "1")
                        {
                          aTable.SetTextHeight(j, k, lHcheight);
                          aTable.SetTextStyle(j, k, aOTextStyleID1);
                        }
                        else
                        {
                          aTable.SetTextHeight(j, k, cHeight);
                          aTable.SetTextStyle(j, k, aOTextStyleID2);
                        }
                        SMTools.SMLoadCycle("\rProcessing table " + tableNum + " of " + numTables + " ");
                      }
                      aTable.SetRowHeight(j, iTHeight);
                    }
                  }

                  //Set minimum column widths after TextStyle and TextHeights set
                  sTranError = "\nError: Didn't change minimum width values. ";
                  if (linkOptMinWidth == "1")
                  {
                    for (k = 0; k < iTCS; k++)
                    {
                      double tminWidth = 0,
                            cWidth = aTable.ColumnWidth(k),
                            tmpWidth = 0;
                      for (j = 0; j < iTRS; j++)
                      {
                        CellRange iMC = aTable.GetMergeRange(j, k);
                        int iCS = iMC.RightColumn - iMC.LeftColumn;
                        if (iCS == 0)//Cell is not merged
                        {
                          //get width and height of cell text
                          cellText = aTable.GetTextString(j, k, 0, FormatOption.IgnoreMtextFormat);
                          lTcheight = aTable.GetTextHeight(j, k, 0);
                          aOTableStyleID = aTable.GetTextStyleId(j, k, 0);
                          Point2d ptText = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(aOTableStyleID, cellText, lTcheight);
                          tmpWidth = ptText.X + lTcheight;
                          if (tminWidth < tmpWidth)
                            tminWidth = tmpWidth;
                        }
                        SMTools.SMLoadCycle("\rProcessing table " + tableNum + " of " + numTables + " ");
                      }
                      if (cWidth < tminWidth)
                        tminWidth = cWidth;
                      aTable.SetColumnWidth(k, tminWidth);
                    }
                  }

                  moveList.Add(iOID);
                  numLinkedTables++;

                }
                else
                {
                  numAcadTables++;
                }

              }

              acTrans.Commit();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception acEx)
            {
              ed.WriteMessage("\nException: {0}", acEx.Message);
            }
            catch
            {
              ed.WriteMessage(sTranError);
            }
            finally
            {
              ed.WriteMessage("\r");
            }
          }
          tableNum++;
        }

        foreach (ObjectId iOID in moveList)
        {
          Point3d origPt = new Point3d();
          Point3d movPt = new Point3d();
          //Move the table back and forth to ensure it will update
          using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
          {
            try
            {
              DBObject doOBJ = acTrans.GetObject(iOID, OpenMode.ForRead);
              Table aTable = (Table)doOBJ;
              origPt = aTable.Position;
              movPt = SMPoints.PolarPoint(origPt, 0, .01);
              acTrans.Commit();
            }
            catch
            {
              ed.WriteMessage("\nError: Moving tables. ");
            }
          }
          SMTools.SMMove(iOID, origPt, movPt);
          SMTools.SMMove(iOID, movPt, origPt);
        }


        if (numAcadTables == 1)
        {
          ed.WriteMessage("\n1 table is not a LorreZo linked table. ");
        }
        else if (numAcadTables > 1)
        {
          ed.WriteMessage("\n{0} tables are not LorreZo linked tables. ", numAcadTables);
        }
        if (numLinkedTables == 1)
        {
          ed.WriteMessage("\n1 LorreZo linked table updated. ");
        }
        else if (numLinkedTables > 1)
        {
          ed.WriteMessage("\n{0} LorreZo linked tables updated. ", numLinkedTables);
        }
      }

    }
  }
}
