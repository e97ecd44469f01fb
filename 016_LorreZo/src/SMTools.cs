/*
 * Static helpers around the active AutoCAD document: they save and restore drawing settings, look
 * up or create layer, linetype, text style and block entries, and store values in two places. One
 * store is a global user configuration section; the other is a named dictionary of Xrecords inside
 * the drawing. Other helpers resolve file paths and erase, move or rotate entities. SMGetVar fills
 * the shared static fields that SMSetVar later writes back, and SMOsmode reads and updates the
 * same OSMODE fields in between. Most database methods open and end their own transaction on the
 * MdiActiveDocument database, while UcsToWcs and SMErase work on
 * HostApplicationServices.WorkingDatabase. Each SMSetDwg overload has an SMGetDwg partner that
 * reads back the stored value or returns the caller's default.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
//
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using AcBr = Autodesk.AutoCAD.BoundaryRepresentation;
using AcCm = Autodesk.AutoCAD.Colors;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;
using AcGs = Autodesk.AutoCAD.GraphicsSystem;
using AcLm = Autodesk.AutoCAD.LayerManager;
using AcRtm = Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.InteropServices;

namespace LorreZo {
  public partial class SMTools {
    //============================================================================
    //
    // -IMPORTANT NOTE BEFORE CHANGING EMBEDDED DLLIMPORT PATH BELOW-
    //
    // The path for AutoCAD Map3D is "accoremgd.dll" for AutoCAD Architecture
    // use "acad.exe" for AutoCAD Mechanical use "acduiil.dll"
    //
    //============================================================================
    // Imported ObjectARX function to search for a file
    [DllImport("acad.exe", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedFindFile")]
    static extern int acedFindFile(string fileName, System.Text.StringBuilder result);
    /// <summary>
    /// Capacity of the StringBuilder that FindFile hands to acedFindFile to receive the found path.
    /// </summary>
    const int maxResultLength = 511;
    //********************************************************************************************

    //====recycle cycle
    static string processCycleText = "|";

    //For restore
    public static ObjectId SMCLayer = ObjectId.Null;
    /// <summary>
    /// OSMODE value captured by SMGetVar and written back by SMSetVar. SMOsmode also overwrites it
    /// when it finds that OSMODE was changed outside its own calls.
    /// </summary>
    public static int SMCOSnap = 0;
    /// <summary>
    /// The OSMODE value that SMOsmode last requested, or -1 when SMOsmode has not run since
    /// SMGetVar. SMOsmode compares the live OSMODE against it to detect outside changes.
    /// </summary>
    public static int SMCOSanpCk = -1;
    /// <summary>
    /// Ortho state saved by SMGetVar; SMSetVar always writes it back, so it is false if SMGetVar
    /// never ran.
    /// </summary>
    public static bool SMCOrtho = false;

    /// <summary>
    /// Four right-angle directions in radians. These initial values assume no view twist; SMGetVar
    /// recomputes all four from the ViewTwist system variable.
    /// </summary>
    public static double SMVT0 = 0.0;
    public static double SMVT90 = Math.PI / 2;
    public static double SMVT180 = Math.PI;
    public static double SMVT270 = Math.PI * 3 / 2;

    //----instance
    private static SMTools instance = new SMTools();
    /// <summary>
    /// Shared instance created when the type loads; every member shown in this class is static, so
    /// callers can also use the class directly.
    /// </summary>
    public static SMTools Instance {
      get { return instance; }
    }

    // Use SMSetVar() to restore
    public static void SMGetVar() {
      //--System settings update
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      //
      SMCLayer = db.Clayer;
      // Ortho, current layer and OSMODE are captured together so that SMSetVar can restore them as
      // one set.
      SMCOrtho = db.Orthomode;
      // GetSystemVariable returns OSMODE boxed as a short, so it is unboxed as short and then
      // widened to int.
      SMCOSnap = (short)AcAp.Application.GetSystemVariable("OSMODE");
      // Clears the SMOsmode marker, so the next SMOsmode call compares the live OSMODE against the
      // freshly saved SMCOSnap.
      SMCOSanpCk = -1;
      // ViewTwist is in radians and is subtracted from each direction below.
      double twist = (double)AcAp.Application.GetSystemVariable("ViewTwist"); //radians
      // Each angle is the base direction minus the twist, passed through SMMath.SMNormR; with a
      // twist of 0.5, for example, SMVT90 is built from π/2 − 0.5 ≈ 1.0708.
      SMVT0 = SMMath.SMNormR(-twist);
      SMVT90 = SMMath.SMNormR(Math.PI / 2 - twist);
      SMVT180 = SMMath.SMNormR(Math.PI - twist);
      SMVT270 = SMMath.SMNormR(Math.PI * 3 / 2 - twist);
    }

    // Restore from SMGetVar()
    public static void SMSetVar() {
      // Our Initial Setup
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      // The layer is restored only if one was saved; ObjectId.Null means SMGetVar has not run, or
      // SMSetVar already consumed the saved layer.
      if (SMCLayer != ObjectId.Null) {
        db.Clayer = SMCLayer;
      }
      // Cleared after use, so a second SMSetVar without a new SMGetVar leaves the current layer
      // alone.
      SMCLayer = ObjectId.Null;
      // Ortho and OSMODE are written unconditionally, unlike the layer; without a prior SMGetVar
      // they become the field values, false and 0 by default.
      db.Orthomode = SMCOrtho;
      AcAp.Application.SetSystemVariable("OSMODE", SMCOSnap);
    }

    // Set new AcDbPoint snap - save old one and restore if newOSnap=0 or if side effect
    // newOSnap=> needed entity preset, SMCOSanpCk=> the last entity use this function
    // Force means , must do it	
    public static int SMOsmode(int newOSnap, bool Force) {
      //Make Sure that SMCOSanpCk== last entity, SMCOSnap == last entity as well
      int chekOsnap = (short)AcAp.Application.GetSystemVariable("OSMODE");
      // Stays true unless the live OSMODE shows a change made outside this method, in which case
      // the new value is not applied unless Force is set.
      bool performed = true;
      // After an earlier call, a live OSMODE different from what that call requested means the
      // user changed it. Example: the last request was 32 and the live value is 8, so SMCOSnap
      // becomes 8 and the request is not applied.
      if (SMCOSanpCk != -1 && SMCOSanpCk != chekOsnap) {
        SMCOSnap = chekOsnap;
        performed = false;
      } else if (SMCOSanpCk == -1 && chekOsnap != SMCOSnap) {
        SMCOSnap = chekOsnap;
        performed = false;
      }
      //Write record
      SMCOSanpCk = newOSnap;
      //Perform
      if (performed || Force) {
        // Example: SMCOSnap 4, marker -1, live 4, newOSnap 32: nothing differs, so OSMODE becomes
        // 32 and 32 is returned.
        AcAp.Application.SetSystemVariable("OSMODE", newOSnap);
        return newOSnap;
      } else {
        // When a change is detected and Force is false, the user's live value is written back
        // unchanged and returned, so callers can see that their request was not applied.
        AcAp.Application.SetSystemVariable("OSMODE", chekOsnap);
        return chekOsnap;
      }
    }

    // Get Yes No - default Yes or No.
    public static PromptResult GetYesNo(string prompt, bool defVal) {
      // Prompts on the active document's editor; the caller reads Status and StringResult from the
      // returned PromptResult.
      Editor ed = AcAp.Application.DocumentManager.MdiActiveDocument.Editor;
      PromptKeywordOptions pkOpts = new PromptKeywordOptions(prompt);
      pkOpts.Keywords.Add("Yes");
      pkOpts.Keywords.Add("No");
      // The default keyword is what pressing Enter selects.
      pkOpts.Keywords.Default = (defVal) ? "Yes" : "No";
      return ed.GetKeywords(pkOpts);
    }

    //Add layer 
    public static ObjectId SMLayer(string layerName, short color, string ltypeName, bool plottable, string lineweight, string pStyleName, string description, bool update) {
      ObjectId layerId;
      Database db = AcAp.Application.DocumentManager.MdiActiveDocument.Database;
      // Read once, before the transaction; the plot style name below is assigned only when
      // PlotStyleMode is false.
      bool isPlotStyleMode = db.PlotStyleMode;
      using (Transaction Tx = db.TransactionManager.StartTransaction()) {
        LayerTable acLyrTbl = (LayerTable)Tx.GetObject(db.LayerTableId, OpenMode.ForRead);
        // An existing layer is modified only when update is true, but it becomes current in either
        // case.
        if (acLyrTbl.Has(layerName)) {
          layerId = acLyrTbl[layerName];
          if (update == true) {
            // Add layer to the drawing
            LayerTableRecord acLyrTblRec = (LayerTableRecord)Tx.GetObject(layerId, OpenMode.ForWrite);
            //
            acLyrTbl.UpgradeOpen();
            // GetColorId builds an ACI color; GetLTypeId opens its own transaction on the same
            // database and may load the linetype from a .lin file first.
            acLyrTblRec.Color = GetColorId(color);
            acLyrTblRec.LinetypeObjectId = GetLTypeId(ltypeName);
            acLyrTblRec.IsPlottable = plottable;
            acLyrTblRec.Description = description;
            // The layer is turned on and thawed because AutoCAD does not allow a frozen layer to
            // become current.
            acLyrTblRec.IsOff = false;
            acLyrTblRec.IsFrozen = false;
            if (!isPlotStyleMode) {
              // Any error from an unknown plot style name is swallowed, so the layer keeps its
              // previous plot style.
              try { acLyrTblRec.PlotStyleName = pStyleName; } catch { }
            }
          }
          // The current layer is switched inside the transaction, before Commit, whether or not
          // the layer was updated.
          db.Clayer = layerId;	//Current layer							
        } else {
          // Create our new layer table record...
          LayerTableRecord acLyrTblRec = new LayerTableRecord();
          // ... and set it properties
          acLyrTblRec.Name = layerName;
          // Features
          acLyrTblRec.Color = GetColorId(color);
          // A new layer gets the same property set as an updated one, so both branches leave the
          // layer with identical settings.
          acLyrTblRec.LinetypeObjectId = GetLTypeId(ltypeName);
          acLyrTblRec.IsPlottable = plottable;
          acLyrTblRec.Description = description;
          acLyrTblRec.IsOff = false;
          acLyrTblRec.IsFrozen = false;
          if (!isPlotStyleMode) {
            try { acLyrTblRec.PlotStyleName = pStyleName; } catch { }
          }
          //
          // Add layer to the drawing
          acLyrTbl.UpgradeOpen();
          // Add returns the new id, and AddNewlyCreatedDBObject lets the transaction manage the
          // record. Without it the record would not be committed with the table.
          layerId = acLyrTbl.Add(acLyrTblRec);
          Tx.AddNewlyCreatedDBObject(acLyrTblRec, true);
          //To make the newly created layer become current
          db.Clayer = layerId;
        }
        // A single commit covers the table upgrade, the new or edited record, and the property
        // changes.
        Tx.Commit();
      }
      return layerId;
    }

    // Check the layer names in Layer list - return "0" if not existed
    public static string ValidateLayerName(string layerName, bool includeOff, bool includeFrozen) {
      // Returns the requested name if SMLists.GetLayerNames lists it. Otherwise it returns "0", or
      // the first listed name when "0" is filtered out, for example because layer 0 is off and off
      // layers are excluded.
      string newLayerName = layerName;
      ArrayList layerNames = SMLists.GetLayerNames(includeOff, includeFrozen);
      if (!layerNames.Contains(layerName)) {
        // Example: the list ["A","B"] with a request for "X" gives "A"; an empty list gives "0".
        if (!layerNames.Contains("0") && layerNames.Count > 0) newLayerName = (string)layerNames[0];
        else newLayerName = "0";
      }
      return newLayerName;
    }

    // Get layer Id
    public static ObjectId GetLayerId(string layerName) {
      // Looks up a layer by name and, if it is missing, creates it with default properties. Unlike
      // SMLayer, this neither sets properties nor makes the layer current.
      ObjectId layerId = ObjectId.Null;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction Tx = db.TransactionManager.StartTransaction()) {
        LayerTable acLyrTbl;
        acLyrTbl = Tx.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
        if (acLyrTbl.Has(layerName)) {
          layerId = acLyrTbl[layerName];
        } else {
          // Create our new layer table record...
          LayerTableRecord acLyrTblRec = new LayerTableRecord();
          acLyrTblRec.Name = layerName;
          //
          // Add layer to the drawing
          acLyrTbl.UpgradeOpen();
          // The table is upgraded to write only on this path, so lookups of existing layers stay
          // read-only.
          layerId = acLyrTbl.Add(acLyrTblRec);
          Tx.AddNewlyCreatedDBObject(acLyrTblRec, true);
        }
        Tx.Commit();
      }
      return layerId;
    }

    //Get Block Id
    public static ObjectId GetBlockId(string blockName) {
      // A default ObjectId is returned when the block name is absent; callers can test it against
      // ObjectId.Null.
      ObjectId blockId = new ObjectId();
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction Tx = db.TransactionManager.StartTransaction()) {
        BlockTable acBlkTbl;
        acBlkTbl = Tx.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
        if (acBlkTbl.Has(blockName)) {
          blockId = acBlkTbl[blockName];
        } else {
          //Nothing
        }
        // Abort is used because nothing is written; the lookup result is an id, so it remains
        // usable after the transaction ends.
        Tx.Abort();
      }
      return blockId;
    }
    //
    // Get Linetype's Id
    public static ObjectId GetLTypeId(string ltypeName) {
      // Get the current document and database
      ObjectId lineTypeId = new ObjectId();
      // The editor is used only for the fallback message when neither linetype file has the name.
      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction Tx = db.TransactionManager.StartTransaction()) {
        LinetypeTable acLinTbl;
        // Opened for write so the table can receive linetypes loaded by LoadLineTypeFile inside
        // this transaction.
        acLinTbl = (LinetypeTable)Tx.GetObject(db.LinetypeTableId, OpenMode.ForWrite, false);
        if (acLinTbl.Has(ltypeName)) {
          lineTypeId = acLinTbl[ltypeName];
        } else {
          // Load our new linetype from our SM profile
          string filePath = "ACAD.LIN";
          string sm_fileNanme = "SMART.LIN";
          // SMART.LIN is looked for in SMDefaults.SMTemplatePath and is tried before ACAD.LIN.
          string sm_filePath = SMDefaults.SMTemplatePath + "\\" + sm_fileNanme;
          try {
            // Search for SMART linetype first
            db.LoadLineTypeFile(ltypeName, sm_filePath);
            if (acLinTbl.Has(ltypeName)) {
              lineTypeId = acLinTbl[ltypeName];
            }
          } catch {
            // not found in SMART
            try {
              // Second attempt: the standard AutoCAD linetype file.
              db.LoadLineTypeFile(ltypeName, filePath);
              if (acLinTbl.Has(ltypeName)) {
                lineTypeId = acLinTbl[ltypeName];
              }
            } catch {
              // Last resort: the message is printed and the id is taken from the CONTINUOUS
              // linetype that the table is expected to hold.
              ed.WriteMessage("\nLinetype: " + ltypeName + " not found. Linetype set to CONTINUOUS. ");
              // Example: asking for a name found in neither file prints the message and returns
              // the CONTINUOUS id.
              lineTypeId = acLinTbl["CONTINUOUS"];
            }
          }
        }
        // The commit keeps any linetype loaded above in the drawing.
        Tx.Commit();
      }
      return lineTypeId;
    }
    //
    // Get Textstyle's Id
    public static ObjectId GetTextStyleId(string styleName) {
      // Get the current document and database
      ObjectId textStyleId = new ObjectId();
      // Returns a default, null id when the style name is absent; no style is created.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction Tx = db.TransactionManager.StartTransaction()) {
        TextStyleTable acTxtTbl;
        acTxtTbl = Tx.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
        if (acTxtTbl.Has(styleName)) {
          textStyleId = acTxtTbl[styleName];
        }
        Tx.Commit();
      }
      return textStyleId;
    }

    //Get Textstyle's Size
    public static double GetTextStyleSize(string styleName) {
      // -1.0 is the not-found marker, returned both for a missing name and for an erased style
      // record.
      double size = -1.0;
      ObjectId textStyleId = new ObjectId();
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction Tx = db.TransactionManager.StartTransaction()) {
        TextStyleTable styleTable = (TextStyleTable)Tx.GetObject(db.TextStyleTableId, OpenMode.ForRead);
        if (styleTable.Has(styleName)) {
          textStyleId = styleTable[styleName];
          // The record is opened because Has can still report a name whose record has been erased.
          TextStyleTableRecord style = (TextStyleTableRecord)Tx.GetObject(textStyleId, OpenMode.ForRead);
          if (!style.IsErased) {
            // need to check for erase as StyleTable cleanup doesn't
            //  always seem to work
            size = style.TextSize;
          } else {
            // An erased style is treated the same as a missing one.
            size = -1.0;
          }
        } else {
          size = -1.0;
        }
        Tx.Commit();
      }
      return size;
    }

    // Get a Color object by it's ID
    public static Autodesk.AutoCAD.Colors.Color GetColorId(short color) {
      // Builds a color from an AutoCAD Color Index number, for example 1 for red or 256 for
      // ByLayer.
      return Autodesk.AutoCAD.Colors.Color.FromColorIndex(AcCm.ColorMethod.ByAci, color);
    }
    //
    // Get Configuration Section
    public static IConfigurationSection RegistryGlobal(String subsection) {
      // Works on the global section of AutoCAD's user configuration rather than on the drawing.
      UserConfigurationManager ucm = AcAp.Application.UserConfigurationManager;
      IConfigurationSection ics = ucm.OpenGlobalSection();
      // An empty subsection name returns the global section itself.
      if (subsection == "") return ics;
      //
      if (ics.ContainsSubsection(subsection)) {
        // The subsection is opened if present and created otherwise, so repeated calls with the
        // same name reach the same section.
        return ics.OpenSubsection(subsection);
      } else {
        return ics.CreateSubsection(subsection);
      }
    }
    //
    public static string SMSetEnv(string key, string val, string valid) {
      // With valid null, every stored value is accepted.
      bool check = true;
      string outvar;
      IConfigurationSection section = RegistryGlobal(SMDefaults.SMProfKeyName);
      // Reads the stored value, with val returned when the key is absent.
      object outObj = section.ReadProperty(key, val);
      if (outObj is String)
        outvar = (String)(outObj);
      else
        outvar = outObj.ToString();
      if (valid != null) {
        // valid is tested with string Contains, which is a substring test. With valid "ON,OFF", a
        // stored "ON" is kept, a stored "X" is replaced by val, and a stored "O" also passes.
        check = valid.Contains(outvar);
      }
      if (check) {
        // The value is written back even when unchanged, so the key always exists after this call.
        section.WriteProperty(key, outvar);
        return outvar;
      } else {
        // A rejected stored value is overwritten with val, and val is returned.
        section.WriteProperty(key, val);
        return val;
      }
    }
    //
    public static string SMGetEnv(string key, string defaultValue) {
      // Read-only counterpart of SMSetEnv: it returns the stored value or defaultValue and never
      // writes.
      string outvar;
      IConfigurationSection section = RegistryGlobal(SMDefaults.SMProfKeyName);
      object outObj = section.ReadProperty(key, defaultValue);
      // Non-string stored values are converted with ToString, so callers always get a string.
      if (outObj is String) outvar = (String)(outObj);
      else outvar = outObj.ToString();
      return outvar;
    }

    // Write a key (with a value) to the DWG dictionary - string
    public static void SMSetDwg(string key, string val) {
      // Each SMSetDwg overload stores one value under key in a subdictionary named
      // SMDefaults.SMDictKeyName inside the drawing's named objects dictionary.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        // The root dictionary is opened read-only and upgraded only if the subdictionary has to be
        // created.
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        DBDictionary newdict;
        try {
          // GetAt throws when the entry is missing, and the catch block then creates and registers
          // the subdictionary.
          newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForWrite);
        } catch {
          dict.UpgradeOpen();
          newdict = new DBDictionary();
          dict.SetAt(SMDefaults.SMDictKeyName, newdict);
          tr.AddNewlyCreatedDBObject(newdict, true);
        }
        Xrecord xrec;
        try {
          // An existing Xrecord is reused and its data is replaced, so the key holds only the
          // latest value.
          xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForWrite);
          // Group code 1 marks a text value; SMGetDwg(string, string) casts the first value back
          // to string.
          xrec.Data = new ResultBuffer(new TypedValue(1, val));//sub-div
        } catch {
          // Add the Xrecord to the object.
          xrec = new Xrecord();//sub-div
          // New-key path: the Xrecord is filled before SetAt attaches it to the subdictionary.
          xrec.Data = new ResultBuffer(new TypedValue(1, val));//sub-div
          //New section update new data
          newdict.SetAt(key, xrec);
          // The new Xrecord must be added to the transaction, or it would not be committed with
          // the dictionary.
          tr.AddNewlyCreatedDBObject(xrec, true);
        }
        // A single commit saves the subdictionary and the Xrecord together.
        tr.Commit();
      }
    }
    //
    // Write a key (with a value) to the DWG dictionary - string list
    public static void SMSetDwg(string key, List<string> val) {
      // The list variant stores one group-code-1 entry per string in list order; an empty list
      // stores an empty buffer.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        DBDictionary newdict;
        try {
          newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForWrite);
        } catch {
          dict.UpgradeOpen();
          newdict = new DBDictionary();
          dict.SetAt(SMDefaults.SMDictKeyName, newdict);
          tr.AddNewlyCreatedDBObject(newdict, true);
        }
        Xrecord xrec;
        // The strings keep their order, and SMGetDwg(string, List<string>) reads them back in that
        // same order.
        int len = val.Count;
        ResultBuffer rbuf;
        string sx;
        try {
          // As in the single-string overload, a missing key throws from GetAt, and the catch
          // builds a new Xrecord.
          xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForWrite);
          rbuf = new ResultBuffer();
          foreach (string s in val) {
            sx = s;
            rbuf.Add(new TypedValue(1, sx));
          }
          xrec.Data = rbuf;
        } catch {
          // Add the Xrecord to the object.
          xrec = new Xrecord();//sub-div
          // The same buffer-building loop runs on the new-key path.
          rbuf = new ResultBuffer();
          foreach (string s in val) {
            sx = s;
            rbuf.Add(new TypedValue(1, sx));
          }
          xrec.Data = rbuf;
          //New section update new data
          newdict.SetAt(key, xrec);
          tr.AddNewlyCreatedDBObject(xrec, true);
        }
        // Commits the dictionary and record changes together.
        tr.Commit();
      }
    }

    // Write a key (with a value) to the DWG dictionary - double
    public static void SMSetDwg(string key, double val) {
      // Same pattern as the string overload, but the value is stored with group code 40, a real
      // number.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        DBDictionary newdict;
        try {
          newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForWrite);
        } catch {
          dict.UpgradeOpen();
          newdict = new DBDictionary();
          dict.SetAt(SMDefaults.SMDictKeyName, newdict);
          tr.AddNewlyCreatedDBObject(newdict, true);
        }
        Xrecord xrec;
        try {
          xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForWrite);
          // Group code 40 holds a double, matching the (double) cast in SMGetDwg(string, double).
          xrec.Data = new ResultBuffer(new TypedValue(40, val));//sub-div
        } catch {
          // Add the Xrecord to the object.
          xrec = new Xrecord();//sub-div
          // New-key path for the double value.
          xrec.Data = new ResultBuffer(new TypedValue(40, val));//sub-div
          //New section update new data
          newdict.SetAt(key, xrec);
          tr.AddNewlyCreatedDBObject(xrec, true);
        }
        // Commits the dictionary and record changes together.
        tr.Commit();
      }
    }

    // Write a key (with a value) to the DWG dictionary - int
    public static void SMSetDwg(string key, int val) {
      // Same pattern, with group code 90, a 32-bit integer.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        DBDictionary newdict;
        try {
          newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForWrite);
        } catch {
          dict.UpgradeOpen();
          newdict = new DBDictionary();
          dict.SetAt(SMDefaults.SMDictKeyName, newdict);
          tr.AddNewlyCreatedDBObject(newdict, true);
        }
        Xrecord xrec;
        try {
          xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForWrite);
          // Group code 90 is read back as a boxed int by SMGetDwg(string, int).
          xrec.Data = new ResultBuffer(new TypedValue(90, val));//sub-div
        } catch {
          // Add the Xrecord to the object.
          xrec = new Xrecord();//sub-div
          // New-key path for the int value.
          xrec.Data = new ResultBuffer(new TypedValue(90, val));//sub-div
          //New section update new data
          newdict.SetAt(key, xrec);
          tr.AddNewlyCreatedDBObject(xrec, true);
        }
        // Commits the dictionary and record changes together.
        tr.Commit();
      }
    }

    // Write a key (with a value) to the DWG dictionary - bool
    public static void SMSetDwg(string key, bool val) {
      // Same pattern, with group code 290 for booleans.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        DBDictionary newdict;
        try {
          newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForWrite);
        } catch {
          dict.UpgradeOpen();
          newdict = new DBDictionary();
          dict.SetAt(SMDefaults.SMDictKeyName, newdict);
          tr.AddNewlyCreatedDBObject(newdict, true);
        }
        Xrecord xrec;
        try {
          xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForWrite);
          // Group code 290 values come back as a short, so SMGetDwg(string, bool) compares the
          // value with 1.
          xrec.Data = new ResultBuffer(new TypedValue(290, val));//sub-div
        } catch {
          // Add the Xrecord to the object.
          xrec = new Xrecord();//sub-div
          // New-key path for the bool value.
          xrec.Data = new ResultBuffer(new TypedValue(290, val));//sub-div
          //New section update new data
          newdict.SetAt(key, xrec);
          tr.AddNewlyCreatedDBObject(xrec, true);
        }
        // Commits the dictionary and record changes together.
        tr.Commit();
      }
    }

    // Get a key (with value) from the DWG dictionary - string
    public static string SMGetDwg(string key, string val) {
      // Starts from the caller's default, which is returned unchanged if any step below throws.
      string outvar = val;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        // The transaction is aborted at the end, so opening the root dictionary for write saves
        // nothing.
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        try {
          // A missing subdictionary throws here, and the outer catch keeps the default.
          DBDictionary newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForRead);
          try {
            Xrecord xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForRead);
            TypedValue[] vals = xrec.Data.AsArray();
            // A missing key, empty data or a non-string first value all throw here and leave the
            // default. Only the first value is read.
            outvar = (string)(vals[0].Value);
          } catch { }
        } catch { }
        // Abort ends the transaction without writing anything.
        tr.Abort();
      }
      return outvar;
    }

    // Get a key (with value) from the DWG dictionary - string 
    public static List<string> SMGetDwg(string key, List<string> val) {
      // Returns every stored string in order, or the caller's list when anything fails.
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      List<string> outVar = new List<string>();
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        // Opened for write, but the transaction is aborted, so nothing is saved.
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        try {
          // A missing subdictionary throws here and returns the caller's list from the outer
          // catch.
          DBDictionary newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForRead);
          try {
            Xrecord xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForRead);
            // An Xrecord with a null Data throws here, and the caller's list is returned.
            TypedValue[] vals = xrec.Data.AsArray();
            string s;
            for (int i = 0; i != vals.Length; ++i) {
              // A non-string value anywhere in the record throws and returns the caller's list
              // rather than a partial result.
              s = (string)(vals[i].Value);
              outVar.Add(s);
            }
          } catch {
            // Returning from inside the using block still disposes the transaction.
            return val;
          }
        } catch {
          // Returns the caller's list when the subdictionary is missing; the using block disposes
          // the transaction.
          return val;
        }
        // Abort ends the read-only transaction.
        tr.Abort();
      }
      return outVar;
    }

    // Get a key (with value) from the DWG dictionary - double
    public static double SMGetDwg(string key, double val) {
      // Starts from the caller's default, which is returned unchanged if any step below throws.
      double outvar = val;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        // Opened for write, but the transaction is aborted, so nothing is saved.
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        try {
          // A missing subdictionary throws here, and the outer catch keeps the default.
          DBDictionary newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForRead);
          try {
            // A missing key throws here, and the inner catch keeps the default.
            Xrecord xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForRead);
            TypedValue[] vals = xrec.Data.AsArray();
            // The unboxing cast needs a stored double. A value written by the int overload is a
            // boxed int, so this cast throws and the default is returned.
            outvar = (double)(vals[0].Value);
          } catch { }
        } catch { }
        // Abort ends the read-only transaction.
        tr.Abort();
      }
      return outvar;
    }

    // Get a key (with value) from the DWG dictionary - int
    public static int SMGetDwg(string key, int val) {
      // Starts from the caller's default, which is returned unchanged if any step below throws.
      int outvar = val;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        // Opened for write, but the transaction is aborted, so nothing is saved.
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        try {
          // A missing subdictionary throws here, and the outer catch keeps the default.
          DBDictionary newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForRead);
          try {
            // A missing key throws here, and the inner catch keeps the default.
            Xrecord xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForRead);
            TypedValue[] vals = xrec.Data.AsArray();
            // Only a value stored with group code 90 unboxes as int; anything else throws and
            // keeps the default.
            outvar = (int)(vals[0].Value);
          } catch { }
        } catch { }
        // Abort ends the read-only transaction.
        tr.Abort();
      }
      return outvar;
    }

    // Get a key (with value) from the DWG dictionary - bool
    public static bool SMGetDwg(string key, bool val) {
      // Starts from the caller's default, which is returned unchanged if any step below throws.
      bool outvar = val;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction()) {
        // Opened for write, but the transaction is aborted, so nothing is saved.
        DBDictionary dict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        try {
          // A missing subdictionary throws here, and the outer catch keeps the default.
          DBDictionary newdict = (DBDictionary)tr.GetObject(dict.GetAt(SMDefaults.SMDictKeyName), OpenMode.ForRead);
          try {
            // A missing key throws here, and the inner catch keeps the default.
            Xrecord xrec = (Xrecord)tr.GetObject(newdict.GetAt(key), OpenMode.ForRead);
            TypedValue[] vals = xrec.Data.AsArray();
            // Group code 290 comes back as a short. 1 maps to true, and any other short, such as
            // 0, maps to false.
            short i = (short)(vals[0].Value);
            if (i == 1) outvar = true;
            else outvar = false;
          } catch { }
        } catch { }
        // Abort ends the read-only transaction.
        tr.Abort();
      }
      return outvar;
    }

    // Function to search for a file
    public static string FindFile(string fileName) {
      // The buffer is filled in place by the native call.
      System.Text.StringBuilder result = new System.Text.StringBuilder(maxResultLength);
      // The integer status from acedFindFile is ignored; success is judged only by whether the
      // buffer received text.
      acedFindFile(fileName, result);
      // A non-empty buffer holds the found full path.
      if (result.Length > 0) {
        return result.ToString();
      } else {
        // An empty buffer means the file was not found, and this method throws instead of
        // returning an empty string.
        throw new FileNotFoundException("File not found in the current directory, the current drawing file directory, the AutoCAD search path, in the AutoCAD installation directory, or in the specified location (if it was specified).", fileName);
      }
    }

    // Resolving a drawing file path if contains ".\": 
    // Ex: ".\ProjectA\Files\test.dwg" to 
    //     "C;\Projects\ProjectA\Files\test.dwg" where, the current
    //     dwg is at: "C;\Projects\Drawing1.dwg"
    //     "C;\Projects\Drawing2.dwg"
    //     "C;\Projects\SubProject\Drawing3.dwg"
    public static string FindFileR(string fileName) {
      // Any name containing ".\" is resolved against the active drawing's folder, and that
      // includes "..\" forms.
      if (fileName.Contains(".\\")) {
        // The drawing's Filename supplies the folder used as the base for relative names.
        string fp = Application.DocumentManager.MdiActiveDocument.Database.Filename;
        // This changes the process-wide current directory, and the change remains after the method
        // returns.
        Directory.SetCurrentDirectory(Path.GetDirectoryName(fp));
        // Example: with Drawing1.dwg in C:\Projects, ".\ProjectA\test.dwg" becomes
        // C:\Projects\ProjectA\test.dwg.
        fileName = Path.GetFullPath(fileName);
      }
      // Returns an empty string, not null, when the resolved or given file does not exist.
      if (!File.Exists(fileName)) return "";
      else return fileName;
    }

    // Finds the path in 'relativeTo' and replaces that path with '.\'
    //   if not found '.' is removed
    // Ex.: If Relative base path is: "C:\MAINFOLDER\CHILD1\  and the file path is 
    //              "C:\MAINFOLDER\CHILD1\CHILD2\filepath.ext"
    //      Then the returned path will be.: '.\CHILD2\filepath.ext'
    // Ex2.: Relative base path is: "C:\MAINFOLDER\CHILD1\  
    //     and the file path is:    "C:\MAINFOLDER\CHILD3\filepath.ext"
    //     Then the returned path will be:   .\..\CHILD3\filepath.ext
    // Ex3.: Relative base path is: "C:\MAINFOLDER\CHILD1\  and the file path is 
    //               "C:\MAINFOLDER\CHILD1\filepath.ext"
    //        Then the returned path will be: '.\filepath.ext'
    public static string RelativePath(string basePath, string relativeTo) {
      // Both paths are split on backslashes, so a trailing backslash leaves an empty last segment.
      string[] paths1, paths2;
      // num_depth is the number of segments both paths have; last_common_folder is the index of
      // the last matching one.
      int num_depth, last_common_folder = -1;
      // Only backslashes are used as separators.
      char[] splitter = { '\\' };
      // Splitting "C:\MAINFOLDER\CHILD1\" gives ["C:","MAINFOLDER","CHILD1",""].
      string path1 = basePath;
      paths1 = path1.Split(splitter);
      // The file path is split the same way.
      string path2 = relativeTo;
      // The separator is set to a backslash again; it is unchanged from above.
      splitter[0] = '\\';
      // paths2 holds the file path's segments, with the file name last.
      paths2 = path2.Split(splitter);
      // Comparison stops at the end of the shorter path.
      num_depth = (paths1.Length < paths2.Length) ? paths1.Length : paths2.Length;
      // -1 means not even the first segment, such as the drive, matched.
      last_common_folder = -1;
      // Walks from the start while the segments match.
      for (int i = 0; i < num_depth; i++) {
        // The ToUpper comparison ignores case, so "c:" matches "C:".
        if (paths1[i].ToUpper() == paths2[i].ToUpper())
          last_common_folder = i;
        else
          break;
      }
      // With no common first segment, for example different drives, the path is returned
      // unchanged.
      if (last_common_folder == -1) {
        // Returns the file path as given.
        return relativeTo;
      } else {
        // Builds the relative path from the common prefix onward.
        StringBuilder sb = new StringBuilder();
        // Each non-empty base segment after the common prefix adds one "..\"; the empty trailing
        // segment adds nothing.
        for (int i = last_common_folder + 1; i < paths1.Length; i++) {
          // Only non-empty segments add a step up.
          if (paths1[i].Length > 0) sb.Append("..\\");
        }
        // Matches when the file path is itself a prefix of the base. For example, base C:\A\B with
        // C:\A gives "..\.".
        if ((last_common_folder != -1) && ((last_common_folder + 1) == paths2.Length)) {
          // Appends "." for that prefix case.
          sb.Append(".");
        } else if (sb.Length == 0) {
          // A leading ".\" is used only when no "..\" was added.
          sb.Append(".\\");
        }
        // Copies the file path's folders after the common prefix.
        for (int i = last_common_folder + 1; i < paths2.Length - 1; i++) {
          // Each copied folder gets a trailing backslash.
          sb.Append(paths2[i] + "\\");
        }
        // Appends the final segment, normally the file name.
        if ((last_common_folder != -1) && ((last_common_folder + 1) != paths2.Length)) {
          // Example 1 traces to last_common_folder 2 and ".\CHILD2\filepath.ext". Example 2 traces
          // to last_common_folder 1 and yields "..\CHILD3\filepath.ext".
          sb.Append(paths2[paths2.Length - 1]);
        }
        // Returns the assembled relative path.
        return sb.ToString();
      }
    }

    // Return true if in paper space
    public static bool IsPaperSpace(Database db) {
      // Editor is for showing message only
      if (db.TileMode == true) {
        // TILEMODE on means the Model tab is active, so this is never paper space.
        return false;
      } else {
        // The active document's editor supplies the current viewport.
        Document doc = AcAp.Application.DocumentManager.MdiActiveDocument;
        // The editor supplies the id of the viewport the user is working in.
        Editor ed = doc.Editor;
        // On a layout, this is true only when the active viewport is the paper space viewport
        // itself, not a floating model viewport.
        if (db.PaperSpaceVportId == ed.CurrentViewportObjectId) {
          // The layout's own paper space viewport is active.
          return true;
        } else {
          // A floating viewport is active, so work happens in model space.
          return false;
        }
      }
    }

    // Get a coordinate system matrix, returns WCS if conversion fails
    public static Matrix3d GetUcsMatrix(Database db) {
      // The UCS origin and axes come from the database: P-prefixed values for paper space, plain
      // ones for model space.
      Point3d origin;
      // The X and Y axes are read; Z is derived from them below.
      Vector3d xAxis, yAxis;
      // Chooses which set of UCS variables to read.
      if (IsPaperSpace(db)) {
        // UCSORG
        origin = db.Pucsorg;
        // UCSXDIR
        xAxis = db.Pucsxdir;
        // UCSYDIR
        yAxis = db.Pucsydir;
      } else {
        // UCSORG
        origin = db.Ucsorg;
        // UCSXDIR
        xAxis = db.Ucsxdir;
        // UCSYDIR
        yAxis = db.Ucsydir;
      }
      // Z is derived as X × Y, so for the default X and Y axes it is (0,0,1).
      Vector3d zAxis = xAxis.CrossProduct(yAxis);
      // The resulting matrix maps WCS axes onto the UCS frame, so transforming UCS coordinates by
      // it yields WCS coordinates.
      return Matrix3d.AlignCoordinateSystem(Point3d.Origin,
          Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
          origin, xAxis, yAxis, zAxis);
    }

    // Converts the UCS point into the equivalent WCS point, Identity matrix if failed
    public static Point3d UcsToWcs(Point3d pt) {
      // Get database
      Database db = HostApplicationServices.WorkingDatabase;
      // Get database UCS conversion matrix
      Matrix3d mt = GetUcsMatrix(db);

      // Convert the point and return it
      return pt.TransformBy(mt);
    }

    // Erasing an object in certain diwg - objIdCol
    public static bool SMErase(ObjectIdCollection objIdCol) {
      // Erasing everything in one transaction: if any object fails to open or erase, the
      // transaction is disposed uncommitted, nothing is erased, and false is returned.
      Database db = HostApplicationServices.WorkingDatabase;
      // The transaction is ended in finally rather than by a using block.
      Transaction Tx = db.TransactionManager.StartTransaction();
      // Becomes true only after Commit succeeds; an empty collection commits and returns true.
      bool performed = false;
      // Every object in the collection is handled in this one try.
      try {
        // Each id is opened for write in turn.
        foreach (ObjectId objId in objIdCol) {
          // Opening for write throws for ids that cannot be edited, which aborts the whole batch.
          DBObject obj = Tx.GetObject(objId, OpenMode.ForWrite);
          // The object is erased; it is removed for good only when the transaction commits.
          obj.Erase(); obj = null;
        }
        // Commit is reached only if every object was erased without an exception.
        Tx.Commit();
        // Set only after a successful commit.
        performed = true;
      } catch {
      } finally {
        // Disposing without a commit rolls back every erase in the batch.
        Tx.Dispose();
      }
      // Reports whether the batch was committed.
      return performed;
    }

    // Erasing an object in certain diwg - objId
    public static bool SMErase(ObjectId objId) {
      // Single-object form: returns false if the id cannot be opened for write or erased, with no
      // message.
      Database db = HostApplicationServices.WorkingDatabase;
      // The transaction is ended in finally rather than by a using block.
      Transaction Tx = db.TransactionManager.StartTransaction();
      // Becomes true only after Commit succeeds.
      bool performed = false;
      // Errors inside the try leave performed false.
      try {
        // Opening for write throws for an id that cannot be edited.
        DBObject obj = Tx.GetObject(objId, OpenMode.ForWrite);
        // The object is erased within the transaction.
        obj.Erase(); obj = null;
        // Commit makes the erase permanent.
        Tx.Commit();
        // Set only after a successful commit.
        performed = true;
      } catch {
      } finally {
        // Disposing without a commit undoes the erase.
        Tx.Dispose();
      }
      // Reports whether the erase was committed.
      return performed;
    }

    // Rotate an object in certain diwg - objId
    public static bool SMRotate(ObjectId objId, Point3d iPt, double angle) {
      // Works on the active document rather than on WorkingDatabase.
      Document doc = Application.DocumentManager.MdiActiveDocument;
      // The transaction below runs on this document's database.
      Database db = doc.Database;
      // The transaction is ended in finally rather than by a using block.
      Transaction Tx = db.TransactionManager.StartTransaction();
      // The editor supplies the current UCS.
      Editor ed = doc.Editor;
      // Becomes true only after Commit succeeds.
      bool performed = false;
      // Any error inside the try leaves the entity unchanged.
      try {
        // The current UCS matrix defines the rotation axis.
        Matrix3d currentUCS = ed.CurrentUserCoordinateSystem;
        // Gives the current UCS axes, including the Z axis used for rotation.
        CoordinateSystem3d coordinateSystem = currentUCS.CoordinateSystem3d;
        // Opened for write so the entity can be transformed.
        DBObject obj = Tx.GetObject(objId, OpenMode.ForWrite);
        // The cast throws for non-entity objects, which returns false without a message.
        Entity en = (Entity)obj;
        // The angle is in radians about the current UCS Z axis through iPt, which is expected in
        // world coordinates.
        en.TransformBy(Matrix3d.Rotation(angle, coordinateSystem.Zaxis, iPt));
        //
        Tx.Commit();
        // Set only after a successful commit.
        performed = true;
      } catch {
      } finally {
        // Disposing without a commit leaves the entity unrotated.
        Tx.Dispose();
      }
      // Reports whether the rotation was committed.
      return performed;
    }

    // Move an object in certain diwg - objId
    public static bool SMMove(ObjectId objId, Point3d sPt, Point3d ePt) {
      // Works on the active document rather than on WorkingDatabase.
      Document doc = Application.DocumentManager.MdiActiveDocument;
      // The transaction below runs on this document's database.
      Database db = doc.Database;
      // The transaction is ended in finally rather than by a using block.
      Transaction Tx = db.TransactionManager.StartTransaction();
      // The editor is used only to report a failure.
      Editor ed = doc.Editor;
      // Becomes true only after Commit succeeds.
      bool performed = false;
      // Any error inside the try leaves the entity unmoved.
      try {
        // Workaround to get variation between target and source
        DBObject obj = Tx.GetObject(objId, OpenMode.ForWrite);
        // The displacement is end minus start; for example, sPt (1,1,0) and ePt (4,5,0) move the
        // entity by (3,4,0).
        Vector3d vToMove = ePt - sPt;
        // The displacement matrix moves every point of the entity by that vector.
        Matrix3d mvObj = Matrix3d.Displacement(vToMove);
        // The cast throws for non-entity objects.
        Entity en = (Entity)obj;
        // The entity is transformed in place.
        en.TransformBy(mvObj);
        // Commit keeps the move.
        Tx.Commit();
        // Set only after a successful commit.
        performed = true;
      } catch {
        // Unlike SMErase and SMRotate, this method reports its failure on the command line.
        ed.WriteMessage("\nError: Moving the object. ");
      } finally {
        // Disposing without a commit leaves the entity unmoved.
        Tx.Dispose();
      }
      // Reports whether the move was committed.
      return performed;
    }

    // Simple function for following a cycle
    public static void SMLoadCycle(string prompt) {
      // Prints the prompt followed by a spinner character; each call advances the shared
      // processCycleText.
      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
      // The sequence is | → / → - → \ → |, so the first call after load prints "/".
      if (processCycleText == "\\") {
        // After a backslash the cycle returns to "|".
        processCycleText = "|";
      } else if (processCycleText == "|") {
        // After "|" comes "/".
        processCycleText = "/";
      } else if (processCycleText == "/") {
        // After "/" comes "-".
        processCycleText = "-";
      } else if (processCycleText == "-") {
        // After "-" comes a backslash.
        processCycleText = "\\";
      } else {
        // Any unexpected value restarts the cycle at the backslash.
        processCycleText = "\\";
      }
      // The prompt and spinner character are written with no newline added.
      ed.WriteMessage(prompt + processCycleText);
    }
  }
}
