/*
 * Wraps the Civil 3D surfaces of the current drawing. It builds sorted name lists of TIN and grid
 * surfaces, of volume surfaces and of surface styles. It also keeps one chosen surface name, read
 * from and written back to the drawing setting "SurfaceName". The constructor fills both surface
 * lists and then checks the stored name against the first list, falling back to its first entry.
 * The validation helpers query the database again on each call, so the cached lists follow the
 * drawing, and a static LISP function builds a TIN volume surface from seven string arguments and
 * returns its handle or nil.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AECC.Interop.UiLand;
using Autodesk.AECC.Interop.Land;
using Autodesk.AutoCAD.ApplicationServices;

namespace LorreZo
{
	public class C3DSurface
	{
		/// <summary>
		/// Result-type codes for the LISP interface; of these only RTSTR is used, to check each
		/// argument's TypeCode.
		/// </summary>
		private const int RTNONE	  = 5000;
		private const int RTREAL	  = 5001;
		private const int RTPOINT	  = 5002;
		private const int RTSHORT	  = 5003;
		private const int RTANG		  = 5004;
		private const int RTSTR		  = 5005;
		private const int RTENAME	  = 5006;
		private const int RTPICKS	  = 5007;
		private const int RTORINT	  = 5008;
		private const int RT3DPOINT	  = 5009;
		private const int RTLONG	  = 5010;
		private const int RTVOID	  = 5014;
		private const int RTLB		  = 5016;
		private const int RTLE		  = 5017;
		private const int RTDOTE	  = 5018;
		private const int RTNIL		  = 5019;
		private const int RTDXF0	  = 5020;
		private const int RTT		  = 5021;
		private const int RTRESBUF	  = 5023;
		private const int RTMODELESS  = 5027;

		/// <summary>
		/// Sorted names of TIN and grid surfaces, refilled by the constructor, ValidSettings and
		/// SMSurfValid.
		/// </summary>
		protected List<string> surfLst;
		/// <summary>
		/// Sorted names of TIN and grid volume surfaces, refilled by the constructor and
		/// SMSurfValidVol.
		/// </summary>
		protected List<string> surfLstVol;
		protected C3DTools c3dObj = null;
	
		
		/// <summary>
		/// Once SurfLstName has run on a non-empty list, this always holds a name from surfLst.
		/// </summary>
		protected string surfName = "";

		/// <summary>
		/// surfLst must be filled before SurfLstName is called, because that call checks the stored
		/// name against it; with no TIN or grid surface, surfName stays empty.
		/// </summary>
		public C3DSurface(C3DTools c3dObjInstance)
		{
	 		c3dObj = c3dObjInstance;
			surfLst = SMGetSurfLst();
			surfLstVol = SMGetSurfLstVol();
			if (0 < surfLst.Count) SurfLstName(SMTools.SMGetDwg("SurfaceName", ""));
		}

		/// <summary>
		/// Returns false, leaving surfName as it was, when the drawing has no TIN or grid surface;
		/// otherwise it reloads the stored name and checks it against the list.
		/// </summary>
		public virtual bool ValidSettings()
		{
			surfLst = SMGetSurfLst();
			if 	(surfLst.Count < 1) return false;
			SurfLstName(SMTools.SMGetDwg("SurfaceName", ""));
			return true;
		}
		
 		/// <summary>
 		/// An absent name falls back to the first name in sorted order, e.g. stored "EG" with list
 		/// ["Existing", "Proposed"] gives "Existing"; the match is case-sensitive, and an empty
 		/// list keeps the given name.
 		/// </summary>
 		public virtual void SurfLstName(string name)
		{
	
 			surfName = name;
			if (0 < surfLst.Count)
			{
				if (!surfLst.Contains(surfName)) 	surfName = surfLst[0];
			}
		}
						
		public string SurfName
		{
			get  {return surfName;}
			set  {surfName = value;}
		}

		public List<string> SurfLst
		{
			get  {return surfLst;}
		}

		public virtual string DisplayString()
		{
			return "\nSurface: " + SurfName;
		}

		/// <summary>
		/// Writes to the same "SurfaceName" key the constructor reads, so the choice survives with
		/// the drawing.
		/// </summary>
		public virtual void WriteSettings()
		{
			SMTools.SMSetDwg("SurfaceName", surfName);
		}

		/// <summary>
		/// As a side effect this replaces surfLst with a fresh query, so SurfLst reflects it
		/// afterwards; the name must match exactly.
		/// </summary>
		public bool SMSurfValid(string surfName)
		{
			surfLst = SMGetSurfLst();
			if 	(surfLst.Contains(surfName)) return true;
			else  return false;
		}

		public bool SMSurfValidVol(string surfName)
		{
			surfLstVol = SMGetSurfLstVol();
			if 	(surfLstVol.Contains(surfName)) 	return true;
			else  return false;
		}

		public bool SMSurfStyValid(string surfStyName)
		{
			List<string> surfStyLst = SMGetSurfStyLst();
			
			if (surfStyLst.Contains(surfStyName)) return true;
			else  return false;
		}
		
		/// <summary>
		/// Keeps only TIN and grid surfaces; volume surfaces and every other type are skipped.
		/// </summary>
		public List<string> SMGetSurfLst()
		{	
			List<string> lst = new List<string> {};

			foreach(AeccSurface surf in c3dObj.AeccDb.Surfaces)
			{
				if (surf.Type == AeccSurfaceType.aeccTinSurface || surf.Type == AeccSurfaceType.aeccGridSurface) lst.Add(surf.Name);
			}

			lst.Sort();
	
			return lst;
		}		

		public List<string> SMGetSurfLstVol()
		{	
			List<string> lst = new List<string> {};

			foreach(AeccSurface surf in c3dObj.AeccDb.Surfaces)
			{
				if (surf.Type == AeccSurfaceType.aeccTinVolumeSurface || surf.Type == AeccSurfaceType.aeccGridVolumeSurface)
				lst.Add(surf.Name);
			}

			lst.Sort();
	
			return lst;
		}		

		public List<string> SMGetSurfStyLst()
		{	
			List<string> lst = new List<string> {};

			foreach(AeccSurfaceStyle surf in c3dObj.AeccDb.SurfaceStyles) lst.Add(surf.Name);

			lst.Sort();
	
			return lst;
		}				

		
		/// <summary>
		/// Expects seven strings in order: base surface, comparison surface, base layer, layer,
		/// name, description, style. It returns nil with a message for no arguments, for a count
		/// other than seven, or for any non-string argument.
		/// </summary>
		[LispFunction("SMGetSurfTinVolume")]
		public static object SMGetTinVolumeSurf(ResultBuffer resbuf)
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;	
			ResultBuffer resbuf1 = new ResultBuffer();
			
             object value = null;

             if (resbuf == null)
                 {ed.WriteMessage("\n; error too few arguments: baseSurfure, comparisonSurfure, baseLayer, layer, name, description, style ");
                 return null;}

			 Array args = resbuf.AsArray();
             if  (args.Length != 7)
                 {ed.WriteMessage("\n; error too few arguments: baseSurfure, comparisonSurfure, baseLayer, layer, name, description, style ");
                 return value;}

			// Arguments are read by position, so the seven-count check above must come first.
			TypedValue[] typedValueArray = resbuf.AsArray();
			for (int i = 0; i < 7; i = i + 1)
			{
				if (typedValueArray[i].TypeCode != RTSTR)
					{ed.WriteMessage("\nInvalid argument. All arguments at strings. "); return value;}
		    }
 
			 try
			 {
 				C3DTools c3dObj = new C3DTools();
				C3DSurface c3dSurf = new C3DSurface(c3dObj);

				string baseSurfName = Convert.ToString(typedValueArray[0].Value);
				string compSurfName = Convert.ToString(typedValueArray[1].Value);
				string baseVolumeLayer = Convert.ToString(typedValueArray[2].Value);
				string volumeLayer = Convert.ToString(typedValueArray[3].Value);
				string name = Convert.ToString(typedValueArray[4].Value);
				string description = Convert.ToString(typedValueArray[5].Value);
				string style = Convert.ToString(typedValueArray[6].Value);

				// An unknown style becomes "Standard" when that style exists, else the first style
				// in sorted order; an empty style list makes the index throw, and the catch then
				// returns nil.
				if (!c3dSurf.SMSurfStyValid(style))
				{
					string styleName = style;
					List<string> stylLst = c3dSurf.SMGetSurfStyLst();
					if (stylLst.Contains("Standard")) 	 style = "Standard";
					else {style = stylLst[0];}
					ed.WriteMessage("\nWarning: Surface style " + styleName + " not found. Setting style to " + style + ". ");  
				}
	
				// Looking up a missing surface name throws, which also ends in the catch and a nil
				// result.
				AeccSurface baseSurf =  c3dObj.AeccDb.Surfaces[baseSurfName];
				AeccSurface compSurf =  c3dObj.AeccDb.Surfaces[compSurfName];
				AeccTinVolumeCreationData tempD = new AeccTinVolumeCreationDataClass();
				tempD.BaseLayer = baseVolumeLayer;
				tempD.BaseSurface = baseSurf;
				tempD.ComparisonSurface = compSurf;
				tempD.Layer = volumeLayer;
				tempD.Name = name;
				tempD.Description = description;
				tempD.Style = style;
				AeccTinVolumeSurface surf = c3dObj.AeccDb.Surfaces.AddTinVolumeSurface(tempD);
				
				// The new surface's handle string is what the LISP caller receives.
				string returnValue = surf.Handle;
				value = returnValue;
			}
			catch
			{ed.WriteMessage("\nError: "); value = null;}
			return value;
		}
	}
}
