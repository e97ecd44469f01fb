/*
 * Adds or removes masks behind annotation objects in the working drawing, so that text stays
 * readable over other geometry. Mask opens the object and picks a method by its runtime type name.
 * Dimensions and multileaders get a text background fill, and MText either gets a background fill
 * or a separate mask. Plain text, attributes and arc-text blocks get a new Wipeout or solid Hatch,
 * built by MaskText (a rectangle) or MaskArc (a curved band). Each mask is grouped with its
 * object, and the object is moved to the top of the draw order. UnMask reverses this: it turns
 * fills off, or erases the Wipeout and Hatch members of every group that holds the object. Mask
 * type and colour come first from the Anno:UnMaskType and Anno:UnMaskColor settings, then from
 * drawing-level values, and these one-shot settings are reset after each use.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;
namespace VellaVo.ACADTools
{
    public class SMMasking
    {
        /// <summary>
        /// Masks one object, first removing its old mask when unmask is true. All work runs in a
        /// single transaction that is committed in the finally block, even after an error. Any
        /// exception inside is swallowed, so a failure part way through still commits whatever was
        /// already changed. Dispatch uses the runtime type name, so a subclass whose name matches
        /// none of the tested strings is left unchanged.
        /// </summary>
        public static void Mask( ObjectId objId, bool unmask)
        {
            Database database = AutoCADApplicationManager.WorkingDatabase;
            string objtype = "";
            // Collects the attribute masks made for a plain block, so they can be grouped together
            // with the block at the end.
            ObjectIdCollection objgrp = new ObjectIdCollection( );
            using (Transaction trans = AutoCADApplicationManager.StartTransaction())
            {
                try
                {
                    DBObject obj = trans.GetObject(objId, OpenMode.ForWrite);
                    objtype = obj.GetType().Name;
                    // The returned value decides how MText is handled below: "Yes" gives it a
                    // separate Wipeout or Hatch through MaskText, and anything else uses the
                    // MText's own background fill.
                    string envmasktxt = SMTools.SetEnv("Anno:MaskMTEXT","No","No Yes");
                    ResultBuffer rbArcText = new ResultBuffer( );
                    ObjectId maskId = ObjectId.Null;
                    if (objtype == "DBText")
                    {
                        // UnMask opens its own transaction through the same manager while this one
                        // is still open, so old masks are erased before the new one is made.
                        if (unmask == true)
                            UnMask(objId);
                        maskId = MaskText(obj);
                           // These per-call overrides are reset to empty after use. The next
                           // MaskText or MaskArc call reads them first, so it then falls back to
                           // the drawing's AnnoMaskType and AnnoMaskColor.
                           SMTools.SetEnv("Anno:UnMaskColor", "", "");
                           SMTools.SetEnv("Anno:UnMaskType", "", "");
                    }

                    if(objtype == "AttributeReference")
                    {
                        if (unmask == true)
                            UnMask(objId);
                        maskId = MaskText(obj);
                           SMTools.SetEnv("Anno:UnMaskColor", "", "");
                           SMTools.SetEnv("Anno:UnMaskType", "", "");
                    }

                    else if (objtype == "MText")
                    {
                        if (envmasktxt == "Yes")
                        {
                            if (unmask == true)
                                UnMask(objId);
                            maskId = MaskText(obj);
                            SMTools.SetEnv("Anno:UnMaskColor", "", "");
                            SMTools.SetEnv("Anno:UnMaskType", "", "");
                        }
                        else
                        {
                            // No separate mask here: the MText background is filled instead.
                            // Example: a Anno:MaskOffset value of 0.10 gives a scale factor of
                            // 1.10, so the fill extends 10 percent past the text.
                            MText mtxt = obj as MText;
                            double txtHgtBg = 1 + Convert.ToDouble(SMTools.SetEnv("Anno:MaskOffset", "0.10", " "));
                            mtxt.BackgroundFill = true;
                            mtxt.BackgroundScaleFactor = txtHgtBg;
                            mtxt.UseBackgroundColor = true;
                            SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                        }
                    }

                    else if (objtype.Contains("Dimension"))
                    {
                        if (!obj.IsWriteEnabled)
                            obj.UpgradeOpen( );
                        Autodesk.AutoCAD.DatabaseServices.Dimension dim = obj as Autodesk.AutoCAD.DatabaseServices.Dimension;
                        dim.Dimtfill = 1;
                        SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                    }


                    else if (objtype == "MLeader")
                    {
                        MLeader mld = obj as MLeader;
                        try
                        {
                            if (mld != null)
                            {
                                // The MText is read from the leader, changed, and assigned back,
                                // so that the fill settings are stored on the leader itself. Any
                                // error here is ignored, and the leader is still moved to the top.
                                Autodesk.AutoCAD.DatabaseServices.MText mtxt = mld.MText;
                                mtxt.BackgroundFill = true;
                                // Fixed 10 percent margin, unlike the MText branch above, which
                                // reads Anno:MaskOffset.
                                mtxt.BackgroundScaleFactor = 1.1;
                                mtxt.UseBackgroundColor = true;
                                mld.MText = mtxt;
                            }
                        }
                        catch
                        {
                        }
                        SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                    }

                    else if (objtype == "BlockReference")
                    {
                        if (unmask == true)
                            UnMask(objId);
                        BlockReference blockRef = obj as BlockReference;
                        AttributeCollection attCol = blockRef.AttributeCollection;
                        // The four XData application names are tried in order, and the first one
                        // that returns data wins. Which name matched decides below whether the
                        // data is read with the ArcText layout or the label layout.
                        rbArcText = SMEED.GetXData(obj, "LorreZo_ArcText");
                        if (rbArcText == null)
                        {
                            rbArcText = SMEED.GetXData(obj, "LorreZo_Label");
                        }
                        if (rbArcText == null)
                        {
                            rbArcText = SMEED.GetXData(obj, "LorreZoing_ArcText");
                        }
                        if (rbArcText == null)
                        {
                            rbArcText = SMEED.GetXData(obj, "LorreZoing_Annotation");
                        }
                        if (rbArcText != null)
                        {
                            // A block that carries this XData and also has attributes gets no
                            // mask. Only attribute-less arc-text blocks are masked as an arc.
                            if (0 < attCol.Count)
                            {
                            }
                            else
                            {
                                string txt = SMText.smGetTxt(objId);
                                // An arc-text block with empty text is erased instead of masked.
                                if ("" == txt)
                                {
                                    SMTools.Erase(objId);
                                }
                                else
                                {
                                Point3d pnt = blockRef.Position;
                                double rotation = blockRef.Rotation;
                                Scale3d blockScale = blockRef.ScaleFactors;
                                double blockScaleX = blockScale.X;
                                ObjectId txtStl = ObjectId.Null;
                                double txtHgt = 0.1;
                                double txtWth = 1.0;
                                double txtOblq = 0.0;
                                string hand = "";
                                double radi = 0.0;
                                Point3d rdPnt = new Point3d();
                                double strAng = 0.0;
                                double endAng = 0.0;
                                string orient = "";
                                Point3d cntpt = new Point3d();
                                int lce = 0;
                                // VIEWTWIST is added to the text angle below, so the
                                // inside/outside choice follows the text's direction on screen
                                // rather than in world coordinates.
                                double twist = (double)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWTWIST");
                                string xdType = (string)SMEED.ResultBufferGetValueAt(rbArcText,0);
                                try
                                {
                                    BlockTableRecord btr = trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                    // lcnt chooses which entity of the block definition supplies
                                    // the text style: the first one for a single character, the
                                    // second when the text is longer. Text style, height, width
                                    // factor and obliquing all come from that entity.
                                    int lcnt = 1;
                                    int tcnt = 1;
                                    if (1 < txt.Length)
                                    {
                                        lcnt = 2;
                                    }
                                    foreach (ObjectId attrefId in btr)
                                    {
                                        // If a definition entity is not DBText, the cast gives
                                        // null and the next line throws. The catch below then
                                        // keeps the defaults, or whatever values an earlier entity
                                        // set.
                                        DBText txtstl = trans.GetObject(attrefId, OpenMode.ForRead) as DBText;
                                        txtStl = txtstl.TextStyleId;
                                        txtHgt = txtstl.Height;
                                        txtWth = txtstl.WidthFactor;
                                        txtOblq = txtstl.Oblique;
                                        if (lcnt == tcnt)
                                        {
                                            txtstl.Dispose( );
                                            break;
                                        }
                                        tcnt++;
                                        txtstl.Dispose( );
                                    }
                                }
                                catch
                                {
                                }

                                // ArcText XData stores the arc directly: start angle at index 3,
                                // radius at index 4 (scaled by the block's X scale), orientation
                                // at index 5 and a flag at index 7. A flag of 1 becomes 2 and any
                                // other value becomes 0 before it is passed to the text angle
                                // routine.
                                if (xdType.Contains("ArcText"))
                                {
                                    rdPnt =new Point3d(pnt.X,pnt.Y,0);
                                    strAng =(double)SMEED.ResultBufferGetValueAt(rbArcText,3);
                                    radi =blockScaleX*(double)SMEED.ResultBufferGetValueAt(rbArcText,4);
                                    orient =(string)SMEED.ResultBufferGetValueAt(rbArcText,5);
                                    cntpt = SMPoints.Polar(rdPnt,strAng,radi);
                                    lce =(int)SMEED.ResultBufferGetValueAt(rbArcText,7);
                                    if (1 == lce)
                                    {
                                        lce = 2;
                                    }
                                    else
                                    {
                                        lce = 0;
                                    }
                                }
                                else
                                {
                                    // Label and annotation XData store a chord instead. Its two
                                    // end points are at indexes 2 and 3, and the first point's Z
                                    // holds a bulge-like value. The arc's radius and mid-angle are
                                    // rebuilt from these.
                                    Point3d vec1 = new Point3d( );
                                    Point3d vec2 = new Point3d( );
                                    double arc=0.0;
                                    double hght=0.0;
                                    double apbc=0.0;
                                    Point3d cpnt = new Point3d( );
                                    double chd=0.0;
                                    double chCntr=0.0;
                                    double cfg=0.0;
                                    hand =(string)SMEED.ResultBufferGetValueAt(rbArcText,9);
                                    vec1 =(Point3d)SMEED.ResultBufferGetValueAt(rbArcText,2);
                                    // The Z value is saved before the points are flattened to Z 0.
                                    hght=vec1.Z;
                                    vec1 = SMPoints.XY2XYZ(vec1,0);
                                    vec2 =(Point3d)SMEED.ResultBufferGetValueAt(rbArcText,3);
                                    vec2 = SMPoints.XY2XYZ(vec2,0);
                                    chd =vec1.DistanceTo(vec2);
                                    chCntr = SMPoints.Angle(vec1,vec2);
                                    // The sagitta is half the chord times that value, and the
                                    // radius is (chord squared + 4·sagitta squared)/(8·sagitta).
                                    // Example: chord 10 and value 0.5 give sagitta 2.5 and radius
                                    // (100+25)/20 = 6.25, times the X scale.
                                    arc = Math.Abs(hght*chd/2);
                                    radi =blockScaleX*((chd*chd+(4*arc*arc))/(arc*8));
                                    cpnt =SMPoints.Polar(vec1,chCntr,(chd/2));
                                    // The sign of the stored value picks which side of the chord
                                    // the centre lies on. The distance arc−radi is negative
                                    // whenever the radius exceeds the sagitta, and that flips the
                                    // step to the opposite direction.
                                    if (0 < hght)
                                    {
                                        rdPnt =SMPoints.Polar(cpnt,(chCntr-SMMath.DTR(90)),(arc-radi));
                                    }
                                    else
                                    {
                                        rdPnt =SMPoints.Polar(cpnt,(chCntr+SMMath.DTR(90)),(arc-radi));
                                    }
                                    apbc =SMMath.AATR(SMPoints.Angle(rdPnt,vec1),SMPoints.Angle(rdPnt,vec2));
                                    // Half the swept angle is added to the angle toward the first
                                    // end point, which gives the direction of the arc's middle as
                                    // seen from the centre.
                                    strAng =(apbc/2)+SMPoints.Angle(rdPnt,vec1);
                                    // Once the angle and radius are known, the centre is reset to
                                    // the block's insertion point. The rebuilt centre was only
                                    // needed to find the mid-angle.
                                    rdPnt =new Point3d(pnt.X,pnt.Y,0);
                                    orient=(string)SMEED.ResultBufferGetValueAt(rbArcText,8);
                                    cntpt = SMPoints.Polar(rdPnt,strAng,radi);
                                    cfg =SMMath.NormR(strAng+twist);
                                    // Text angles are tested against the window from 10° to 190°
                                    // after the view twist. With "V" in the orientation, the text
                                    // height is added to the radius when the angle lies inside
                                    // that window, and without it, when the angle lies outside.
                                    // Example: an angle of 90° with orientation "V" makes the
                                    // radius grow by one text height.
                                    if ( orient.Contains("V"))
                                    {
                                        if (cfg <= SMMath.DTR(10) || (Math.PI+SMMath.DTR(10) < cfg))
                                        {}
                                        else
                                        {radi =txtHgt+radi;}
                                    }
                                    else
                                    {
                                        if (cfg <= SMMath.DTR(10) || (Math.PI+SMMath.DTR(10) < cfg))
                                        {radi =txtHgt+radi;}
                                        else
                                        {}
                                    }
                                    lce =(int)SMEED.ResultBufferGetValueAt(rbArcText,11);
                                    if (1 == lce)
                                    {
                                        lce = 2;
                                    }
                                    else
                                    {
                                        lce = 0;
                                    }
                                }
                                // The angle from the centre to the mid-point of the arc, plus the
                                // block rotation, becomes the angle the mask is centred on.
                                endAng = SMPoints.Angle(rdPnt,cntpt);
                                strAng =endAng+rotation;

                                string masksiz =SMTools.GetEnv("Anno:MaskOffset");
                                double wper = 0.0;
                                // An unset mask offset falls back to 0.1 text heights of margin.
                                if ( "" == masksiz)
                                {
                                    wper = 0.1;
                                }
                                else
                                {
                                    wper = Convert.ToDouble(masksiz);
                                }
                                double offset =txtHgt*wper;
                                double span =0.0;
                                // hand is only read in the label branch, so ArcText blocks always
                                // use span = radi. Codes 1 to 7 shift the radius by a fixed number
                                // of text heights, for example code 2 adds 2 heights, and any
                                // other value leaves it unchanged.
                                if ( "1" == hand)
                                {
                                    span =radi+(3.5*txtHgt);
                                }
                                else if ( "2" == hand)
                                {
                                    span =radi+(2*txtHgt);
                                }
                                else if ( "3" == hand)
                                {
                                    span =radi+(0.5*txtHgt);
                                }
                                else if ( "4" == hand)
                                {
                                    span =radi+(-1.5*txtHgt);
                                }
                                else if ( "5" == hand)
                                {
                                    span =radi+(-3*txtHgt);
                                }
                                else if ( "6" == hand)
                                {
                                    span =radi+(-4.5*txtHgt);
                                }
                                else if ( "7" == hand)
                                {
                                    span =radi+(-0.5*txtHgt);
                                }
                                else
                                {
                                    span =radi;
                                }
                                // txtAngp is the angle the text covers at radius span. The mask
                                // runs from half of it before the centre angle to half of it
                                // after. Example: 0.6 rad centred on 1.0 rad gives 0.7 to 1.3 rad.
                                double txtAngp =SMText.smTxtArcAng(span,txt,txtStl,txtHgt,txtWth,txtOblq,lce);
                                double sa =SMMath.NormR(strAng-(txtAngp/2));
                                double ea =SMMath.NormR(strAng+(txtAngp/2));
                                Point3d vnctr = (Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR");
                                // The text is measured unrotated at the view centre. Only the Y
                                // extents are passed on, as the lower and upper bounds of the band
                                // that MaskArc builds.
                                Extents3d ext = SMText.textBox(txt,vnctr,0,AttachmentPoint.BottomLeft,txtStl,txtHgt,txtWth,txtOblq);
                                Point3d minpnt = ext.MinPoint;
                                Point3d maxpnt = ext.MaxPoint;
                                double txtHgtA = maxpnt.Y;
                                double txtHgtB = minpnt.Y;
                                maskId =MaskArc(sa,ea,rdPnt,span,txtHgt,txtHgtB,txtHgtA,obj,offset);
                                }
                            }
                        }
                        else
                        {
                            // A block with no arc-text XData has each attribute masked with its
                            // own rectangle. MaskText does not group attributes, so all the masks
                            // are grouped here with the block, and the block is moved above them.
                            if (0 < attCol.Count)
                            {
                                foreach (ObjectId attrefId in attCol)
                                {
                                    DBObject attrefObj  = trans.GetObject(attrefId,OpenMode.ForWrite);
                                    maskId =MaskText(attrefObj);
                                    if (maskId != ObjectId.Null)
                                    {
                                        objgrp.Add(maskId);
                                    }
                                }
                                SMTools.SetEnv("Anno:UnMaskColor", "", "");
                                SMTools.SetEnv("Anno:UnMaskType", "", "");

                                // The block is drawn on top and grouped only when at least one
                                // attribute was actually masked. Hidden or zero-width attributes
                                // return ObjectId.Null and are not added.
                                if (0 < objgrp.Count)
                                {
                                    SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                                    objgrp.Add(obj.ObjectId);
                                    SMGroup.smGroup("*","",objgrp);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    trans.Commit();
                }
            }
            return;
        }
        /// <summary>
        /// Removes a mask and returns true when anything was changed. Dimensions get Dimtfill 0,
        /// multileaders have their background colour turned off, and MText has its background fill
        /// turned off. For DBText, MText and BlockReference, every group in the drawing that
        /// contains the object loses its Wipeout and Hatch members, and the group itself is erased.
        /// The object itself is never erased. On any exception the transaction is still committed,
        /// and the flag gathered so far is returned.
        /// </summary>
        public static bool UnMask( ObjectId objId )
        {
            Database database = AutoCADApplicationManager.WorkingDatabase;
            List<string> objectTypeList = new List<string>(new string[] {"DBText", "MText","BlockReference","Dimension","MLeader"});
            List<string> maskTypeList = new List<string>(new string[] {"Wipeout", "Hatch"});
            List<string> grplstProc = new List<string>();
            string objectType = "";
            bool brTxt = false;
            using (Transaction transaction = AutoCADApplicationManager.StartTransaction())
            {
                // The group dictionary is opened before the try block, so a failure here is not
                // caught by the handler below.
                DBDictionary grpDict = transaction.GetObject(database.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                try
                {
                    DBObject obj = transaction.GetObject(objId,OpenMode.ForWrite);
                    objectType = obj.GetType().Name;
                    // Dimension subclasses are handled here by Contains, before the exact-name
                    // list below, because their type names are never exactly "Dimension".
                    if (objectType.Contains("Dimension"))
                    {
                        var dim = obj as Autodesk.AutoCAD.DatabaseServices.Dimension;
                        dim.Dimtfill = 0;
                        brTxt = true;
                    }

                    else if (objectType == "MLeader")
                    {
                        MLeader mld = obj as MLeader;
                        try
                        {
                            if (mld != null)
                            {
                                Autodesk.AutoCAD.DatabaseServices.MText mtxt = mld.MText;
                                // Only UseBackgroundColor is turned off here; BackgroundFill stays
                                // as Mask set it.
                                mtxt.UseBackgroundColor = false;
                                mld.MText = mtxt;
                                brTxt = true;
                            }
                        }
                        catch
                        {
                        }
                    }

                    else if (objectTypeList.Contains(objectType))
                    {
                        if (objectType == "MText")
                        {
                            MText mtxt = obj as MText;
                            mtxt.BackgroundFill = false;
                            brTxt = true;
                        }
                        // Every group is checked, so a mask grouped with the object by MaskText,
                        // MaskArc or the attribute branch of Mask is found wherever it sits.
                        foreach (DBDictionaryEntry drg in grpDict)
                        {
                            bool erase = false;
                            ObjectId grpid = drg.Value;
                            Group group = transaction.GetObject(grpid, OpenMode.ForWrite) as Group;
                            ObjectId[] oids = group.GetAllEntityIds();
                            string grpnm = group.Name;
                            if (grplstProc.Contains(grpnm))
                            {
                            }
                            else
                            {
                                // This first pass only tests membership. Members are touched only
                                // when the object is in this group.
                                foreach (ObjectId oi in oids)
                                {
                                    ObjectId oidl = oi;
                                    if (oidl == objId)
                                    {
                                        erase = true;
                                        break;
                                    }
                                };
                                if (erase == true)
                                {
                                    // Only Wipeout and Hatch members are erased. The text, block
                                    // or other members stay in the drawing after their group is
                                    // erased.
                                    foreach (ObjectId oi in oids)
                                    {
                                        ObjectId oidl = oi;
                                        obj = transaction.GetObject(oidl,OpenMode.ForWrite);
                                        objectType = obj.GetType().Name;
                                        if (maskTypeList.Contains(objectType))
                                        {
                                            obj.Erase( );
                                        }
                                    }

                                    group.Erase( );
                                    brTxt = true;
                                }
                            }
                        }
                    }
                    transaction.Commit( );
                    return brTxt;
                }
                catch
                {
                    transaction.Commit( );
                    return brTxt;
                }
            }
        }

        /// <summary>
        /// Builds a rectangular Wipeout or solid Hatch around one DBText, MText or visible
        /// AttributeReference and returns its id. It returns ObjectId.Null for other types, for
        /// hidden or zero-width attributes, and for an unknown mask type. DBText and MText are
        /// grouped with their mask and moved to the top here. Attributes are not, so the caller can
        /// group them with their block.
        /// </summary>
        private static
        ObjectId MaskText( DBObject obj )
        {
            string replythis = "";
            string rep = "Wipeout";
            // The mask type comes from the per-call Anno:UnMaskType override if it is set, then
            // from the drawing's AnnoMaskType. If neither is set, the SetEnv result is stored in
            // the drawing and read back. Only "Solid" and "Wipeout" produce a mask.
            if ("" != SMTools.GetEnv("Anno:UnMaskType"))
            {
                rep = SMTools.GetEnv("Anno:UnMaskType");
            }
            else if ("" != SMTools.GetDwg("AnnoMaskType", ""))
            {
                rep = SMTools.GetDwg("AnnoMaskType", "" );
            }
            else
            {
                replythis = SMTools.SetEnv("Anno:UnMaskType","Wipeout","Solid Wipeout");
                SMTools.SetDwg("AnnoMaskType",replythis);
                rep = SMTools.GetDwg("AnnoMaskType", "" );
            };
            // The colour only matters for Solid masks. Each branch resolves it from the override,
            // the drawing's AnnoMaskColor or the value 157, and stores it in the drawing when
            // nothing was stored yet.
            string maskClr = SMTools.GetEnv("Anno:UnMaskColor");

            if ("" == maskClr)
            {
                if ("Solid" == SMTools.GetDwg("AnnoMaskColor", ""))
                {
                    SMTools.SetDwg("AnnoMaskColor",SMTools.SetEnv("Anno:MaskColor","157",""));
                    maskClr = SMTools.GetDwg("AnnoMaskColor","157");
                }
                else if ("" != SMTools.GetDwg("AnnoMaskColor", ""))
                {
                    replythis =SMTools.SetEnv("Anno:MaskColor",SMTools.GetDwg("AnnoMaskColor", ""),"");
                    maskClr = SMTools.GetDwg("AnnoMaskColor","157");
                }
                else
                {
                    replythis =SMTools.SetEnv("Anno:MaskColor","157","");
                    SMTools.SetDwg("AnnoMaskColor",replythis);
                    maskClr = SMTools.GetDwg("AnnoMaskColor","");
                }
            }
            else
            {
                maskClr = SMTools.SetEnv("Anno:UnMaskColor","157","");
            }

            // The type name, not the cast result, picks the branch below. Each branch reads layer,
            // rotation, height and the insertion point that the rectangle is built from.
            string objtype = obj.GetType().Name.ToString();
            DBText txt = obj as DBText;
            AttributeReference attref = obj as AttributeReference;
            MText mtxt = obj as MText;
            Point3d topRightPnt = new Point3d();
            Point3d topLeftPnt = new Point3d();
            Point3d botRightPnt = new Point3d();
            Point3d pnt = new Point3d();
            Extents3d extMaskTxt = new Extents3d();
            ObjectIdCollection grpObjs = new ObjectIdCollection();
            Point3d minpnt = new Point3d();
            Point3d maxpnt = new Point3d();
            double rot = 0.0;
            double hgt = 0.0;
            double offst =0.0;
            Point3dCollection ptsp = new Point3dCollection();
            double wp;
            ObjectId layerIdTxt =ObjectId.Null;
            bool masky = true;
            double PIbyTwo = (Math.PI/2);
            if (objtype == "AttributeReference")
            {
                layerIdTxt =attref.LayerId;
                rot =attref.Rotation;
                hgt =attref.Height;
                pnt =attref.Position;
                Autodesk.AutoCAD.DatabaseServices.Entity obje = obj as Autodesk.AutoCAD.DatabaseServices.Entity;
                bool vis = obje.Visible;
                if (vis == true)
                {
                    extMaskTxt = SMText.textBox(obj);
                    minpnt = extMaskTxt.MinPoint;
                    maxpnt = extMaskTxt.MaxPoint;
                    // An attribute whose box has no width gets no mask, and neither does an
                    // invisible one.
                    if (0.0 == minpnt.X - maxpnt.X)
                    {
                        masky = false;
                    }
                }
                else
                {
                    masky = false;
                }
            }
            else if (objtype == "DBText")
            {
                layerIdTxt =txt.LayerId;
                rot =txt.Rotation;
                hgt =txt.Height;
                pnt =txt.Position;
                extMaskTxt = SMText.textBox(obj);
            }
            else if (objtype == "MText")
            {
                layerIdTxt =mtxt.LayerId;
                rot =mtxt.Rotation;
                hgt =mtxt.TextHeight;
                extMaskTxt = SMText.textBox(obj);
                pnt =mtxt.Location;
                double dirx = mtxt.ActualWidth;
                double diry = mtxt.ActualHeight;
                // ange points backwards and angn points down along the MText rotation. The switch
                // moves the location to the bottom-left corner of the text box for the given
                // attachment point. Example: MiddleCenter with width 10 and height 4 moves 2 down
                // and 5 left.
                double ange = rot + SMMath.DTR(180);
                double angn = rot + SMMath.DTR(270);
                var maskAt = mtxt.Attachment;
                string maskAttch = maskAt.ToString();
                switch (maskAttch)
                {
                    case "TopLeft":
                        {
                            pnt =SMPoints.Polar(pnt,angn,diry);
                            break;
                        }
                    case "TopCenter":
                        {
                            pnt =SMPoints.Polar(pnt,angn,diry);
                            pnt =SMPoints.Polar(pnt,ange,dirx/2);
                            break;
                        }
                    case "TopRight":
                        {
                            pnt =SMPoints.Polar(pnt,angn,diry);
                            pnt =SMPoints.Polar(pnt,ange,dirx);
                            break;
                        }
                    case "MiddleLeft":
                        {
                            pnt =SMPoints.Polar(pnt,angn,diry/2);
                            break;
                        }
                    case "MiddleCenter":
                        {
                            pnt =SMPoints.Polar(pnt,angn,diry/2);
                            pnt =SMPoints.Polar(pnt,ange,dirx/2);
                            break;
                        }
                    case "MiddleRight":
                        {
                            pnt =SMPoints.Polar(pnt,angn,diry/2);
                            pnt =SMPoints.Polar(pnt,ange,dirx);
                            break;
                        }
                    case "BottomLeft":
                        {
                            break;
                        }
                    case "BottomCenter":
                        {
                            pnt =SMPoints.Polar(pnt,ange,dirx/2);
                            break;
                        }
                    // The default case covers BottomRight and any other value: it moves left by
                    // the full width only.
                    default:
                        {
                            pnt =SMPoints.Polar(pnt,ange,dirx);
                            break;
                        }
                }
            }
            else
            {
                masky = false;
            }
            if (masky == true)
            {
                // The margin is taken from the text height before hgt is overwritten with the box
                // height two lines below. Example: height 2.5 and offset 0.10 give a margin of
                // 0.25 on every side.
                offst =hgt*Convert.ToDouble(SMTools.SetEnv("Anno:MaskOffset","0.10"," "));
                minpnt = extMaskTxt.MinPoint;
                maxpnt = extMaskTxt.MaxPoint;
                wp = maxpnt.X - minpnt.X;
                hgt = maxpnt.Y - minpnt.Y;
                // The extents are used as offsets from the insertion point along the text
                // direction and its perpendicular. This moves the point to the box's lower-left
                // corner, less the margin, and then drops Z to 0.
                pnt =SMPoints.Polar(pnt,rot,minpnt.X-offst);
                pnt =SMPoints.Polar(pnt,SMMath.NormR(rot+PIbyTwo),minpnt.Y-offst);
                pnt = new Point3d(pnt.X,pnt.Y,0);
                botRightPnt = SMPoints.Polar(pnt,rot,wp+(2*offst));
                topLeftPnt =SMPoints.Polar(pnt,SMMath.NormR(rot+PIbyTwo),hgt+(2*offst));
                topRightPnt =SMPoints.Polar(botRightPnt,SMMath.NormR(rot+PIbyTwo),hgt+(2*offst));
                // Corners are added in order lower-left, lower-right, upper-right, upper-left, so
                // they trace the rotated box as one closed outline.
                ptsp.Clear( );
                ptsp.Add(pnt);
                ptsp.Add(botRightPnt);
                ptsp.Add(topRightPnt);
                ptsp.Add(topLeftPnt);
            }
            if (masky == false)
            {
                return ObjectId.Null;
            }
            else if ( rep == "Solid" )
            {
                // A closed polyline is drawn as the hatch boundary. The SOLID hatch is seeded at
                // the lower-left corner projected to the XY plane, placed on the text's layer and
                // given the resolved colour number.
                ObjectId olyId = SMLines.smPLine(ptsp,0,true);
                ObjectId sldId = SMObjects.smHatch(olyId,new ObjectIdCollection(),false,false,"SOLID",1,0,pnt.Convert2d(new Plane(Point3d.Origin,Vector3d.XAxis,Vector3d.YAxis)),layerIdTxt,Convert.ToInt16(maskClr));
                if (objtype == "DBText" || objtype == "MText")
                {
                    grpObjs.Clear( );
                    grpObjs.Add(obj.ObjectId);   // old obj
                    grpObjs.Add(sldId);   // new solid hatch
                    SMGroup.smGroup("*","",grpObjs);
                    SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                }
                return (sldId);
            }
            else if ( rep == "Wipeout" )
            {
                // A Wipeout uses colour 256, which is ByLayer in AutoCAD's colour index, on the
                // text's layer.
                ObjectId wpoutId = SMObjects.smWipeout(ptsp,layerIdTxt,Convert.ToInt16(256));
                if (objtype == "DBText" || objtype == "MText")
                {
                    grpObjs.Clear( );
                    grpObjs.Add(obj.ObjectId);   // old obj
                    grpObjs.Add(wpoutId);   // new wipeout
                    SMGroup.smGroup("*","",grpObjs);
                    SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                }
                return (wpoutId);
            }
            else
            {
                return (ObjectId.Null);
            }
        }

        /// <summary>
        /// Builds a curved band mask for arc text, centred on radPnt, between angles stAng and
        /// edAng. The band's inner and outer radii come from rad, the offset and the text's lower
        /// and upper bounds. The mask is always grouped with obj, and obj is moved to the top. The
        /// function returns ObjectId.Null when the band has no segments or the mask type is
        /// unknown.
        /// </summary>
        private static
        ObjectId MaskArc(double stAng, double edAng, Point3d radPnt, double rad, double txtHgt, double txtHgtB, double txtHgtA, DBObject obj, double offset)
        {
            string replythis = "";
            string rep = "Wipeout";
            // Mask type and colour are resolved the same way as in MaskText.
            if ("" != SMTools.GetEnv("Anno:UnMaskType"))
            {
                rep = SMTools.GetEnv("Anno:UnMaskType");
            }
            else if ("" != SMTools.GetDwg("AnnoMaskType", ""))
            {
                rep = SMTools.GetDwg("AnnoMaskType", "" );
            }
            else
            {
                replythis = SMTools.SetEnv("Anno:UnMaskType","Wipeout","Solid Wipeout");
                SMTools.SetDwg("AnnoMaskType",replythis);
                rep = SMTools.GetDwg("AnnoMaskType", "" );
            };
            string maskClr = SMTools.GetEnv("Anno:UnMaskColor");

            if ("" == maskClr)
            {
                if ("Solid" == SMTools.GetDwg("AnnoMaskColor", ""))
                {
                    SMTools.SetDwg("AnnoMaskColor",SMTools.SetEnv("Anno:MaskColor","157",""));
                    maskClr = SMTools.GetDwg("AnnoMaskColor","157");
                }
                else if ("" != SMTools.GetDwg("AnnoMaskColor", ""))
                {
                    replythis =SMTools.SetEnv("Anno:MaskColor",SMTools.GetDwg("AnnoMaskColor", ""),"");
                    maskClr = SMTools.GetDwg("AnnoMaskColor","157");
                }
                else
                {
                    replythis =SMTools.SetEnv("Anno:MaskColor","157","");
                    SMTools.SetDwg("AnnoMaskColor",replythis);
                    maskClr = SMTools.GetDwg("AnnoMaskColor","");
                }
            }
            else
            {
                maskClr = SMTools.SetEnv("Anno:UnMaskColor","157","");
            }
            // sweepAng * rad is the arc length, and one segment is made for every 4 units of it,
            // or every 6 units when the radius is 50 or more. Example: a sweep of 0.5 rad at
            // radius 20 gives floor(10/4) = 2 segments. A sweep of zero or less gives no mask.
            double sweepAng = SMMath.AATR(stAng,edAng);
            int cp;
            if ( 0 < sweepAng)
            {
                if (rad < 50)
                {
                    cp = Convert.ToInt16(System.Math.Floor(sweepAng*rad/4));
                }
                else
                {
                    cp = Convert.ToInt16(System.Math.Floor(sweepAng*rad/6));
                }
            }
            else
            {
                cp = 0;
            }

            // A positive txtHgt puts the inner edge at rad + lower bound − offset and the outer
            // edge at rad + upper bound + offset. A negative txtHgt mirrors this around rad.
            double offPnt = txtHgt<0?rad+offset-txtHgtB:rad-offset+txtHgtB;
            // The per-call overrides are reset before cp is checked, so they are cleared even when
            // no mask is built.
            SMTools.SetEnv("Anno:UnMaskColor", "", "");
            SMTools.SetEnv("Anno:UnMaskType", "", "");
            if ( cp > 0)
            {
            Entity nObj = obj as Entity;
            ObjectId layerIdTxt = nObj.LayerId;
            Point3dCollection ptsp = new Point3dCollection();
            ObjectIdCollection grpObjs = new ObjectIdCollection();

            // At least two segments are used, so even a short band follows the curve.
            cp = cp<=1?2:cp;
            double stepAng = sweepAng/cp;

            // The outline runs out along the inner arc in cp steps, crosses to the outer radius at
            // the end angle, and runs back along the outer arc. This gives 2·cp+2 points. Example:
            // cp 2 gives 3 inner points and 3 outer points.
            Point3d pnto = SMPoints.Polar(radPnt,stAng,offPnt);
            // The first inner point is kept as the seed point for a Solid hatch.
            Point3d pnt1 = new Point3d(pnto.X,pnto.Y,pnto.Z);
            ptsp.Add(pnto);
            for (int i=0; i<cp; i++)
            {
                // stAng is advanced in place, so after this loop it holds the end angle that the
                // outer arc starts from.
                stAng=stAng+stepAng;
                pnto = SMPoints.Polar(radPnt,stAng,offPnt);
                ptsp.Add(pnto);
            }
            double offPnt1 = txtHgt<0?rad-txtHgtA-offset:rad+txtHgtA+offset;
            pnto = SMPoints.Polar(radPnt,stAng,offPnt1);
            ptsp.Add(pnto);

            for (int i=0; i<cp; i++)
            {
                stAng=stAng-stepAng;
                pnto = SMPoints.Polar(radPnt,stAng,offPnt1);
                ptsp.Add(pnto);
            }
            if (0 == ptsp.Count)
            {
                return ObjectId.Null;
            }
            else if ( rep == "Solid" )
            {
                ObjectId olyId = SMLines.smPLine(ptsp,0,true);
                ObjectId sldId = SMObjects.smHatch(olyId,new ObjectIdCollection(),false,false,"SOLID",1,0,pnt1.Convert2d(new Plane(Point3d.Origin,Vector3d.XAxis,Vector3d.YAxis)),layerIdTxt,Convert.ToInt16(maskClr));
                grpObjs.Clear( );
                grpObjs.Add(obj.ObjectId);   // old obj
                grpObjs.Add(sldId);   // new solid hatch
                SMGroup.smGroup("*","",grpObjs);
                SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                return(sldId);
            }
            else if ( rep == "Wipeout" )
            {
                ObjectId wpoutId = SMObjects.smWipeout(ptsp,layerIdTxt,Convert.ToInt16(256));
                grpObjs.Clear( );
                grpObjs.Add(obj.ObjectId);   // old obj
                grpObjs.Add(wpoutId);   // new wipeout
                SMGroup.smGroup("*","",grpObjs);
                SMTools.Draworder(obj.ObjectId,ObjectId.Null,SMTools.draworderType.MoveToTop);
                return(wpoutId);
            }
            else
            {
                return(ObjectId.Null);
            }
            }
            else
            {
                return (ObjectId.Null);
            }
        }
    }
}
