/*
 * Carries a snapshot of drawing display settings (horizontal scale, unit and bearing types, and
 * four precision counts) as event data. The values come either from the caller through the full
 * constructor or from the parameterless constructor, which reads them from the working database
 * and SMSetup at that moment. The setters are private, so only the constructors set the values.
 */
using System;

namespace VellaVo.ACADTools
{
    public class DwgVarEventArgs : EventArgs
    {
        double _HorizScale;
        string _UnitType;
        string _BearType;
        int _CoorPrec;
        int _ElevPrec;
        int _LinearPrec;
        int _AngularPrec;

        public double HorizScale
        {
            get { return _HorizScale; }
            private set { _HorizScale = value; }
        }

        public string UnitType
        {
            get { return _UnitType; }
            private set { _UnitType = value; }
        }

        public string BearType
        {
            get { return _BearType; }
            private set { _BearType = value; }
        }

        public int CoorPrec
        {
            get { return _CoorPrec; }
            private set { _CoorPrec = value; }
        }

        public int ElevPrec
        {
            get { return _ElevPrec; }
            private set { _ElevPrec = value; }
        }

        public int LinearPrec
        {
            get { return _LinearPrec; }
            private set { _LinearPrec = value; }
        }

        public int AngularPrec
        {
            get { return _AngularPrec; }
            private set { _AngularPrec = value; }
        }

        /// <summary>
        /// The argument order differs from the field order: linear and angular precision come
        /// before coordinate and elevation precision, so a caller that swaps them gets no compiler
        /// error.
        /// </summary>
        public DwgVarEventArgs(double HorizScale, String UnitType, String BearType, int LinearPrec, int AngularPrec,
            int CoorPrec, int ElevPrec)
        {
            this.HorizScale = HorizScale;
            this.UnitType = UnitType;
            this.BearType = BearType;
            this.LinearPrec = LinearPrec;
            this.AngularPrec = AngularPrec;
            this.CoorPrec = CoorPrec;
            this.ElevPrec = ElevPrec;
        }

        /// <summary>
        /// The values are read once here, so a later change to the drawing does not show up in an
        /// existing instance.
        /// </summary>
        public DwgVarEventArgs()
        {
            Autodesk.AutoCAD.DatabaseServices.Database lWorkingDatabase = AutoCADApplicationManager.WorkingDatabase;
            this.HorizScale = SMSetup.GetHorizontalScale(true);
            this.UnitType = SMSetup.GetUnitType();
            this.BearType = SMSetup.GetBearingType();
            // Luprec and Auprec are the LUPREC and AUPREC system variables of the working
            // database.
            this.LinearPrec = lWorkingDatabase.Luprec;
            this.AngularPrec = lWorkingDatabase.Auprec;
            this.CoorPrec = SMSetup.GetCoordinatePrecision();
            this.ElevPrec = SMSetup.GetElevationPrecision();
        }
    }
}
