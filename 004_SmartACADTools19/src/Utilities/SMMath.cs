/*
 * Supplies angle and number helpers and converts arcs between bulge form (two end points plus a
 * bulge) and center form (center, radius and angles). The results go into small classes with
 * public fields. Angles are in radians: NormR keeps them in [0, 2π), AATR measures
 * counterclockwise sweeps, and the arc routines reuse both. smBulge2Arc and the first branch of
 * smArcData use the same sagitta-and-radius construction to find a center. Several methods read
 * the system variables VIEWTWIST, AUPREC or DIMALTF, or the active editor's UCS, at call time, so
 * their results follow the current drawing settings.
 */
namespace VellaVo.ACADTools
{
  #region using directives

  using System.Collections.Generic;
  using Autodesk.AutoCAD.ApplicationServices;
  using Autodesk.AutoCAD.DatabaseServices;
  using Autodesk.AutoCAD.EditorInput;
  using Autodesk.AutoCAD.Geometry;

  #endregion

  public partial class SMMath
  {
    public partial class ArcData
    {
      /// <summary>
      /// smArcData stores its final radius here, which may include a text-height offset, and stores
      /// its left/right choice in direction.
      /// </summary>
      public double radius = 0;
      public double midAng = 0;
      public bool direction = true;

      public ArcData()
      {
        midPnt = new Point3d();
        radPnt = new Point3d();
        radius = 0;
        midAng = 0;
        direction = true;
      }
    }

    public partial class Bulge2Arc
    {
      /// <summary>
      /// Filled by smBulge2Arc. delta is the included angle in radians, length the arc length,
      /// tangent the tangent length and chordBearing the start-to-end angle. The Alt fields are the
      /// same sizes multiplied by DIMALTF.
      /// </summary>
      public double delta = 0;
      public double radius = 0;
      public double length = 0;
      public double tangent = 0;
      public double chordLength = 0;
      public double chordBearing = 0;
      public double radiusAlt = 0;
      public double lengthAlt = 0;
      public double tangentAlt = 0;
      public double chordLengthAlt = 0;

      public Bulge2Arc()
      {
        delta = 0;
        radius = 0;
        length = 0;
        tangent = 0;
        chordLength = 0;
        chordBearing = 0;
        radPnt = new Point3d();
        radiusAlt = 0;
        lengthAlt = 0;
        tangentAlt = 0;
        chordLengthAlt = 0;
        midPnt = new Point3d();
      }
    }

    public partial class Arc2Bulge
    {
      /// <summary>
      /// Set by smArc2Bulge to tan(sweep / 4) of a counterclockwise sweep, so it is never negative
      /// for sweeps in [0, 2π).
      /// </summary>
      public double bulge = 0;
      public Arc2Bulge()
      {
        stPnt = new Point3d();
        edPnt = new Point3d();
        bulge = 0;
      }
    }

    public partial class Arc3Pnts
    {
      /// <summary>
      /// These origin points stay in the result when smArc3Pnts finds no center.
      /// </summary>
      public Arc3Pnts()
      {
        stPnt = new Point3d();
        radPnt = new Point3d();
        edPnt = new Point3d();
      }
    }
    /// <summary>
    /// Converts degrees to radians: 180 gives π and 90 gives π/2.
    /// </summary>
    public static double DTR(double angle)
    {
      return System.Math.PI * (angle / 180);
    }

    public static double RTD(double angle)
    {
      return angle * 180 / System.Math.PI;
    }

    /// <summary>
    /// Converts radians to gradians at 200 per π: π/2 gives 100.
    /// </summary>
    public static double RTG(double angle)
    {
      return angle * 200 / System.Math.PI;
    }

    /// <summary>
    /// Brings an angle into [0, 2π) by adding or subtracting one full turn per recursive call: -π/2
    /// becomes 3π/2 and 5π/2 becomes π/2. NaN fails both tests and comes back unchanged.
    /// </summary>
    public static double NormR(double angle)
    {
      if (angle < 0)
      {
        return NormR(angle + 2 * System.Math.PI);
      }
      else if (2 * System.Math.PI <= angle)
      {
        return NormR(angle - 2 * System.Math.PI);
      }

      return angle;
    }

    /// <summary>
    /// Returns the normalized angle, turned by π when the angle plus VIEWTWIST lies outside the
    /// band from 280° through 0° to 100°. With no twist, 95° stays 95°, 180° becomes 0° and 270°
    /// becomes 90°. The returned angle never has the twist added.
    /// </summary>
    public static double LATR(double angle)
    {
      double curV = (double)Application.GetSystemVariable("VIEWTWIST");

      angle = NormR(angle);

      // The 10° margin shifts both band edges counterclockwise; on-screen angles of exactly 100°
      // and 280° are still kept.
      double REV = DTR(10);

      if ((NormR(angle + curV) <= (System.Math.PI / 2) + REV) ||
        ((3 * System.Math.PI / 2) + REV <= NormR(angle + curV)))
      {
        return angle;
      }

      return NormR(angle + System.Math.PI);
    }
    /// <summary>
    /// Gives the counterclockwise sweep from sangle to eangle. When eangle is smaller, a full turn
    /// is added, so 350° to 10° gives 20°; equal angles give 0. With both inputs in [0, 2π), the
    /// result stays in [0, 2π).
    /// </summary>
    public static double AATR(double sangle, double eangle)
    {
      if (sangle < eangle)
      {
        return (eangle - sangle);
      }
      else if (eangle < sangle)
      {
        return ((2.0 * System.Math.PI) + eangle - sangle);
      }

      return 0.0;
    }

    /// <summary>
    /// Negative precision rounds to tens, hundreds and so on: Round(1234.5, -2) divides by 100 to
    /// get 12.345, rounds that to 12 and returns 1200. System.Math.Round sends midpoints to the
    /// even neighbour, so Round(250, -2) gives 200.
    /// </summary>
    public static double Round(double number, int precision)
    {
      double tDenominator = System.Math.Pow(10, System.Math.Abs(precision));
      double tNumerator = 0;
      double tResult = 0;

      if (precision < 0)
      {
        tNumerator = number / tDenominator;
        tResult = System.Math.Round(tNumerator, 0);
        return tResult * tDenominator;
      }
      else
      {
        return System.Math.Round(number, precision);
      }
    }

    /// <summary>
    /// Truncates toward zero instead of rounding. Fix(1299, -2) gives 1200. Fix(-3.456, 2) keeps
    /// the whole part -3, truncates -45.6 to -45 and returns -3.45.
    /// </summary>
    public static double Fix(double number, int precision)
    {
      double tDenominator = System.Math.Pow(10, System.Math.Abs(precision));
      double tNumerator = 0;
      double tResult = 0;
      if (precision < 0)
      {
        tNumerator = number / tDenominator;
        tResult = System.Math.Truncate(tNumerator);
        return tResult * tDenominator;
      }
      else if (precision == 0)
      {
        return System.Math.Truncate(number);
      }
      else
      {
        double tNumTrunc = 0;
        double tDecPart = 0;
        double tFixedDecPart = 0;

        // The whole part is split off first, so the scaling by 10^precision acts only on the
        // fraction.
        tNumTrunc = System.Math.Truncate(number);
        tDecPart = number - tNumTrunc;
        tFixedDecPart = System.Math.Truncate(tDecPart * tDenominator);
        tFixedDecPart /= tDenominator;

        return (tNumTrunc + tFixedDecPart);
      }
    }

    /// <summary>
    /// Normalizes a radian angle, splits it into whole degrees tD, whole minutes tM and fractional
    /// seconds tS, then rounds it at the precision given by AUPREC. The result is returned in
    /// radians.
    /// </summary>
    public static double RTRnd(double ang)
    {
      ang = RTD(NormR(ang));

      double tD = Fix(ang, 0);
      double tM = (ang - tD) * 60;
      double tS = (tM - Fix(tM, 0)) * 60;

      tM = Fix(tM, 0);

      short dmsPrec = (short)Application.GetSystemVariable("AUPREC");

      // AUPREC 0 rounds to whole degrees, rounding up from 30 minutes, so 30°30' becomes 31°.
      // 359°30' or more becomes 360°, which is returned as 2π rather than 0.
      if (0 == dmsPrec)
      {
        return DTR((30 <= tM) ? (tD + 1) : tD);
      }
      else if (dmsPrec <= 2)
      {
        // AUPREC 1 and 2 both round to whole minutes: 30 or more seconds carry into the minutes,
        // and a 60th minute carries into the degrees, so 12°59'40" becomes 13°00'.
        if (30 <= tS)
        {
          tM++;
        }
      
        if (60 == tM)
        {
          tD++;
          tM = 0;
        }

        return DTR(tD + (tM / 60));
      }
      else
      {
        // AUPREC 3 is treated as 4. The seconds are rounded to dmsPrec - 4 places, so 4 gives
        // whole seconds and 5 gives one decimal. A round-up to 60 seconds carries through the
        // fractional sum.
        if (3 == dmsPrec)
        {
          dmsPrec = 4;
        }

        return DTR(tD + (tM + Round(tS, dmsPrec - 4) / 60) / 60);
      }
    }
    /// <summary>
    /// Approximates the length of the minor arc. s is the chord of half the arc, sqrt(2·r·h) with
    /// sagitta h, and (8s - c)/3 is Huygens' approximation. For r = 1 and c = 2 it gives s = √2 and
    /// about 3.105, against π. A chord longer than 2·rad makes the inner root NaN.
    /// </summary>
    public static double CD2AL(double chord, double rad)
    {
      double s = System.Math.Sqrt(rad * (2 * rad - System.Math.Sqrt((4 * rad * rad) - (chord * chord))));

      double length = ((8 * s) - chord) / 3;
      return length;
    }

    /// <summary>
    /// Compares the absolute difference with fuzz, and a difference exactly equal to fuzz counts as
    /// equal; the default fuzz is 1e-6.
    /// </summary>
    public static bool smEqual(double dbl1, double dbl2, double fuzz = 0.000001)
    {
      double tRes = System.Math.Abs(dbl1 - dbl2);

      return (tRes <= fuzz);
    }

    /// <summary>
    /// Returns 0 when num, rounded to precision places, equals its floor within a tolerance one
    /// place finer than precision (1e-9 beyond 8 places); otherwise returns precision.
    /// NumDP(3.0004, 3) rounds to 3.000, which matches the floor 3 within 1e-4, so it gives 0.
    /// NumDP(3.25, 2) gives 2.
    /// </summary>
    public static int NumDP(double num, int precision)
    {
      double tRnd = Round(num, precision);
      double tFuzz = 0.0;

      if (!(precision > 8))
      {
        tFuzz = System.Math.Pow(10, -1 - precision);
      }
      else
      {
        tFuzz = 0.000000001;
      }

      double tfl = System.Math.Floor(num); // floor

      if (smEqual(tRnd, tfl, tFuzz))
      {
        return 0;
      }
      else
      {
        return precision;
      }
    }

    /// <summary>
    /// Rebuilds arc placement data from a result buffer: value 0 is a name that selects one of two
    /// layouts. Returns the midpoint, the center, a radius and a left/right flag. A name in neither
    /// list returns the ArcData defaults.
    /// </summary>
    public static ArcData smArcData(ResultBuffer rb, double txtHgt)
    {
      List<string> viewportIFs = new List<string>(new string[] { "LorreZoing_Annotation", "LorreZo_Label" });

      List<string> arcSymCrvIFs = new List<string>(new string[] { "LorreZo_ArcText", "LorreZoing_ArcText" });

      string name = (string)SMEED.ResultBufferGetValueAt(rb, 0);

      ArcData data = new ArcData();

      Point3d midPnt = new Point3d();
      Point3d radPnt = new Point3d();
      Point3d stPnt = new Point3d();
      Point3d edPnt = new Point3d();

      double radius = 0;
      double midAng = 0;
      string dirTxt = "";
      string Just = "";
      double ang1 = 0;
      double chordLength = 0;
      bool leftDir = true;

      double ang_viewtwist = 0;

      double deltaAng = 0, carc = 0, ang3 = 0, s = 0, l = 0;
      Point3d pt_midd = new Point3d();

      double ang2 = 0;

      ang_viewtwist = (double)Application.GetSystemVariable("VIEWTWIST");

      // First layout: values 2 and 3 are the chord ends, value 8 is the direction text and value 9
      // the justification code. The Z of value 2 carries the bulge and is read before the point
      // passes through XY2XYZ.
      if (viewportIFs.Contains(name))
      {
        // viewport data
        dirTxt = (string)SMEED.ResultBufferGetValueAt(rb, 8);

        Just = (string)SMEED.ResultBufferGetValueAt(rb, 9);

        stPnt = (Point3d)SMEED.ResultBufferGetValueAt(rb, 2);
        radius = stPnt.Z;
        stPnt = SMPoints.XY2XYZ(stPnt, 0);

        edPnt = (Point3d)SMEED.ResultBufferGetValueAt(rb, 3);
        edPnt = SMPoints.XY2XYZ(edPnt, 0);

        chordLength = stPnt.DistanceTo(edPnt);
        ang2 = SMPoints.Angle(stPnt, edPnt);

        // Same construction as smBulge2Arc: carc is the sagitta |bulge · chord / 2|, and deltaAng
        // holds the radius (c² + 4h²) / (8h).
        carc = System.Math.Abs(radius * chordLength / 2);

        deltaAng = (chordLength * chordLength + 4 * carc * carc) / (carc * 8);

        pt_midd = SMPoints.Polar(stPnt, ang2, chordLength / 2);

        // The center lies on the chord's perpendicular at the signed distance sagitta - radius.
        // For a positive bulge the perpendicular points right of the chord. For arcs smaller than
        // a half circle that distance is negative, which puts the center on the left.
        if (0 < radius)
        {
          radPnt = SMPoints.Polar(pt_midd, ang2 - DTR(90), carc - deltaAng);
        }
        else
        {
          radPnt = SMPoints.Polar(pt_midd, ang2 + DTR(90), carc - deltaAng);
        }

        // l is the counterclockwise sweep from start to end for a positive bulge, otherwise from
        // end to start. Half of it, added to the angle where the sweep begins, gives the direction
        // of the arc's midpoint, which is placed at the radius.
        l = (0 < radius) ? AATR(SMPoints.Angle(radPnt, stPnt), SMPoints.Angle(radPnt, edPnt)) : AATR(SMPoints.Angle(radPnt, edPnt), SMPoints.Angle(radPnt, stPnt));

        ang3 = (l / 2) + ((0 < radius) ? SMPoints.Angle(radPnt, stPnt) : SMPoints.Angle(radPnt, edPnt));

        midPnt = SMPoints.Polar(radPnt, ang3, deltaAng);

        midAng = SMPoints.Angle(radPnt, midPnt);

        s = 0;
        // Justification codes "1" to "7" pick a multiple of the text height (3.5, 2, 0.5, -1.5,
        // -3, -4.5, -0.5); any other code gives 0. The multiple is added to the radius at the end.
        if ("1" == Just)
          s = 3.5;
        else if ("2" == Just)
          s = 2;
        else if ("3" == Just)
          s = .5;
        else if ("4" == Just)
          s = -1.5;
        else if ("5" == Just)
          s = -3;
        else if ("6" == Just)
          s = -4.5;
        else if ("7" == Just)
          s = -.5;
        else
          s = 0;

        // Compute Direction
        ang1 = NormR(midAng + ang_viewtwist);

        // ang1 is the midpoint direction after adding VIEWTWIST. When ang1 is at most 10° or
        // beyond 190°, a "V" in the direction text gives false and no "V" gives true; outside that
        // range the choice is reversed. Whichever case yields true also raises the multiple by
        // one. Example: code "2", no "V" and ang1 = 5° give s = 3, so the radius grows by three
        // text heights.
        if (dirTxt.Contains("V"))
        {
          if (ang1 <= DTR(10) || (System.Math.PI + DTR(10)) < ang1)
          {
            leftDir = false;
          }
          else
          {
            s++;
            leftDir = true;
          }
        }
        else
        {
          if (ang1 <= DTR(10) || (System.Math.PI + DTR(10)) < ang1)
          {
            s++;
            leftDir = true;
          }
          else
          {
            leftDir = false;
          }
        }

        // midPnt was placed before this offset, so it stays on the arc while the returned radius
        // includes the offset.
        deltaAng += s * txtHgt;
      }
      else if (arcSymCrvIFs.Contains(name))
      {
        // arc symbol data
        radPnt = (Point3d)SMEED.ResultBufferGetValueAt(rb, 2);

        midAng = (double)SMEED.ResultBufferGetValueAt(rb, 3);

        deltaAng = (double)SMEED.ResultBufferGetValueAt(rb, 4);

        dirTxt = (string)SMEED.ResultBufferGetValueAt(rb, 5);

        ang1 = NormR(midAng + ang_viewtwist);

        if (dirTxt.Contains("V"))
        {
          if (ang1 <= DTR(10) || (System.Math.PI + DTR(10)) < ang1)
          {
            leftDir = false;
          }
          else
          {
            leftDir = true;
          }
        }
        else
        {
          if (ang1 <= DTR(10) || (System.Math.PI + DTR(10)) < ang1)
          {
            leftDir = true;
          }
          else
          {
            leftDir = false;
          }
        }

        midPnt = SMPoints.Polar(radPnt, midAng, deltaAng);
      }

      data.midPnt = midPnt;
      data.radPnt = radPnt;
      data.radius = deltaAng;
      data.midAng = midAng;
      data.direction = leftDir;

      return data;
    }

    /// <summary>
    /// Turns two end points and a bulge into arc measures. Example: (0,0) to (2,0) with bulge 1
    /// gives chord 2, sagitta 1, radius 1 and center (1,0). The start angle π and end angle 0 give
    /// delta = AATR(π, 0) = π, midpoint (1,-1), length π and tangent 0. A zero bulge makes the
    /// sagitta 0, and the radius division then gives an infinite or NaN double.
    /// </summary>
    public static Bulge2Arc smBulge2Arc(Point3d stPnt, Point3d edPnt, double bulge, bool round = false)
    {
      Bulge2Arc returnval = new Bulge2Arc();

      stPnt = SMPoints.XYZ2XY(stPnt);
      edPnt = SMPoints.XYZ2XY(edPnt);

      double chordLength = stPnt.DistanceTo(edPnt);
      double chordBearing = SMPoints.Angle(stPnt, edPnt);
      double carc = System.Math.Abs(bulge * chordLength / 2);
      double deltaAng = ((chordLength * chordLength) + (4 * carc * carc)) / (8 * carc);

      Point3d pt_middd = SMPoints.Polar(stPnt, chordBearing, chordLength / 2);

      Point3d radPnt = new Point3d();

      if (0 < bulge)
      {
        radPnt = SMPoints.Polar(pt_middd, chordBearing - DTR(90), carc - deltaAng);
      }
      else
      {
        radPnt = SMPoints.Polar(pt_middd, chordBearing + DTR(90), carc - deltaAng);
      }

      // With round set, both center-to-end angles pass through RTRnd first. delta, the midpoint
      // and the length then follow the AUPREC-rounded angles, while the radius and the chord do
      // not.
      double stangle = round? RTRnd(SMPoints.Angle(radPnt, stPnt)): SMPoints.Angle(radPnt, stPnt);
      double enangle = round? RTRnd(SMPoints.Angle(radPnt, edPnt)): SMPoints.Angle(radPnt, edPnt);
      // A positive bulge sweeps counterclockwise from start to end and a negative one from end to
      // start, so delta is never negative and the midpoint angle starts from the end where the
      // sweep begins.
      double delta = (0 < bulge) ? AATR(stangle, enangle) : AATR(enangle, stangle);

      Point3d midPnt = (0 < bulge) ? SMPoints.Polar(radPnt, stangle + (delta / 2), deltaAng) : SMPoints.Polar(radPnt, enangle + (delta / 2), deltaAng);

      double length = delta * deltaAng;

      double tangentLength = 0.0;

      // The tangent length R·tan(delta/2) is used only for arcs smaller than a half circle. At π
      // (within 1e-8) or above, it is 0.
      if (smEqual(delta, System.Math.PI, 0.00000001))
      {
        tangentLength = 0.0;
      }
      else if (delta < System.Math.PI)
      {
        tangentLength = deltaAng * System.Math.Tan(delta / 2);
      }
      else
      {
        tangentLength = 0.0;
      }

      // for dim alt format display
      double rDimScale = (double)Application.GetSystemVariable("DIMALTF");
      // The alternate sizes are the primary ones multiplied by DIMALTF, read at call time; the
      // alternate tangent follows the same below-π rule.
      double radiusAlt = deltaAng * rDimScale;
      double lengthAlt = length * rDimScale;
      double chordLengthAlt = chordLength * rDimScale;
      double tangentLengthAlt = (delta < System.Math.PI && !smEqual(delta, System.Math.PI, 0.00000001)) ? (radiusAlt * System.Math.Tan(delta / 2)) : (0.0);

      returnval.delta = delta;
      returnval.radius = deltaAng; // bulge radius
      returnval.length = length;
      returnval.tangent = tangentLength;
      returnval.chordLength = chordLength;
      returnval.chordBearing = chordBearing;
      returnval.radPnt = radPnt;

      returnval.radiusAlt = radiusAlt;
      returnval.lengthAlt = lengthAlt;
      returnval.tangentAlt = tangentLengthAlt;
      returnval.chordLengthAlt = chordLengthAlt;
      returnval.midPnt = midPnt;

      return returnval;
    }

    /// <summary>
    /// Builds bulge form from a center, a radius and two angles. The end points lie at the radius
    /// from rtPnt, and the bulge is the tangent of a quarter of the counterclockwise sweep. A
    /// quarter arc, sweep π/2, gives tan(π/8) ≈ 0.414; equal angles give 0.
    /// </summary>
    public static Arc2Bulge smArc2Bulge(double startAng, double endAng, Point3d rtPnt, double radius)
    {
      Arc2Bulge returnVal = new Arc2Bulge();

      double sweepAng = AATR(startAng, endAng);

      Point3d stPnt = SMPoints.Polar(rtPnt, startAng, radius);
      Point3d edPnt = SMPoints.Polar(rtPnt, endAng, radius);

      double bulge = System.Math.Tan(sweepAng / 4);

      returnVal.stPnt = stPnt;
      returnVal.edPnt = edPnt;
      returnVal.bulge = bulge;

      return returnVal;
    }

    /// <summary>
    /// Finds the center of the circle through three points where the perpendicular bisectors of
    /// start-mid and mid-end cross. Each bisector is drawn as a 100-unit segment from its chord
    /// midpoint.
    /// </summary>
    public static Arc3Pnts smArc3Pnts(Point3d stPnt, Point3d midPnt, Point3d edPnt)
    {
      Arc3Pnts returnVal = new Arc3Pnts();

      stPnt = SMPoints.XYZ2XY(stPnt);
      midPnt = SMPoints.XYZ2XY(midPnt);
      edPnt = SMPoints.XYZ2XY(edPnt);

      double tAng = SMPoints.Angle(stPnt, midPnt);
      double tAng2 = SMPoints.Angle(midPnt, edPnt);
      double tAng3 = 0;

      Point3d tPt1 = SMPoints.Polar(stPnt, tAng, stPnt.DistanceTo(midPnt) / 2);
      Point3d tPt2 = SMPoints.Polar(tPt1, tAng + (System.Math.PI / 2), 100);

      Point3d tPt3 = SMPoints.Polar(midPnt, tAng2, midPnt.DistanceTo(edPnt) / 2);
      Point3d tPt4 = SMPoints.Polar(tPt3, tAng2 + (System.Math.PI / 2), 100);

      Point3d tPt5 = new Point3d();

      if (SMPoints.Inters(tPt1, tPt2, tPt3, tPt4, out tPt5))
      {
        tAng = SMPoints.Angle(tPt5, stPnt);
        tAng2 = SMPoints.Angle(tPt5, midPnt);
        tAng3 = SMPoints.Angle(tPt5, edPnt);

        double delAng = AATR(tAng, tAng2);
        double delAng2 = AATR(tAng2, tAng3);
        double delAng3 = AATR(tAng, tAng3);

        // If the counterclockwise sweeps start→mid and mid→end add up to start→end (within 1e-4),
        // a counterclockwise path from start reaches mid before end, so the order is kept.
        // Otherwise start and end are swapped, so the stored arc runs counterclockwise through
        // midPnt.
        if (smEqual(delAng + delAng2, delAng3, 0.0001))
        {
          returnVal.stPnt = stPnt;
          returnVal.edPnt = edPnt;
          returnVal.radPnt = tPt5;
        }
        else
        {
          returnVal.stPnt = edPnt;
          returnVal.edPnt = stPnt;
          returnVal.radPnt = tPt5;
        }
      }

      return returnVal;
    }

    /// <summary>
    /// Starts from double.MinValue, so an empty argument list returns double.MinValue.
    /// </summary>
    public static double smMax(params double[] nums)
    {
      double returnVal = double.MinValue;

      for (int i = 0; i < nums.Length; i++)
      {
        returnVal = System.Math.Max(returnVal, nums[i]);
      }

      return returnVal;
    }

    /// <summary>
    /// Returns the angle that AngleOnPlane gives for the vector pt1→pt2 on the plane through the
    /// current UCS origin, spanned by its X and Y axes. It reads the UCS from MdiActiveDocument's
    /// editor.
    /// </summary>
    public static double smAngle(Point3d pt1, Point3d pt2)
    {
      double returnval = 0;

      Matrix3d tMat3d = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
      CoordinateSystem3d CS3d = tMat3d.CoordinateSystem3d;
      Plane plane = new Plane(CS3d.Origin, CS3d.Xaxis, CS3d.Yaxis);

      returnval = (pt2 - pt1).AngleOnPlane(plane);

      return returnval;
    }
  }
}
