using System;
using System.Collections.Generic;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;

using SMO = VellaVo.ACADTools.SMObjects;

namespace VellaVo.ACADTools
{
    public class SMElevation
    {
        private class IdxText
        {
            public string idx = "";
            public string text = "";

            public IdxText(string cIdx, string cText)
            {
                idx = cIdx;
                text = cText;
            }
        }

        public static string OffsetText(string offOn, string offPrf, string offSuf)
        {
            if ("1" == offOn)
                return offPrf + "?" + offSuf;
            else
                return "";
        }
        public static void UpdElevLbl(AcDb.ObjectId objId, bool prompt)
        {
            string sAppName = "", staTxt = "", elvTxt = "", offTxt = "", offUcs = "", objTyp = "", bName = "";
            AcDb.ResultBuffer rBuf = new AcDb.ResultBuffer();
            double elv = 0;
            double offs = 0;
            double offOUcs = 0;
            int dPos = SMSetup.GetStationDelimiterPosition();
            List<string> oList = new List<string>() { "0", "1"};
            AcGe.Point3d chkOrig = new AcGe.Point3d();
            bool c3d = SMSetup.IsCivil3D();
            bool doIt = true;
            sAppName = SMEED.GetAppName(objId);
            if (sAppName == "LorreZo_ElevationLabel")
            {
                using (AcDb.Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    AcDb.Polyline3d ply = null;
                    try
                    {
                        AcDb.BlockReference bRef;
                        bRef = tr.GetObject(objId, AcDb.OpenMode.ForRead) as AcDb.BlockReference;
                        objTyp = bRef.GetType().Name;
                        bName = SMBlocks.DynBlkName(bRef);

                        rBuf = SMEED.GetXData(bRef, "LorreZo_ElevationLabel");

                        if (rBuf != null)
                        {
                            sAppName = "LorreZo_ElevationLabel";
                        }
                        else
                        {
                            sAppName = "";
                        }

                        chkOrig = bRef.Position;

                        if (sAppName == "LorreZo_ElevationLabel")
                        {
                            string inTyp;
                            string strHand;
                            string sTsl, sTpr, sTsu, sTta, sTfm, sTew, sTrd;
                            string isOn, offPrf, offSuf, offPrc, adjSl, offAdjOS, offPlc;
                            double elv1AdjS, elv2AdjS;
                            string elv1On, elv1Typ, elv1Typ2, elv1Plc, elv1Prf, elv1Suf, elv1Catl, elv1Trnd, elv1Slp, elv1ASl;
                            string elv2On, elv2Typ, elv2Typ2, elv2Plc, elv2Prf, elv2Suf, elv2Catl, elv2Trnd, elv2Slp, elv2ASl;
                            string elv3On, elv3Typ, elv3Plc, elv3Prf, elv3Suf, elv3Slp, elv3ASl;
                            string elv1Txt;
                            string elv2Txt;
                            string elv3Txt;
                            List<string> lblLst;
                            AcDb.ObjectId plyId = AcDb.ObjectId.Null;

                            inTyp = (string)SMEED.ResultBufferGetValueAt(rBuf, 1);
                            elv1On = (string)SMEED.ResultBufferGetValueAt(rBuf, 23);
                            elv1On = oList.Contains(elv1On) ? elv1On : "0";
                            elv2On = (string)SMEED.ResultBufferGetValueAt(rBuf, 30);
                            elv2On = oList.Contains(elv2On) ? elv2On : "0";
                            elv3On = (string)SMEED.ResultBufferGetValueAt(rBuf, 37);
                            elv3On = oList.Contains(elv3On) ? elv3On : "0";
                            if ("Polyline" == inTyp && ("1" != elv1On || "1" != elv2On || "1" != elv3On))
                            {
                                strHand = (string)SMEED.ResultBufferGetValueAt(rBuf, 2);
                                sTsl = (string)SMEED.ResultBufferGetValueAt(rBuf, 3);
                                sTpr = (string)SMEED.ResultBufferGetValueAt(rBuf, 4);
                                sTsu = (string)SMEED.ResultBufferGetValueAt(rBuf, 5);
                                sTta = (string)SMEED.ResultBufferGetValueAt(rBuf, 6);
                                sTfm = (string)SMEED.ResultBufferGetValueAt(rBuf, 7);
                                sTew = (string)SMEED.ResultBufferGetValueAt(rBuf, 8);
                                sTrd = (string)SMEED.ResultBufferGetValueAt(rBuf, 9);
                                adjSl = (string)SMEED.ResultBufferGetValueAt(rBuf, 10);
                                offUcs = (string)SMEED.ResultBufferGetValueAt(rBuf, 11);
                                elv1AdjS = (double)SMEED.ResultBufferGetValueAt(rBuf, 12);
                                isOn = (string)SMEED.ResultBufferGetValueAt(rBuf, 13);
                                offPlc = (string)SMEED.ResultBufferGetValueAt(rBuf, 14);
                                elv1Typ2 = (string)SMEED.ResultBufferGetValueAt(rBuf, 15);
                                offPrf = (string)SMEED.ResultBufferGetValueAt(rBuf, 16);
                                offSuf = (string)SMEED.ResultBufferGetValueAt(rBuf, 17);
                                offPrc = (string)SMEED.ResultBufferGetValueAt(rBuf, 18);
                                elv2AdjS = (double)SMEED.ResultBufferGetValueAt(rBuf, 19);
                                offAdjOS = (string)SMEED.ResultBufferGetValueAt(rBuf, 20);
                                elv2Typ2 = (string)SMEED.ResultBufferGetValueAt(rBuf, 21);
                                elv1Typ = (string)SMEED.ResultBufferGetValueAt(rBuf, 22);
                                elv1Plc = (string)SMEED.ResultBufferGetValueAt(rBuf, 24);
                                elv1Prf = (string)SMEED.ResultBufferGetValueAt(rBuf, 25);
                                elv1Suf = (string)SMEED.ResultBufferGetValueAt(rBuf, 26);
                                elv1ASl = (string)SMEED.ResultBufferGetValueAt(rBuf, 27);
                                elv1Slp = (string)SMEED.ResultBufferGetValueAt(rBuf, 28);
                                elv2Typ = (string)SMEED.ResultBufferGetValueAt(rBuf, 29);
                                elv2Plc = (string)SMEED.ResultBufferGetValueAt(rBuf, 31);
                                elv2Prf = (string)SMEED.ResultBufferGetValueAt(rBuf, 32);
                                elv2Suf = (string)SMEED.ResultBufferGetValueAt(rBuf, 33);
                                elv2ASl = (string)SMEED.ResultBufferGetValueAt(rBuf, 34);
                                elv2Slp = (string)SMEED.ResultBufferGetValueAt(rBuf, 35);
                                elv3Typ = (string)SMEED.ResultBufferGetValueAt(rBuf, 36);
                                elv3Plc = (string)SMEED.ResultBufferGetValueAt(rBuf, 38);
                                elv3Prf = (string)SMEED.ResultBufferGetValueAt(rBuf, 39);
                                elv3Suf = (string)SMEED.ResultBufferGetValueAt(rBuf, 40);
                                elv3ASl = (string)SMEED.ResultBufferGetValueAt(rBuf, 41);
                                elv3Slp = (string)SMEED.ResultBufferGetValueAt(rBuf, 42);
                                elv1Trnd = (string)SMEED.ResultBufferGetValueAt(rBuf, 50);
                                elv2Trnd = (string)SMEED.ResultBufferGetValueAt(rBuf, 51);
                                elv1Catl = (string)SMEED.ResultBufferGetValueAt(rBuf, 52);
                                elv2Catl = (string)SMEED.ResultBufferGetValueAt(rBuf, 53);
                                offOUcs = (double)SMEED.ResultBufferGetValueAt(rBuf, 54);

                                plyId = AcDb.ObjectId.Null;
                                if ("" != strHand)
                                {
                                    try
                                    {
                                        plyId = SMO.GetObjectIdFromHandle(strHand);
                                        objTyp = SMO.GetObjectTypeName(plyId);
                                        if (objTyp == "Polyline3d")
                                        {
                                            ply = (AcDb.Polyline3d)tr.GetObject(plyId, AcDb.OpenMode.ForRead);
                                        }
                                    }
                                    catch
                                    {
                                        EditorUtils.Write("\nOriginal polyline not found in current drawing. ");
                                        offTxt = OffsetText(isOn, offPrf, offSuf);
                                        elvTxt = "?";
                                    }
                                }
                                else
                                {
                                    EditorUtils.Write("\nOriginal polyline not found in current drawing. ");
                                    offTxt = OffsetText(isOn, offPrf, offSuf);
                                    elvTxt = "?";
                                }

                                if (ply != null)
                                {
                                    double ePrm = ply.EndParam;
                                    AcGe.Point3d chkPt = ply.GetClosestPointTo(chkOrig,
                                        new AcGe.Vector3d(0, 0, 1), false);
                                    double chkPrm = ply.GetParameterAtPoint(chkPt);
                                    elv = chkPt.Z;
                                    offs = SMPoints.XYZ2XY(chkPt).DistanceTo(SMPoints.XYZ2XY(chkOrig));
                                    var chkNorm = ply.GetFirstDerivative(chkPrm);
                                    double chkPtAng = SMMath.LATR(SMPoints.Angle(new AcGe.Point3d(0, 0, 0),
                                        new AcGe.Point3d(chkNorm.X, chkNorm.Y,
                                        chkNorm.Z)));
                                    bool isOk = true;
                                    double chkAng1 = SMMath.LATR(SMMath.NormR(SMPoints.Angle(chkOrig, chkPt)
                                        + SMMath.DTR(90.0)));
                                    double chkAng2 = SMMath.LATR(SMMath.NormR(SMPoints.Angle(chkOrig, chkPt)
                                        - SMMath.DTR(90.0)));

                                    if (SMPoints.XYZ2XY(chkOrig).Equals(SMPoints.XYZ2XY(chkPt))
                                        || (SMMath.smEqual(chkPtAng, chkAng1, 0.0001))
                                        || (SMMath.smEqual(chkPtAng, chkAng2, 0.0001))
                                        || ((0 < chkPrm) && (chkPrm < ePrm)))
                                        isOk = true;
                                    else
                                        isOk = false;

                                    if (isOk)
                                    {
                                        if ("1" == isOn)
                                            offTxt = offPrf +
                                                SMString.RToS(offs, 0, Convert.ToInt32(offPrc)) +
                                                offSuf;
                                    }
                                    else
                                    {
                                        EditorUtils.Write("\nInsetion point not along original polyline. ");
                                        offTxt = OffsetText(isOn, offPrf, offSuf);
                                        elvTxt = "?";
                                    }
                                }
                                else
                                    doIt = false;

                                if (doIt)
                                {
                                    elv1Txt = PrvElv(elv1Typ, elv1On, elv1Prf, elv1Suf, elv1ASl, elv1Slp, offs, elv, elvTxt,
                                        inTyp, elv2Trnd, elv1Trnd, offAdjOS);
                                    elv2Txt = PrvElv(elv2Typ, elv2On, elv2Prf, elv2Suf, elv2ASl, elv2Slp, offs, elv, elvTxt,
                                        inTyp, elv2Trnd, elv1Trnd, offAdjOS);
                                    elv3Txt = PrvElv(elv3Typ, elv3On, elv3Prf, elv3Suf, elv3ASl, elv3Slp, offs, elv, elvTxt,
                                        inTyp, elv2Trnd, elv1Trnd, offAdjOS);

                                    lblLst = WrtTxt(staTxt, offTxt, elv1Txt, elv2Txt, elv3Txt, sTew, offPlc, elv1Plc, elv2Plc, elv3Plc);

                                    UpBlkAtt(bRef, lblLst);
                                    SMObjects.smChgSize(bRef);

                                    if (SMMasking.UnMask(objId))
                                    {
                                        SMMasking.Mask(objId, false);
                                    }
                                }
                            }
                            else
                            {
                                if (!c3d && prompt)
                                {
                                    EditorUtils.Write("\nLorreZo Label NOT updated. Load Civil 3D. ");
                                    doIt = false;
                                }
                                else if (c3d)
                                {
                                    doIt = false;
                                }
                                else
                                {
                                    EditorUtils.Write("\nElevation Label set to Manual or None. Nothing updated. ");
                                    doIt = false;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        tr.Commit();
                    }
                }
            }
        }
        static string elvText(double elev, string elvTxt, double elvAdj, double adjSlp,
            string elvTrnS, string elvPrcS)
        {
            int elvTrn = Convert.ToInt32(elvTrnS);
            int elvPrc = Convert.ToInt32(elvPrcS);
            string txt = "";

            if (elvTxt.Contains("?"))
                return "?";
            else if (0 == elvTrn)
                txt = SMString.RToS(elev + adjSlp + elvAdj, 0, elvPrc);
            else
                txt = SMString.RToS(elev + adjSlp + elvAdj, elvTrn + 1, elvPrc);

            return txt;

        }
        public static string PrvElv(string elvOn, string elvTyp, string elvPrf, string elvSuf, string elvAdjS, string elvSlpS,
            double offt, double elev, string elvTxt, string inTyp, string elvTrn, string elvPrc, string elvAdjOS)
        {
            double elvAdj = Convert.ToDouble(elvAdjS);
            double elvSlp = Convert.ToDouble(elvSlpS);
            double elvAdjO = Convert.ToDouble(elvAdjOS);

            double adjMult = 0.0;
            string elvOut = "";
            if ("0" == elvOn)
            {
                return "";
            }
            else
            {
                if ("1" == elvTyp)
                {
                    elvOut = "";

                }
                else if ("0" == elvTyp && ("Polyline" == inTyp || "Profile" == inTyp))
                {

                    if (0 == offt)
                        adjMult = 0;
                    else if (elvSlp == 0)
                        adjMult = 0;
                    else if (elvAdjO == 0)
                        adjMult = elvSlp / 100.0 * Math.Abs(offt);
                    else if (0 < (elvAdjO + Math.Abs(offt)))
                        adjMult = elvSlp / 100.0 * (elvAdjO + Math.Abs(offt));
                    else
                        adjMult = elvSlp / 100.0 * Math.Abs(offt);

                    elvOut = elvText(elev, elvTxt, elvAdj, adjMult, elvTrn, elvPrc);

                }
                else if ("0" == elvTyp && "Surface" == inTyp)
                {

                    elvOut = elvText(elev, elvTxt, elvAdj, 0, elvTrn, elvPrc);

                }

                if ("1" == elvTyp)
                    return elvPrf + elvSuf;
                else if ("" != elvOut)
                    return elvPrf + elvOut + elvSuf;
                else
                    return "";
            }
        }
        public static List<string> WrtTxt(string station, string offset, string elev1, string elev2, string elev3,
            string staPlc, string offPlc, string elv1Plc, string elv2Plc, string elv3Plc)
        {

            List<string> lblLst = new List<string>();
            var oList = new List<string>() { "0", "1", "2", "3", "4", "5" };
            var texts = new List<SMElevation.IdxText>();

            texts.Add(new SMElevation.IdxText(staPlc, station));
            texts.Add(new SMElevation.IdxText(offPlc, offset));
            texts.Add(new SMElevation.IdxText(elv1Plc, elev1));
            texts.Add(new SMElevation.IdxText(elv2Plc, elev2));
            texts.Add(new SMElevation.IdxText(elv3Plc, elev3));

            foreach (string i in oList)
            {
                string lblTxt = "";
                foreach (SMElevation.IdxText j in texts)
                {
                    string itxt = j.text;
                    string idx = j.idx;
                    if ("" != itxt && i == idx)
                    {
                        if ("" == lblTxt)
                            lblTxt = itxt;
                        else
                            lblTxt = lblTxt + " " + itxt;
                    }
                }
                lblLst.Add(lblTxt);
            }

            return lblLst;
        }
        public static void UpBlkAtt(AcDb.BlockReference blkRef, List<string> lblLst)
        {

            var attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
            var attRef2 = SMBlocks.GetBlkAtt(blkRef, 2);
            var attRef3 = SMBlocks.GetBlkAtt(blkRef, 3);
            var attRef4 = SMBlocks.GetBlkAtt(blkRef, 4);
            var attRef5 = SMBlocks.GetBlkAtt(blkRef, 5);
            var attRef6 = SMBlocks.GetBlkAtt(blkRef, 6);
            var attRef7 = SMBlocks.GetBlkAtt(blkRef, 7);
            var attRef8 = SMBlocks.GetBlkAtt(blkRef, 8);
            var attRef9 = SMBlocks.GetBlkAtt(blkRef, 9);
            var attRef10 = SMBlocks.GetBlkAtt(blkRef, 10);
            var attRef11 = SMBlocks.GetBlkAtt(blkRef, 11);
            var attRef12 = SMBlocks.GetBlkAtt(blkRef, 12);


            attRef1.TextString = lblLst[0];
            attRef2.TextString = lblLst[1];
            attRef3.TextString = lblLst[2];
            attRef4.TextString = lblLst[3];
            attRef5.TextString = lblLst[4];
            attRef6.TextString = lblLst[5];

            attRef7.TextString = lblLst[0];
            attRef8.TextString = lblLst[1];
            attRef9.TextString = lblLst[2];
            attRef10.TextString = lblLst[3];
            attRef11.TextString = lblLst[4];
            attRef12.TextString = lblLst[5];
        }
    }
}
