using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Block references of LorreZo's label blocks: names, attributes, scale and dynamic properties
    /// (the block reference and its attributes are opened in the caller's transaction)
    /// </summary>
    public class SMBlocks
    {
        public class dynValue
        {
            public string propName;
            public double value;
            public dynValue(string cPropName, double cValue)
            {
                propName = cPropName;
                value = cValue;
            }
        }

        /// <summary>
        /// The name of the block the reference shows; for a dynamic block, the dynamic block's own name
        /// </summary>
        public static string DynBlkName(BlockReference blkRef)
        {
            ObjectId btrId = blkRef.IsDynamicBlock ? blkRef.DynamicBlockTableRecord : blkRef.BlockTableRecord;
            return ((BlockTableRecord)btrId.GetObject(OpenMode.ForRead)).Name;
        }

        /// <summary>
        /// The attribute number n (from 1) of the reference, open for write; null if it has fewer
        /// </summary>
        public static DBText GetBlkAtt(BlockReference blkRef, int n)
        {
            foreach (ObjectId attId in blkRef.AttributeCollection)
                if (--n == 0)
                    return (DBText)attId.GetObject(OpenMode.ForWrite);
            return null;
        }

        /// <summary>
        /// The scale of a grade label drawn for one character of unit height: stretched along X to the
        /// number of characters, and scaled to the text height
        /// </summary>
        public static Scale3d InsScl(string text, double txtHeight)
        {
            return new Scale3d(txtHeight * Math.Max(1, text.Length), txtHeight, txtHeight);
        }

        public static void DynBlkUpdate(BlockReference blkRef, string propName, double value)
        {
            DynBlkUpdate(blkRef, new List<dynValue> { new dynValue(propName, value) });
        }

        public static void DynBlkUpdate(BlockReference blkRef, List<dynValue> values)
        {
            if (!blkRef.IsDynamicBlock) return;
            foreach (DynamicBlockReferenceProperty prop in blkRef.DynamicBlockReferencePropertyCollection)
                foreach (dynValue dv in values)
                    if (dv.propName == prop.PropertyName)
                        prop.Value = dv.value;
        }

        /// <summary>
        /// The current visibility state, or "" for a block without one
        /// </summary>
        public static string DynBlkGetVisName(BlockReference blkRef)
        {
            if (blkRef.IsDynamicBlock)
                foreach (DynamicBlockReferenceProperty prop in blkRef.DynamicBlockReferencePropertyCollection)
                    if (prop.PropertyName.StartsWith("Visibility"))
                        return prop.Value.ToString();
            return "";
        }

        /// <summary>
        /// The value of the dynamic property, or null
        /// </summary>
        public static object DynBlkGet(BlockReference blkRef, string propName)
        {
            if (blkRef.IsDynamicBlock)
                foreach (DynamicBlockReferenceProperty prop in blkRef.DynamicBlockReferencePropertyCollection)
                    if (propName == prop.PropertyName)
                        return prop.Value;
            return null;
        }
    }
}
