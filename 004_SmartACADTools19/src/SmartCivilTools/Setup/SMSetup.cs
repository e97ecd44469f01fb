/*
 * Keeps per-drawing settings for an AutoCAD add-in and applies them to the session. It caches one
 * LorreZoDrawing per open Document, and it reads defaults from DRAWING.INI. Validating getters
 * read values stored in the drawing through SMTools.GetDwg and fall back to fixed defaults.
 * GetDwgVar checks the stored horizontal scale, the template and whether Civil 3D is loaded, then
 * decides whether to call SetDrawingValues, open the setup form and notify SMDocSetup.SMDocument.
 * SMGetVar saves and forces AutoCAD system variables around a command, and resetValues puts the
 * saved ones back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using IniTools;
using ACADApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CommandClass(typeof(VellaVo.ACADTools.SMSetup))]

namespace VellaVo.ACADTools
{
  /// <summary>
  /// Class for getting and setting LorreZo system variables
  /// </summary>
  public partial class SMSetup
  {
    #region ===============================   Properties   ============================================

    /// <summary>
    /// Cache keyed by Document. LorreZoSetDocument adds an entry the first time it sees a document,
    /// and _doc_BeginDocumentClose removes it. Because of this, command and close handlers are
    /// attached only once per document.
    /// </summary>
    private static Dictionary<Document, LorreZoDrawing> _docsLorreZo = new Dictionary<Document, LorreZoDrawing>();
    private static bool _loaded = false;

    #endregion

    #region ===============================   Events   ============================================

    /// <summary>
    /// Raised through OnDwgVarChanged. GetDwgVar fires it on SMDocSetup.SMDocument after settings
    /// are established, so subscribers can pull the values they need.
    /// </summary>
    public event DwgVarEventHandler DwgVarChanged;
    /// <summary>
    /// Raised through OnDwgVarSet. DrawingSetup calls that only when the setup form closes with OK.
    /// </summary>
    public event DwgVarEventHandler DwgVarSet;
    /// <summary>
    /// SMObjectEventHandler takes only the changed object, so OnObjectChanged passes no sender.
    /// </summary>
    public event SMObjectEventHandler SMObjectChanged;

    /// <summary>
    /// The null check skips the call when nobody has subscribed, because invoking a null delegate
    /// throws NullReferenceException.
    /// </summary>
    public void OnDwgVarChanged(DwgVarEventArgs e)
    {
      if (DwgVarChanged != null)
        DwgVarChanged(this, e);
    }
    /// <summary>
    /// Same guard as OnDwgVarChanged, applied to the DwgVarSet event.
    /// </summary>
    public void OnDwgVarSet(DwgVarEventArgs e)
    {
      if (DwgVarSet != null)
        DwgVarSet(this, e);
    }
    /// <summary>
    /// Same guard pattern; the object itself is the only argument handed to subscribers.
    /// </summary>
    public void OnObjectChanged(object obj)
    {
      if (SMObjectChanged != null)
        SMObjectChanged(obj);
    }

    #endregion

    #region ===============================   Document / Drawing Handling   ============================================

    /// <summary>
    /// Document last resolved by LorreZoSetDocument. It comes either from the cached entry or from
    /// the newly registered active document.
    /// </summary>
    private static Document _doc;

    /// <summary>
    /// Settings object for the active document. It is replaced on every LorreZoSetDocument call, so
    /// DocLorreZo follows the active drawing only if that method runs whenever the active document
    /// changes.
    /// </summary>
    private static LorreZoDrawing _docLorreZo;
    public static SMSetup.LorreZoDrawing DocLorreZo
    {
      get { return _docLorreZo; }
    }
    /// <summary>
    /// Triggers on Active Document change
    /// </summary>
    public static void LorreZoSetDocument()
    {
      // Reads the active document at call time; sender and event data from any event are not used.
      Document cDoc = ACADApp.DocumentManager.MdiActiveDocument;
      // Known document: reuse its cached object. _doc is taken from that object's Doc, which is
      // the same Document used as the dictionary key.
      if (_docsLorreZo.ContainsKey(cDoc))
      {
        _docLorreZo = _docsLorreZo[cDoc];
        _doc = _docLorreZo.Doc;
      }
      else
      {
        // First time this document is seen: hook command start and document close before caching
        // it. Since this happens only in this branch, each document gets a single subscription to
        // each event.
        cDoc.CommandWillStart += new CommandEventHandler(SMReactors.doc_CommandWillStart);
        cDoc.BeginDocumentClose += new DocumentBeginCloseEventHandler(_doc_BeginDocumentClose);
        _docLorreZo = new LorreZoDrawing(cDoc);
        _docsLorreZo.Add(cDoc, _docLorreZo);
        _doc = cDoc;
      }
    }
    /// <summary>
    /// Adapter with the DocumentCollection event signature; it ignores its arguments and
    /// re-resolves the active document.
    /// </summary>
    public static void LorreZoSetDocumentHandler(object sender, DocumentCollectionEventArgs e)
    {
      LorreZoSetDocument();
    }
    /// <summary>
    /// On document close clean up document list
    /// </summary>
    static void _doc_BeginDocumentClose(object sender, DocumentBeginCloseEventArgs e)
    {
      // Only the cache entry is dropped. The static _doc and _docLorreZo fields keep their values
      // until the next LorreZoSetDocument call.
      if (sender is Document)
      {
        Document d = sender as Document;
        if (_docsLorreZo.ContainsKey(d))
        {
          _docsLorreZo.Remove(d);
        }
      }
    }
    #endregion

    #region ===============================   LorreZo Database Variables   ============================================
    /// <summary>
    /// Retrieves document variables and populates them to the internal document object
    /// </summary>
    public static void GetDwgVar(bool inSetup)
    {
      // Civil 3D detection controls the flow: only the branch for a plain AutoCAD session can open
      // the setup form.
      bool c3d = IsCivil3D();

      // Passing false makes the getters return 0 and "" for missing values instead of defaults.
      // These act as the "not set up yet" markers tested below.
      double horizontalScale = GetHorizontalScale(false);
      string templateName = GetCustomizationTemplate(false);
      DwgVarEventArgs dwgVarEventArguments;

      // Civil 3D with a missing scale or template: write INI-derived values, including the scale
      // and point number, without any form, then notify subscribers.
      if (c3d && (0 == horizontalScale || "" == templateName))
      {
        SetDrawingValues(templateName, true, true);
        dwgVarEventArguments = new DwgVarEventArgs();
        SMDocSetup.SMDocument.OnDwgVarChanged(dwgVarEventArguments);
      }
      else if (c3d && 0 != horizontalScale)
      {
        // If Civil3D, just poll event subscribers to just get specific settings (i.e.: point number, template, etc.)
        dwgVarEventArguments = new DwgVarEventArgs();
        SMDocSetup.SMDocument.OnDwgVarChanged(dwgVarEventArguments);
      }
      else if (0 == horizontalScale || "" == templateName)
      {
        // If Horizontal scale isn't available or template is undefined, grab the user defaults and open File Setup form
        DrawingValues drawingValues = SetDrawingValues(templateName, true, true);
        // inSetup true means the caller is already in the setup flow, so the form is not opened a
        // second time.
        if (!inSetup)
        {
          // Opens the modal form seeded with the values just built. DwgVarSet subscribers hear
          // about it only if the user confirms with OK.
          DrawingSetup(drawingValues);
        }
        // Runs after the form, so it uses whatever horizontal scale is stored in the drawing at
        // that point.
        SetAutoCADScale();
      }

  		// Reached on every path, including the plain-AutoCAD case where scale and template already
  		// exist and no branch above ran. Each value passes through its validating getter and is
  		// stored back, so missing or invalid entries become defaults. For example, an
  		// Architectural value of "2" is rewritten as "0".
  		SMTools.SetDwg("Architectural", GetArchitecturalType());
			SMTools.SetDwg("StyleDimension", GetStyleDimension());
			SMTools.SetDwg("ProfileSmall", GetStyleProfileSmall());
			SMTools.SetDwg("ProfileMedium", GetStyleProfileMedium());
			SMTools.SetDwg("ProfileLarge", GetStyleProfileLarge());
			SMTools.SetDwg("StreetMain", GetStyleStreetMain());
			SMTools.SetDwg("StreetSide", GetStyleStreetSide());
			SMTools.SetDwg("LotRegular", GetStyleLotRegular());
			SMTools.SetDwg("LotShadow", GetStyleLotShadowed());
    }

    /// <summary>
    /// Sets up the values in the DrawingValues object
    /// </summary>
    /// <returns></returns>
    public static DrawingValues SetDrawingValues(string templateName, bool setScale, bool setPntNum)
    {
      // The template is stored before new DrawingValues() runs, because that constructor reads it
      // back with GetCustomizationTemplate(true). An empty name there resolves to the user's
      // Project value or DEFAULT.
      SMTools.SetDwg("Template", templateName);
      // The path comes from SMDefaults.GetTemplateFile. A missing file triggers the seeding block
      // below.
      string fileName = SMDefaults.GetTemplateFile("DRAWING.INI");
      // The constructor fills every field and a 14-entry TextStyles list from the current drawing.
      // The indexed assignments below rely on those 14 slots existing.
      DrawingValues drawingValues = new DrawingValues();
      // A non-empty argument overrides whatever name the constructor resolved.
      if ("" != templateName)
        drawingValues.TemplateName = templateName;
      IniFile scalesInfo;
      // When DRAWING.INI does not exist, it is created with [Drawing] and [Styles] sections of
      // defaults, and the object gets matching in-code values.
      if (!File.Exists(fileName))
      {
        scalesInfo = new IniFile(fileName);
        scalesInfo.IniWriteValue("Drawing", "HORIZ_S", "40");
        scalesInfo.IniWriteValue("Drawing", "UNITTYP", "Feet");
        scalesInfo.IniWriteValue("Drawing", "BEARTYP", "0");
        scalesInfo.IniWriteValue("Drawing", "DECPREC", "2");
        scalesInfo.IniWriteValue("Drawing", "ANGPREC", "4");
        scalesInfo.IniWriteValue("Drawing", "ELEVPREC", "2");
        scalesInfo.IniWriteValue("Drawing", "COORPREC", "4");
        scalesInfo.IniWriteValue("Drawing", "STADELPOS", "2");
        scalesInfo.IniWriteValue("Drawing", "PNTSTART", "1");
        scalesInfo.IniWriteValue("Drawing", "DIMPOSTF", "'");
        scalesInfo.IniWriteValue("Drawing", "DIMPOSTM", " m");
        scalesInfo.IniWriteValue("Drawing", "DIMFACTF", "3.28084");
        scalesInfo.IniWriteValue("Drawing", "DIMFACTM", "0.3048");
        scalesInfo.IniWriteValue("Drawing", "DIMALT", "0");
        scalesInfo.IniWriteValue("Drawing", "DIMALTD", "2");
        scalesInfo.IniWriteValue("Drawing", "DIMALTDM", "3");
        scalesInfo.IniWriteValue("Drawing", "DIMASZ", "0.12");
        scalesInfo.IniWriteValue("Drawing", "DIMARR", "0");
        scalesInfo.IniWriteValue("Drawing", "DIMNAME", SMDefaults.MenuGroup);
        scalesInfo.IniWriteValue("Drawing", "MLDRNAME", SMDefaults.MenuGroup);
        scalesInfo.IniWriteValue("Drawing", "ARCHITECTURAL", "0");
        // Each style is five keys sharing one prefix (STYLE, FONT, HGT, W_FAC, OB_ANG). These are
        // exactly the keys SetINIStyle reads back later.
        scalesInfo.IniWriteValue("Styles", "S1:STYLE", "L100");
        scalesInfo.IniWriteValue("Styles", "S1:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "S1:HGT", "0.10");
        scalesInfo.IniWriteValue("Styles", "S1:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "S1:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "S15:STYLE", "L150");
        scalesInfo.IniWriteValue("Styles", "S15:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "S15:HGT", "0.15");
        scalesInfo.IniWriteValue("Styles", "S15:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "S15:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "S2:STYLE", "L200");
        scalesInfo.IniWriteValue("Styles", "S2:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "S2:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "S2:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "S2:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "F1:STYLE", "F400");
        scalesInfo.IniWriteValue("Styles", "F1:FONT", "FIL1");
        scalesInfo.IniWriteValue("Styles", "F1:HGT", "0.40");
        scalesInfo.IniWriteValue("Styles", "F1:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "F1:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "SD1:STYLE", "SD200");
        scalesInfo.IniWriteValue("Styles", "SD1:FONT", "SHADOW");
        scalesInfo.IniWriteValue("Styles", "SD1:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "SD1:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "SD1:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "DH1:STYLE", "DH200");
        scalesInfo.IniWriteValue("Styles", "DH1:FONT", "DASH");
        scalesInfo.IniWriteValue("Styles", "DH1:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "DH1:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "DH1:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "DIM:STYLE", "D100");
        scalesInfo.IniWriteValue("Styles", "DIM:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "DIM:HGT", "0.10");
        scalesInfo.IniWriteValue("Styles", "DIM:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "DIM:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "PFS:STYLE", "L100");
        scalesInfo.IniWriteValue("Styles", "PFS:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "PFS:HGT", "0.10");
        scalesInfo.IniWriteValue("Styles", "PFS:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "PFS:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "PFM:STYLE", "L150");
        scalesInfo.IniWriteValue("Styles", "PFM:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "PFM:HGT", "0.15");
        scalesInfo.IniWriteValue("Styles", "PFM:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "PFM:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "PFL:STYLE", "L200");
        scalesInfo.IniWriteValue("Styles", "PFL:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "PFL:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "PFL:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "PFL:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "STM:STYLE", "L200");
        scalesInfo.IniWriteValue("Styles", "STM:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "STM:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "STM:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "STM:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "STS:STYLE", "L150");
        scalesInfo.IniWriteValue("Styles", "STS:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "STS:HGT", "0.15");
        scalesInfo.IniWriteValue("Styles", "STS:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "STS:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "LTR:STYLE", "L200");
        scalesInfo.IniWriteValue("Styles", "LTR:FONT", "MONOPLEX");
        scalesInfo.IniWriteValue("Styles", "LTR:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "LTR:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "LTR:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Styles", "LTS:STYLE", "SD200");
        scalesInfo.IniWriteValue("Styles", "LTS:FONT", "SHADOW");
        scalesInfo.IniWriteValue("Styles", "LTS:HGT", "0.20");
        scalesInfo.IniWriteValue("Styles", "LTS:W_FAC", "1.0");
        scalesInfo.IniWriteValue("Styles", "LTS:OB_ANG", "0.00");
        scalesInfo.IniWriteValue("Drawing", "ANNOTATIVE:TYPE", "0");

        // These assignments do not survive. The block that follows always runs, because it is a
        // plain block rather than an else branch, and it reassigns every one of these fields
        // except TemplateName.
        drawingValues.HorizontalScale = 40;
        drawingValues.UnitType = "Feet";
        drawingValues.BearingType = "0";
        drawingValues.LinearPrecision = 2;
        drawingValues.AngularPrec = 4;
        drawingValues.CoordinatePrecision = 4;
        drawingValues.ElevationPrecision = 2;
        drawingValues.StationDelimiterPosition = 2;
        drawingValues.PointNumber = 1;
        drawingValues.DimPostFeet = "'";
        drawingValues.DimPostMeters = " m";
        drawingValues.DimFeetToMeters = 0.3048;
        drawingValues.DimMetersToFeet = 3.28084;
        drawingValues.TemplateName = "DEFAULT";
        drawingValues.Architectural = "0";
        drawingValues.DIMArrowSize = 0.12;
        drawingValues.DIMArrowFilled = "0";
        drawingValues.DIMALT = 0;
        drawingValues.DIMALTD = 2;
        drawingValues.DIMALTDM = 3;
        drawingValues.DIMStyleName = SMDefaults.MenuGroup;
        drawingValues.DIMMLeaderName = SMDefaults.MenuGroup;
        drawingValues.AnnotativeStyles = 0;
        // Slots follow the DrawingValues order: 0 to 2 planview, 3 to 5 profile, 6 and 7 street, 8
        // and 9 lot, 10 filled, 11 shadow, 12 dashed, 13 dimension.
        drawingValues.TextStyles[0] = new SMText.TextStyle("L100", "MONOPLEX", 0.1, 1, 0, "Planview Small", "StyleSmall");
        drawingValues.TextStyles[1] = new SMText.TextStyle("L140", "MONOPLEX", 0.14, 1, 0, "Planview Medium", "StyleMedium");
        drawingValues.TextStyles[2] = new SMText.TextStyle("L200", "MONOPLEX", 0.2, 1, 0, "Planview Large", "StyleLarge");
        drawingValues.TextStyles[10] = new SMText.TextStyle("F400", "FIL1", 0.4, 1, 0, "Filled", "StyleFilled");
        drawingValues.TextStyles[11] = new SMText.TextStyle("SD200", "SHADOW", 0.2, 1, 0, "Shadow", "StyleShadow");
        drawingValues.TextStyles[12] = new SMText.TextStyle("DH200", "DASH", 0.2, 1, 0, "Dashed", "StyleDashed");
        drawingValues.TextStyles[13] = new SMText.TextStyle("D100", "MONOPLEX", 0.1, 1, 0, "Dimension", "StyleDimension");
        // Derived styles copy a base entry and change only Description and GetDwgName. For
        // example, ProfileSmall takes L100, MONOPLEX and 0.1 from slot 0.
        SMText.TextStyle s = drawingValues.TextStyles[0];
        s.Description = "Profile Small";
        s.GetDwgName = "ProfileSmall";
        drawingValues.TextStyles[3] = s;
        s = drawingValues.TextStyles[1];
        s.Description = "Profile Medium";
        s.GetDwgName = "ProfileMedium";
        drawingValues.TextStyles[4] = s;
        s = drawingValues.TextStyles[2];
        s.Description = "Profile Large";
        s.GetDwgName = "ProfileLarge";
        drawingValues.TextStyles[5] = s;
        s = drawingValues.TextStyles[2];
        s.Description = "Street Main";
        s.GetDwgName = "StreetMain";
        drawingValues.TextStyles[6] = s;
        s = drawingValues.TextStyles[1];
        s.Description = "Street Side";
        s.GetDwgName = "StreetSide";
        drawingValues.TextStyles[7] = s;
        s = drawingValues.TextStyles[2];
        s.Description = "Lot Regular";
        s.GetDwgName = "LotRegular";
        drawingValues.TextStyles[8] = s;
        s = drawingValues.TextStyles[11];
        s.Description = "Lot Shadow";
        s.GetDwgName = "LotShadow";
        drawingValues.TextStyles[9] = s;
      }
      {
        // Runs on every call. Each field is read from [Drawing], with the literal as fallback when
        // the key reads empty. Right after seeding, the file's values are therefore the ones kept.
        scalesInfo = new IniFile(fileName);
        // The default literal's type picks the SetINIDrawing overload: 40.0 selects the double
        // version and 2 the int version. PNTSTART comes back as an int and widens to the double
        // PointNumber.
        drawingValues.HorizontalScale = SetINIDrawing(scalesInfo, "HORIZ_S", 40.0);
        drawingValues.UnitType = SetINIDrawing(scalesInfo, "UNITTYP", "Feet");
        drawingValues.BearingType = SetINIDrawing(scalesInfo, "BEARTYP", "0");
        drawingValues.LinearPrecision = SetINIDrawing(scalesInfo, "DECPREC", 2);
        drawingValues.AngularPrec = SetINIDrawing(scalesInfo, "ANGPREC", 4);
        drawingValues.CoordinatePrecision = SetINIDrawing(scalesInfo, "COORPREC", 4);
        drawingValues.ElevationPrecision = SetINIDrawing(scalesInfo, "ELEVPREC", 2);
        drawingValues.StationDelimiterPosition = SetINIDrawing(scalesInfo, "STADELPOS", 2);
        drawingValues.PointNumber = SetINIDrawing(scalesInfo, "PNTSTART", 1);
        drawingValues.DimPostFeet = SetINIDrawing(scalesInfo, "DIMPOSTF", "'");
        drawingValues.DimPostMeters = SetINIDrawing(scalesInfo, "DIMPOSTM", " m");
        // DimFeetToMeters comes from DIMFACTM and DimMetersToFeet from DIMFACTF, matching how the
        // seeding block paired 0.3048 and 3.28084 with those keys.
        drawingValues.DimFeetToMeters = SetINIDrawing(scalesInfo, "DIMFACTM", 0.3048);
        drawingValues.DimMetersToFeet = SetINIDrawing(scalesInfo, "DIMFACTF", 3.28084);
        drawingValues.DIMALT = SetINIDrawing(scalesInfo, "DIMALT", 0);
        drawingValues.DIMALTD = SetINIDrawing(scalesInfo, "DIMALTD", 2);
        drawingValues.DIMALTDM = SetINIDrawing(scalesInfo, "DIMALTDM", 3);
        drawingValues.DIMArrowSize = SetINIDrawing(scalesInfo, "DIMASZ", 0.12);
        drawingValues.DIMArrowFilled = SetINIDrawing(scalesInfo, "DIMARR", "0");
        drawingValues.DIMStyleName = SetINIDrawing(scalesInfo, "DIMNAME", SMDefaults.MenuGroup);
        drawingValues.DIMMLeaderName = SetINIDrawing(scalesInfo, "MLDRNAME", SMDefaults.MenuGroup);
        drawingValues.Architectural = SetINIDrawing(scalesInfo, "ARCHITECTURAL", "0");
        drawingValues.AnnotativeStyles = SetINIDrawing(scalesInfo, "ANNOTATIVE:TYPE", 0);
        // Base styles fall back to literal values for any key missing from [Styles].
        drawingValues.TextStyles[0] = SetINIStyle(scalesInfo, "S1:", "L100", "MONOPLEX", 0.1, 1, 0, "Planview Small", "StyleSmall");
        drawingValues.TextStyles[1] = SetINIStyle(scalesInfo, "S15:", "L140", "MONOPLEX", 0.14, 1, 0, "Planview Medium", "StyleMedium");
        drawingValues.TextStyles[2] = SetINIStyle(scalesInfo, "S2:", "L200", "MONOPLEX", 0.2, 1, 0, "Planview Large", "StyleLarge");
        drawingValues.TextStyles[10] = SetINIStyle(scalesInfo, "F1:", "F400", "FIL1", 0.4, 1, 0, "Filled", "StyleFilled");
        drawingValues.TextStyles[11] = SetINIStyle(scalesInfo, "SD1:", "SD200", "SHADOW", 0.2, 1, 0, "Shadow", "StyleShadow");
        drawingValues.TextStyles[12] = SetINIStyle(scalesInfo, "DH1:", "DH200", "DASH", 0.2, 1, 0, "Dashed", "StyleDashed");
        drawingValues.TextStyles[13] = SetINIStyle(scalesInfo, "DIM:", "D100", "MONOPLEX", 0.1, 1, 0, "Dimension", "StyleDimension");
        // Derived styles fall back key by key to a base style read just above, so these lines must
        // come after the base ones. Example: if [Styles] holds only PFS:HGT=0.12, ProfileSmall
        // keeps slot 0's name and font and gets height 0.12.
        drawingValues.TextStyles[3] = SetINIStyle(scalesInfo, "PFS:", drawingValues.TextStyles[0], "Profile Small", "ProfileSmall");
        drawingValues.TextStyles[4] = SetINIStyle(scalesInfo, "PFM:", drawingValues.TextStyles[1], "Profile Medium", "ProfileMedium");
        drawingValues.TextStyles[5] = SetINIStyle(scalesInfo, "PFL:", drawingValues.TextStyles[2], "Profile Large", "ProfileLarge");
        drawingValues.TextStyles[6] = SetINIStyle(scalesInfo, "STM:", drawingValues.TextStyles[2], "Street Main", "StreetMain");
        drawingValues.TextStyles[7] = SetINIStyle(scalesInfo, "STS:", drawingValues.TextStyles[1], "Street Side", "StreetSide");
        drawingValues.TextStyles[8] = SetINIStyle(scalesInfo, "LTR:", drawingValues.TextStyles[2], "Lot Regular", "LotRegular");
        drawingValues.TextStyles[9] = SetINIStyle(scalesInfo, "LTS:", drawingValues.TextStyles[11], "Lot Shadow", "LotShadow");
      }

      // Resolved precisions go straight into the session as LUPREC and AUPREC, before anything is
      // stored in the drawing.
      ACADApp.SetSystemVariable("LUPREC", drawingValues.LinearPrecision);
      ACADApp.SetSystemVariable("AUPREC", drawingValues.AngularPrec);
      // For "Meters" the trial linetype scale is the horizontal scale times .0254, so 40 gives
      // 1.016. Any other unit type passes the scale unchanged, and LTScale may still ignore it
      // depending on UpdateLTScale.
      if (drawingValues.UnitType == "Meters")
      {
        LTScale(drawingValues.HorizontalScale * .0254);
      }
      else
      {
        LTScale(drawingValues.HorizontalScale);
      }
      // With setScale false, the drawing's stored horizontal scale is left untouched.
      if (setScale)
      {
        SMTools.SetDwg("HorizScale", drawingValues.HorizontalScale);
      }
      SMTools.SetDwg("UnitType", drawingValues.UnitType);
      SMTools.SetDwg("BearType", drawingValues.BearingType);
      SMTools.SetDwg("CoorPrec", drawingValues.CoordinatePrecision);
      SMTools.SetDwg("ElevPrec", drawingValues.ElevationPrecision);
      // With setPntNum false, the drawing keeps its current next point number.
      if (setPntNum)
      {
        SMTools.SetDwg("PointNum", drawingValues.PointNumber);
      }
      SMTools.SetDwg("DIMName", drawingValues.DIMStyleName);
      SMTools.SetDwg("DIMFeetPost", drawingValues.DimPostFeet);
      SMTools.SetDwg("DIMFeetFAC", drawingValues.DimFeetToMeters);
      SMTools.SetDwg("DIMMeterPost", drawingValues.DimPostMeters);
      SMTools.SetDwg("DIMMeterFAC", drawingValues.DimMetersToFeet);
			SMTools.SetDwg("DIMASZ", drawingValues.DIMArrowSize);
			SMTools.SetDwg("DIMALT", drawingValues.DIMALT);
			SMTools.SetDwg("DIMArrowTyp", drawingValues.DIMArrowFilled);
			SMTools.SetDwg("DIMFeetALTD", drawingValues.DIMALTD);
			SMTools.SetDwg("DIMMeterALTD", drawingValues.DIMALTDM);
			SMTools.SetDwg("MLDRName", drawingValues.DIMMLeaderName);
      SMTools.SetDwg("StationDelimiterPosition", drawingValues.StationDelimiterPosition);
      // When DRAWING.INI was just created, TemplateName was set to DEFAULT in the seeding block,
      // so DEFAULT is stored here whatever name was passed in.
      SMTools.SetDwg("Template", drawingValues.TemplateName);

			SMTools.SetDwg("Architectural", drawingValues.Architectural);
			// Each slot is stored under the key matching its GetDwgName, which is the key the
			// style getters read back.
			SMTools.SetDwg("StyleSmall", drawingValues.TextStyles[0]);
			SMTools.SetDwg("StyleMedium", drawingValues.TextStyles[1]);
			SMTools.SetDwg("StyleLarge", drawingValues.TextStyles[2]);
			SMTools.SetDwg("ProfileSmall", drawingValues.TextStyles[3]);
			SMTools.SetDwg("ProfileMedium", drawingValues.TextStyles[4]);
			SMTools.SetDwg("ProfileLarge", drawingValues.TextStyles[5]);
			SMTools.SetDwg("StreetMain", drawingValues.TextStyles[6]);
			SMTools.SetDwg("StreetSide", drawingValues.TextStyles[7]);
			SMTools.SetDwg("LotRegular", drawingValues.TextStyles[8]);
			SMTools.SetDwg("LotShadow", drawingValues.TextStyles[9]);
			SMTools.SetDwg("StyleFilled", drawingValues.TextStyles[10]);
			SMTools.SetDwg("StyleShadow", drawingValues.TextStyles[11]);
			SMTools.SetDwg("StyleDashed", drawingValues.TextStyles[12]);
			SMTools.SetDwg("StyleDimension", drawingValues.TextStyles[13]);
      SMTools.SetDwg("AnnotativeStyles", drawingValues.AnnotativeStyles);
      // GetDwgVar passes this object to the setup form.
      return drawingValues;
    }

    /// <summary>
    /// Creates a stylename from the INI file if it exits.  Otherwise, the values in the parameter list is used.
    /// </summary>
    private static SMText.TextStyle SetINIStyle(IniFile ini, string prefix, string styleNm, string fontNm,
      double styleHgt, double styleWF, double styleOA, string description, string getDwgName)
    {
      string styleName = "";
      string styleFont = "";
      double styleHeight = 0;
      double styleWidth = 1;
      double styleObAngle = 0;
      string valueStr = "";

      valueStr = ini.IniReadValue("Styles", prefix + "STYLE");
      if ("" == valueStr)
        styleName = styleNm;
      else
        styleName = valueStr;
      valueStr = ini.IniReadValue("Styles", prefix + "FONT");
      if ("" == valueStr)
        styleFont = fontNm;
      else
        styleFont = valueStr;
      valueStr = ini.IniReadValue("Styles", prefix + "HGT");
      if ("" == valueStr)
        styleHeight = styleHgt;
      else
        styleHeight = Convert.ToDouble(valueStr);
      valueStr = ini.IniReadValue("Styles", prefix + "W_FAC");
      if ("" == valueStr)
        styleWidth = styleWF;
      else
        styleWidth = Convert.ToDouble(valueStr);
      valueStr = ini.IniReadValue("Styles", prefix + "OB_ANG");
      if ("" == valueStr)
        styleObAngle = styleOA;
      else
        styleObAngle = Convert.ToDouble(valueStr);

      return new SMText.TextStyle(styleName, styleFont, styleHeight, styleWidth, styleObAngle, description, getDwgName);

    }
    /// <summary>
    /// Overload for derived styles: missing keys inherit from textStyle instead of literals, while
    /// description and drawing key are always the supplied ones.
    /// </summary>
    private static SMText.TextStyle SetINIStyle(IniFile ini, string prefix, SMText.TextStyle textStyle, string description, string getDwgName)
    {
      string styleName = "";
      string styleFont = "";
      double styleHeight = 0;
      double styleWidth = 1;
      double styleObAngle = 0;
      string valueStr = "";

      valueStr = ini.IniReadValue("Styles", prefix + "STYLE");
      if ("" == valueStr)
        styleName = textStyle.Name;
      else
        styleName = valueStr;
      valueStr = ini.IniReadValue("Styles", prefix + "FONT");
      if ("" == valueStr)
        styleFont = textStyle.Font;
      else
        styleFont = valueStr;
      valueStr = ini.IniReadValue("Styles", prefix + "HGT");
      if ("" == valueStr)
        styleHeight = textStyle.Height;
      else
        styleHeight = Convert.ToDouble(valueStr);
      valueStr = ini.IniReadValue("Styles", prefix + "W_FAC");
      if ("" == valueStr)
        styleWidth = textStyle.WidthFactor;
      else
        styleWidth = Convert.ToDouble(valueStr);
      valueStr = ini.IniReadValue("Styles", prefix + "OB_ANG");
      if ("" == valueStr)
        styleObAngle = textStyle.ObliqueAngle;
      else
        styleObAngle = Convert.ToDouble(valueStr);

      return new SMText.TextStyle(styleName, styleFont, styleHeight, styleWidth, styleObAngle, description, getDwgName);

    }

    /// <summary>
    /// Four SetINIDrawing overloads read [Drawing] keys and return the default only when the read
    /// yields an empty string. C# overload resolution picks one from the default argument's type.
    /// </summary>
    private static int SetINIDrawing(IniFile ini, string key, int valueDef)
    {
      string resultStr;
      resultStr = ini.IniReadValue("Drawing", key);
      if ("" == resultStr)
        return valueDef;
      else
        return Convert.ToInt32(resultStr);
    }

    private static long SetINIDrawing(IniFile ini, string key, long valueDef)
    {
      string resultStr;
      resultStr = ini.IniReadValue("Drawing", key);
      if ("" == resultStr)
        return valueDef;
      else
        return Convert.ToInt64(resultStr);
    }

    /// <summary>
    /// Used for HORIZ_S, the conversion factors and DIMASZ; conversion uses the current culture.
    /// </summary>
    private static double SetINIDrawing(IniFile ini, string key, double valueDef)
    {
      string resultStr;
      resultStr = ini.IniReadValue("Drawing", key);
      if ("" == resultStr)
        return valueDef;
      else
        return Convert.ToDouble(resultStr);
    }

    /// <summary>
    /// Returns the text as read, with no validation against allowed values.
    /// </summary>
    private static string SetINIDrawing(IniFile ini, string key, string valueDef)
    {
      string resultStr;
      resultStr = ini.IniReadValue("Drawing", key);
      if ("" == resultStr)
        return valueDef;
      else
        return resultStr;
    }


    #endregion

    #region ===============================   LTScale   ============================================

    /// <summary>
    /// Update the LTScale in paperspace
    /// </summary>
    /// <param name="scale">Trial LTScle value</param>
    /// <returns>LTScale value that's used</returns>
    public static double LTScale(double scale)
    {
      // Both the read and any write of LTSCALE go to the working database.
      Database acadDatabase = AutoCADApplicationManager.WorkingDatabase;
      // These system variables come back boxed as short, so they are unboxed to short and then
      // widened. Unboxing straight to int would throw.
      int psltscale = (short)ACADApp.GetSystemVariable("PSLTSCALE");
      int tilemode  = (short)ACADApp.GetSystemVariable("TILEMODE");
      int msltscale = (short)ACADApp.GetSystemVariable("MSLTSCALE");
      // The drawing setting UpdateLTScale must be the string "1" for any change to happen.
      // Otherwise the current LTSCALE is returned untouched.
      string userSetting = (string)SMTools.GetDwg("UpdateLTScale");
      if ("1" == userSetting)
      {

        double retValue = scale;
        double curDwgValue = acadDatabase.Ltscale;
        // The trial scale is applied only in model space (TILEMODE 1) with PSLTSCALE 0 and
        // MSLTSCALE 0. For example, a trial of 40 sets LTSCALE to 40.
        if (tilemode == 1 && psltscale == 0)
        {
          // With MSLTSCALE 1 the value is capped at 1: a current 40 becomes 1, while a current 0.5
          // is kept and returned.
          if (msltscale == 1)
          {
            if (1 < curDwgValue)
            {
              retValue = 1;
              acadDatabase.Ltscale = retValue;
            }
            else
            {
              retValue = curDwgValue;
            }
          }
          else
          {
            retValue = scale;
            acadDatabase.Ltscale = retValue;
          }
        }
        else
        {
          // Every other TILEMODE and PSLTSCALE combination gets the same cap at 1.
          if (1 < curDwgValue)
          {
            retValue = 1;
            acadDatabase.Ltscale = retValue;
          }
          else
          {
            retValue = curDwgValue;
          }
        }
        return retValue;
      }
      else
      {
        return acadDatabase.Ltscale;
      }
    }
    #endregion

    #region ===============================   Reactor Functions Related Tasks   ============================================
    /// <summary>
    /// Registered under two LISP names; the argument buffer is not read. Returns one (module name .
    /// version) dotted pair per loaded assembly.
    /// </summary>
    [LispFunction("GetAssemblies")]
    [LispFunction("smGetAssemblies")]
    public static ResultBuffer GetLoadedAssemblies(ResultBuffer rb)
    {
      System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      ResultBuffer rBuffer = new ResultBuffer();
      foreach (System.Reflection.Assembly s in assemblies)
      {
        string an = s.ManifestModule.Name;
        string fn = s.FullName;
        int i;
        if (fn.Contains("Version="))
        {
          i = fn.IndexOf("Version=") + 8; //add length of "Version="
          fn = fn.Substring(i);
          i = fn.IndexOf(',');
          fn = fn.Remove(i);
        }
        else
        {
          // Assemblies whose full name has no Version part get an empty version string.
          fn = "";
        }
        // ListBegin, two text items and DottedPair make AutoLISP receive each assembly as a dotted
        // pair.
        rBuffer.Add(new TypedValue((int)LispDataType.ListBegin));
        rBuffer.Add(new TypedValue((int)LispDataType.Text, an));
        rBuffer.Add(new TypedValue((int)LispDataType.Text, fn));
        rBuffer.Add(new TypedValue((int)LispDataType.DottedPair));
      }
      return rBuffer;
    }

    /// <summary>
    /// Managed-side variant that returns only manifest module names in upper case, for example
    /// "ACMGD.DLL".
    /// </summary>
    public static List<string> GetLoadedAssemblies()
    {
      System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      List<string> rBuffer = new List<string>();
      foreach (System.Reflection.Assembly s in assemblies)
      {
        string an = s.ManifestModule.Name;
        string fn = s.FullName;
        int i;
        if (fn.Contains("Version="))
        {
          i = fn.IndexOf("Version=") + 8; //add length of "Version="
          fn = fn.Substring(i);
          i = fn.IndexOf(',');
          fn = fn.Remove(i);
        }
        else
        {
          fn = "";
        }
        rBuffer.Add(an.ToUpper());
      }
      return rBuffer;
    }

    #endregion

    #region ===============================   Set Value and Defaults - Drawing Settings   ============================================
    /// <summary>
    /// Returns the Template value from the Active document or from the environment variable
    /// </summary>
    /// <returns>Template Name</returns>
    public static string GetCustomizationTemplate(bool returnDefault)
    {
      // A stored value that is not a string, or is empty, counts as unset. returnDefault then
      // chooses between the user default and "".
      object userVar = SMTools.GetDwg("Template");
      if (userVar is string)
      {
        string templateName = (string)userVar;
        if ("" == templateName)
        {
          if (returnDefault)
            return GetCustomizationTemplateUserDefault();
          else
            return "";
        }
        else
        {
          return templateName;
        }
      }
      else
      {
        if (returnDefault)
          return GetCustomizationTemplateUserDefault();
        else
          return "";
      }
    }
    public static string GetCustomizationTemplateUserDefault()
    {
      // The environment value "Project" names the user's preferred template; an empty value maps
      // to DEFAULT.
      string templateName = SMTools.GetEnv("Project");
      if ("" == templateName)
      {
        return "DEFAULT";
      }
      else
      {
        return templateName;
      }
    }
    /// <summary>
    /// Returns the Horizontal Scale value from the Active document or 0
    /// </summary>
    /// <returns>Horizontal Scale</returns>
    public static double GetHorizontalScale(bool returnDefault)
    {
      // Only a stored double above 0 counts. An int or a non-positive value is treated as missing,
      // so callers see 40 with returnDefault or 0 without.
      object userVar = SMTools.GetDwg("HorizScale");
      if (userVar is double)
      {
        double hs = (double)userVar;
        if (0 < hs)
          return hs;
        else if (returnDefault)
          return 40;
        else
          return 0;
      }
      else if (returnDefault)
        return 40;
      else
        return 0;
    }
    /// <summary>
    /// Returns the Unit Type value from the Active document or Feet
    /// </summary>
    /// <returns>Unit Type</returns>
    public static string GetUnitType()
    {
      object userVar = SMTools.GetDwg("UnitType");
      if (userVar is string)
      {
        string ut = (string)userVar;
        // Matching is exact and case-sensitive, so "feet" or "Metres" fall back to "Feet".
        List<string> utValid = new List<string>() { "Feet", "Meters" };
        if (utValid.Contains(ut))
          return ut;
        else
          return "Feet";
      }
      else
        return "Feet";
    }
    /// <summary>
    /// Returns the Bearing Type value from the Active document or 0
    /// </summary>
    /// <returns>Bearing Type</returns>
    public static string GetBearingType()
    {
      object userVar = SMTools.GetDwg("BearType");
      if (userVar is string)
      {
        string bt = (string)userVar;
        // Only the strings "0" to "3" are accepted. A value stored as a number rather than a
        // string also falls back to "0".
        List<string> btValid = new List<string>() { "0", "1", "2", "3" };
        if (btValid.Contains(bt))
          return bt;
        else
          return "0";
      }
      else
        return "0";
    }
    /// <summary>
    /// Returns the Coordinate Precision value from the Active document or 4
    /// </summary>
    /// <returns>Precision of coordinate display</returns>
    public static int GetCoordinatePrecision()
    {
      object userVar = SMTools.GetDwg("CoorPrec");
      // The value may be stored as int or short. Unboxing a boxed short as int throws
      // InvalidCastException, and the catch retries as short.
      if (userVar is int || userVar is short)
      {
        int cp = 2;
        try
        {
          cp = (int)userVar;
        }
        catch
        {
          cp = (short)userVar;
        }
        // Accepts 0 to 8; for example, 9 returns 4.
        List<int> cpValid = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        if (cpValid.Contains(cp))
          return cp;
        else
          return 4;
      }
      else
        return 4;
    }
    /// <summary>
    /// Returns the Elevation Precision value from the Active document or 2
    /// </summary>
    /// <returns>Precision of elevation display</returns>
    public static int GetElevationPrecision()
    {
      object userVar = SMTools.GetDwg("ElevPrec");
      if (userVar is int || userVar is short)
      {
        int ep = 2;
        try
        {
          ep = (int)userVar;
        }
        catch
        {
          ep = (short)userVar;
        }
        // Same 0 to 8 range; anything outside, or any other stored type, gives 2.
        List<int> epValid = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        if (epValid.Contains(ep))
          return ep;
        else
          return 2;
      }
      else
        return 2;
    }
    /// <summary>
    /// Returns the Station Delimiter Position value from the Active document or 2
    /// </summary>
    /// <returns>Position of delimiter in station.  0 = no delimiter</returns>
    public static int GetStationDelimiterPosition()
    {
      object userVar = SMTools.GetDwg("StationDelimiterPosition");
      if (userVar is int || userVar is short)
      {
        int dp = 2;
        try
        {
          dp = (int)userVar;
        }
        catch
        {
          dp = (short)userVar;
        }
        // Accepts 0 to 4. A missing or wrongly typed value also writes 2 into the drawing, while
        // an out-of-range number returns 2 without writing.
        List<int> dpValid = new List<int>() { 0, 1, 2, 3, 4 };
        if (dpValid.Contains(dp))
          return dp;
        else
          return 2;
      }
      else
      {
        SMTools.SetDwg("StationDelimiterPosition", 2);
        return 2;
      }
    }
    /// <summary>
    /// Returns the Point Number Value from the Active document or 1
    /// </summary>
    public static double GetNextPointNumber()
    {
      object userVar = SMTools.GetDwg("PointNum");
      // Accepts int, short or double and converts to double. A result not above 0, such as 0 or
      // -5, yields 1.
      if (userVar is int || userVar is short || userVar is double)
      {
        double pn = 1;

        if (userVar is double)
        {
          pn = (double)SMTools.GetDwg("PointNum");
        }
        else if (userVar is short)
        {
          short p = (short)SMTools.GetDwg("PointNum");
          pn = Convert.ToDouble(p);
        }
        else
        {
          int p = (int)SMTools.GetDwg("PointNum");
          pn = Convert.ToDouble(p);
        }
        if (0 < pn)
          return pn;
        else
          return 1;
      }
      else
        return 1;
    }
    /// <summary>
    /// Returns the value of whether the drawing is an architectural display or not
    /// from the Active document or 0
    /// </summary>
    /// <returns>Architectural flag</returns>
    public static string GetArchitecturalType()
    {
      object userVar = SMTools.GetDwg("Architectural");
      if (userVar is string)
      {
        string at = (string)userVar;
        // Only the strings "0" and "1" are accepted.
        List<string> atValid = new List<string>() { "0", "1" };
        if (atValid.Contains(at))
          return at;
        else
          return "0";
      }
      else
        return "0";
    }

    /// <summary>
    /// Returns the Type of Annotation Scale to use
    /// </summary>
    /// <returns>Type of Annotation Scale</returns>
    public static int GetAnnotativeStyles()
    {
      object userVar = SMTools.GetDwg("AnnotativeStyles");
      if (userVar is int || userVar is short)
      {
        int ast = 0;
        try
        {
          ast = (int)userVar;
        }
        catch
        {
          ast = (short)userVar;
        }
        // Only 0 and 1 are valid. A missing or wrongly typed value writes 0 back into the drawing
        // as a side effect.
        List<int> atsValid = new List<int>() { 0, 1 };
        if (atsValid.Contains(ast))
          return ast;
        else
          return 0;
      }
      else
      {
        SMTools.SetDwg("AnnotativeStyles", 0);
        return 0;
      }
    }

    /// <summary>
    /// Returns the value to use for the DIMLFAC post fix when feet units are used
    /// </summary>
    /// <returns>DLFPost value</returns>
    public static string GetDimPostFeet()
    {
      // Any stored string, including an empty one, is returned as is. Only a non-string falls back
      // to the foot mark.
      object userVar = SMTools.GetDwg("DIMFeetPost");
      if (userVar is string)
      {
        return (string)userVar;
      }
      else
      {
        return "'";
      }
    }
    /// <summary>
    /// Returns the value to use for the DIMLFAC post fix when meter units are used
    /// </summary>
    /// <returns>DLFPost value</returns>
    public static string GetDimPostMeters()
    {
      object userVar = SMTools.GetDwg("DIMMeterPost");
      if (userVar is string)
      {
        return (string)userVar;
      }
      else
      {
        return " m";
      }
    }
    /// <summary>
    /// Returns the value to use for the DIMLFAC (when feet units are used)
    /// </summary>
    /// <returns>DIMLFAC value</returns>
    public static double GetDimFeetToMeters()
    {
      object userVar = SMTools.GetDwg("DIMFeetFAC");
      // int or double are accepted, but a stored short falls back like a missing value. A
      // non-positive factor yields 0.3048.
      if (userVar is int || userVar is double)
      {
        double factor = Convert.ToDouble(userVar);
        if (0 < factor)
          return factor;
        else
          return 0.3048;
      }
      else
      {
        return 0.3048;
      }
    }
    /// <summary>
    /// Returns the value to use for the DIMLFAC (when meter units are used)
    /// </summary>
    /// <returns>DIMLFAC value</returns>
    public static double GetDimMetersToFeet()
    {
      object userVar = SMTools.GetDwg("DIMMeterFAC");
      // Same rules as the feet factor, with 3.28084 as the fallback.
      if (userVar is int || userVar is double)
      {
        double factor = Convert.ToDouble(userVar);
        if (0 < factor)
          return factor;
        else
          return 3.28084;
      }
      else
      {
        return 3.28084;
      }
    }
    /// <summary>
    /// Returns the value to use for the DIMASZ
    /// </summary>
    /// <returns>DIMASZ value</returns>
    public static double GetDimArrowSize()
    {
      object userVar = SMTools.GetDwg("DIMASZ");
      // A stored int 0, or any non-positive size, yields 0.12.
      if (userVar is int || userVar is double)
      {
        double arrsize = Convert.ToDouble(userVar);
        if (0 < arrsize)
          return arrsize;
        else
          return .12;
      }
      else
      {
        return .12;
      }
    }
    /// <summary>
    /// Returns the value of the DIMARR
    /// </summary>
    /// <returns>DIMARR value</returns>
    public static string GetDIMArrowFilled()
    {
      object userVar = SMTools.GetDwg("DIMArrowTyp");
      if (userVar is string)
      {
        string arr = (string)userVar;
        // Only the strings "0" and "1" are kept.
        List<string> arrValid = new List<string>() { "0", "1" };
        if (arrValid.Contains(arr))
          return arr;
        else
          return "0";
      }
      else
      {
        return "0";
      }
    }
    /// <summary>
    /// Flag the use of alternate dim units
    /// </summary>
    /// <returns>DIMALT value</returns>
    public static int GetDIMAlternateUnits()
    {
      object userVar = SMTools.GetDwg("DIMALT");
      if (userVar is int || userVar is short)
      {
        int alt = 0;
        try
        {
          alt = (int)userVar;
        }
        catch
        {
          alt = (short)userVar;
        }
        // Only 0 and 1 are valid; other numbers and other types give 0.
        List<int> altValid = new List<int>() { 0, 1 };
        if (altValid.Contains(alt))
          return alt;
        else
          return 0;
      }
      else
      {
        return 0;
      }
    }
    /// <summary>
    /// Returns the value to use for the DIMALTD for feet
    /// </summary>
    /// <returns>DIMALTD value</returns>
    public static int GetDIMFeetPrecision()
    {
      object userVar = SMTools.GetDwg("DIMFeetALTD");
      if (userVar is int || userVar is short)
      {
        int cp = 2;
        try
        {
          cp = (int)userVar;
        }
        catch
        {
          cp = (short)userVar;
        }

        // Precision range 0 to 8, with fallback 2 for the feet setting.
        List<int> cpValid = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        if (cpValid.Contains(cp))
          return cp;
        else
          return 2;
      }
      else
        return 2;
    }
    /// <summary>
    /// Returns the value to use for the DIMALTD for meters
    /// </summary>
    /// <returns>DIMALTD value</returns>
    public static int GetDIMMetersPrecision()
    {
      object userVar = SMTools.GetDwg("DIMMeterALTD");
      if (userVar is int || userVar is short)
      {
        int cp = 3;
        try
        {
          cp = (int)userVar;
        }
        catch
        {
          cp = (short)userVar;
        }
        // Same range with fallback 3 for the meters setting.
        List<int> cpValid = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        if (cpValid.Contains(cp))
          return cp;
        else
          return 3;
      }
      else
        return 3;
    }

    /// <summary>
    /// Returns the name of the dimstyle to use
    /// </summary>
    /// <returns>DIMSTYLE name value</returns>
    public static string GetDimstyleName()
    {
      object userVar = SMTools.GetDwg("DIMName");
      if (userVar is string)
      {
        string name = (string)userVar;
        // An empty name maps to SMDefaults.MenuGroup, the same fallback used when nothing is
        // stored.
        if ("" != name)
          return name;
        else
          return SMDefaults.MenuGroup;
      }
      else
      {
        return SMDefaults.MenuGroup;
      }
    }
    /// <summary>
    /// Returns the name of the mleaderstyle to use
    /// </summary>
    /// <returns>MLEADERSTYLE name value</returns>
    public static string GetMleaderStyleName()
    {
      object userVar = SMTools.GetDwg("MLDRName");
      if (userVar is string)
      {
        string name = (string)userVar;
        // Same empty-name fallback, applied to the multileader style.
        if ("" != name)
          return name;
        else
          return SMDefaults.MenuGroup;
      }
      else
      {
        return SMDefaults.MenuGroup;
      }
    }

    /// <summary>
    /// Returns the text style to use (StyleSmall)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStylePlanviewSmall()
    {
      // Planview getters return the stored TextStyle or a literal default. Description and
      // GetDwgName are always overwritten, whatever the stored style carried.
      string description = "Planview Small";
      string getDwgName = "StyleSmall";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
      {
        ts = new SMText.TextStyle("L100", "MONOPLEX", .1, 1, 0);
      }
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (StyleMedium)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStylePlanviewMedium()
    {
      string description = "Planview Medium";
      string getDwgName = "StyleMedium";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = new SMText.TextStyle("L140", "MONOPLEX", .14, 1, 0);
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (StyleLarge)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStylePlanviewLarge()
    {
      string description = "Planview Large";
      string getDwgName = "StyleLarge";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = new SMText.TextStyle("L200", "MONOPLEX", .2, 1, 0);
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }

    /// <summary>
    /// Returns the text style to use (StyleFilled)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleFilled()
    {
      string description = "Filled";
      // Same pattern for the filled style; its literal default uses FIL1 at 0.4.
      string getDwgName = "StyleFilled";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = new SMText.TextStyle("F400", "FIL1", .4, 1, 0);
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (StyleDashed)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleDashed()
    {
      string description = "Dashed";
      string getDwgName = "StyleDashed";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = new SMText.TextStyle("DH200", "DASH", .2, 1, 0);
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (StyleShadowed)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleShadowed()
    {
      string description = "Shadow";
      string getDwgName = "StyleShadow";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = new SMText.TextStyle("SD200", "SHADOW", .2, 1, 0);
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }

    /// <summary>
    /// Returns the text style to use (StyleDimension)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleDimension()
    {
      string description = "Dimension";
      string getDwgName = "StyleDimension";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = new SMText.TextStyle("D100", "MONOPLEX", .1, 1, 0);
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }

    /// <summary>
    /// Returns the text style to use (ProfileSmall)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleProfileSmall()
    {
      string description = "Profile Small";
      string getDwgName = "ProfileSmall";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // A missing profile style falls back to the planview small style from the drawing, or that
      // getter's literal default, and is then relabeled.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
      {
        ts = GetStylePlanviewSmall();
      }
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (ProfileMedium)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleProfileMedium()
    {
      string description = "Profile Medium";
      string getDwgName = "ProfileMedium";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // Falls back to the planview medium style.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = GetStylePlanviewMedium();
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (GetStyleProfileLarge)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleProfileLarge()
    {
      string description = "Profile Large";
      string getDwgName = "ProfileLarge";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // Falls back to the planview large style.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = GetStylePlanviewLarge();
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }

    /// <summary>
    /// Returns the text style to use (StreetMain)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleStreetMain()
    {
      string description = "Street Main";
      string getDwgName = "StreetMain";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // Street main falls back to the planview large style.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = GetStylePlanviewLarge();
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (StreetSide)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleStreetSide()
    {
      string description = "Street Side";
      string getDwgName = "StreetSide";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // Street side falls back to the planview medium style.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = GetStylePlanviewMedium();
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }

    /// <summary>
    /// Returns the text style to use (LotRegular)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleLotRegular()
    {
      string description = "Lot Regular";
      string getDwgName = "LotRegular";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // Lot regular falls back to the planview large style.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = GetStylePlanviewLarge();
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }
    /// <summary>
    /// Returns the text style to use (LotShaded)
    /// </summary>
    /// <returns>Text style</returns>
    public static SMText.TextStyle GetStyleLotShadowed()
    {
      string description = "Lot Shadow";
      string getDwgName = "LotShadow";
      SMText.TextStyle ts;
      object userVar = SMTools.GetDwg(getDwgName);
      // Lot shadow falls back to the shadow style rather than a planview one.
      if (userVar is SMText.TextStyle)
        ts = (SMText.TextStyle)userVar;
      else
        ts = GetStyleShadowed();
      ts.Description = description;
      ts.GetDwgName = getDwgName;
      return ts;
    }

    /// <summary>
    /// Returns whether or not this application is run under Civil3D environment
    /// </summary>
    /// <returns>True if running under Civil3D enviornment</returns>
    public static bool IsCivil3D()
    {
      bool iscivil3d = false;

      // Get all loaded assemblies and search the loaded modules for Civil
      List<string> la = SMSetup.GetLoadedAssemblies();
      // Checks the native modules loaded by the DynamicLinker against the lower-case name
      // "aecbase.dbx".
      iscivil3d = SystemObjects.DynamicLinker.GetLoadedModules().Contains("AecBase.dbx".ToLower());

      return iscivil3d;
    }

    public static double AutoCADVersion()
    {
      System.Version a = ACADApp.Version;
      // The minor version is divided by ten, so version 24.2 gives 24.2 and 24.0 gives 24.0.
      double v = a.Major + (a.Minor / 10.0);
      return v;
    }
    #endregion

    #region ===============================   Process, Do, & Other Functions   ============================================

    /// <summary>
    /// Sets defaults and remedies problems
    /// </summary>
    public static void SmartFix()
    {
      // Each setting is read through its validating getter and written back, so missing or
      // out-of-range values are replaced by defaults. Horizontal scale uses returnDefault true, so
      // a missing scale becomes 40.
      SMTools.SetDwg("HorizScale", GetHorizontalScale(true));
      SMTools.SetDwg("UnitType", GetUnitType());
      SMTools.SetDwg("BearType", GetBearingType());
      SMTools.SetDwg("CoorPrec", GetCoordinatePrecision());
      SMTools.SetDwg("ElevPrec", GetElevationPrecision());
      SMTools.SetDwg("StationDelimiterPosition", GetStationDelimiterPosition());

      SMTools.SetDwg("Architectural", GetArchitecturalType());
      SMTools.SetDwg("AnnotativeStyles", GetAnnotativeStyles());
      SMTools.SetDwg("DIMName", GetDimstyleName());
      SMTools.SetDwg("DIMFeetPost", GetDimPostFeet());
      SMTools.SetDwg("DIMFeetFAC", GetDimFeetToMeters());
      SMTools.SetDwg("DIMMeterPost", GetDimPostMeters());
      SMTools.SetDwg("DIMMeterFAC", GetDimMetersToFeet());
      SMTools.SetDwg("DIMASZ", GetDimArrowSize());
      SMTools.SetDwg("DIMArrowTyp", GetDIMArrowFilled());
      SMTools.SetDwg("DIMALT", GetDIMAlternateUnits());
      SMTools.SetDwg("DIMFeetALTD", GetDIMFeetPrecision());
      SMTools.SetDwg("DIMMeterALTD", GetDIMMetersPrecision());
      SMTools.SetDwg("MLDRName", GetMleaderStyleName());
      SMTools.SetDwg("StyleSmall", GetStylePlanviewSmall());
      SMTools.SetDwg("StyleMedium", GetStylePlanviewMedium());
      SMTools.SetDwg("StyleLarge", GetStylePlanviewLarge());
      SMTools.SetDwg("StyleFilled", GetStyleFilled());
      SMTools.SetDwg("StyleShadow", GetStyleShadowed());
      SMTools.SetDwg("StyleDashed", GetStyleDashed());
      SMTools.SetDwg("StyleDimension", GetStyleDimension());
      // The profile, street and lot getters fall back to the planview and shadow keys written just
      // above.
      SMTools.SetDwg("ProfileSmall", GetStyleProfileSmall());
      SMTools.SetDwg("ProfileMedium", GetStyleProfileMedium());
      SMTools.SetDwg("ProfileLarge", GetStyleProfileLarge());
      SMTools.SetDwg("StreetMain", GetStyleStreetMain());
      SMTools.SetDwg("StreetSide", GetStyleStreetSide());
      SMTools.SetDwg("LotRegular", GetStyleLotRegular());
      SMTools.SetDwg("LotShadow", GetStyleLotShadowed());

    }

    /// <summary>
    /// Sets the annotation scale of the current drawing to the horizontal scale stored in the drawing file
    /// </summary>
    public static void SetAutoCADScale()
    {
      Database acadDatabase = AutoCADApplicationManager.WorkingDatabase;
      // Modifies a copy of the current annotation scale object and then assigns it back.
      // Cannoscale changes only when it is reassigned.
      AnnotationScale cs = acadDatabase.Cannoscale;
      double tdu = cs.DrawingUnits;
      double ts = cs.Scale;
      double tpu = cs.PaperUnits;

      double horizonalScale = GetHorizontalScale(true);
      string sname;
      // A scale of 40 in Feet is named 1" = 40', and in any other unit type 1 : 40.
      // Convert.ToInt64 rounds to the nearest integer, ties to even, so 40.5 is labeled 40.
      if ("Feet" == GetUnitType())
      {
        sname = "1\" = " + Convert.ToInt64(horizonalScale) + "'";
      }
      else
      {
        sname = "1 : " + Convert.ToInt64(horizonalScale) + "";
      }
      // Drawing units are set to the horizontal scale and paper units to 1, so one paper unit
      // stands for that many drawing units.
      cs.DrawingUnits = horizonalScale;
      cs.PaperUnits = 1.0;
      cs.Name = sname;
      acadDatabase.Cannoscale = cs;
    }
    /// <summary>
    /// Returns the content of the template file for the template name specified
    /// </summary>
    /// <param name="templateName"></param>
    /// <returns></returns>
    public static string GetTemplateDescription(string templateName)
    {
      string templatePath = SMDefaults.TemplatePath;
      string defaultMessage = "No template description file found";
      // The path is TemplatePath\name\PROJECT.INI. A missing file or an empty [Project] DESC
      // yields the fixed message.
      string templatePrjFile = templatePath + @"\" + templateName + @"\PROJECT.INI";
      if (File.Exists(templatePrjFile))
      {
        IniFile projInfo = new IniFile(templatePrjFile);
        string resultStr = projInfo.IniReadValue("Project", "DESC");
        if ("" != resultStr)
          defaultMessage = resultStr;
      }
      return defaultMessage;
    }
    /// <summary>
    /// Returns the a list of template names available to the user
    /// </summary>
    /// <returns></returns>
    public static List<string> GetTemplateList()
    {
      List<string> templateList = new List<string>();
      string templatePath = SMDefaults.TemplatePath;
      string subFolder;
      DirectoryInfo d = new DirectoryInfo(templatePath);
      // Folder names are upper-cased and DEFAULT is excluded. It is inserted at index 0 after
      // sorting, so it appears first and once, even if no such folder exists.
      foreach (DirectoryInfo folder in d.GetDirectories())
      {
        subFolder = folder.Name.ToUpper();
        if (subFolder != "DEFAULT") templateList.Add(subFolder);
      }
      templateList.Sort();
      templateList.Insert(0, "DEFAULT");
      return templateList;
    }
    /// <summary>
    /// Runs the Drawing Setup form
    /// </summary>
    /// <param name="dwgVal">The DrawingValues class</param>
    public static void DrawingSetup(DrawingValues dwgVal)
    {
      SetupMainForm setupForm = new SetupMainForm(dwgVal);
      Application.ShowModalDialog(setupForm);
      // The OK flag is read before Dispose. Only a confirmed form triggers the DwgVarSet
      // notification.
      bool response = setupForm.OK;
      setupForm.Dispose();
      setupForm = null;
      if (response)
      {
        DwgVarEventArgs dwgVarEventArguments = new DwgVarEventArgs();
        SMDocSetup.SMDocument.OnDwgVarSet(dwgVarEventArguments);

      }
    }

    #endregion

    #region ===============================   LorreZoDrawing Class   ============================================
    /// <summary>
    /// Per-document state: the Document, the current layer type (starting at Proposed) and a layer
    /// list loaded lazily from layer.txt.
    /// </summary>
    public class LorreZoDrawing
    {
      #region ===============================   LorreZoDrawing Propeties   ============================================
      private Document _doc;
      private LayerType _layerType;
      private List<SMLayers.Layer> _layerDatabase = new List<SMLayers.Layer>();
      #endregion

      #region ===============================   LorreZoDrawing Functions   ============================================
      public LorreZoDrawing(Document cDoc)
      {
        _doc = cDoc;
        _layerType = LayerType.Proposed;
      }

      private void ReadLayerDatabase()
      {
        // The template name is used only in the progress message.
        string layerFileName = SMDefaults.GetTemplateFile("layer.txt");
        string templateName = SMSetup.GetCustomizationTemplate(true);
        if (File.Exists(layerFileName))
        {
          List<string> colorBook = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23", "24" };
          // Cleared before parsing, so a reload replaces the list instead of appending to it.
          ClearLayerDatabase();
          int iRec = 0;
          int mod;
          string strRead, li;
          int le;
          short colorId;
          StreamReader sr = File.OpenText(layerFileName);
          int s = sr.Peek();
          while (!sr.EndOfStream)
          {
            strRead = sr.ReadLine();
            // Appending a space guarantees one character exists even for an empty line. Lines
            // starting with ';' or a blank are skipped.
            li = (strRead + " ").Substring(0, 1);
            if (";" != li && "" != li && " " != li)
            {
              // Fixed-width record layout: columns 0 to 4 layer number, 5 to 35 description, 37 to
              // 39 color, 41 to 71 linetype, 73 to 103 plot style, 105 to 109 plot yes/no, 110 to
              // 112 lineweight, 113 to 143 comment.
              li = strRead.Substring(0, 5);
              // A line too short for these columns makes Substring throw, and a non-numeric field
              // makes Convert throw. The empty catch skips that record and reading continues.
              try
              {
                le = Convert.ToInt32(li);
                // Only positive layer numbers produce a layer.
                if (0 < le)
                {
                  string description = strRead.Substring(5, 31).Trim();

                  string strColor = strRead.Substring(37, 3).Trim();
                  colorId = Convert.ToInt16(strColor);
                  // Color 0 or above 256 becomes 1; for example, 300 becomes 1.
                  colorId = (0 == colorId || 256 < colorId) ? (short)1 : colorId;

                  string lineTypeName = strRead.Substring(41, 31).Trim();
                  // A blank linetype becomes CONTINUOUS.
                  lineTypeName = ("" == lineTypeName) ? "CONTINUOUS" : lineTypeName;

                  string lpStrYesNo = strRead.Substring(105, 5).Trim();
                  // Only the exact text "No" turns plotting off; blank, "Yes" or anything else
                  // leaves it on.
                  bool autoplot = ((("No" == lpStrYesNo) ? 0 : 1) != 0);

                  string plotStyleName = strRead.Substring(73, 31).Trim();

                  string lweight = strRead.Substring(110, 3).Trim();
                  // The lineweight field must be one of the strings "0" to "24"; anything else,
                  // including blank, becomes "0".
                  if ("" == lweight) lweight = "0";
                  else if (!colorBook.Contains(lweight)) lweight = "0";

                  string lineTypeComment = strRead.Substring(113, 31).Trim();
                  // A blank comment becomes "Normal".
                  lineTypeComment = ("" == lineTypeComment) ? "Normal" : lineTypeComment;
                  SMLayers.Layer l = new SMLayers.Layer(le, description, SMTools.GetColorId(colorId), lineTypeName, lweight, autoplot, lineTypeComment, plotStyleName);
                  _layerDatabase.Add(l);
                }
              }
              catch
              {
              }

            }
            if (0 == iRec % 50)
            {
              SMTools.LoadCycle("\rLoading <" + templateName + "> layer database: ");
            }
            iRec++;
          }
          sr.Close();
        }
        else
        {
          // Missing file: an alert is shown and the list stays empty, so the next LayerDataBase
          // access tries again.
          ACADApp.ShowAlertDialog("WARNING!!\nLayer database file not found.\nAutomatic layering won't function.");
        }
      }
      /// <summary>
      /// Swaps in a new list. References handed out earlier by LayerDataBase keep their old
      /// content.
      /// </summary>
      public void ClearLayerDatabase()
      {
        _layerDatabase = new List<SMLayers.Layer>();
      }

      public Document Doc
      {
        get { return _doc; }
      }
      public List<SMLayers.Layer> LayerDataBase
      {
        get
        {
          // Loads whenever the list is empty, so a file that yields no valid records is reread on
          // each access.
          if (0 == _layerDatabase.Count)
            ReadLayerDatabase();
          return _layerDatabase;
        }
      }

      public LayerType LayerType
      {
        get { return _layerType; }
      }

      /// <summary>
      /// Cycles Proposed to Existing to Demolition and back to Proposed; any other value resets to
      /// Proposed.
      /// </summary>
      public LayerType LayerTypeNext()
      {
        switch (_layerType)
        {
          case LayerType.Proposed:
            _layerType = LayerType.Existing;
            break;
          case LayerType.Existing:
            _layerType = LayerType.Demolition;
            break;
          case LayerType.Demolition:
            _layerType = LayerType.Proposed;
            break;
          default:
            _layerType = LayerType.Proposed;
            break;
        }
        return _layerType;
      }
      #endregion
    }
    #endregion

    #region ===============================   SMGetVar Class   ============================================
    public partial class SMGetVar
    {
      #region SMGetVar Propeties
      /// <summary>
      /// Editor of the document that was active at construction. SetWorldUCS and the UCS save and
      /// restore use it.
      /// </summary>
      public Editor ed;
      /// <summary>
      /// Read by IsLicensed; the constructor leaves it true.
      /// </summary>
      private bool licenced;
      /// <summary>
      /// When true, resetValues skips all restoring and returns false.
      /// </summary>
      public bool NoGetVar;
      public int CmdEcho;
      public Color CEColor;
      public bool OrthoMode;
      public int OsMode;
      /// <summary>
      /// -1 means OSMODE has not been taken over, so resetValues restores the saved OsMode. Any
      /// other value skips that restore.
      /// </summary>
      public int OsModeSM;
      public double SnapAng;
      public int AUnits;
      public int AUPrec;
      public bool AngDir;
      public double AngBase;
      public int LUnits;
      public int LUPrec;
      public int PickBox;
      public int PickStyle;
      public double CELTScale;
      public string ModeMacro;
      public double PlineWid;
      public int Aperture;
      public int Highlight;
      public int AttDia;
      public int AttMode;
      public int AttReq;
      public double DimScale;
      public int DimZin;
      public UnitsValue InsUnits;
      public int InsUnitsDefSource;
      public int InsUnitsDefTarget;
      public bool RegenMode;
      public double HorizontalScale;
      public double PointNumberNext;
      public string UnitType;
      public string BearingType;
      public int CoorPrec;
      public int ElevPrec;
      public int StationDelimiterPosition;
      public double ViewSize;
      public int CVPort;
      public Vector3d UCSXDir;
      public Vector3d UCSYDir;
      public int UCSFollow;
      /// <summary>
      /// View-relative directions: 0, 90, 180 and 270 degrees in radians, each minus the current
      /// view twist.
      /// </summary>
      public double VT0;   //0 radians
      public double VT90;  //90
      public double VT180; //180
      public double VT270; //270

      /// <summary>
      /// Writes an expiry message to the command line each time it is read while false.
      /// </summary>
      public bool IsLicensed
      {
        get
        {
          if (!licenced)
          {
            EditorUtils.Write("\nYour " + SMDefaults.ProgramName + " evaluation period has expired.");
          }
          return licenced;
        }
      }

      /// <summary>
      /// The identity matrix makes the world coordinate system current.
      /// </summary>
      public void SetWorldUCS()
      {
        ed.CurrentUserCoordinateSystem = new Matrix3d(new double[]{
            1.0, 0.0, 0.0,0.0,
            0.0, 1.0, 0.0, 0.0,
            0.0, 0.0, 1.0, 0.0,
            0.0, 0.0, 0.0, 1.0});
      }

      public string CommandLogName;

      #endregion

      #region SMGetVar Functions

      /// <summary>
      /// Construction saves session state and then forces working values. resetValues undoes the
      /// saved part afterwards.
      /// </summary>
      public SMGetVar(bool setScale, bool archType, bool inSetup, string cmdLogName)
      {
        ed = ACADApp.DocumentManager.MdiActiveDocument.Editor;
        licenced = false;
        NoGetVar = false;
        CmdEcho = 0;
        CLayer = ObjectId.Null;
        CEColor = new Color();
        MLeaderstyle = ObjectId.Null;
        OrthoMode = false;
        OsMode = 0;
        OsModeSM = -1;
        SnapAng = 0;
        AUnits = 0;
        AUPrec = 0;
        AngDir = true;
        AngBase = 0;
        LUnits = 0;
        LUPrec = 0;
        PickBox = 0;
        PickStyle = 0;
        CELTScale = 1;
        ModeMacro = "";
        PlineWid = 0;
        Aperture = 1;
        Highlight = 1;
        AttDia = 0;
        AttMode = 0;
        AttReq = 0;
        DimScale = 0;
        DimStyle = ObjectId.Null;
        DimZin = 0;
        TextStyle = ObjectId.Null;
        InsUnits = UnitsValue.Feet;
        InsUnitsDefSource = 0;
        InsUnitsDefTarget = 0;
        RegenMode = true;
        HorizontalScale = 0;
        PointNumberNext = 1;
        UnitType = "Feet";
        BearingType = "0";
        CoorPrec = 0;
        ElevPrec = 0;
        StationDelimiterPosition = 2;
        ViewCtr = new Point3d();
        ViewSize = 0;
        CVPort = -1;
        VT0 = 0.0;
        VT90 = 1.5707963267948966;
        VT180 = 3.1415926535897931;
        VT270 = 4.7123889803846897;
        UCSOrg = new Point3d();
        UCSXDir = new Vector3d();
        UCSYDir = new Vector3d();
        UCSFollow = 0;
        UCSXP1 = new Point3d();
        UCSYP1 = new Point3d();
        CurrentUCS = new Matrix3d();
        CommandLogName = "";
        // Both flags are set just above, so the guarded block below runs on every construction.
        licenced = true;

        if (!NoGetVar)
        {
          if (licenced)
          {
            if (setScale)
            {
              // GetDwgVar runs before the snapshot, so the values saved below already include any
              // precision and LTSCALE changes it made.
              SMSetup.GetDwgVar(inSetup);
            }

            Database acDbHelper = AutoCADApplicationManager.WorkingDatabase;
            // Saved here because CMDECHO is set to 0 further down.
            CmdEcho = (short)ACADApp.GetSystemVariable("CMDECHO");
            //gets the variables
            CLayer = acDbHelper.Clayer;
            CEColor = acDbHelper.Cecolor;
            MLeaderstyle = acDbHelper.MLeaderstyle;
            OrthoMode = acDbHelper.Orthomode;
            OsMode = (short)ACADApp.GetSystemVariable("OSMODE");
            OsModeSM = -1;
            SnapAng = (double)ACADApp.GetSystemVariable("SNAPANG");
            AUnits = acDbHelper.Aunits;
            AUPrec = acDbHelper.Auprec;
            AngDir = acDbHelper.Angdir;
            AngBase = acDbHelper.Angbase;
            LUnits = acDbHelper.Lunits;
            LUPrec = acDbHelper.Luprec;
            PickBox = (short)ACADApp.GetSystemVariable("PICKBOX");
            PickStyle = (short)ACADApp.GetSystemVariable("PICKSTYLE");
            CELTScale = acDbHelper.Celtscale;
            ModeMacro = (string)ACADApp.GetSystemVariable("MODEMACRO");
            PlineWid = acDbHelper.Plinewid;
            Aperture = (short)ACADApp.GetSystemVariable("APERTURE");
            Highlight = (short)ACADApp.GetSystemVariable("HIGHLIGHT");
            AttDia = (short)ACADApp.GetSystemVariable("ATTDIA");
            AttMode = (short)ACADApp.GetSystemVariable("ATTMODE");
            AttReq = (short)ACADApp.GetSystemVariable("ATTREQ");
            DimScale = acDbHelper.Dimscale;
            DimStyle = acDbHelper.Dimstyle;
            DimZin = acDbHelper.Dimzin;
            TextStyle = acDbHelper.Textstyle;
            InsUnits = acDbHelper.Insunits;
            InsUnitsDefSource = (short)ACADApp.GetSystemVariable("INSUNITSDEFSOURCE");
            InsUnitsDefTarget = (short)ACADApp.GetSystemVariable("INSUNITSDEFTARGET");
            RegenMode = acDbHelper.Regenmode;
            // The UCS is saved before it is switched to world, so resetValues can restore it.
            CurrentUCS = ed.CurrentUserCoordinateSystem;

            if (setScale)
            {
              // Only with setScale; otherwise the defaults assigned above remain (scale 0, next
              // point 1, Feet, bearing "0").
              HorizontalScale = SMSetup.GetHorizontalScale(true);
              PointNumberNext = SMSetup.GetNextPointNumber();
              UnitType = SMSetup.GetUnitType();
              BearingType = SMSetup.GetBearingType();
              CoorPrec = SMSetup.GetCoordinatePrecision();
              ElevPrec = SMSetup.GetElevationPrecision();
              StationDelimiterPosition = SMSetup.GetStationDelimiterPosition();
            }
            ViewCtr = (Point3d)ACADApp.GetSystemVariable("VIEWCTR");
            ViewSize = (double)ACADApp.GetSystemVariable("VIEWSIZE");
            CVPort = (short)ACADApp.GetSystemVariable("CVPORT");
            UCSOrg = acDbHelper.Ucsorg;
            UCSXDir = acDbHelper.Ucsxdir;
            UCSYDir = acDbHelper.Ucsydir;
            UCSFollow = (short)ACADApp.GetSystemVariable("UCSFOLLOW");
            // Points one unit along the UCS X and Y axes from the origin. For example, origin
            // (10,5,0) with X direction (1,0,0) gives (11,5,0).
            UCSXP1 = new Point3d(UCSOrg.X + UCSXDir.X, UCSOrg.Y + UCSXDir.Y, UCSOrg.Z + UCSXDir.Z);
            UCSYP1 = new Point3d(UCSOrg.X + UCSYDir.X, UCSOrg.Y + UCSYDir.Y, UCSOrg.Z + UCSYDir.Z);
            // With a view twist of π/2, VT0 becomes SMMath.NormR(-π/2) and VT90 becomes
            // SMMath.NormR(0).
            double vt = (double)ACADApp.GetSystemVariable("ViewTwist");
            VT0 = SMMath.NormR(-vt);
            VT90 = SMMath.NormR(1.5707963267948966 - vt);
            VT180 = SMMath.NormR(3.1415926535897931 - vt);
            VT270 = SMMath.NormR(4.7123889803846897 - vt);
            // World UCS is made current for the duration of the command.
            ed.CurrentUserCoordinateSystem = new Matrix3d(new double[]{
																 1.0, 0.0, 0.0,0.0,
                                 0.0, 1.0, 0.0, 0.0,
                                 0.0, 0.0, 1.0, 0.0,
                                 0.0, 0.0, 0.0, 1.0});
            ACADApp.SetSystemVariable("CMDECHO", 0);
            // These database writes share one try, so a failure skips the rest of the group but
            // not the system variable changes after it.
            try
            {
              acDbHelper.Orthomode = false;
              acDbHelper.Aunits = 1;
              acDbHelper.Angdir = false;
              acDbHelper.Angbase = 0;
              acDbHelper.Plinewid = 0;
            }
            catch
            {

            }
            ACADApp.SetSystemVariable("HIGHLIGHT", 1);
            ACADApp.SetSystemVariable("ATTDIA", 0);
            ACADApp.SetSystemVariable("ATTMODE", 1);
            ACADApp.SetSystemVariable("ATTREQ", 1);
            ACADApp.SetSystemVariable("DRAGMODE", 2);
            // Only when both flags are set: an Architectural value of "1" selects LUNITS 4,
            // anything else 2.
            if (true == setScale && true == archType)
            {
              if ("1" == SMSetup.GetArchitecturalType())
                acDbHelper.Lunits = 4;
              else
                acDbHelper.Lunits = 2;
            }

            // Set only on this path; otherwise CommandLogName stays empty.
            CommandLogName = cmdLogName;
          }
        }
      }

      /// <summary>
      /// Returns true only if every restore step finished. An exception part way leaves the earlier
      /// restores applied and returns false.
      /// </summary>
      public bool resetValues()
      {
        bool result = false;
        try
        {
          if (!NoGetVar)
          {
            Database acDbHelper = AutoCADApplicationManager.WorkingDatabase;
            int OsCurrent = (short)ACADApp.GetSystemVariable("OSMODE");
            // OSMODE is restored only while OsModeSM is still -1.
            if (-1 == OsModeSM)
            {
              ACADApp.SetSystemVariable("OSMODE", OsMode);
            }
            acDbHelper.Orthomode = OrthoMode;
            ACADApp.SetSystemVariable("SNAPANG", SnapAng);
            acDbHelper.Aunits = AUnits;
            acDbHelper.Angdir = AngDir;
            acDbHelper.Angbase = AngBase;
            acDbHelper.Lunits = LUnits;
            ACADApp.SetSystemVariable("PICKBOX", PickBox);
            ACADApp.SetSystemVariable("PICKSTYLE", PickStyle);
            ACADApp.SetSystemVariable("APERTURE", Aperture);
            ACADApp.SetSystemVariable("HIGHLIGHT", Highlight);
            acDbHelper.Celtscale = CELTScale;
            acDbHelper.Plinewid = PlineWid;
            ACADApp.SetSystemVariable("ATTDIA", AttDia);
            ACADApp.SetSystemVariable("ATTMODE", AttMode);
            ACADApp.SetSystemVariable("ATTREQ", AttReq);
            acDbHelper.Insunits = InsUnits;
            ACADApp.SetSystemVariable("INSUNITSDEFSOURCE", InsUnitsDefSource);
            ACADApp.SetSystemVariable("INSUNITSDEFTARGET", InsUnitsDefTarget);
            acDbHelper.Regenmode = RegenMode;
            acDbHelper.Cecolor = CEColor;
            // Dimension and text style restores each sit in their own try, so a failure there does
            // not stop the remaining steps.
            try
            {
              acDbHelper.Dimstyle = DimStyle;
            }
            catch
            {

            }
            try
            {
              acDbHelper.Textstyle = TextStyle;
            }
            catch
            {

            }
            ed.CurrentUserCoordinateSystem = CurrentUCS;
            // Skipped for a null layer id, so the current layer is not set to an empty reference.
            if (CLayer != ObjectId.Null)
            {
              acDbHelper.Clayer = CLayer;
            }
            ACADApp.SetSystemVariable("UCSFOLLOW", UCSFollow);
            acDbHelper.MLeaderstyle = MLeaderstyle;
            // CMDECHO is restored near the end, so the earlier restore steps run with echo off.
            ACADApp.SetSystemVariable("CMDECHO", CmdEcho);
            SMTools.PrtLt();
            result = true;
          }
        }
        catch
        {
        }
        return result;
      }
      #endregion
    }
    #endregion

    #region ===============================   DrawingValues Class   ============================================
    /// <summary>
    /// Data holder filled from the active drawing. SetDrawingValues overlays INI values on it, and
    /// the setup form receives it.
    /// </summary>
    public class DrawingValues
    {
      #region ===============================   DrawingValues Properties   ============================================
      public double HorizontalScale;
      public string UnitType;
      public string BearingType;
      public int CoordinatePrecision;
      public int ElevationPrecision;
      public double PointNumber;
      public string DimPostFeet;
      public string DimPostMeters;
      public double DimFeetToMeters;
      public double DimMetersToFeet;
      public string TemplateName;
      public string Architectural;
      public int LinearPrecision;
      public int AngularPrec;
      public double DIMArrowSize;
      public string DIMArrowFilled;
      public int DIMALT;
      public int DIMALTD;
      public int DIMALTDM;
      public int StationDelimiterPosition;
      public string DIMStyleName;
      public string DIMMLeaderName;
      public int AnnotativeStyles;
      /// <summary>
      /// Holds 14 entries after construction, in the fixed index order that SetDrawingValues and
      /// its SetDwg calls assume.
      /// </summary>
      public List<SMText.TextStyle> TextStyles;
      private SMText.TextStyle _stylePlanviewSmall;
      private SMText.TextStyle _stylePlanviewMedium;
      private SMText.TextStyle _stylePlanviewLarge;
      private SMText.TextStyle _styleFilled;
      private SMText.TextStyle _styleShadow;
      private SMText.TextStyle _styleDashed;
      private SMText.TextStyle _styleDimension;
      private SMText.TextStyle _styleProfileSmall;
      private SMText.TextStyle _styleProfileMedium;
      private SMText.TextStyle _styleProfileLarge;
      private SMText.TextStyle _styleStreetMain;
      private SMText.TextStyle _styleStreetSide;
      private SMText.TextStyle _styleLotRegular;
      private SMText.TextStyle _styleLotShadow;
      #endregion

      public DrawingValues()
      {
        TextStyles = new List<SMText.TextStyle>();
        // The working database supplies the linear and angular precision; every other field comes
        // from the SMSetup getters.
        Database acDbHelper = AutoCADApplicationManager.WorkingDatabase;
        TemplateName = SMSetup.GetCustomizationTemplate(true);
        HorizontalScale = SMSetup.GetHorizontalScale(true);
        Architectural = SMSetup.GetArchitecturalType();
        UnitType = SMSetup.GetUnitType();
        BearingType = SMSetup.GetBearingType();
        LinearPrecision = acDbHelper.Luprec;
        AngularPrec = acDbHelper.Auprec;
        CoordinatePrecision = SMSetup.GetCoordinatePrecision();
        ElevationPrecision = SMSetup.GetElevationPrecision();
        StationDelimiterPosition = SMSetup.GetStationDelimiterPosition();
        PointNumber = SMSetup.GetNextPointNumber();
        AnnotativeStyles = SMSetup.GetAnnotativeStyles();
        DimPostFeet = SMSetup.GetDimPostFeet();
        DimPostMeters = SMSetup.GetDimPostMeters();
        DimFeetToMeters = SMSetup.GetDimFeetToMeters();
        DimMetersToFeet = SMSetup.GetDimMetersToFeet();
        DIMArrowSize = SMSetup.GetDimArrowSize();
        DIMArrowFilled = SMSetup.GetDIMArrowFilled();
        DIMALT = SMSetup.GetDIMAlternateUnits();
        DIMALTD = SMSetup.GetDIMFeetPrecision();
        DIMALTDM = SMSetup.GetDIMMetersPrecision();
        DIMStyleName = SMSetup.GetDimstyleName();
        DIMMLeaderName = SMSetup.GetMleaderStyleName();

        _stylePlanviewSmall = SMSetup.GetStylePlanviewSmall();
        _stylePlanviewMedium = SMSetup.GetStylePlanviewMedium();
        _stylePlanviewLarge = SMSetup.GetStylePlanviewLarge();
        _styleFilled = SMSetup.GetStyleFilled();
        _styleShadow = SMSetup.GetStyleShadowed();
        _styleDashed = SMSetup.GetStyleDashed();
        _styleDimension = SMSetup.GetStyleDimension();
        _styleProfileSmall = SMSetup.GetStyleProfileSmall();
        _styleProfileMedium = SMSetup.GetStyleProfileMedium();
        _styleProfileLarge = SMSetup.GetStyleProfileLarge();
        _styleStreetMain = SMSetup.GetStyleStreetMain();
        _styleStreetSide = SMSetup.GetStyleStreetSide();
        _styleLotRegular = SMSetup.GetStyleLotRegular();
        _styleLotShadow = SMSetup.GetStyleLotShadowed();

        // Build the style list from object values

        TextStyles.Add(_stylePlanviewSmall);
        // The insertion order defines the indexes: after planview small come medium 1, large 2,
        // profiles 3 to 5, streets 6 and 7, lots 8 and 9, filled 10, shadow 11, dashed 12,
        // dimension 13.
        TextStyles.Add(_stylePlanviewMedium);
        TextStyles.Add(_stylePlanviewLarge);
        TextStyles.Add(_styleProfileSmall);
        TextStyles.Add(_styleProfileMedium);
        TextStyles.Add(_styleProfileLarge);
        TextStyles.Add(_styleStreetMain);
        TextStyles.Add(_styleStreetSide);
        TextStyles.Add(_styleLotRegular);
        TextStyles.Add(_styleLotShadow);
        TextStyles.Add(_styleFilled);
        TextStyles.Add(_styleShadow);
        TextStyles.Add(_styleDashed);
        TextStyles.Add(_styleDimension);
      }

    }
    #endregion

    /// <summary>
    /// Values cycled by LorreZoDrawing.LayerTypeNext; a new LorreZoDrawing starts at Proposed.
    /// </summary>
    public enum LayerType
    {
      Proposed,
      Existing,
      Demolition
    }
  }
}
