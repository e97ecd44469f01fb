/*
 * Exposes two AutoLISP functions for AutoCAD. SMStyle turns a preset name into a text style record
 * in the working drawing. It takes the preset's stored values from Xrecords in a dictionary under
 * the named objects dictionary, corrects out-of-range values and writes them back, then scales the
 * height by unit and drawing scale. When the user is in paper space it also adds a "-PS" companion
 * style, and the last style written becomes current. SMDBLKUP finds a block reference by its hex
 * handle, sets one distance-type dynamic property, and returns an integer that shows how far it
 * got.
 */
using System;
// Autodesk AutoCAD
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

[assembly: CommandClass(typeof(VellaVo.ACADTools.SMTools))]

namespace VellaVo.ACADTools
{
  public partial class SMTools
  {
    /// <summary>
    /// Packs major and minor version into one number as Major + Minor/10, so version 24.1 gives 24
    /// + 1/10 = 24.1.
    /// </summary>
    public static double AutoCADVersion()
    {
      System.Version versionNumber = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version;
      double AcadMajorver = (double)versionNumber.Major + (double)versionNumber.Minor / 10;
      return AcadMajorver;
    }
    /// <summary>
    /// Key of the settings dictionary inside the drawing's named objects dictionary; SetDwg and
    /// GetDwg both read and write under this one name, so each key they use is an Xrecord inside
    /// it.
    /// </summary>
    public static string dictioaryKeyName
    {
      get { return "RAC_DWG_Values"; }
    }
    
    /// <summary>
    /// Degrees to radians, e.g. 15 → π × 15/180 ≈ 0.2618; TextStyleTableRecord.ObliquingAngle takes
    /// radians while the stored oblique angle is in degrees.
    /// </summary>
    private static double DTR(double angle)
    {
      return (Math.PI * (angle / 180.0));
    }
    
    /// <summary>
    /// Saves a style as an Xrecord under key with five typed values in a fixed order: Name, Font,
    /// Height, WidthFactor, ObliqueAngle. GetDwg reads them back by position, so both methods must
    /// keep this order.
    /// </summary>
    private static void SetDwg(string key, SMTextStyle val)
    {
      Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary NOD = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        DBDictionary newDict;
        try
        {
          // GetAt throws when the dictionary is absent, and the catch then creates it; the named
          // objects dictionary is opened for read, so it must be upgraded before SetAt.
          newDict = (DBDictionary)tr.GetObject(NOD.GetAt(dictioaryKeyName), OpenMode.ForWrite);
        }
        catch
        {
          NOD.UpgradeOpen();
          newDict = new DBDictionary();
          NOD.SetAt(dictioaryKeyName, newDict);
          tr.AddNewlyCreatedDBObject(newDict, true);
        }
        Xrecord xRec;
        try
        {
          // An existing Xrecord has its data replaced in place; if the key is missing, GetAt
          // throws and the catch builds a new Xrecord and registers it with the transaction.
          xRec = (Xrecord)tr.GetObject(newDict.GetAt(key), OpenMode.ForWrite);
          ResultBuffer rb = new ResultBuffer();
          rb.Add(new TypedValue((int)DxfCode.Text, val.Name));
          rb.Add(new TypedValue((int)DxfCode.Text, val.Font));
          rb.Add(new TypedValue((int)DxfCode.Real, val.Height));
          rb.Add(new TypedValue((int)DxfCode.Real, val.WidthFactor));
          rb.Add(new TypedValue((int)DxfCode.Real, val.ObliqueAngle));
          xRec.Data = rb;
        }
        catch
        {
          xRec = new Xrecord();
          ResultBuffer rb = new ResultBuffer();
          rb.Add(new TypedValue((int)DxfCode.Text, val.Name));
          rb.Add(new TypedValue((int)DxfCode.Text, val.Font));
          rb.Add(new TypedValue((int)DxfCode.Real, val.Height));
          rb.Add(new TypedValue((int)DxfCode.Real, val.WidthFactor));
          rb.Add(new TypedValue((int)DxfCode.Real, val.ObliqueAngle));
          xRec.Data = rb;
          newDict.SetAt(key, xRec);
          tr.AddNewlyCreatedDBObject(xRec, true);
        }
        tr.Commit();
      }
    }
    /// <summary>
    /// Returns the five stored values for key, or returns val itself when anything fails: a missing
    /// dictionary or key, fewer than five values, or a value of another type. Any partly filled
    /// Result is discarded on failure.
    /// </summary>
    private static SMTextStyle GetDwg(string key, SMTextStyle val)
    {
      SMTextStyle Result = new SMTextStyle();
      SMTextStyle def = new SMTextStyle();
      Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary NOD = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        try
        {
          try
          {
            DBDictionary smDictionary = (DBDictionary)tr.GetObject(NOD.GetAt(dictioaryKeyName), OpenMode.ForRead);
            Xrecord valuesXrecord = (Xrecord)tr.GetObject(smDictionary.GetAt(key), OpenMode.ForRead);
            TypedValue[] vals = valuesXrecord.Data.AsArray();
            Result.Name = (string)vals[0].Value;
            Result.Font = (string)vals[1].Value;
            Result.Height = (double)vals[2].Value;
            Result.WidthFactor = (double)vals[3].Value;
            Result.ObliqueAngle = (double)vals[4].Value;
          }
          catch { Result = val; }
        }
        finally
        {
          // Commit runs in finally even though nothing is changed, so the read-only transaction
          // always ends committed rather than aborted.
          tr.Commit();
        }
      }
      return Result;
    }
    /// <summary>
    /// True only when the named style exists and its Annotative state is True; a missing style,
    /// NotApplicable, or any exception gives false.
    /// </summary>
    private static bool styleAn(string styleName)
    {
      bool StyleAnotative = false;
      ObjectId textStyleId;
      textStyleId = ObjectId.Null;
      Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        try
        {
          TextStyleTable tst = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead, false);
          if (tst.Has(styleName))
          {
            textStyleId = tst[styleName];
            TextStyleTableRecord textStyleTableRe = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForWrite);
            AnnotativeStates ans = textStyleTableRe.Annotative;
            if (ans == AnnotativeStates.True) StyleAnotative = true;
          }
          else
          {
            StyleAnotative = false;
          }
        }
        catch { }
        finally
        {
          tr.Commit();
        }
      }
      return StyleAnotative;
    }
    
    /// <summary>
    /// Takes exactly one string, the preset name, and returns the model-space style name to LISP.
    /// Argument errors print a message and return null, which LISP sees as nil.
    /// </summary>
    [LispFunction("SMStyle")]
    public static object SMStyle(ResultBuffer resbuf)
    {
      Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      ResultBuffer outbuf = new ResultBuffer();
      object BlockName = null;
      if (resbuf == null)
      {
        ed.WriteMessage("\n; error too few arguments: style name ");
        return null;
      }
      // More than one argument is rejected here; the type check below only looks at the first
      // element.
      Array iar = resbuf.AsArray();
      if (1 < iar.Length)
      {
        ed.WriteMessage("\n; error too many arguments: style name ");
        return BlockName;
      }
      TypedValue[] myArray = resbuf.AsArray();
      if ((int)myArray[0].TypeCode != (int)LispDataType.Text)
      {
        ed.WriteMessage("\nInvalid argument. argument is not a string. ");
        return BlockName;
      }
      string paramName = Convert.ToString(((TypedValue)iar.GetValue(0)).Value);
      ObjectId textStyleId;
      Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
      string PaperTextStyleName = "";
      // HorizScale multiplies model-space heights below for non-annotative styles, e.g. 0.1 × 40 =
      // 4.0 drawing units when the value is 40.
      double HorizScale = GetDwg("HorizScale", 40.0);
      SMTextStyle temp = new SMTextStyle();
      // Built-in presets, used when no values are stored for the preset name. Several presets
      // share a record name, e.g. StyleSmall and ProfileSmall both map to L100, so they edit the
      // same text style. LotShadow uses SD200 like StyleShadow but with MONOPLEX, so whichever
      // runs last sets SD200's font.
      switch (paramName)
      {
        case "StyleSmall":
          temp.Name = "L100"; temp.Font = "MONOPLEX"; temp.Height = .100; break;
        case "StyleMedium":
          temp.Name = "L150"; temp.Font = "MONOPLEX"; temp.Height = .150; break;
        case "StyleLarge":
          temp.Name = "L200"; temp.Font = "MONOPLEX"; temp.Height = .200; break;
        case "ProfileSmall":
          temp.Name = "L100"; temp.Font = "MONOPLEX"; temp.Height = 0.100; break;
        case "ProfileMedium":
          temp.Name = "L150"; temp.Font = "MONOPLEX"; temp.Height = 0.150; break;
        case "ProfileLarge":
          temp.Name = "L200"; temp.Font = "MONOPLEX"; temp.Height = 0.200; break;
        case "StyleFilled":
          temp.Name = "F400"; temp.Font = "FIL1"; temp.Height = 0.4; break;
        case "StyleShadow":
          temp.Name = "SD200"; temp.Font = "SHADOW"; temp.Height = 0.2; break;
        case "StyleDashed":
          temp.Name = "D200"; temp.Font = "DASHED"; temp.Height = 0.2; break;
        case "StyleDimension":
          temp.Name = "D100"; temp.Font = "MONOPLEX"; temp.Height = .100; break;
        case "StreetMain":
          temp.Name = "L200"; temp.Font = "MONOPLEX"; temp.Height = .200; break;
        case "StreetSide":
          temp.Name = "L150"; temp.Font = "MONOPLEX"; temp.Height = .150; break;
        case "LotRegular":
          temp.Name = "L200"; temp.Font = "MONOPLEX"; temp.Height = .200; break;
        case "LotShadow":
          temp.Name = "SD200"; temp.Font = "MONOPLEX"; temp.Height = .200; break;
        default:
          temp.Name = "L100"; temp.Font = "MONOPLEX"; temp.Height = 0.100; break;
      }
      // Values stored for this preset override temp; temp is returned unchanged when nothing
      // usable is stored.
      SMTextStyle getStyle = GetDwg(paramName, temp);
      bool StyleAnotative = false;
      // The AnnotativeStyles setting is written back as exactly 1 or 0, so any other stored value
      // is normalised to 0; the flag decides whether the records written below are annotative.
      if (1 == GetDwg("AnnotativeStyles", 0))
      {
        SetDwg("AnnotativeStyles", 1);
        StyleAnotative = true;
      }
      else
      {
        SetDwg("AnnotativeStyles", 0);
        StyleAnotative = false;
      }
      string StyleName = getStyle.Name;
      string StyleFont = getStyle.Font;
      double StyleHeight = getStyle.Height;
      double StyleWidthFactor = getStyle.WidthFactor;
      double StyleObliqueAngle = getStyle.ObliqueAngle;
      // A stored height of zero or less is replaced by the preset height and saved, so the
      // correction persists for later calls.
      if (StyleHeight <= 0)
      {
        switch (paramName)
        {
          case "StyleSmall": StyleHeight = 0.100; break;
          case "StyleMedium": StyleHeight = 0.150; break;
          case "StyleLarge": StyleHeight = 0.200; break;
          case "ProfileSmall": StyleHeight = 0.100; break;
          case "ProfileMedium": StyleHeight = 0.150; break;
          case "ProfileLarge": StyleHeight = 0.200; break;
          case "StyleFilled": StyleHeight = 0.400; break;
          case "StyleShadow": StyleHeight = 0.200; break;
          case "StyleDashed": StyleHeight = 0.200; break;
          case "StyleDimension": StyleHeight = 0.100; break;
          case "StreetMain": StyleHeight = 0.200; break;
          case "StreetSide": StyleHeight = 0.150; break;
          case "LotRegular": StyleHeight = 0.200; break;
          case "LotShadow": StyleHeight = 0.200; break;
          default: StyleHeight = 0.100; break;
        }
        getStyle.Height = StyleHeight;
        SetDwg(paramName, getStyle);
      }
      // Width factors outside 0.4–5 fall back to 1, e.g. 0.3 → 1. Each correction rewrites the
      // whole record through SetDwg, so one call can save up to three times.
      if (StyleWidthFactor < 0.4 || 5 < StyleWidthFactor)
      {
        StyleWidthFactor = 1;
        getStyle.WidthFactor = StyleWidthFactor;
        SetDwg(paramName, getStyle);
      }
      // Oblique angles beyond ±85 degrees are reset to 0 and saved.
      if (StyleObliqueAngle < -85.0 || 85.0 < StyleObliqueAngle)
      {
        StyleObliqueAngle = 0.0;
        getStyle.ObliqueAngle = StyleObliqueAngle;
        SetDwg(paramName, getStyle);
      }
      // TILEMODE 0 means a layout tab is active, and CVPORT 1 means the paper space viewport
      // rather than a model viewport. Only then, and only if the existing style is not already
      // annotative, is a "-PS" paper style added. topAn reflects the record before this call
      // changes it.
      int tilemode = (short)(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TILEMODE"));
      int cvport = (short)(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CVPORT"));
      bool topAn = styleAn(StyleName);
      if (tilemode == 0 && 1 == cvport && !topAn)
      {
        PaperTextStyleName = StyleName + "-PS";
      }
      // PaperStyleHeight keeps the plotted height with no drawing scale; only the model height is
      // multiplied by HorizScale.
      double PaperStyleHeight = StyleHeight;
      // Any unit value other than exactly "Feet" takes the metric branch. For example, 0.1 with
      // HorizScale 40 gives a model height of 0.1 × 40 × 0.0254 = 0.1016 and a paper height of
      // 0.00254. Annotative styles skip HorizScale because their scaling is left to annotation
      // scale.
      string unitType = GetDwg("UnitType", "Feet");
      if (unitType == "Feet")
      {
        PaperStyleHeight = StyleHeight;
        if (!StyleAnotative)
          StyleHeight = StyleHeight * HorizScale;
      }
      else
      {
        PaperStyleHeight = StyleHeight * 0.0254;
        if (!StyleAnotative)
          StyleHeight = StyleHeight * HorizScale * 0.0254;
        else
          StyleHeight = StyleHeight * 0.0254;
      }
      // The fallback SMTextStyle is named L100, so with nothing stored for StyleSmall the
      // StyleDimension link below only holds if StyleDimension's own name is L100.
      SMTextStyle objRecSS = GetDwg("StyleSmall", new SMTextStyle());
      string StyleSmallName = objRecSS.Name;
      double StyleModelHeight;
      if (paramName == "StyleDimension" && StyleSmallName == StyleName) // привязка имени справочного стиля
      {
        // A TextSize of 0 makes AutoCAD ask for the height each time text is placed, instead of
        // fixing it in the style.
        StyleModelHeight = 0; // Если визуальная свзяь с мелким стилем кот.
      }
      else
      {
        StyleModelHeight = StyleHeight; // Не привязывать и записать нормальную высоту
      }
      // Updates or creates the model-space record and makes it current through db.Textstyle. If a
      // paper style is handled afterwards, it replaces that and ends up current instead.
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        try
        {
          // Create a new text style table record and initialize some of 
          // its properties 
          TextStyleTable tst = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead, false);
          if (tst.Has(StyleName))
          {
            textStyleId = tst[StyleName];
            TextStyleTableRecord textStyleTableRec = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForWrite);
            // The table is upgraded here, so the paper-style branches check IsWriteEnabled before
            // upgrading again.
            tst.UpgradeOpen();
            textStyleTableRec.FileName = StyleFont;
            textStyleTableRec.TextSize = StyleModelHeight;
            if (StyleAnotative)
              textStyleTableRec.Annotative = AnnotativeStates.True;
            else
              textStyleTableRec.Annotative = AnnotativeStates.False;
            textStyleTableRec.ObliquingAngle = DTR(StyleObliqueAngle);
            textStyleTableRec.XScale = StyleWidthFactor;
            db.Textstyle = textStyleId;
          }
          else
          {
            tst.UpgradeOpen();
            TextStyleTableRecord textStyleTableRec = new TextStyleTableRecord();
            // Name the new text style
            textStyleTableRec.Name = StyleName;
            textStyleTableRec.FileName = StyleFont;
            textStyleTableRec.TextSize = StyleModelHeight;
            if (StyleAnotative)
              textStyleTableRec.Annotative = AnnotativeStates.True;
            else
              textStyleTableRec.Annotative = AnnotativeStates.False;
            textStyleTableRec.ObliquingAngle = DTR(StyleObliqueAngle);
            textStyleTableRec.XScale = StyleWidthFactor;
            
            tst.Add(textStyleTableRec);
            tr.TransactionManager.AddNewlyCreatedDBObject(textStyleTableRec, true);
            textStyleId = textStyleTableRec.ObjectId;
            db.Textstyle = textStyleId;
          }
          // The paper style gets the same font, width, oblique and annotative state but the
          // unscaled PaperStyleHeight.
          if (PaperTextStyleName != "")
          {
            if (tst.Has(PaperTextStyleName))
            {
              textStyleId = tst[PaperTextStyleName];
              TextStyleTableRecord textStyleTableRec = (TextStyleTableRecord)tr.GetObject(textStyleId, OpenMode.ForWrite);
              if (!tst.IsWriteEnabled) tst.UpgradeOpen();
              textStyleTableRec.FileName = StyleFont;
              textStyleTableRec.TextSize = PaperStyleHeight;
              if (StyleAnotative)
                textStyleTableRec.Annotative = AnnotativeStates.True;
              else
                textStyleTableRec.Annotative = AnnotativeStates.False;
              textStyleTableRec.ObliquingAngle = DTR(StyleObliqueAngle);
              textStyleTableRec.XScale = StyleWidthFactor;
              db.Textstyle = textStyleId;
            }
            else
            {
              if (!tst.IsWriteEnabled) tst.UpgradeOpen();
              TextStyleTableRecord textStyleTableRec = new TextStyleTableRecord();
              // Name the new text style
              textStyleTableRec.Name = PaperTextStyleName;
              textStyleTableRec.FileName = StyleFont;
              textStyleTableRec.TextSize = PaperStyleHeight;
              if (StyleAnotative)
                textStyleTableRec.Annotative = AnnotativeStates.True;
              else
                textStyleTableRec.Annotative = AnnotativeStates.False;
              textStyleTableRec.ObliquingAngle = DTR(StyleObliqueAngle);
              textStyleTableRec.XScale = StyleWidthFactor;
              tst.Add(textStyleTableRec);
              tr.TransactionManager.AddNewlyCreatedDBObject(textStyleTableRec, true);
              textStyleId = textStyleTableRec.ObjectId;
              db.Textstyle = textStyleId;
            }
          }
        }
        catch (System.Exception ex)
        {
          // Exceptions are swallowed, and finally still commits, so any record changes made before
          // the failure are kept; the caller still gets the style name.
          string str01 = ex.Message;
        }
        finally
        {
          tr.Commit();
        }
      }
      // The model-space name is returned even when the "-PS" style was made current.
      BlockName = StyleName;
      return BlockName;
    }
    
    /// <summary>
    /// Arguments are a hex handle string, a dynamic property name and a value string. Codes 1–4 are
    /// argument errors and 100 means the value was set. Codes 5–14 record the last step reached,
    /// either before an exception or when nothing changed. For example, a handle that resolves to a
    /// non-dynamic entity returns 9, a matching non-distance property 12, and an unchanged value
    /// 13.
    /// </summary>
    [LispFunction("SMDBLKUP")]
    public static int SMDBLKUP(ResultBuffer resbuf)
    {
      Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      ResultBuffer outbuf = new ResultBuffer();
      int ExternalError = 0;
      if (resbuf == null)
      {
        ed.WriteMessage("\n; error too few arguments: block handle, property name, value ");
        ExternalError = 1;
        return ExternalError;
      }
      Array iar = resbuf.AsArray();
      if (3 < iar.Length)
      {
        ed.WriteMessage("\n; error too many arguments: block handle, property name, value ");
        ExternalError = 2;
        return ExternalError;
      }
      if (iar.Length < 3)
      {
        ed.WriteMessage("\n; error too few arguments: block handle, property name, value ");
        ExternalError = 3;
        return ExternalError;
      }
      TypedValue[] myArray = resbuf.AsArray();
      if ((int)myArray[0].TypeCode != (int)LispDataType.Text)
      {
        ed.WriteMessage("\nInvalid argument. argument is not a string. ");
        ExternalError = 4;
        return ExternalError;
      }
      string HandleStr = Convert.ToString(((TypedValue)iar.GetValue(0)).Value);
      string DynamicPropertyName = Convert.ToString(((TypedValue)iar.GetValue(1)).Value);
      string Value = Convert.ToString(((TypedValue)iar.GetValue(2)).Value);
      Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
      ExternalError = 5;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        try
        {
          // Parses the handle as hexadecimal, e.g. "1A3" → 419; text that is not hex throws and
          // the function returns 5.
          Int64 i = Convert.ToInt64(HandleStr, 16);
          ExternalError = 6;
          Handle handle = new Handle(i);
          ExternalError = 7;
          // The false argument means no object is created for an unknown handle; lookup failure
          // throws and leaves code 7.
          ObjectId objId = db.GetObjectId(false, handle, 0);
          ExternalError = 8;
          // The as-cast yields null for entities that are not block references, which skips the
          // update and returns 9.
          BlockReference br = tr.GetObject(objId, OpenMode.ForWrite) as BlockReference;
          ExternalError = 9;
          if (br != null && br.IsDynamicBlock)
          {
            DynamicBlockReferencePropertyCollection pc = br.DynamicBlockReferencePropertyCollection;
            ExternalError = 10;
            foreach (DynamicBlockReferenceProperty prop in pc)
            {
              ExternalError = 11;
              if (DynamicPropertyName == prop.PropertyName)
              {
                ExternalError = 12;
                DynamicBlockReferencePropertyUnitsType unitType = prop.UnitsType;
                if (unitType == DynamicBlockReferencePropertyUnitsType.Distance)
                {
                  object obj = prop.Value;
                  double currentValue = Convert.ToDouble(obj);
                  ExternalError = 13;
                  // "#.##" rounds to two decimals and drops trailing zeros, e.g. 12.5 → "12.5",
                  // 3.0 → "3", and 0 → an empty string. The comparison is textual, so passing
                  // "3.00" for a current 3 still triggers a write of the same number.
                  string currentValueR = currentValue.ToString("#.##");
                  if (Value != currentValueR)
                  {
                    double newValue = Convert.ToDouble(Value);
                    ExternalError = 14;
                    // If the property rejects the assignment by throwing, the returned code stays
                    // 14.
                    prop.Value = newValue;
                    ExternalError = 100;
                  }
                }
              }
            }
          }
        }
        catch (System.Exception)
        {
        }
        finally
        {
          tr.Commit();
        }
      }
      return ExternalError;
    }

    /// <summary>
    /// Holds one text style's settings in memory. Only Name, Font, Height, WidthFactor and
    /// ObliqueAngle are persisted by SetDwg and restored by GetDwg; Description, GetDwgName and
    /// Annotative are never stored.
    /// </summary>
    private class SMTextStyle
    {
      public string Description;
      public string GetDwgName;
      public string Name;
      public string Font;
      public double Height;
      public double WidthFactor;
      public double ObliqueAngle;
      public bool Annotative;


      /// <summary>
      /// Sets the five persisted values; Description and GetDwgName get fixed labels, and
      /// Annotative is false.
      /// </summary>
      public SMTextStyle(string cName, string cFont, double cHeight, double cWidthFactor, double cObliqueAngle)
      {
        Description = "Text Style";
        GetDwgName = "StyleTemp";
        Name = cName;
        Font = cFont;
        Height = cHeight;
        WidthFactor = cWidthFactor;
        ObliqueAngle = cObliqueAngle;
        Annotative = false;
      }
      /// <summary>
      /// Defaults match SMStyle's unknown-preset fallback of L100, MONOPLEX, height 0.1, plus width
      /// 1 and oblique 0; GetDwg starts from these values.
      /// </summary>
      public SMTextStyle()
      {
        Description = "Text Style";
        GetDwgName = "StyleTemp";
        Name = "L100";
        Font = "MONOPLEX";
        Height = 0.100;
        WidthFactor = 1.0;
        ObliqueAngle = 0.0;
        Annotative = false;
      }
      /// <summary>
      /// Same as the five-value constructor but lets the caller set Annotative.
      /// </summary>
      public SMTextStyle(string cName, string cFont, double cHeight, double cWidthFactor, double cObliqueAngle, bool cAnnotative)
      {
        Description = "Text Style";
        GetDwgName = "StyleTemp";
        Name = cName;
        Font = cFont;
        Height = cHeight;
        WidthFactor = cWidthFactor;
        ObliqueAngle = cObliqueAngle;
        Annotative = cAnnotative;
      }
      /// <summary>
      /// Lets the caller set Description and GetDwgName, with Annotative fixed at false.
      /// </summary>
      public SMTextStyle(string cName, string cFont, double cHeight, double cWidthFactor, double cObliqueAngle, string cDescription, string cGetDwgName)
      {
        Description = cDescription;
        GetDwgName = cGetDwgName;
        Name = cName;
        Font = cFont;
        Height = cHeight;
        WidthFactor = cWidthFactor;
        ObliqueAngle = cObliqueAngle;
        Annotative = false;
      }
    }
  }

}
